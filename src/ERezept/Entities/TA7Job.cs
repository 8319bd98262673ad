/*
 * Maps one row of the HistorieOfDatensicherung table in the EREZEPT catalog to a backup job, with
 * instance methods that insert or update that row and static methods that query, create or mark
 * rows. Every database method opens its own connection from DBWork and runs one prepared command.
 * On error it logs the exception and rethrows it, and it closes the connection in finally. Status
 * changes go through the Update* helpers, which set JobStatusId and related properties on the
 * object and then call Update(), so the object must carry the Id of an existing row. The query
 * methods group the integer states into incomplete and completed sets.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    public class TA7Job
    {
        /// <summary>
        /// Database key, and the only value Equals and GetHashCode use. Insert does not read it
        /// back, so an object built by CreateJobsForSelectedApoIKsAndPeriode keeps -1 until the row
        /// is reloaded through a Get method.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Sent as VarChar(36). IsDatensicherungJobDeleted finds the row by this value rather than
        /// by Id.
        /// </summary>
        public string Guid { get; set; }
        /// <summary>
        /// The values written here are 1 on creation and by UpdateJobExpectedAnzahlERezepte and
        /// UpdateJobWarteschlangenposition. Page saves and UpdateDownloading write 2, and
        /// UpdateJobCompleted 3. UpdateJobBackendError writes 4, UpdateJobClientError 5 and
        /// UpdateJobKeineDatenVorhanden 6. DeleteById writes 7, UpdateJobSendCompletedToRZ 8 and
        /// UpdateJobAbweichungERezeptanzahl 9.
        /// </summary>
        public int JobStatusId { get; set; }
        public int CurrentPage { get; set; }
        public int WarteschlangenPosition { get; set; }
        public int ApoIK { get; set; }
        public string Aponame { get; set; }
        public int JJMM { get; set; }
        /// <summary>
        /// Starts at -1 on creation. It grows by the DTO count of each saved page and is reset to 0
        /// only when a positive expected count is set.
        /// </summary>
        public int Rezeptanzahl { get; set; }
        public int ExpectedAnzahlRezepte { get; set; }
        public string CreateJobWorkstationname { get; set; }
        public string SaveJobWorkstationname { get; set; }
        public string ApokompassUser { get; set; }
        public string Pfad { get; set; }
        public bool IsZipped { get; set; }
        /// <summary>
        /// Insert writes Constants.DEFAULT_DATUM_01_01_1800 instead of this property. Only Update
        /// persists it, and UpdateJobCompleted is the one helper that changes it.
        /// </summary>
        public DateTime CompletedDate { get; set; }
        /// <summary>
        /// The server sets this and CreateDate with getDate(). The properties are filled only when
        /// rows are loaded.
        /// </summary>
        public DateTime LastModifyDate { get; set; }
        public DateTime CreateDate { get; set; }


        public TA7Job() { }


        /// <summary>
        /// Writes this job as a new row, and the database supplies Id. The stored workstation name
        /// comes from the current machine, IsZipped from GlobalKonfiguration and CompletedDate from
        /// the default date, not from the matching properties. SaveJobWorkstationname is stored
        /// empty, and the server sets both timestamps.
        /// </summary>
        public void Insert()
        {
            SqlConnection sqlcon = null;
            try
            {
                // Datenbank Konnection
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcon.Open();

                SqlCommand sqlcmd = sqlcon.CreateCommand();
                // Allows 240 seconds, well above the 30-second default of SqlCommand.
                sqlcmd.CommandTimeout = 240;

                sqlcmd.CommandText = @"INSERT INTO HistorieOfDatensicherung (Guid, JobStatusId, CurrentPage, WarteschlangenPosition, JJMM, ApoIK, Aponame, CreateJobWorkstationname, SaveJobWorkstationname, ApokompassUser, Pfad, Rezeptanzahl, ExpectedAnzahlRezepte, IsZipped, CompletedDate, LastModifyDate, CreateDate) " +
                   @" VALUES (@Guid, @JobStatusId, @CurrentPage, @WarteschlangenPosition, @JJMM, @ApoIK, @Aponame, @CreateJobWorkstationname, @SaveJobWorkstationname, @ApokompassUser, @Pfad, @Rezeptanzahl, @ExpectedAnzahlRezepte, @IsZipped, @CompletedDate, getDate(), getDate())";

                // declare the parameters
                sqlcmd.Parameters.Add("@Guid", SqlDbType.VarChar, 36);
                sqlcmd.Parameters.Add("@JobStatusId", SqlDbType.Int);
                sqlcmd.Parameters.Add("@CurrentPage", SqlDbType.Int);
                sqlcmd.Parameters.Add("@WarteschlangenPosition", SqlDbType.Int);
                sqlcmd.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlcmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                sqlcmd.Parameters.Add("@Aponame", SqlDbType.VarChar, 40);
                sqlcmd.Parameters.Add("@CreateJobWorkstationname", SqlDbType.VarChar, 32);
                sqlcmd.Parameters.Add("@SaveJobWorkstationname", SqlDbType.VarChar, 32);
                sqlcmd.Parameters.Add("@ApokompassUser", SqlDbType.VarChar, 40);
                sqlcmd.Parameters.Add("@Pfad", SqlDbType.VarChar, 1024);
                sqlcmd.Parameters.Add("@Rezeptanzahl", SqlDbType.Int);
                sqlcmd.Parameters.Add("@ExpectedAnzahlRezepte", SqlDbType.Int);
                sqlcmd.Parameters.Add("@IsZipped", SqlDbType.Bit);
                sqlcmd.Parameters.Add("@CompletedDate", SqlDbType.DateTime);

                // set the value of parameters
                sqlcmd.Parameters["@Guid"].Value = Guid;
                sqlcmd.Parameters["@JobStatusId"].Value = JobStatusId;
                sqlcmd.Parameters["@CurrentPage"].Value = CurrentPage;
                sqlcmd.Parameters["@WarteschlangenPosition"].Value = WarteschlangenPosition;
                sqlcmd.Parameters["@JJMM"].Value = JJMM;
                sqlcmd.Parameters["@ApoIK"].Value = ApoIK;
                sqlcmd.Parameters["@Aponame"].Value = Aponame;
                // The row records the machine that runs Insert, not the CreateJobWorkstationname
                // property.
                sqlcmd.Parameters["@CreateJobWorkstationname"].Value = Environment.MachineName;
                sqlcmd.Parameters["@SaveJobWorkstationname"].Value = "";
                sqlcmd.Parameters["@ApokompassUser"].Value = ApokompassUser;
                sqlcmd.Parameters["@Pfad"].Value = Pfad;
                sqlcmd.Parameters["@Rezeptanzahl"].Value = Rezeptanzahl;
                sqlcmd.Parameters["@ExpectedAnzahlRezepte"].Value = ExpectedAnzahlRezepte;
                sqlcmd.Parameters["@IsZipped"].Value = GlobalKonfiguration.isZippedERezeptDatensicherung;
                sqlcmd.Parameters["@CompletedDate"].Value = Constants.DEFAULT_DATUM_01_01_1800;

                sqlcmd.Prepare();
                sqlcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Fehler beim INSERT HistorieOfDatensicherung.", ex);
                // A bare throw after logging keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Writes the changeable fields back to the row with this Id and returns the number of
        /// affected rows. The JobStatusId != 7 filter skips rows marked by DeleteById, so such a
        /// job, or an Id with no row, returns 0 and nothing changes. Guid, JJMM, ApoIK, Pfad and
        /// IsZipped are not part of the SET list.
        /// </summary>
        public int Update()
        {
            SqlConnection sqlcon = null;
            SqlCommand sqlcmd = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                // The command is created before Open, which works because the command only needs
                // the connection reference until it executes.
                sqlcmd = sqlcon.CreateCommand();
                sqlcon.Open();

                sqlcmd.CommandText = @"UPDATE HistorieOfDatensicherung SET 
                         JobStatusId            = @JobStatusId 
                       , CurrentPage            = @CurrentPage 
                       , WarteschlangenPosition = @WarteschlangenPosition 
                       , Aponame                = @Aponame 
                       , SaveJobWorkstationname = @SaveJobWorkstationname 
                       , ApokompassUser         = @ApokompassUser 
                       , Rezeptanzahl           = @Rezeptanzahl 
                       , ExpectedAnzahlRezepte  = @ExpectedAnzahlRezepte 
                       , CompletedDate          = @CompletedDate 
                       , LastModifyDate         = getDate() 
                 WHERE Id = @Id AND JobStatusId != 7";

                sqlcmd.Parameters.Add("@Id", SqlDbType.BigInt);
                sqlcmd.Parameters.Add("@JobStatusId", SqlDbType.Int);
                sqlcmd.Parameters.Add("@CurrentPage", SqlDbType.Int);
                sqlcmd.Parameters.Add("@WarteschlangenPosition", SqlDbType.Int);
                sqlcmd.Parameters.Add("@Aponame", SqlDbType.VarChar, 40);
                sqlcmd.Parameters.Add("@SaveJobWorkstationname", SqlDbType.VarChar, 32);
                sqlcmd.Parameters.Add("@ApokompassUser", SqlDbType.VarChar, 40);
                sqlcmd.Parameters.Add("@Rezeptanzahl", SqlDbType.Int);
                sqlcmd.Parameters.Add("@ExpectedAnzahlRezepte", SqlDbType.Int);
                sqlcmd.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlcmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                sqlcmd.Parameters.Add("@CompletedDate", SqlDbType.DateTime);

                sqlcmd.Parameters["@Id"].Value = Id;
                sqlcmd.Parameters["@JobStatusId"].Value = JobStatusId;
                sqlcmd.Parameters["@CurrentPage"].Value = CurrentPage;
                sqlcmd.Parameters["@WarteschlangenPosition"].Value = WarteschlangenPosition;
                sqlcmd.Parameters["@Aponame"].Value = Aponame;
                sqlcmd.Parameters["@SaveJobWorkstationname"].Value = SaveJobWorkstationname;
                sqlcmd.Parameters["@ApokompassUser"].Value = ApokompassUser;
                sqlcmd.Parameters["@Rezeptanzahl"].Value = Rezeptanzahl;
                sqlcmd.Parameters["@ExpectedAnzahlRezepte"].Value = ExpectedAnzahlRezepte;
                sqlcmd.Parameters["@JJMM"].Value = JJMM;
                sqlcmd.Parameters["@ApoIK"].Value = ApoIK;
                sqlcmd.Parameters["@CompletedDate"].Value = CompletedDate;

                sqlcmd.Prepare();
                return sqlcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, $"Exception bei Methode: Update():\n\n", ex);
                throw;
            }
            finally
            {
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        #region Complex Database Statement


        /// <summary>
        /// Returns true when at least one row has status 1, 2, 4, 5 or 8, the same set
        /// GetIncompleteHistorieOfDatensicherung loads. Rows with status 9 do not count here.
        /// </summary>
        public static bool IsIncompleteDatensicherungenExisting()
        {
            SqlConnection sqlcon = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcon.Open();

                SqlCommand sqlcmd = sqlcon.CreateCommand();

                sqlcmd.CommandText = @"SELECT COUNT(*) AS Anzahl FROM HistorieOfDatensicherung WHERE JobStatusId IN (1, 2, 4, 5, 8)";
                sqlcmd.Prepare();

                // ExecuteScalar yields the COUNT(*) value, so an empty table gives 0 and false.
                return Convert.ToInt32(sqlcmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", "Fehler bei Methode IsIncompleteDatensicherungenExisting().", ex);
                throw;
            }
            finally
            {
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Asks the database, not the in-memory JobStatusId, whether the row with this Guid has
        /// status 7. It therefore also sees a DeleteById made through another object after this one
        /// was loaded.
        /// </summary>
        public bool IsDatensicherungJobDeleted()
        {
            SqlConnection sqlcon = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcon.Open();

                SqlCommand sqlcmd = sqlcon.CreateCommand();

                sqlcmd.CommandText = @"SELECT COUNT(*) AS Anzahl FROM HistorieOfDatensicherung WHERE JobStatusId = 7 AND GUID = @guid";
                sqlcmd.Parameters.Add("@guid", SqlDbType.VarChar, 36);
                sqlcmd.Parameters["@guid"].Value = Guid;
                sqlcmd.Prepare();

                return Convert.ToInt32(sqlcmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", "Fehler bei Methode IsDatensicherungJobDeleted().", ex);
                throw;
            }
            finally
            {
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Inserts one new job with status 1 per list entry, each with its own Guid, the current
        /// user and the configured path and zip setting. Each Insert opens its own connection and
        /// no transaction spans the loop, so a failure leaves earlier entries' rows in place.
        /// Counters and queue position start at -1, CurrentPage at 0.
        /// </summary>
        public static void CreateJobsForSelectedApoIKsAndPeriode(List<ApoIKPeriode> selectedApoIKsPerioden)
        {
            // Declared outside the loop so the catch can name the entry that failed. A null list
            // fails in foreach before any entry is read, and the message then shows ApoIK 0 and
            // JJMM 0. An empty list inserts nothing.
            int apoIK = 0, jjmm = 0; // nur fürs Log
            try
            {
                foreach (ApoIKPeriode apoIKPeriode in selectedApoIKsPerioden)
                {
                    apoIK = apoIKPeriode.ApoIK;
                    jjmm  = apoIKPeriode.Periode.JJMM;
                    TA7Job job = new TA7Job
                    {
                        Id                          = -1,
                        Guid                        = DBWork.CreateGuid(),
                        JobStatusId                 = 1,
                        CurrentPage                 = 0,
                        WarteschlangenPosition      = -1,
                        ApoIK                       = apoIK,
                        Aponame                     = apoIKPeriode.ApoName,
                        JJMM                        = jjmm,
                        Rezeptanzahl                = -1,
                        ExpectedAnzahlRezepte       = -1,
                        CreateJobWorkstationname    = Environment.MachineName,
                        SaveJobWorkstationname      = "",
                        ApokompassUser              = Konfiguration.getBenutzer().BenutzerName,
                        Pfad                        = GlobalKonfiguration.pathOfERezeptDatensicherung,
                        IsZipped                    = GlobalKonfiguration.isZippedERezeptDatensicherung,
                        CompletedDate               = Constants.DEFAULT_DATUM_01_01_1800,
                    };
                    job.Insert();
                }
            }
            catch (Exception ex)
            {
                string msg = $"Es ist ein Fehler beim Erstellen der TA7 Datensicherungsjobs für ApoIK: {apoIK} und JJMM: {jjmm} aufgetreten!";
                Log.getInstance().error("HistorieOfDatensicherung", msg, ex);
                // The caller gets a VerarbeitungsException carrying only the message, and the
                // original exception appears only in the log.
                throw new De.BradeFen.CommonLib.Exceptions.VerarbeitungsException(msg);
            }
        }


        #endregion


        #region Get TA7 Jobs

        /// <summary>
        /// Same as GetIncompleteHistorieOfDatensicherung but with 9 in place of 8. Jobs marked by
        /// UpdateJobAbweichungERezeptanzahl are included and those marked by
        /// UpdateJobSendCompletedToRZ are not.
        /// </summary>
        public static List<TA7Job> GetIncompleteOfDatensicherungInklAbweichendeRezeptanzahl()
        {
            return GetAlleHistorieOfDatensicherung(" WHERE JobStatusId IN (1, 2, 4, 5, 9) ");
        }


        public static List<TA7Job> GetIncompleteHistorieOfDatensicherung()
        {
            return GetAlleHistorieOfDatensicherung(" WHERE JobStatusId IN (1, 2, 4, 5, 8) ");
        }


        /// <summary>
        /// 3, 6 and 7 are the values UpdateJobCompleted, UpdateJobKeineDatenVorhanden and
        /// DeleteById write.
        /// </summary>
        public static List<TA7Job> GetCompletedHistorieOfDatensicherung()
        {
            return GetAlleHistorieOfDatensicherung(" WHERE JobStatusId IN (3, 6, 7) ");
        }


        /// <summary>
        /// An empty condition loads every row, ordered by Id.
        /// </summary>
        public static List<TA7Job> GetAlleHistorieOfDatensicherung()
        {
            return GetAlleHistorieOfDatensicherung("");
        }


        public static TA7Job GetJobById(long id)
        {
            // The condition is built from a long, so only a number reaches the SQL text. The
            // result is null when no row has that Id, otherwise the single matching row.
            List<TA7Job> ta7Jobs = GetAlleHistorieOfDatensicherung(" WHERE Id = " + id.ToString());
            if (ta7Jobs == null || ta7Jobs.Count == 0) { return null; }
            return ta7Jobs[0];
        }


        /// <summary>
        /// Shared loader for all Get lists. whereBedigung is inserted unchanged between the table
        /// name and ORDER BY Id, so it must be empty or a complete WHERE clause. Returns an empty
        /// list when nothing matches, never null.
        /// </summary>
        private static List<TA7Job> GetAlleHistorieOfDatensicherung(string whereBedigung)
        {
            List<TA7Job> list = new List<TA7Job>();
            SqlConnection sqlcon = null;
            SqlCommand sqlcmd = null;
            SqlDataReader dr = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcmd = sqlcon.CreateCommand();
                sqlcon.Open();
                sqlcmd.CommandText = @"SELECT * FROM HistorieOfDatensicherung " + whereBedigung + " ORDER BY Id ASC" ;
                sqlcmd.Prepare();

                dr = sqlcmd.ExecuteReader();

                // Ordinals are resolved once before the loop. A missing column makes GetOrdinal
                // throw before any row is read.
                int OrdId                     = dr.GetOrdinal("Id");
                int OrdGuid                   = dr.GetOrdinal("Guid");
                int OrdJobStatusId            = dr.GetOrdinal("JobStatusId");
                int OrdCurrentPage            = dr.GetOrdinal("CurrentPage");
                int OrdWarteschlangenPosition = dr.GetOrdinal("WarteschlangenPosition");
                int OrdJJMM                   = dr.GetOrdinal("JJMM");
                int OrdApoIK                  = dr.GetOrdinal("ApoIK");
                int OrdAponame                = dr.GetOrdinal("Aponame");
                int OrdCreateJobWorkstationname = dr.GetOrdinal("CreateJobWorkstationname");
                int OrdSaveJobWorkstationname = dr.GetOrdinal("SaveJobWorkstationname");
                int OrdApokompassUser         = dr.GetOrdinal("ApokompassUser");
                int OrdPfad                   = dr.GetOrdinal("Pfad");
                int OrdRezeptanzahl           = dr.GetOrdinal("Rezeptanzahl");
                int OrdExpectedAnzahlRezepte  = dr.GetOrdinal("ExpectedAnzahlRezepte");
                int OrdIsZipped               = dr.GetOrdinal("IsZipped");
                int OrdCompletedDate          = dr.GetOrdinal("CompletedDate");
                int OrdLastModifyDate         = dr.GetOrdinal("LastModifyDate");
                int OrdCreateDate             = dr.GetOrdinal("CreateDate");

                while (dr.Read())
                {
                    TA7Job ta7job = new TA7Job();
                    // The typed getters need non-NULL values in every column. A NULL anywhere
                    // throws, and through the catch the whole load fails rather than skipping that
                    // row.
                    ta7job.Id                          = dr.GetInt64 (OrdId);
                    ta7job.Guid                        = dr.GetString(OrdGuid);
                    ta7job.JobStatusId                 = dr.GetInt32 (OrdJobStatusId);
                    ta7job.CurrentPage                 = dr.GetInt32 (OrdCurrentPage);
                    ta7job.WarteschlangenPosition      = dr.GetInt32 (OrdWarteschlangenPosition);
                    ta7job.JJMM                        = dr.GetInt32 (OrdJJMM);
                    ta7job.ApoIK                       = dr.GetInt32 (OrdApoIK);
                    ta7job.Aponame                     = dr.GetString(OrdAponame);
                    ta7job.CreateJobWorkstationname    = dr.GetString(OrdCreateJobWorkstationname);
                    ta7job.SaveJobWorkstationname      = dr.GetString(OrdSaveJobWorkstationname);
                    ta7job.ApokompassUser              = dr.GetString(OrdApokompassUser);
                    ta7job.Pfad                        = dr.GetString(OrdPfad);
                    ta7job.Rezeptanzahl                = dr.GetInt32 (OrdRezeptanzahl);
                    ta7job.ExpectedAnzahlRezepte       = dr.GetInt32 (OrdExpectedAnzahlRezepte);
                    ta7job.IsZipped                    = dr.GetBoolean(OrdIsZipped);
                    ta7job.CompletedDate               = dr.GetDateTime(OrdCompletedDate);
                    ta7job.LastModifyDate              = dr.GetDateTime(OrdLastModifyDate);
                    ta7job.CreateDate                  = dr.GetDateTime(OrdCreateDate);
                    list.Add(ta7job);
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", $"Exception bei Methode: GetAlleHistorieOfDatensicherung():\n\n", ex);
                throw;
            }
            finally
            {
                // The reader is closed before the connection it reads from.
                dr?.Close();
                dr?.Dispose();
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Counts every row regardless of status, and returns 0 if the reader gives no row.
        /// </summary>
        public static int GetAnzahlHistorieOfDatensicherungEintraege()
        {
            SqlConnection sqlcon = null;
            SqlCommand sqlcmd = null;
            SqlDataReader dr = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcmd = sqlcon.CreateCommand();
                sqlcon.Open();
                sqlcmd.CommandText = $@"SELECT count(*) AS Anzahl FROM HistorieOfDatensicherung";
                sqlcmd.Prepare();

                dr = sqlcmd.ExecuteReader();
                int anz = 0;
                if (dr.Read()) { anz = Tools.getIntField(dr, "Anzahl"); }
                return anz;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", $"Exception bei Methode: GetAnzahlHistorieOfDatensicherungEintraege():\n\n", ex);
                throw;
            }
            finally
            {
                dr?.Close();
                dr?.Dispose();
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Returns each distinct ApoIK and Aponame pair from rows with status 4, 3, 6 or 7, sorted
        /// by name. One ApoIK appears twice if it was stored under two different names, for example
        /// after Update changed Aponame.
        /// </summary>
        public static List<ApoId> GetListOfDistinctApothekenFromHistoryWhereJobStatusCompleted()
        {
            List<ApoId> list = new List<ApoId>();
            SqlConnection sqlcon = null;
            SqlCommand sqlcmd = null;
            SqlDataReader dr = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcmd = sqlcon.CreateCommand();
                sqlcon.Open();
                sqlcmd.CommandText = @"SELECT DISTINCT ApoIK, Aponame FROM HistorieOfDatensicherung WHERE JobStatusId IN (4, 3, 6, 7) ORDER BY Aponame ASC";
                sqlcmd.Prepare();

                dr = sqlcmd.ExecuteReader();

                int OrdApoIK = dr.GetOrdinal("ApoIK");
                int OrdAponame = dr.GetOrdinal("Aponame");

                while (dr.Read())
                {
                    ApoId apoId = new ApoId(dr.GetInt32(OrdApoIK), dr.GetString(OrdAponame));
                    list.Add(apoId);
                }

                return list;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", $"Exception bei Methode: GetListOfDistinctApothekenFromHistory():\n\n", ex);
                throw;
            }
            finally
            {
                dr?.Close();
                dr?.Dispose();
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Looks at rows of the given pharmacy and period with status 1, 2, 4 or 5. Status 8 and 9
        /// are not in this set. It stops at the first row whose Pfad matches the configured backup
        /// path.
        /// </summary>
        public static bool IsIncompleteJobExistingWithSameStorePathFor(int apoIK, short jjmm)
        {
            SqlConnection sqlcon = null;
            SqlCommand sqlcmd = null;
            SqlDataReader dr = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcmd = sqlcon.CreateCommand();
                sqlcon.Open();
                sqlcmd.CommandText = @"SELECT Pfad FROM HistorieOfDatensicherung WHERE ApoIK = @apoIK AND JJMM = @jjmm AND JobStatusId IN (1, 2, 4, 5) ORDER BY JJMM DESC, ApoIK ASC";

                sqlcmd.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlcmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                // The short jjmm is widened to the Int parameter. Together with ApoIK it narrows
                // the rows before paths are compared.
                sqlcmd.Parameters["@JJMM"].Value = jjmm;
                sqlcmd.Parameters["@ApoIK"].Value = apoIK;

                sqlcmd.Prepare();

                dr = sqlcmd.ExecuteReader();

                int OrdPfad = dr.GetOrdinal("Pfad");

                while (dr.Read())
                {
                    string pfad = dr.GetString(OrdPfad);
                    // String.Equals compares ordinally and case-sensitively, so a stored path that
                    // differs from pathOfERezeptDatensicherung only in letter case counts as
                    // different and gives false.
                    if (pfad.Equals(GlobalKonfiguration.pathOfERezeptDatensicherung)) 
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", $"Exception bei Methode: IsIncompleteJobExistingWithSameStorePathFor():\n\n", ex);
                throw;
            }
            finally
            {
                dr?.Close();
                dr?.Dispose();
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        /// <summary>
        /// Marks the row instead of removing it: it sets status 7 and returns the affected row
        /// count, 0 for an unknown id. LastModifyDate is left as it was. Afterwards Update() no
        /// longer touches the row, and GetCompletedHistorieOfDatensicherung lists it.
        /// </summary>
        public static int DeleteById(long id)
        {
            SqlConnection sqlcon = null;
            SqlCommand sqlcmd = null;
            try
            {
                sqlcon = DBWork.getConnectionForCatalogEREZEPT();
                sqlcmd = sqlcon.CreateCommand();
                sqlcon.Open();
                sqlcmd.CommandText = @"Update HistorieOfDatensicherung SET JobStatusId = 7 WHERE Id = @id";

                sqlcmd.Parameters.Add("@id", SqlDbType.BigInt);
                sqlcmd.Parameters["@id"].Value = id;

                sqlcmd.Prepare();
                return sqlcmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HistorieOfDatensicherung", $"Exception bei Methode: DeleteById()", ex);
                throw;
            }
            finally
            {
                sqlcon?.Close();
                sqlcon?.Dispose();
            }
        }


        #endregion


        #region Set TA7 Job STATUS und einige weitere Felder

        /// <summary>
        /// Records one saved page from result. It sets status 2, takes the page and queue position
        /// from result, and stamps this machine as the saving workstation.
        /// </summary>
        public int UpdateCurrentPageErfolgreichGespeichert(TA7Result result)
        {
            CurrentPage = result.CurrentPage;
            SaveJobWorkstationname = Environment.MachineName;
            JobStatusId = 2;
            // The sum is built in memory before Update(), so the object must hold the current
            // stored count. Example: with Rezeptanzahl 0, pages of 25 and 10 DTOs give 25, then
            // 35.
            Rezeptanzahl += result.ListOfTA7ExportDTOs.Count;
            WarteschlangenPosition = result.Warteschlangenposition;
            return Update();
        }


        /// <summary>
        /// Sets status 1 and the expected number. A positive number also resets Rezeptanzahl to 0
        /// so page sums start fresh, while 0 or less leaves Rezeptanzahl unchanged.
        /// </summary>
        public int UpdateJobExpectedAnzahlERezepte(int expectedAnzahlRezepte)
        {
            SaveJobWorkstationname = Environment.MachineName;
            JobStatusId = 1;
            ExpectedAnzahlRezepte = expectedAnzahlRezepte;
            if (expectedAnzahlRezepte > 0) { Rezeptanzahl = 0; }
            return Update();
        }


        /// <summary>
        /// Status 3 with CompletedDate set to the local time DateTime.Now. This is the only helper
        /// that changes CompletedDate.
        /// </summary>
        public int UpdateJobCompleted()
        {
            SaveJobWorkstationname = Environment.MachineName;
            JobStatusId = 3;
            CompletedDate   = DateTime.Now;
            return Update();
        }


        /// <summary>
        /// GetIncompleteOfDatensicherungInklAbweichendeRezeptanzahl picks up status 9, while
        /// IsIncompleteDatensicherungenExisting ignores it.
        /// </summary>
        public int UpdateJobAbweichungERezeptanzahl()
        {
            SaveJobWorkstationname = Environment.MachineName;
            JobStatusId = 9;
            return Update();
        }


        /// <summary>
        /// Status 6 is listed by GetCompletedHistorieOfDatensicherung and by the distinct-pharmacy
        /// query.
        /// </summary>
        public int UpdateJobKeineDatenVorhanden()
        {
            SaveJobWorkstationname = Environment.MachineName;
            JobStatusId = 6;
            return Update();
        }


        /// <summary>
        /// Die Daten wurden zum RZ gesendet.
        /// </summary>
        /// <returns></returns>
        public int UpdateJobSendCompletedToRZ()
        {
            // Status 8 belongs to the incomplete set of IsIncompleteDatensicherungenExisting and
            // GetIncompleteHistorieOfDatensicherung.
            SaveJobWorkstationname = Environment.MachineName;
            JobStatusId = 8;
            return Update();
        }


        /// <summary>
        /// Status 4 appears in every incomplete set and also in the distinct-pharmacy list.
        /// </summary>
        public int UpdateJobBackendError()
        {
            JobStatusId = 4;
            SaveJobWorkstationname = Environment.MachineName;
            return Update();
        }


        /// <summary>
        /// Returns the job to status 1 with a new queue position. Unlike the other helpers it
        /// leaves SaveJobWorkstationname unchanged.
        /// </summary>
        public int UpdateJobWarteschlangenposition(int warteschlangenposition)
        {
            JobStatusId = 1;
            WarteschlangenPosition = warteschlangenposition;
            return Update();
        }


        /// <summary>
        /// Status 5 is part of every incomplete set.
        /// </summary>
        public int UpdateJobClientError()
        {
            JobStatusId = 5;
            SaveJobWorkstationname = Environment.MachineName;
            return Update();
        }


        /// <summary>
        /// Sets status 2 like a saved page but leaves CurrentPage, Rezeptanzahl and the queue
        /// position as they are.
        /// </summary>
        public int UpdateDownloading()
        {
            JobStatusId = 2;
            SaveJobWorkstationname = Environment.MachineName;
            return Update();
        }

        #endregion


        #region  Equals und HashCode überschreiben
        /// <summary>
        /// Two jobs are equal when their Id values match, whatever the other fields hold. Objects
        /// still holding Id -1 therefore all compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var job = obj as TA7Job;
            return job != null &&
                   Id == job.Id;
        }

        public override int GetHashCode()
        {
            // The hash depends only on Id, matching Equals, so equal jobs land in the same bucket
            // in sets and dictionaries.
            return 2108858624 + Id.GetHashCode();
        }
        #endregion
    }
}
