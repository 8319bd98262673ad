/*
 * Carries the id and apoIK of a deleted online key; two instances count as equal when their ids
 * match, whatever their apoIK.
 */
namespace De.BradeFen.CommonLib.Objects.OnlineKey
{
    public class OnlineKeyDeletedDTO
    {
        public long id { get; set; }
        public int apoIK { get; set; }

        public OnlineKeyDeletedDTO()
        {
        }

        public override string ToString()
        {
            return $"OnlineKeyDeletedDTO [id={id}, apoIK={apoIK}]";
        }

        public override bool Equals(object obj)
        {
            return obj is OnlineKeyDeletedDTO dTO &&
                   id == dTO.id;
        }

        public override int GetHashCode()
        {
            // The hash uses id only, matching Equals.
            return 1877310944 + id.GetHashCode();
        }
    }
}
