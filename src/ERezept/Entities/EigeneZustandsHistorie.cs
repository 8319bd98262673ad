/*
 * Holds one entry of a per-prescription state history (ERezeptId, Stelle, state text, user,
 * creation time) and maps it to the EigeneZustandsHistorie table. Insert writes the object's own
 * values, with the server time as CreateDate. Delete removes every entry for one ERezeptId, and
 * GetAlleEigeneZustandsHistorieFuer reads all entries for one id back into objects. Each database
 * method opens its own connection, closes it in finally, and logs then rethrows errors.
 */
using System; 
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient; 
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    /// <summary>
    /// Mapping der Datenbank Tabelle EigeneZustandsHistorie
    /// CREATE TABLE EigeneZustandsHistorie (
    ///    [ERezeptId] VARCHAR(22) NOT NULL,
    ///    [Stelle] INTEGER NOT NULL,
    ///    [ZustandsText] VARCHAR(64) NOT NULL,
    ///    [CreateUser] VARCHAR(40) NOT NULL,
    ///    [CreateDate] DATETIME NOT NULL
    ///)
    /// </summary>
    public class EigeneZustandsHistorie
    {
        /// <summary>
        /// Used as the logger source name in this class's error messages.
        /// </summary>
        public const string TABLENAME = "EigeneZustandsHistorie";

        public string ERezeptId { get; set; }
        public int Stelle { get; set; }
        public string ZustandsText { get; set; }
        public string CreateUser { get; set; }
        public DateTime CreateDate { get; set; } 
        public EigeneZustandsHistorie()
        {
        }

        /// <summary>
        /// Leaves CreateDate at its default DateTime value; Insert does not read it because the
        /// database supplies the time.
        /// </summary>
        public EigeneZustandsHistorie(string eRezeptId,
                                      int stelle,
                                      string zustandsText,
                                      string createUser)
        {
            this.ERezeptId = eRezeptId;
            this.Stelle = stelle;
            this.ZustandsText = zustandsText;
            this.CreateUser = createUser;
        }

        /// <summary>
        /// Used when reading back from the database, where CreateDate is known.
        /// </summary>
        public EigeneZustandsHistorie(string eRezeptId,
                                      int stelle,
                                      string zustandsText,
                                      string createUser,
                                      DateTime createDate)
        {
            this.ERezeptId = eRezeptId;
            this.Stelle = stelle;
            this.ZustandsText = zustandsText;
            this.CreateUser = createUser;
            this.CreateDate = createDate; 
        }

        /// <summary>
        /// Deletes all history entries for the id, not just one; the parameter size 22 matches the
        /// ERezeptId column.
        /// </summary>
        public static void Delete(string eRezeptId)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM EigeneZustandsHistorie WHERE ERezeptId = @eRezeptId";
                cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters["@eRezeptId"].Value = eRezeptId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: Delete():\n\n"+ex.ToString());
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// The command only inserts, so calling this twice for the same values adds two rows.
        /// </summary>
        public void Insert()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalog("EREZEPT");
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // VALUES is positional and must match the table column order. getDate() sets
                // CreateDate on the server, so the object's CreateDate property is ignored and
                // stays unchanged after the call.
                cmd.CommandText = "INSERT INTO EigeneZustandsHistorie VALUES (@ERezeptId, @Stelle, @ZustandsText, @CreateUser, getDate())";
                // Sizes 22, 64 and 40 mirror the VARCHAR lengths of the target columns.
                cmd.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@Stelle", SqlDbType.Int);
                cmd.Parameters.Add("@ZustandsText", SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@CreateUser", SqlDbType.VarChar, 40); 
                cmd.Parameters["@ERezeptId"].Value = ERezeptId;
                cmd.Parameters["@Stelle"].Value = Stelle;
                cmd.Parameters["@ZustandsText"].Value = ZustandsText;
                cmd.Parameters["@CreateUser"].Value = CreateUser; 
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Fehler beim INSERT EREZEPT..EigeneZustandsHistorie.", ex);
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the id has no entries. ERezeptId is not selected; each object
        /// gets the id passed in, which the WHERE clause guarantees equals the stored value.
        /// </summary>
        public static List<EigeneZustandsHistorie> GetAlleEigeneZustandsHistorieFuer(string eRezeptId)
        {
            List<EigeneZustandsHistorie> eigeneZustandsHistorien = new List<EigeneZustandsHistorie>(); 
            // conn, cmd and rd are declared outside try so the finally block can release them.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader rd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogEREZEPT();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT Stelle, ZustandsText, CreateUser, CreateDate FROM EigeneZustandsHistorie WHERE ERezeptId = @eRezeptId ORDER BY ERezeptId ASC";
                cmd.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                cmd.Parameters["@eRezeptId"].Value = eRezeptId;
                cmd.Prepare();
                rd = cmd.ExecuteReader();
                // Column ordinals are looked up once, before the loop, instead of by name on every
                // row.
                int colIndexStelle = rd.GetOrdinal("Stelle");
                int colIndexZustandsText = rd.GetOrdinal("ZustandsText");
                int colIndexCreateUser = rd.GetOrdinal("CreateUser");
                int colIndexCreateDate = rd.GetOrdinal("CreateDate"); 
              
                while (rd.Read())
                { 
                    // GetString and GetDateTime expect non-null values, which the NOT NULL columns
                    // supply.
                    EigeneZustandsHistorie currentZustand = new EigeneZustandsHistorie(
                        eRezeptId,
                        rd.GetInt32(colIndexStelle),
                        rd.GetString(colIndexZustandsText),
                        rd.GetString(colIndexCreateUser),
                        rd.GetDateTime(colIndexCreateDate));
                    eigeneZustandsHistorien.Add(currentZustand);
                }

                return eigeneZustandsHistorien;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: GetAlleEigeneZustandsHistorieFuer():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before the connection it reads from.
                if (rd != null)
                {
                    rd.Close();
                    rd.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public override string ToString()
        {
            return "EigeneZustandsHistorie [ERezeptId=" + ERezeptId + ", Stelle=" + Stelle + ", ZustandsText=" + ZustandsText 
                + ", CreateUser=" + CreateUser + ", CreateDate=" + CreateDate + "]";
        }

        /// <summary>
        /// Two entries are equal only if all five properties match, CreateDate included. So an
        /// object built without a date does not equal the same entry read back from the table.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is EigeneZustandsHistorie erhistory &&
                   ERezeptId == erhistory.ERezeptId &&
                   Stelle == erhistory.Stelle &&
                   ZustandsText == erhistory.ZustandsText &&
                   CreateUser == erhistory.CreateUser &&
                   CreateDate == erhistory.CreateDate;
        }

        public override int GetHashCode()
        {
            // Combines the same five properties as Equals so equal objects hash alike; the
            // multiplications may overflow and wrap, which the default unchecked context allows.
            int hashCode = 1207007730;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ERezeptId);
            hashCode = hashCode * -1521134295 + Stelle.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ZustandsText);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CreateUser);
            hashCode = hashCode * -1521134295 + CreateDate.GetHashCode();
            return hashCode;
        }
    }
}
