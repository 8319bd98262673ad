/*
 * Stateless checks for column names, pharmacy IKs and partial factors, plus the TypeOfValue enum
 * behind typeOfValueId.
 */
using System;
using static De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.NvvHelper;

namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse
{
    public class NvvHelper
    {
        /// <summary>
        /// Members take the default values 0 to 5 in declaration order, so Apotheke is 0, the same
        /// as an unset int field.
        /// </summary>
        public enum TypeOfValue { Apotheke, Bundesland, GesamtBundeslaender, KostentraegerApotheke, KostentraegerBundesland, KostentraegerGesamtBundeslaender };

        public short GetTeilFaktorFromColumnName(string name)
        {
            if (name == null || name.Length == 0)
            {
                return 0;
            }
            try
            {
                // Reads only the last character, so "Spalte7" gives 7, while a non-digit ending
                // throws and the catch returns 0, the same value a trailing 0 gives.
                return Convert.ToInt16(name.Substring(name.Length - 1));
            }
            catch
            {
                return 0;
            }
        }

        public bool IsApothekenFaktorSpalte(int apoIK, int teilFaktor)
        {
            return IsApothekenValid(apoIK) && IsFaktorBetween2And9(teilFaktor);
        }

        public bool IsApothekenValid(int apoIK)
        {
            return (apoIK >= 100000000 && apoIK <= 999999999);
        }

        public bool IsFaktorBetween2And9(int teilFaktor)
        {
            return (teilFaktor >= 2 && teilFaktor <= 9);
        }
    }

}
