/*
 * Names one Anlage-3 record to delete by guid and apoIK; equality and hashing rest on guid alone,
 * so two DTOs with the same guid but different apoIK compare equal.
 */
namespace De.BradeFen.CommonLib.Objects.P105.Anlage3
{
    public class P105DeleteAnlage3DTO
    {
        public string guid { get; set; }

        public int apoIK { get; set; }

        public P105DeleteAnlage3DTO()
        {
        }

        public override bool Equals(object obj)
        {
            return obj is P105DeleteAnlage3DTO dTO &&
                   guid == dTO.guid;
        }

        public override int GetHashCode()
        {
            return -1324198676 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(guid);
        }

        public override string ToString()
        {
            return $"P105DeleteAnlage3DTO [guid={guid}, apoIK={apoIK}]";
        }
    }
}
