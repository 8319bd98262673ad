/*
 * Stores and looks up dated values of named billing constants in the stamm..DordadexKonstante
 * table. SaveListe replaces the whole table with a given list inside one transaction. GetFor reads
 * the one row whose validity range covers a given day. Two private helpers wrap GetFor and turn a
 * missing row into a DordadexKonstanteDontExistsException; one converts the cent value to euros
 * and the other returns it as a plain number. Each public getter binds one fixed constant name and
 * error text to one of these helpers, so callers only pass a date.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// One dated value of a named billing constant, kept in stamm..DordadexKonstante; Wert holds cents
    /// for amounts and a plain number for percentages or counts.
    /// </summary>
    public class DordadexKonstante
    {
        private string konstante;
        private long wert;
        private DateTime gueltigVon;
        private DateTime gueltigBis;
        private DateTime createDate;

        /// <summary>
        /// Lower bound applied in SaveListe. A GueltigVon earlier than 1 January 1900, such as the
        /// DateTime.MinValue left by the parameterless constructor, is raised to this date before
        /// the insert, since SQL Server's datetime type cannot hold dates before 1753.
        /// </summary>
        private static DateTime DATETIME_MIN_VALUE = new DateTime(1900, 1, 1);

        /// <summary>
        /// Leaves every field at its default, so GueltigVon and GueltigBis are DateTime.MinValue
        /// until they are set.
        /// </summary>
        public DordadexKonstante()
        {
        }

        /// <summary>
        /// Strips the time of day from both validity dates so they compare as whole days with the
        /// date-only lookup in GetFor; CreateDate keeps its time.
        /// </summary>
        public DordadexKonstante(
            string konstante,
            long wert,
            DateTime gueltigVon,
            DateTime gueltigBis,
            DateTime createDate)
        {
            this.konstante = konstante;
            this.wert = wert;
            this.gueltigVon = gueltigVon.Date;
            this.gueltigBis = gueltigBis.Date;
            this.createDate = createDate;
        }

        /// <summary>
        /// Used for the debug log line of each row written by SaveListe; CreateDate is not part of
        /// the text.
        /// </summary>
        public override string ToString()
        {
            return "DordadexKonstante [konstante=" + konstante + ", wert=" + wert.ToString() +
                   ", gueltigVon=" + gueltigVon.ToString() + ", gueltigBis=" + gueltigBis.ToString() + "]";
        }

        public string Konstante
        {
            get { return konstante; }
            set { konstante = value; }
        }

        public long Wert
        {
            get { return wert; }
            set { wert = value; }
        }

        /// <summary>
        /// Unlike the constructor, the GueltigVon and GueltigBis setters keep any time of day in
        /// the value they are given.
        /// </summary>
        public DateTime GueltigVon
        {
            get { return gueltigVon; }
            set { gueltigVon = value; }
        }

        public DateTime GueltigBis
        {
            get { return gueltigBis; }
            set { gueltigBis = value; }
        }

        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        /// <summary>
        /// Replaces the whole table content with the given list, so rows absent from the list are
        /// gone after the commit. A null or empty list only logs and returns without touching the
        /// table, so an empty list cannot be used to clear it.
        /// </summary>
        public static void SaveListe(List<DordadexKonstante> listOfDordadexKonstanten)
        {
            if (listOfDordadexKonstanten == null || listOfDordadexKonstanten.Count < 1)
            {
                Log.getInstance().info(typeof(DordadexKonstante).Name, "Die Liste der Dordadex-Konstanten ist NULL oder leer - speichern nicht moeglich.");
                return;
            }

            Log.getInstance().info(typeof(DordadexKonstante).Name, "Speicher DordadexKonstanten ...");

            SqlConnection oConnection = null;
            SqlCommand commandSql = null;

            try
            {
                // Connection setup and Open sit inside the try, so failures there are logged and
                // rethrown and the finally block closes the connection if one was created.
                oConnection = DBWork.getConnectionForCatalogSTAMM();
                commandSql = oConnection.CreateCommand();
                oConnection.Open();

                // The truncate runs in the same transaction as the inserts, so a failure partway
                // through the loop rolls back and leaves the old rows in place.
                commandSql.Transaction = oConnection.BeginTransaction();
                commandSql.CommandText = @"TRUNCATE TABLE stamm..DordadexKonstante";
                commandSql.ExecuteNonQuery();

                // Parameters are declared once and reused for every row; only their values change
                // inside the loop.
                commandSql.Parameters.Add("@Konstante", SqlDbType.VarChar, 80);
                commandSql.Parameters.Add("@Wert", SqlDbType.BigInt);
                commandSql.Parameters.Add("@GueltigVon", SqlDbType.DateTime);
                commandSql.Parameters.Add("@GueltigBis", SqlDbType.DateTime);
                commandSql.Parameters.Add("@CreateDate", SqlDbType.DateTime);

                foreach (var dordadexKonstante in listOfDordadexKonstanten)
                {
                    // The raised date is written back into the caller's object, so after the call
                    // the list item itself holds 1 January 1900.
                    if (dordadexKonstante.GueltigVon < DATETIME_MIN_VALUE)
                    {
                        dordadexKonstante.GueltigVon = DATETIME_MIN_VALUE;
                    }

                    Log.getInstance().debug(typeof(DordadexKonstante).Name, dordadexKonstante.ToString());

                    // The same command object ran the TRUNCATE, so its text is switched to the
                    // INSERT here. The VALUES list has no column names, so it depends on the
                    // table's column order being Konstante, Wert, GueltigVon, GueltigBis,
                    // CreateDate.
                    commandSql.CommandText = "INSERT INTO stamm..DordadexKonstante VALUES (@Konstante, @Wert, @GueltigVon, @GueltigBis, @CreateDate)";

                    commandSql.Parameters["@Konstante"].Value = dordadexKonstante.Konstante;
                    commandSql.Parameters["@Wert"].Value = dordadexKonstante.Wert;
                    commandSql.Parameters["@GueltigVon"].Value = dordadexKonstante.GueltigVon;
                    commandSql.Parameters["@GueltigBis"].Value = dordadexKonstante.GueltigBis;
                    commandSql.Parameters["@CreateDate"].Value = dordadexKonstante.CreateDate;

                    commandSql.Prepare();
                    commandSql.ExecuteNonQuery();
                }

                // The commit runs only after every row has been inserted; an exception before this
                // point skips it and goes straight to the catch.
                commandSql.Transaction.Commit();

                Log.getInstance().info(typeof(DordadexKonstante).Name, "Es wurden " + listOfDordadexKonstanten.Count.ToString()
                    + " Dordadex-Konstanten erfolgreich gespeichert.");
            }
            catch (Exception e)
            {
                // The bare throw keeps the original exception and stack trace for the caller after
                // logging.
                Log.getInstance().error(typeof(DordadexKonstante).Name, "Exception bei Methode: SaveListe() der Dordadex-Konstanten.", e);
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, so the connection is released even when
                // the exception is rethrown.
                if (oConnection != null)
                {
                    oConnection.Close();
                    oConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the row for nameOfKonstante whose inclusive GueltigVon to GueltigBis range
        /// contains the calendar day of zeitpunkt. If no row matches, it logs a warning and returns
        /// null. Database errors are logged and rethrown.
        /// </summary>
        public static DordadexKonstante GetFor(string nameOfKonstante, DateTime zeitpunkt)
        {
            DordadexKonstante dordadexKonstante = null;

            SqlConnection oConnection = null;
            SqlCommand commandSql = null;
            SqlDataReader dataReader = null;

            try
            {
                oConnection = DBWork.getConnectionForCatalogSTAMM();
                commandSql = oConnection.CreateCommand();
                oConnection.Open();

                commandSql.CommandText = @"SELECT * FROM stamm..DordadexKonstante WHERE Konstante = @Konstante" +
                    " AND @Zeitpunkt BETWEEN GueltigVon AND GueltigBis";

                commandSql.Prepare();
                commandSql.Parameters.Add("@Konstante", SqlDbType.VarChar, 80);
                commandSql.Parameters.Add("@Zeitpunkt", SqlDbType.DateTime);
                commandSql.Parameters["@Konstante"].Value = nameOfKonstante;
                // Only the date part is sent, so 2021-06-30 15:45 is compared as 2021-06-30 00:00.
                // Because BETWEEN is inclusive, a row valid from 2021-01-01 to 2021-06-30 still
                // matches.
                commandSql.Parameters["@Zeitpunkt"].Value = zeitpunkt.Date;

                dataReader = commandSql.ExecuteReader();

                // Column ordinals are looked up once from the result schema, which is available
                // before the first Read.
                int wertIndex = dataReader.GetOrdinal("Wert");
                int gueltigVonIndex = dataReader.GetOrdinal("GueltigVon");
                int gueltigBisIndex = dataReader.GetOrdinal("GueltigBis");
                int createDateIndex = dataReader.GetOrdinal("CreateDate");

                // Only the first returned row is used. The query has no ORDER BY, so where
                // validity ranges overlap, this code does not determine which row is taken.
                if (dataReader.Read())
                {
                    // The name is taken from the argument, not from the row.
                    dordadexKonstante = new DordadexKonstante(
                        nameOfKonstante,
                        dataReader.GetInt64(wertIndex),
                        dataReader.GetDateTime(gueltigVonIndex).Date,
                        dataReader.GetDateTime(gueltigBisIndex).Date,
                        dataReader.GetDateTime(createDateIndex));
                }

                // A missing constant is not an error at this level: it is logged as a warning and
                // null is returned, and callers decide what to do with it.
                if (dordadexKonstante == null)
                {
                    string message = string.Format("Die DordadexKonstante: {0} existiert zum Zeitpunkt: {1} NICHT.",
                        nameOfKonstante, zeitpunkt);

                    Log.getInstance().warn(typeof(DordadexKonstante).Name, message);
                }

                return dordadexKonstante;
            }
            catch (Exception e)
            {
                string message = string.Format("Exception bei Methode: GetFor(Konstante: {0}, Zeitpunkt: {1})",
                    nameOfKonstante, zeitpunkt);

                Log.getInstance().error(typeof(DordadexKonstante).Name, message, e);
                throw;
            }
            finally
            {
                // The reader is closed before the connection on both the success path and the
                // failure path.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (oConnection != null)
                {
                    oConnection.Close();
                    oConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Throws DordadexKonstanteDontExistsException instead of returning null; fehlerMessage must
        /// contain the {0} placeholder for the date.
        /// </summary>
        private static Double GetBetragInEuroForDordadexKonstanteName(string nameOfKonstante, DateTime zeitpunkt, string fehlerMessage)
        {
            DordadexKonstante dordadexKonstante = DordadexKonstante.GetFor(nameOfKonstante, zeitpunkt);

            if (dordadexKonstante == null)
            {
                throw new DordadexKonstanteDontExistsException(string.Format(fehlerMessage, zeitpunkt));
            }

            string message = string.Format("Abfrage der Konstante: {0} zum Zeitpunkt: {1} ermittelter Wert in Cent: {2}",
                nameOfKonstante, zeitpunkt, dordadexKonstante.Wert);

            Log.getInstance().debug(typeof(DordadexKonstante).Name, message);

            return Tools.getEuroFromCent(dordadexKonstante.Wert);
        }

        /// <summary>
        /// Same lookup and null handling as the euro helper, but Wert is returned unconverted, for
        /// constants stored as percentages or counts rather than cent amounts.
        /// </summary>
        private static long GetLongValueForDordadexKonstanteName(string nameOfKonstante, DateTime zeitpunkt, string fehlerMessage)
        {
            DordadexKonstante dordadexKonstante = null;

            dordadexKonstante = DordadexKonstante.GetFor(nameOfKonstante, zeitpunkt);

            if (dordadexKonstante == null)
            {
                throw new DordadexKonstanteDontExistsException(string.Format(fehlerMessage, zeitpunkt));
            }

            string message = string.Format("Abfrage der Konstante: {0} zum Zeitpunkt: {1} ermittelter Wert (Anzahl, Menge): {2}",
                nameOfKonstante, zeitpunkt, dordadexKonstante.Wert);

            Log.getInstance().debug(typeof(DordadexKonstante).Name, message);

            return dordadexKonstante.Wert;
        }

        /// <summary>
        /// Each public getter from here on fixes one stored constant name and the text of the
        /// missing-value exception; the {0} in that text receives zeitpunkt.
        /// </summary>
        public static Double GetPG54FestbetragOhneBeihilfeInEuroFor(DateTime zeitpunkt)
        {
            return GetBetragInEuroForDordadexKonstanteName(
                "P105_PG54", zeitpunkt, "Der PG-54 Festbetrag OHNE Beihilfe" +
                " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }

        public static Double GetPG54FestbetragMitBeihilfeInEuroFor(DateTime zeitpunkt)
        {
            return GetBetragInEuroForDordadexKonstanteName(
                "P105_PG54_HAELFTE", zeitpunkt, "Der PG-54 Festbetrag MIT Beihilfe" +
                " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }

        public static Double GetAMPVPackungspreisInEuroFor(DateTime zeitpunkt)
        {
            return GetBetragInEuroForDordadexKonstanteName(
                "ampv", zeitpunkt, "Der AMPV-Packungspreis" +
                " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }

        public static Double GetApothekenRabattInEuroFor(DateTime zeitpunkt)
        {
            return GetBetragInEuroForDordadexKonstanteName(
                "aporabatt", zeitpunkt, "Der Apothekenrabatt" +
                " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }

        /// <summary>
        /// The stored long is narrowed to int with a cast, so a stored 19 is returned as 19.
        /// </summary>
        public static int GetVolleMwStInProzent(DateTime zeitpunkt)
        {
            return (int)GetLongValueForDordadexKonstanteName(
                "volle mehrwertsteuer", zeitpunkt, "Die volle MwSt." +
                " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }

        public static int GetVerminderteMwStInProzent(DateTime zeitpunkt)
        {
            return (int)GetLongValueForDordadexKonstanteName(
                "verminderte mehrwertsteuer", zeitpunkt, "Die verminderte MwSt." +
                " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }

        /// <summary>
        /// Reads the constant stored under the name aufschlag, also as a plain number rather than
        /// cents.
        /// </summary>
        public static int GetAmpvRxAufschlagAufApoEKNettoProPackungtInProzent(DateTime zeitpunkt)
        {
            return (int)GetLongValueForDordadexKonstanteName(
                "aufschlag", zeitpunkt,
                "Die AMPV RX Aufschlag auf den Apo.-EK pro Packung in Prozent" + " ist zum Zeitpunkt: {0} NICHT vorhanden.");
        }
    }
}
