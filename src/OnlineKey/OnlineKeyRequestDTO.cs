/*
 * Carries a request for online keys: workstation, users, password, a reason and whether both keys
 * are wanted, with equality keyed on apoIK alone.
 */
namespace De.BradeFen.CommonLib.Objects.OnlineKey
{
    public class OnlineKeyRequestDTO
    {
        public int apoIK { get; set; }

        public string workstationName { get; set; }

        public string pcUser { get; set; }

        public string apokompassUser { get; set; }

        public string password { get; set; }

        public string grund { get; set; }

        public bool isBothKeys { get; set; }


        public OnlineKeyRequestDTO()
        {
        }

        public override string ToString()
        {
            // The password is written as *** and its value is never printed; every other field is
            // printed as it stands.
            return $"OnlineKeyRequestDTO [apoIK={apoIK}, workstationName={workstationName}, pcUser={pcUser}, apokompassUser={apokompassUser}, password=***, grund={grund}, isBothKeys={isBothKeys}]";
        }

        public override bool Equals(object obj)
        {
            // Two requests with the same apoIK are equal even when every other field differs.
            return obj is OnlineKeyRequestDTO dTO && apoIK == dTO.apoIK;
        }

        public override int GetHashCode()
        {
            return 686874417 + apoIK.GetHashCode();
        }
    }
}
