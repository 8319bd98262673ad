/// <summary>
/// Klasse kapselt die Apoarchiv-Akten-Ids. Mit Zugriffsmethoden.
/// </summary>
namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    /// <summary>
    /// Klasse kapselt die Apoarchiv-Akten-Ids. Mit Zugriffsmethoden.
    /// </summary>
    public class AkteId
    {
        #region Fields

        private long aktenId;

        #endregion // Fields

        #region Propertys

        public long AktenId
        {
            get {return aktenId;}
            set {aktenId = value;}
        }

        #endregion // Propertys

        #region Constructors

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="aktenId">Akten-Id.</param>
        public AkteId(long aktenId)
        {
            this.aktenId = aktenId;
        }

        #endregion // Constructors

        //---

        #region Helper Methods

        /// <summary>
        /// Prüft, ob eine gültige Akten-Id (mindestens 10000) vorliegt.
        /// </summary>
        /// <returns>True, wenn gültig, sonst false.</returns>
        public bool isComplete()
        {
            // 10000 is the first valid id. Example: 9999 fails and 10000 passes.
            if (this.aktenId > 9999) {
                return true;
            } else {
                return false;
            }
        }

        #endregion // Helper Methods

    } // class AkteId
}
