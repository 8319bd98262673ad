namespace De.BradeFen.CommonLib.Objects
{
	/// <date>2013-02-25</date>
	/// <summary>
	/// Packungsgröße aus der Datenbank
	/// </summary>
	public class PackungsGroesse
	{
        /// <summary>
        /// Pack size code as stored in the database.
        /// </summary>
        private readonly byte packungsgroesseKZ = 0;

        public PackungsGroesse(byte packungsgroesseKZ)
        {
            this.packungsgroesseKZ = packungsgroesseKZ;
        }

        /// <summary>
        /// Erzeugt einen Text für die Packungsgröße
        /// </summary>
        /// <returns>N1, N2, N3</returns>
        public override string ToString()
        {
            // Codes 0 to 2 have no text; 3 to 5 map to N1 to N3. Any other code gives e.g. "unbek.
            // 7".
            switch (packungsgroesseKZ)
            {
                case 0: return "";
                case 1: return "";
                case 2: return "";
                case 3: return "N1";
                case 4: return "N2";
                case 5: return "N3";
                default: return "unbek. "+packungsgroesseKZ;
            }
        }
	}
}
