namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Klasse nur zur bequemen Listendarstellung, dadurch spare ich mir hunderte Methodenaufrufe zum DB
    /// </summary>
    public class ApoPlanerdatenForList
    {
        
        public int ApoIK { get; set; }
        public int JJJJMM { get; set; }

        /// <summary>
        /// The value comes from the IsOnlineData column of the stored month.
        /// </summary>
        public bool isOnlineDaten { get; set; }

        
        /// <summary>
        /// Holds only the key and flag of a stored month. The blobs are loaded on demand through
        /// GetApoPlanerdatenFromDB.
        /// </summary>
        public ApoPlanerdatenForList(int apoIK, int jjjjmm, bool isOnlineDaten)
        {
            this.ApoIK = apoIK;
            this.JJJJMM = jjjjmm;
            this.isOnlineDaten = isOnlineDaten;

        }
    }
}
