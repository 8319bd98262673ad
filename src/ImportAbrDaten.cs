/*
 * Parses a CSV byte buffer of period data for one apoIK into ImportAbrDatensatz objects and writes
 * them into the ImportAbr table of that year's APO catalog; for period 202403 this is APO2024. The
 * constructor parses every line up front, so a malformed line fails before any database work
 * starts. insertIntoDB then makes sure the catalog and table exist, removes earlier rows for the
 * same apoIK and month, and inserts the new rows in batches of 1000 statements. Static helpers
 * delete one month or a whole year for an apoIK, or check whether a year's table is empty.
 */
using de.bradefen.commonlib.Properties;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
    public class ImportAbrDaten
    {
        /// <summary>
        /// Separates the concatenated INSERT statements within one batch.
        /// </summary>
        private const String NEWLINE = "\n";
        public const String TABLENAME = "ImportAbr";

        private readonly int apoIK;
        /// <summary>
        /// Year and month as six digits, for example 202403. Every catalog and period value below
        /// is derived from it.
        /// </summary>
        private readonly int jjjjmm;
        private readonly List<ImportAbrDatensatz> importAbrDatensatze = new List<ImportAbrDatensatz>();

        public ImportAbrDaten(int apoIK, int jjjjmm, byte[] csvByteData)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;

            char[] charNewLine = new char[] { '\n' };
            // Int32.MaxValue sets no limit on the number of pieces. On CRLF input each line keeps
            // its trailing '\r' until the Trim below removes it.
            String[] csvDataZeilen = Encoding.UTF8.GetString(csvByteData).Split(charNewLine, Int32.MaxValue);

            int datenCounter = 0;
            foreach (String csvDataZeile in csvDataZeilen)
            {
                String s = csvDataZeile.Trim();
                // Blank lines and lines starting with '#' are skipped. Every other line must
                // parse, or its exception aborts the whole constructor.
                if (!s.StartsWith("#") && !s.Equals(""))
                {
                    datenCounter++;
                    ImportAbrDatensatz datensatz = new ImportAbrDatensatz(s, jjjjmm);
                    importAbrDatensatze.Add(datensatz);
                }
            }
        }

        public int getApoIK()
        {
            return apoIK;
        }

        public int getJJJJ()
        {
            // Example: 202403 / 100 = 2024.
            return jjjjmm / 100;
        }

        public int getJJMM()
        {
            // Example: 202403 - 200000 = 2403. This gives the two-digit-year form only for years
            // 2000 to 2099.
            return jjjjmm - 200000;
        }

        public int getJJJJMM()
        {
            return jjjjmm;
        }

        public String getCatalogName()
        {
            return "APO" + getJJJJ().ToString();
        }

        public String getTabellenName()
        {
            return TABLENAME;
        }

        public String getCatalogTabellenName()
        {
            return getCatalogName() + "..ImportAbr";
        }

        public int getAnzahlDatensaetze()
        {
            return importAbrDatensatze.Count;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by the caller also change what
        /// insertIntoDB writes.
        /// </summary>
        public List<ImportAbrDatensatz> getImportAbrDatensaetzeAsList()
        {
            return importAbrDatensatze;
        }

        public void deleteFromDB()
        {
            ImportAbrDaten.DeleteFromDB(apoIK, getJJMM());
        }

        public static bool isEmpty(int jjjj)
        {
            // No catch block, so errors reach the caller without being logged. The ImportAbr table
            // must exist in that catalog, otherwise the query fails.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPO(jjjj);
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM  ImportAbr";
                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar()) < 1;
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

        public static void DeleteFromDB(int apoIK, int jjmm)
        {
            // Reverses getJJMM: (2403 + 200000) / 100 = 2024, the year of the catalog to open.
            int jjjj = (jjmm + 200000) / 100;
            // A missing year catalog means there is nothing to delete, so the method returns
            // quietly.
            if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj.ToString()))
            {
                return;
            }

            SqlConnection conn = null;
            Log.getInstance().debug("ImportAbrDaten", "Lösche ImportAbr von ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "'");

            try
            {
                conn = DBWork.getConnectionForCatalogAPO(jjjj);
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                // The sysobjects check (type 'U' is a user table) turns a missing table into a
                // no-op instead of an error.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ImportAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM ImportAbr WHERE AbrechnungsApothekenIK = @abrechnungsApothekenIK AND JJMM = @jjmm";
                cmd.Parameters.Add("@abrechnungsApothekenIK", SqlDbType.Int);
                // SmallInt holds up to 32767, so every JJMM value up to 9912 fits.
                cmd.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmd.Parameters["@abrechnungsApothekenIK"].Value = apoIK;
                cmd.Parameters["@jjmm"].Value = jjmm;

                cmd.Prepare();
                int retVal = cmd.ExecuteNonQuery();

                Log.getInstance().debug("ImportAbrDaten", "Es wurden '" + retVal + "' Datensätze für AbrechnungsApothekenIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "' erfolgreich gelöscht!");
            }
            catch (Exception e)
            {
                Log.getInstance().error("ImportAbrDaten", "Exception bei Methode: DeleteFromDB():\n\n" + e.ToString());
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

        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        {
            // Deletes every ImportAbr row of this apoIK in the year catalog, for all months. A
            // missing catalog or table is skipped just as in DeleteFromDB.
            if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj.ToString()))
            {
                return;
            }

            SqlConnection conn = null;
            Log.getInstance().debug("ImportAbrDaten", "Lösche ImportAbr von ApoIK: '" + apoIK + "' für Jahr: '" + jjjj + "'");

            try
            {

                conn = DBWork.getConnectionForCatalogAPO(jjjj);
                conn.Open();

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ImportAbr' AND type = 'U')";
                cmd.CommandText += "   DELETE FROM ImportAbr WHERE AbrechnungsApothekenIK = @abrechnungsApothekenIK";
                cmd.Parameters.Add("@abrechnungsApothekenIK", SqlDbType.Int);
                cmd.Parameters["@abrechnungsApothekenIK"].Value = apoIK;

                cmd.Prepare();
                int retVal = cmd.ExecuteNonQuery();

                Log.getInstance().debug("ImportAbrDaten", "Es wurden '" + retVal + "' Datensätze für AbrechnungsApothekenIK: '" + apoIK + "' für Jahr: '" + jjjj + "' erfolgreich gelöscht!");
            }
            catch (Exception e)
            {
                Log.getInstance().error("ImportAbrDaten", "Exception bei Methode: DeleteJahrFromDB():\n\n" + e.ToString());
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

        public void insertIntoDB()
        {
            // The order matters: the catalog must exist before the table check, and the table must
            // exist before the inserts.
            if (!DBWork.isDatabaseCatalogExisting(getCatalogName()))
            {
                DBWork.CreateDatabase(getCatalogName(), GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(getCatalogName()));
            }

            // An existing table only loses this apoIK's rows for this month, so a repeated import
            // replaces them. A new table has nothing to delete.
            if (DBWork.isTableExistingInCatalog(ImportAbrDaten.TABLENAME, getCatalogName()))
            {
                deleteFromDB();
            }
            else
            {
                createTable();
            }

            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(getCatalogName());
                conn.Open();
                cmd = conn.CreateCommand();

                Log.getInstance().info(this, "ImportAbrDatensätze INSERT für ApoIK: " + apoIK + " im Zeitraum: " + getJJJJMM().ToString());

                int anzahlGeladen = 0;
                int anzahlEingefuegt = 0;
                int counter = 0;
                int rows = 0;
                // The statements are sent in batches of 1000. Example: 2500 records run as batches
                // of 1000, 1000 and 500. No transaction spans the batches, so rows from batches
                // already sent stay in the table if a later batch fails.
                foreach (ImportAbrDatensatz datensatz in getImportAbrDatensaetzeAsList())
                {
                    anzahlGeladen++;
                    counter++;
                    // The values are written into the SQL text as integer literals. The batch
                    // therefore has no parameters.
                    cmd.CommandText += datensatz.getSQLInsertStatement() + ImportAbrDaten.NEWLINE;
                    if (counter % 1000 == 0)
                    {
                        cmd.Prepare();
                        Log.getInstance().info(this, "Versuche " + counter + " ImportAbrDatensätze einzufügen ...");
                        rows = cmd.ExecuteNonQuery();
                        anzahlEingefuegt += rows;
                        Log.getInstance().info(this, rows + " ImportAbrDatensätze eingefügt.");
                        counter = 0;
                        rows = 0;
                        // Clears the text so the next batch starts empty.
                        cmd.CommandText = "";
                    }
                }
                // Sends the remainder smaller than 1000. With zero records nothing is executed,
                // but the earlier delete of the month's rows has already happened.
                if (counter > 0)
                {
                    cmd.Prepare();
                    Log.getInstance().info(this, "Versuche " + counter + " ImportAbrDatensätze einzufügen ...");
                    rows = cmd.ExecuteNonQuery();
                    anzahlEingefuegt += rows;
                    Log.getInstance().info(this, "Anzahl ImportAbrDatensätze eingefügt: " + rows);
                    counter = 0;
                }
                Log.getInstance().info(this, "Insgesamt " + anzahlEingefuegt + " von " + anzahlGeladen + " ImportAbrDatensätze eingefügt.");
            }
            catch (Exception e)
            {
                // Appends the text of the batch that failed, which shows which records were being
                // sent.
                Log.getInstance().error(this, "Exception bei Methode: insertIntoDB():\n\n" + e.ToString() + "\n\n" + (cmd != null ? cmd.CommandText : ""));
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

        private void createTable()
        {
            try
            {
                Log.getInstance().info(this, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
                // The table definition comes from the CREATE script in the resources. It is run
                // against the year catalog, and any failure is logged and rethrown.
                DBWork.executeSQLScript(getCreateTableScript(), getCatalogName());
                Log.getInstance().info(this, getCatalogTabellenName() + " erfolgreich erzeugt!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception beim Erzeugen der neue Tabelle " + getCatalogTabellenName() + "\n\n" + e.ToString());
                throw;
            }
        }

        private String getCreateTableScript()
        {
            return Resources.ImportAbr_CREATE;
        }

    }
}
