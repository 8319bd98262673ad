/*
 * Records and reads log entries for online keys given to pharmacies, one row each in the
 * KeyProtokoll table of the STAMM catalog. Insert writes the current instance's values, and Delete
 * removes a row by id. Every read goes through GetListFor, which joins the key table
 * PrivatePublicOnlineKeys to the log and maps each result row into a new instance. The public read
 * methods differ only in the WHERE text and the optional SqlParameters they pass to GetListFor.
 * Each operation opens its own connection and closes it in finally, and exceptions are logged and
 * then rethrown to the caller.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Online.OnlineKey
{
    /// <summary>
    /// Diese Klasse kapselt ein Key-Protokoll:
    /// Für welche APO wurden wann von welchem User ein Online-Schlüssel
    /// bereit gestellt.
    /// </summary>
    public class KeyProtokoll
    {
        /// <summary>
        /// Used both in the SQL text and as the log source for the static methods.
        /// </summary>
        public const string TABLENAME = "KeyProtokoll";
        /// <summary>
        /// Looked up by name in GetListFor to find the ordinal of the flag column.
        /// </summary>
        public const string COLUMN_NAME_IS_BOTH_KEYS = "IsBothKeys";

        /// <summary>
        /// Primary key. Insert writes it as given, so the caller supplies it. Rows read for a
        /// pharmacy that has no matching log entry carry 0 here.
        /// </summary>
        public long id { get; set; }
        public int apoIK { get; set; }
        /// <summary>
        /// Der Key, welchen die APO gesendet bekommen hat, um an den Online-Key zu gelangen.
        /// </summary>
        public string token { get; set; }
        /// <summary>
        /// Der Name der Apotheke.
        /// </summary>
        public string apoName { get; set; }
        /// <summary>
        /// Der Name des PCs, an dem der Online-Schlüssel vergeben wurde.
        /// </summary>
        public string workstationName { get; set; }
        /// <summary>
        /// Der User an diesem PC im Terminal
        /// </summary>
        public string pcUser { get; set; }
        /// <summary>
        /// Willig angegebener User des Kompass. Kann auch leer sein!
        /// </summary>
        public string apokompassUser { get; set; }
        /// <summary>
        /// Das einzugebende Grund für die Vergabe einer Online-Schlüssels.
        /// </summary>
        public string grund { get; set; }
        /// <summary>
        /// Datum der Vergabe des Online-Schlüssels. SERVER-Zeit!
        /// </summary>
        public DateTime createDate { get; set; }
        /// <summary>
        /// DB-Bit 0 oder 1.
        /// </summary>
        public bool isBothKeys { get; set; }

        /// <summary>
        /// Alle Instanzvariablen werden gesetzt.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="apoIK"></param>
        /// <param name="token"></param>
        /// <param name="apoName"></param>
        /// <param name="workstationName"></param>
        /// <param name="pcUser"></param>
        /// <param name="apokompassUser"></param>
        /// <param name="grund"></param>
        /// <param name="createDate"></param>
        /// <param name="isBothKeys"></param>
        public KeyProtokoll(long id, int apoIK, string token, string apoName, string workstationName, string pcUser, string apokompassUser, string grund, DateTime createDate, bool isBothKeys)
        {
            // Values are stored as passed, without checks. GetListFor has already replaced
            // database NULLs with empty strings, 0, false or a fallback date before it calls this
            // constructor.
            this.id = id;
            this.apoIK = apoIK;
            this.token = token;
            this.apoName = apoName;
            this.workstationName = workstationName;
            this.pcUser = pcUser;
            this.apokompassUser = apokompassUser;
            this.grund = grund;
            this.createDate = createDate;
            this.isBothKeys = isBothKeys;
        }


        /// <summary>
        /// Writes this instance as a new row. createDate is not sent: the server's getDate() fills
        /// that column, so the stored time comes from the database server clock, not from this
        /// object.
        /// </summary>
        public void Insert()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();

                // 240 seconds, instead of the 30-second default of SqlCommand.
                cmd.CommandTimeout = 240;
                // There is no column list, so the VALUES order must match the table's column order
                // exactly: Id, ApoIK, Grund, Token, ApoName, WorkstationName, PCUser,
                // ApokompassUser, creation time, IsBothKeys.
                cmd.CommandText = "INSERT INTO " + TABLENAME + " VALUES (@Id, @ApoIK, @Grund, @Token, @ApoName, @WorkstationName, @PCUser, @ApokompassUser, getDate(), @IsBothKeys)";
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                // Explicit sizes are needed because Prepare rejects variable-length parameters
                // that have no Size.
                cmd.Parameters.Add("@Grund", SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@Token", SqlDbType.VarChar, 17);
                cmd.Parameters.Add("@ApoName", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@WorkstationName", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@PCUser", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@ApokompassUser", SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@IsBothKeys", SqlDbType.Bit);

                cmd.Parameters["@Id"].Value = id;
                cmd.Parameters["@ApoIK"].Value = apoIK;
                // Null strings are written as empty strings, so rows written through this method
                // hold no NULL in these columns.
                cmd.Parameters["@Grund"].Value = grund ?? "";
                cmd.Parameters["@Token"].Value = token ?? "";
                cmd.Parameters["@ApoName"].Value = apoName ?? "";
                cmd.Parameters["@WorkstationName"].Value = workstationName ?? "";
                cmd.Parameters["@PCUser"].Value = pcUser ?? "";
                cmd.Parameters["@ApokompassUser"].Value = this.apokompassUser ?? "";
                cmd.Parameters["@IsBothKeys"].Value = isBothKeys;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT KeyProtokoll.", e);
                // throw; rethrows after logging and keeps the original stack trace.
                throw;
            }
            finally
            {
                // conn is null only if getting the connection failed, and then there is nothing to
                // close.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Löscht eine Instanz von KeyProtokoll
        /// </summary>
        /// <param name="id"></param>
        public static void Delete(long id)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();

                // Deletes by Id only. An id with no row affects nothing and raises no error.
                cmd.CommandText = "DELETE FROM " + TABLENAME + " WHERE Id = @Id";
                cmd.Parameters.Add("@Id", SqlDbType.BigInt);
                cmd.Parameters["@Id"].Value = id;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The method is static and has no instance, so the table name serves as the log
                // source.
                Log.getInstance().error(TABLENAME, "Exception bei Methode: Delete()", ex);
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
        /// Erzeugt eine Ergebnisliste aller allerKeyProtokolle unsortiert.
        /// </summary>
        /// <returns></returns>
        public static List<KeyProtokoll> GetListOfAll()
        {
            // An empty WHERE text returns all rows of the join, ordered by ApoName as GetListFor
            // does.
            return GetListFor("");
        }

        public static KeyProtokoll GetForId(int id)
        {
            // The int is appended as text, so only a numeric literal reaches the SQL. The WHERE on
            // kp.Id drops pharmacies without a log entry, because their kp columns are NULL.
            List<KeyProtokoll> setOfKeyProtokollEntities = GetListFor(" WHERE kp.Id = " + id.ToString());
            // GetListFor returns an empty list when nothing matches, and that case yields null
            // here.
            if (setOfKeyProtokollEntities == null || setOfKeyProtokollEntities.Count == 0)
                return null;

            // If several rows share one Id, the first one in ApoName order is returned.
            return setOfKeyProtokollEntities[0];
        }

        /// <summary>
        /// Builds one query from the fixed SELECT, the caller's WHERE text and the ORDER BY, so
        /// sqlWhereBedingung must be empty or start with a space and WHERE. The key table is the
        /// left side of the LEFT JOIN, so a pharmacy without any log entry still yields one row
        /// with its name and IK and all kp columns NULL. The mapping below turns that row into id 0
        /// with empty values.
        /// </summary>
        private static List<KeyProtokoll> GetListFor(string sqlWhereBedingung, params SqlParameter[] parameters)
        {
            List<KeyProtokoll> setOfProtokoll = new List<KeyProtokoll>();
            SqlConnection conDb = null;
            SqlDataReader reader = null;
            try
            {
                conDb = DBWork.getConnectionForCatalogSTAMM();
                conDb.Open();
                SqlCommand cmdSelect = conDb.CreateCommand();
                cmdSelect.CommandTimeout = 240;
                cmdSelect.CommandText = "SELECT pp.ApoName, pp.ApoIK, kp.Id, kp.Grund, kp.Token, kp.WorkstationName, kp.PCUSer," +
                                        " kp.ApokompassUser, kp.CreateDate, kp.IsBothKeys " +
                                        " FROM PrivatePublicOnlineKeys pp LEFT JOIN KeyProtokoll kp ON pp.ApoIK = kp.ApoIK " +
                                        sqlWhereBedingung + " Order By pp.ApoName ASC";
                // With no extra arguments the params array is empty, not null; the check only
                // matters if a caller passes null explicitly.
                if (parameters != null)
                    cmdSelect.Parameters.AddRange(parameters);

                cmdSelect.Prepare();
                reader = cmdSelect.ExecuteReader();

                // Ordinals are resolved once before the loop, so each row is read by index instead
                // of by name.
                int idOrdinal = reader.GetOrdinal("Id");
                int apoIKOrdinal = reader.GetOrdinal("ApoIK");
                int grundOrdinal = reader.GetOrdinal("Grund");
                int tokenOrdinal = reader.GetOrdinal("Token");
                int apoNameOrdinal = reader.GetOrdinal("ApoName");
                int workstationNameOrdinal = reader.GetOrdinal("WorkstationName");
                int pcUserOrdinal = reader.GetOrdinal("PCUser");
                int apokompassUserOrdinal = reader.GetOrdinal("ApokompassUser");
                int createDateOrdinal = reader.GetOrdinal("CreateDate");
                int isBothKeysOrdinal = reader.GetOrdinal(COLUMN_NAME_IS_BOTH_KEYS);
                while (reader.Read())
                {
                    // id 0 marks a key-table row that has no log entry.
                    long id = reader.IsDBNull(idOrdinal) ? 0 : reader.GetInt64(idOrdinal);
                    // ApoIK and ApoName come from the key table side and are read without a NULL
                    // check; a NULL there would make the typed getter throw.
                    int apoIK = reader.GetInt32(apoIKOrdinal);
                    string grund = reader.IsDBNull(grundOrdinal) ? "" : reader.GetString(grundOrdinal);
                    string token = reader.IsDBNull(tokenOrdinal) ? "" : reader.GetString(tokenOrdinal);
                    string apoName = reader.GetString(apoNameOrdinal);
                    string workstationName = reader.IsDBNull(workstationNameOrdinal) ? "" : reader.GetString(workstationNameOrdinal);
                    string pcUser = reader.IsDBNull(pcUserOrdinal) ? "" : reader.GetString(pcUserOrdinal);
                    string apokompassUser = reader.IsDBNull(apokompassUserOrdinal) ? "" : reader.GetString(apokompassUserOrdinal);
                    // A missing creation time becomes a fixed fallback date, so callers always get
                    // a set DateTime.
                    DateTime createDate = reader.IsDBNull(createDateOrdinal) ? new DateTime(2010, 1, 1) : reader.GetDateTime(createDateOrdinal);
                    // NULL is read as false. The && stops before GetBoolean, so a NULL value is
                    // never read as a bool.
                    bool isBothKeys = !reader.IsDBNull(isBothKeysOrdinal) && reader.GetBoolean(isBothKeysOrdinal);
                    KeyProtokoll kp = new KeyProtokoll(id, apoIK, token, apoName, workstationName, pcUser, apokompassUser, grund, createDate, isBothKeys);
                    setOfProtokoll.Add(kp);
                }
                return setOfProtokoll;
            }
            catch (Exception e)
            {
                Log.getInstance().error(TABLENAME, "Fehler beim SELECT aller KeyProtokolle.", e);
                throw;
            }
            finally
            {
                // The reader is closed before the connection it reads from.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (conDb != null)
                {
                    conDb.Close();
                    conDb.Dispose();
                }
            }
        }

        public static List<KeyProtokoll> GetListOfKeyProtokollForAngemeldeterPCUser()
        {
            // Size 32 matches the PCUser width used in Insert, and Prepare needs it.
            SqlParameter pcUserParameter = new SqlParameter("@PCUser", SqlDbType.VarChar, 32);
            // Environment.UserName is the user of the running process, so the result depends on
            // who runs the program.
            pcUserParameter.Value = Environment.UserName;
            // The comparison drops pharmacies without log entries, because their PCUser is NULL.
            return GetListFor(" WHERE PCUser = @PCUser", pcUserParameter);
        }

        public static List<KeyProtokoll> GetListOfKeyProtokollForDieAelterAls8StundenSind()
        {
            // The cutoff is computed on the server: at server time 14:00, only entries created
            // before 06:00 that day are returned. Rows with a NULL CreateDate, including
            // pharmacies without entries, fail the comparison and are dropped.
            return GetListFor(" WHERE CreateDate < DateAdd(HOUR, -8, getDate()) ");
        }
    }
}
