/*
 * Holds one mutable integer count that callers set, raise or lower in place, with value equality
 * so two Anzahl objects with the same count compare equal.
 */
namespace De.BradeFen.CommonLib.Objects
{
    public class Anzahl
    {
        private int count; 

        public Anzahl(int anzahl)
        {
            this.count = anzahl; 
        }

        public int getAnzahl()
        {
            return count; 
        }

        public void setAnzahl(int anzahl)
        {
            count = anzahl; 
        }

        /// <summary>
        /// Adds in place and returns the new total, e.g. count 3 plus 2 stores and returns 5; a
        /// negative argument lowers it.
        /// </summary>
        public int addAnzahl(int anzahlToAdd)
        {
            this.count = this.count + anzahlToAdd; 

            return count; 
        }

        public int substractAnzahl(int anzahlToSubstract)
        {
            this.count = this.count - anzahlToSubstract;
            return count; 
        }

        public override string ToString()
        {
            return count.ToString(); 
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass never equals an Anzahl with the same
        /// count.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            return this.count == ((Anzahl)obj).count;
        }

        public override int GetHashCode()
        {
            // The count itself serves as hash, matching Equals.
            return this.count; 
        }

    }

}
