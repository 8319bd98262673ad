/*
 * Carries one Anlage-3 record through the settlement status flow. guid and apoIK come from the
 * open-records query, while ta1, grund, abgerechnetInYYMM and idAbrechnungsStatus are what the
 * update writes back; abrechnungsStatus is not part of that update.
 */
using System.Collections.Generic;
namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    public class P105Anlage3AbrechnungsStatusDTO
    {
        public string guid { get; set; }
        public int apoIK { get; set; }
        public int abgerechnetInYYMM { get; set; }
        public int ta1 { get; set; }
        public string grund { get; set; }
        public int idAbrechnungsStatus { get; set; }
        public string abrechnungsStatus { get; set; }

        public P105Anlage3AbrechnungsStatusDTO()
        {
        }

        public override bool Equals(object obj)
        {
            // Equality uses guid alone, and two DTOs with null guids compare equal.
            return obj is P105Anlage3AbrechnungsStatusDTO dTO && guid == dTO.guid;
        }

        public override int GetHashCode()
        {
            return -1324198676 + EqualityComparer<string>.Default.GetHashCode(guid);
        }

        public override string ToString()
        {
            return $"P105Anlage3VorgangDTO [guid={guid}, apoIK={apoIK}, abgerechnetInYYMM={abgerechnetInYYMM}, ta1={ta1}, grund={grund}, idAbrechnungsStatus={idAbrechnungsStatus}, abrechnungsStatus={abrechnungsStatus}]";
        }
    }
}
