/*
 * Reads one month's prescription CSV into records keyed by PIC, and maintains the Rezeptdaten
 * table and the rezeptsatz_view in the APOjjjj catalogs. The constructor decodes the bytes as
 * UTF-8 and turns each data line into a Rezeptdatensatz. It stores these in a dictionary that
 * getRezeptdatensatzForPIC searches. The static database methods each open their own SqlConnection
 * and close it in finally, so no state is shared between calls. The deletes run only when their
 * catalog and table exist, and the view script drops an existing view before creating it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Stellt Monats-Rezeptdaten dar
    /// </summary>
    public class Rezeptdaten
    {
        #region Constants
        private const string NEWLINE = "\n";
        public const string TABLENAME = "Rezeptdaten";
        /// <summary>
        /// Used both in the script's existence check and in its DROP and CREATE, so all three name
        /// the same view.
        /// </summary>
        public const string VIEWNAME = "rezeptsatz_view";
        #endregion Constants

        #region Fields
        private readonly int apoIK;
        private readonly int jjjjmm;
        /// <summary>
        /// Filled only by the constructor, so it never changes after construction.
        /// </summary>
        private Dictionary<long, Rezeptdatensatz> rezeptdatensaetzeDIC = new Dictionary<long, Rezeptdatensatz>();
        #endregion Fields

        #region Constructors
        /**
		 *  Einleser der CSV-Datei
		 *  @param apoIK
		 *  @param jjjjmm
		 *  @param csvByteData das Byte[]-Array mit den einzulesenen Rezeptdaten
		 **/
        public Rezeptdaten(int apoIK, int jjjjmm, byte[] csvByteData)
        {
            // apoIK and jjjjmm are not used for parsing; they only name the source in the
            // PicNotFoundException message.
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;

            // Same reading as Positionsdaten: split on '\n', Trim drops a trailing '\r', blank
            // lines and lines starting with '#' are skipped, every other line must parse.
            string[] zeilen = System.Text.Encoding.UTF8.GetString(csvByteData).Split(new char[] { '\n' }, int.MaxValue);

            foreach (string zeile in zeilen)
            {
                string record = zeile.Trim();

                if (record.Length == 0) continue;
                if (record.StartsWith("#")) continue;

                // A line with a column count other than 44 or 45 throws
                // UngueltigeRezeptdatenDateiException, and a non-numeric PIC, date or amount
                // throws from Convert; either one aborts the whole read and no Rezeptdaten object
                // is created.
                Rezeptdatensatz rezeptdatensatz = new Rezeptdatensatz(record);
                // The first record of a PIC is kept, as in OnlineRezeptdaten.
                if (!rezeptdatensaetzeDIC.ContainsKey(rezeptdatensatz.PIC))
                {
                    rezeptdatensaetzeDIC.Add(rezeptdatensatz.PIC, rezeptdatensatz);
                }
            }
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// An unknown PIC throws PicNotFoundException instead of returning null.
        /// </summary>
        public Rezeptdatensatz getRezeptdatensatzForPIC(long pic)
        {
            Rezeptdatensatz rezeptdatensatz;
            if (rezeptdatensaetzeDIC.TryGetValue(pic, out rezeptdatensatz))
            {
                return rezeptdatensatz;
            }
            // For example, PIC 123 missing from apoIK 456 in 202403 names all three values in the
            // message.
            throw new PicNotFoundException("Die Pic Nr. '" + pic.ToString() + "' konnte nicht in den Rezeptdaten von ApoIK: '" + apoIK + "' im Zeitraum: '" + jjjjmm + "' gefunden werden!");
        }
        #endregion Methods

        #region Database Methods
        /// <summary>
        /// Only the table Rezeptdaten is counted; a missing table raises an exception here.
        /// </summary>
        public static bool isEmpty(string catalogName)
        {
            // Opens a connection to catalogName for a single COUNT query; the finally closes and
            // disposes it even when the query throws.
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalog(catalogName);
                SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM " + TABLENAME;
                cmd.Prepare();
                // COUNT(*) comes back as an int, and a count below one, that is zero rows, means
                // empty.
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

        /// <summary>
        /// Deletes one month of rows for apoIK; jjmm is a two-digit year followed by the month, and
        /// the same value is matched against the SMALLINT column JJMM.
        /// </summary>
        public static void DeleteFromDB(int apoIK, int jjmm)
        {
            // Adding 200000 puts the century in front: for jjmm 2403, (2403 + 200000) / 100 =
            // 202403 / 100 = 2024, so the catalog is APO2024.
            int iJJJJ = (jjmm + 200000) / 100;

            // If that year's catalog does not exist, there is nothing to delete, so the method
            // returns without logging or error.
            if (!DBWork.isDatabaseCatalogExisting("APO" + iJJJJ))
                return;

            SqlConnection conn = null;

            Log.getInstance().debug(TABLENAME, "Lösche Rezeptdaten von ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "'");

            try
            {
                conn = DBWork.getConnectionForCatalogAPO(iJJJJ);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // The IF EXISTS runs the DELETE only when the user table Rezeptdaten exists in the
                // catalog, so a catalog without the table raises no error.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'Rezeptdaten' AND type = 'U')\n";
                cmd.CommandText += "DELETE FROM Rezeptdaten WHERE ApoIK = @apoIK AND JJMM = @jjmm";

                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters.Add("@jjmm", SqlDbType.SmallInt);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@jjmm"].Value = jjmm;
                cmd.Prepare();
                // n is the count that ExecuteNonQuery reports, and it is only written to the debug
                // log.
                int n = cmd.ExecuteNonQuery();
                Log.getInstance().debug(TABLENAME, "Es wurden '" + n + "' Datensätze für ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "' erfolgreich gelöscht!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception bei Methode: DeleteFromDB():\n\n" + ex.ToString());
                // A bare throw after logging passes the original exception and its stack trace on
                // to the caller.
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
        /// Removes every row of apoIK from APOjjjj with no JJMM condition, so all months in that
        /// catalog go at once; jjjj is already the four-digit year, so no century is added.
        /// </summary>
        public static void DeleteJahrFromDB(int apoIK, int jjjj)
        {
            if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj))
                return;

            SqlConnection conn = null;

            Log.getInstance().debug(TABLENAME, "Lösche Rezeptdaten von ApoIK: '" + apoIK + "' für Jahr: '" + jjjj + "'");

            try
            {
                conn = DBWork.getConnectionForCatalogAPO(jjjj);
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'Rezeptdaten' AND type = 'U')\n";
                cmd.CommandText += "DELETE FROM Rezeptdaten WHERE ApoIK = @apoIK";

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
        /// Erzeugt bzw. ersetzt den rezeptsatz_view in der Jahres-Datenbank <paramref name="catalogName"/>.
        /// AlterDB calls this again after each change of Rezeptdaten or Positionsdaten, so the
        /// view takes every column of Rezeptdaten (RZPT.*) and the positions beside them.
        /// </summary>
        public static void CreateViewRezeptsatz(string catalogName)
        {
            try
            {
                Log.getInstance().info(TABLENAME, "Erzeuge View " + catalogName + ".." + VIEWNAME + " ...");
                // The whole script, GO lines included, goes to DBWork.executeSQLScript in one
                // call.
                DBWork.executeSQLScript(getCreateViewScript(), catalogName);
                Log.getInstance().info(TABLENAME, catalogName + ".." + VIEWNAME + " erfolgreich erzeugt!");
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TABLENAME, "Exception beim Erzeugen des View " + catalogName + ".." + VIEWNAME + "\n\n" + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Prescriptions joined with their positions, the drug valid on the Abgabedatum and its ATC
        /// group, the same joins as the reports over APOjjjj..Rezeptdaten use.
        /// </summary>
        private static string getCreateViewScript()
        {
            // The GO after the DROP is needed because SQL Server requires CREATE VIEW to be the
            // first statement in its batch. The LEFT OUTER JOINs give a prescription with no
            // positions one row with NULL position columns, and a prescription with several
            // positions one row per position. The drug is matched by PZN with an inclusive BETWEEN
            // on Abgabedatum, so when no drug row is valid, Kurzname, ATCCode and BEZ1 are NULL.
            return
                "IF EXISTS (SELECT name FROM sysobjects WHERE name = '" + VIEWNAME + "' AND type = 'V')" + NEWLINE +
                "   DROP VIEW " + VIEWNAME + NEWLINE +
                "GO" + NEWLINE +
                "CREATE VIEW " + VIEWNAME + " AS" + NEWLINE +
                "SELECT" + NEWLINE +
                "   RZPT.*" + NEWLINE +
                " , POS.Stelle" + NEWLINE +
                " , POS.PZN" + NEWLINE +
                " , POS.Packungen" + NEWLINE +
                " , POS.Faktor" + NEWLINE +
                " , POS.TaxeAusgewiesen" + NEWLINE +
                " , POS.TaxeBerechnet" + NEWLINE +
                " , POS.ZuzahlungBerechnet" + NEWLINE +
                " , POS.MwSt" + NEWLINE +
                " , POS.ApoVK" + NEWLINE +
                " , POS.ApoEK" + NEWLINE +
                " , POS.Rohgewinn" + NEWLINE +
                " , POS.IsPackungsStatistikRelevant" + NEWLINE +
                " , POS.IsAuswertungsRelevant" + NEWLINE +
                " , ARZ.Kurzname" + NEWLINE +
                " , ARZ.ATCCode" + NEWLINE +
                " , ATC.BEZ1" + NEWLINE +
                "FROM" + NEWLINE +
                "   Rezeptdaten RZPT" + NEWLINE +
                "LEFT OUTER JOIN" + NEWLINE +
                "   Positionsdaten POS ON" + NEWLINE +
                "       RZPT.JJMM = POS.JJMM" + NEWLINE +
                "   AND RZPT.PIC = POS.PIC" + NEWLINE +
                "LEFT OUTER JOIN" + NEWLINE +
                "   ARZNEI..Arzneidaten ARZ ON" + NEWLINE +
                "       POS.PZN = ARZ.PZN" + NEWLINE +
                "   AND RZPT.Abgabedatum BETWEEN ARZ.Gueltig AND ARZ.UnGueltig" + NEWLINE +
                "LEFT OUTER JOIN" + NEWLINE +
                "   ARZNEI..ATC ATC ON" + NEWLINE +
                "   ARZ.ATCCode = ATC.ATCCode" + NEWLINE +
                "GO";
        }
        #endregion Database Methods
    }
}
