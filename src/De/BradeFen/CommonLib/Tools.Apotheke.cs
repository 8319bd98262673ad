using De.BradeFen.CommonLib.Objects;
using System.Linq;

namespace De.BradeFen.CommonLib
{
    public static partial class Tools
    {
        /// <summary>
        /// IKs als SQL-IN-Liste der Spalte Identifier (varchar), z.B. "'301234561', '301234562'".
        /// </summary>
        public static string getStringSqlInClauseFromApothekenArray(Apotheke[] apotheken)
        {
            return string.Join(", ", apotheken.Select(apo => "'" + apo.ApoIK + "'"));
        }
    }
}
