/*
 * Parses UTF-8 CSV bytes into Positionsdatensatz objects for one pharmacy key and month. It
 * enriches each record with a flag looked up through the given Arzneimitteldaten and Rezeptdaten.
 * The database methods target a per-year catalog named APO plus the four-digit year and its
 * Positionsdaten table. insertIntoDB creates the catalog or table when missing, removes the
 * month's existing rows for the pharmacy, then sends the records as batched insert statements. The
 * static delete methods work by key alone and return quietly when the catalog or table does not
 * exist.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Stellt Monats-Positionsdaten dar
    /// </summary>
    public class Positionsdaten
    {
        #region Constants
        private const string NEWLINE = "\n";
        public const string TABLENAME = "Positionsdaten";
        #endregion Constants

        #region Fields
        private readonly int apoIK;
        private readonly int jjjjmm;
        /// <summary>
        /// Filled only by the constructor, in file order. getPositionsdatensaetzeArrayList returns
        /// this same list, so changes made by callers affect later inserts.
        /// </summary>
        private ArrayList positionsdatensaetzeAL = new ArrayList();
        #endregion Fields

        #region Constructors
        /**
		 *  Einleser der CSV-Datei
		 *  @param apoIK
		 *  @param jjjjmm
		 *  @param csvByteData das Byte[]-Array mit den einzulesenen Positionsdaten
		 **/
        public Positionsdaten(int apoIK, int jjjjmm, byte[] csvByteData, Arzneimitteldaten arzneimitteldaten, Rezeptdaten rezeptdaten)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;

            // String-Array mit allen Positionsdaten-Datensätzen
            string[] zeilen = System.Text.Encoding.UTF8.GetString(csvByteData).Split(new char[] { '\n' }, int.MaxValue);

            // Each remaining line becomes one Positionsdatensatz. Its IsPackungsStatistikRelevant
            // is copied from the Arzneimitteldatensatz found by its PZN and by the Abgabedatum of
            // the Rezeptdatensatz with its PIC.
            for (int i = 0; i < zeilen.Length; i++)
            {
                // Trim also strips the carriage return left when CRLF text is split on '\n', so
                // Windows line endings parse like Unix ones.
                string record = zeilen[i].Trim();
            
                if (record.Trim().Length == 0) continue;
                // Lines starting with '#' are treated as comments and produce no record.
                if (record.StartsWith("#")) continue;

                // Positionsdaten-Datensatz erzeugen
                Positionsdatensatz positionsdatensatz = new Positionsdatensatz(record, jjjjmm, apoIK);

                // Arzneimitteldatensatz holen
                Arzneimitteldatensatz arzneimitteldatensatz = arzneimitteldaten.getArzneimitteldatensatzForPZNandAbgabedatum(positionsdatensatz.PZN, rezeptdaten.getRezeptdatensatzForPIC(positionsdatensatz.PIC).Abgabedatum);
                // Arzneimitteldatensatz in den aktuellen Positionsdatensatz übernehmen
                positionsdatensatz.IsPackungsStatistikRelevant = arzneimitteldatensatz.IsPackungsStatistikRelevant;

                // Datensatz an ArrayList anfügen
                positionsdatensaetzeAL.Add(positionsdatensatz);
            }
        }
        #endregion Constructors

        #region Methods
        public int getApoIK()
        {
            return apoIK;
        }

        public int getJJJJ()
        {
            return jjjjmm / 100;
        }

        /// <summary>
        /// Gives the two-digit year followed by the month, for years 2000 to 2099 only: 202403 −
        /// 200000 = 2403. DeleteFromDB adds 200000 back to find the year catalog.
        /// </summary>
        public int getJJMM()
        {
            return jjjjmm - 200000;
        }

        public int getJJJJMM()
        {
            return jjjjmm;
        }

        public string getCatalogName()
        {
            return "APO" + getJJJJ();
        }

        public string getTabellenName()
        {
            return TABLENAME;
        }

        /// <summary>
        /// The two dots give the SQL Server form catalog..table, which uses the default schema, for
        /// example APO2024..Positionsdaten. In this class it appears only in log messages.
        /// </summary>
        public string getCatalogTabellenName()
        {
            return getCatalogName() + "." + "." + "Positionsdaten";
        }

        public int getAnzahlDatensaetze()
        {
            return positionsdatensaetzeAL.Count;
        }

        public ArrayList getPositionsdatensaetzeArrayList()
        {
            return positionsdatensaetzeAL;
        }

        /// <summary>
        /// Scans the whole list and returns a new list, empty when nothing matches. It compares
        /// each record's own JJMM, not this instance's month.
        /// </summary>
        public ArrayList getPositionsdatenForPICinJJMM(long pic, int jjmm)
        {
            ArrayList rval = new ArrayList();
            foreach (Positionsdatensatz positionsdatensatz in positionsdatensaetzeAL)
            {
                if (positionsdatensatz.JJMM == jjmm && positionsdatensatz.PIC == pic)
                {
                    rval.Add(positionsdatensatz);
                }
            }
            return rval;
        }
        #endregion Methods

        #region Database Methods
        public void deleteFromDB()
        {
            Positionsdaten.DeleteFromDB(apoIK, getJJMM());
        }

        /// <summary>
        /// Rebuilds the year from the two-digit form: (2403 + 200000) / 100 = 2024, so the catalog
        /// is APO2024. A missing catalog or table makes the call a no-op; database errors are
        /// logged and rethrown.
        /// </summary>
        public static void DeleteFromDB(int apoIK, int jjmm)
        {
            int iJJJJ = (jjmm + 200000) / 100;

            if (!DBWork.isDatabaseCatalogExisting("APO" + iJJJJ))
                return;

            SqlConnection conn = null;

            Log.getInstance().debug(TABLENAME, "Lösche Positionsdaten von ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "'");

            try
            {
                conn = DBWork.getConnectionForCatalogAPO(iJJJJ);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'Positionsdaten' AND type = 'U')\n";
                cmd.CommandText += "DELETE FROM Positionsdaten WHERE ApoIK = @apoIK AND JJMM = @jjmm";

                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                // JJMM fits SmallInt, since its largest value, 9912, is below the 32767 limit.
                cmd.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Prepare();
                int n = cmd.ExecuteNonQuery();
                Log.getInstance().debug(TABLENAME, "Es wurden '" + n + "' Datensätze für ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "' erfolgreich gelöscht!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: deleteFromDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// No month filter is needed because each year has its own catalog. Deleting by ApoIK in
        /// APO plus jjjj removes every month of that year for the pharmacy.
        /// </summary>
        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        {
            if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj))
                return;

            SqlConnection conn = null;

            Log.getInstance().debug(TABLENAME, "Lösche Positionsdaten von ApoIK: '" + apoIK + "' für Jahr: '" + jjjj + "'");

            try
            {
                conn = DBWork.getConnectionForCatalogAPO(jjjj);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'Positionsdaten' AND type = 'U')\n";
                cmd.CommandText += "DELETE FROM Positionsdaten WHERE ApoIK = @apoIK";

                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                int n = cmd.ExecuteNonQuery();
                Log.getInstance().debug(TABLENAME, "Es wurden '" + n + "' Datensätze für ApoIK: '" + apoIK + "' für Jahr: '" + jjjj + "' erfolgreich gelöscht!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: DeleteJahrFromDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                    conn = null;
                }
            }
        }

        /// <summary>
        /// Replaces this month's rows for the pharmacy. It creates the year catalog if absent, then
        /// either deletes the existing rows for ApoIK and JJMM or creates the table, and only then
        /// inserts. The delete runs and finishes on its own connection before any insert is sent.
        /// </summary>
        public void insertIntoDB()
        {
            if (!DBWork.isDatabaseCatalogExisting(getCatalogName()))
            {
                // Datenbank erstellen
                DBWork.CreateDatabase(getCatalogName(), GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(getCatalogName()));
            }

            if (DBWork.isTableExistingInCatalog(TABLENAME, getCatalogName()))
            {
                deleteFromDB();
            }
            else
            {
                createTable();
            }
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(getCatalogName());
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                Log.getInstance().info(this, "Positionsdatensätze INSERT für ApoIK: " + apoIK + " im Zeitraum: " + getJJJJMM());
                int icounter = 0;
                int inserted = 0;
                int batch = 0;
                int insertedInBatch = 0;

                // Insert statements are concatenated into one command text and sent every 1000
                // records. insertedInBatch is the row count the server reports for the whole batch.
                foreach (Positionsdatensatz positionsdatensatz in getPositionsdatensaetzeArrayList())
                {
                    icounter++;
                    batch++;
                    // A new SqlCommand starts with an empty CommandText, so the first append
                    // begins the batch and each record adds one statement.
                    cmd.CommandText += positionsdatensatz.getSQLInsertStatement();
                    // Ausführen nach 1000 Datensätzen
                    if (batch % 1000 == 0)
                    {
                        cmd.Prepare();
                        Log.getInstance().info(this, "Versuche " + batch + " Positionsdatensätze einzufügen ...");
                        // ExecuteNonQuery returns the rows affected by all statements in the text
                        // together.
                        insertedInBatch = cmd.ExecuteNonQuery();
                        inserted += insertedInBatch;
                        Log.getInstance().info(this, insertedInBatch + " Positionsdatensätze eingefügt");
                        batch = 0;
                        insertedInBatch = 0;
                        cmd.CommandText = "";
                    }
                }
                // Sends the remainder. For 2500 records, two full batches of 1000 go out inside
                // the loop and the last 500 go here. With no records, batch stays 0, nothing is
                // executed, and the summary logs 0 of 0.
                if (batch > 0)
                {
                    cmd.Prepare();
                    Log.getInstance().info(this, "Versuche " + batch + " Positionsdatensätze einzufügen ...");
                    insertedInBatch = cmd.ExecuteNonQuery();
                    inserted += insertedInBatch;
                    Log.getInstance().info(this, "Anzahl Positionsdatensätze eingefügt: " + insertedInBatch);
                    batch = 0;
                }
                Log.getInstance().info(this, "Insgesamt " + inserted + " von " + icounter + " Positionsdatensätze eingefügt.");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: insertIntoDB():\n\n" + ex.ToString());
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
        /// Runs the CREATE script against the year catalog. Errors are logged and rethrown, so
        /// insertIntoDB stops before inserting.
        /// </summary>
        private void createTable()
        {
            try
            {
                Log.getInstance().info(this, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                DBWork.executeSQLScript(getCreateTableScript(), getCatalogName());
                Log.getInstance().info(this, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception beim Erzeugen der neue Tabelle " + getCatalogTabellenName() + "\n\n" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// The script text is a compiled-in resource string, so changing the table layout means
        /// changing that resource.
        /// </summary>
        private string getCreateTableScript()
        {
            // Hole CREATE Table-Scriptdatei aus den ResourceFiles
            return de.bradefen.commonlib.Properties.Resources.Positionsdaten_CREATE;
        }
        #endregion Database Methods

    }
}
