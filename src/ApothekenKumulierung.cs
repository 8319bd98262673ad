/*
 * Pharmacy-level Kumulierung with the type fixed to TYPE_APOTHEKEN_KUMULIERUNG; its three
 * constructors cover a month, a quarter or a year, and each keeps the identifier as ApoIK.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
    public class ApothekenKumulierung : Kumulierung
    {

        /// <summary>
        /// Set from the identifier in every constructor and never changed afterwards.
        /// </summary>
        private readonly String apoIK;

        public ApothekenKumulierung(String identifier, Int32 jjjjmm) : base(identifier, jjjjmm, TYPE_APOTHEKEN_KUMULIERUNG) { apoIK = identifier; }
        public ApothekenKumulierung(String identifier, Int32 jjjj, Byte quartal) : base(identifier, jjjj, quartal, TYPE_APOTHEKEN_KUMULIERUNG) { apoIK = identifier; }
        public ApothekenKumulierung(String identifier, String jahrJJJJ) : base(identifier, jahrJJJJ, TYPE_APOTHEKEN_KUMULIERUNG) { apoIK = identifier; }


        public String ApoIK
        {
            get { return apoIK; }
        }
    }
}
