using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
    public class ApothekenKumulierung : Kumulierung
    {

        /// <summary>
        /// Holds the identifier passed to every constructor, so ApoIK always equals the identifier
        /// given to the base class.
        /// </summary>
        private readonly String apoIK;

        public ApothekenKumulierung(String identifier, Int32 jjjjmm) : base(identifier, jjjjmm, 0) { apoIK = identifier; }
        public ApothekenKumulierung(String identifier, Int32 jjjj, Byte quartal) : base(identifier, jjjj, quartal, 0) { apoIK = identifier; }
        public ApothekenKumulierung(String identifier, String jahrJJJJ) : base(identifier, jahrJJJJ, 0) { apoIK = identifier; }


        public String ApoIK
        {
            get { return apoIK; }
        }
    }
}
