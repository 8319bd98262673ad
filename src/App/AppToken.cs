/*
 * A plain data holder that pairs a token with an apoIK, a workstation and a username; the fields
 * are public and mutable, and the empty constructor leaves them at their defaults.
 */
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.App
{
    public class AppToken
    {
        // Getter / Setter
        public string token;
        public int apoIK;
        public string workstation;
        public string username;
        public AppToken() { }

        public AppToken(string token, int apoIK, string workstation, string username)
        {
            this.token = token;
            this.apoIK = apoIK;
            this.workstation = workstation;
            this.username = username;
        }

        public override string ToString()
        {
            // Null fields show up as empty text, because string concatenation turns null into "".
            return "AppToken [token=" + token + ", apoIK=" + apoIK + ", workstation=" + workstation + ", username=" + username + "]";
        }       
    }
}
