/*
 * Loads pharmacy benchmark records from a CSV transfer text and writes them into the ApoMonat
 * table of the BENCH catalog. The constructor reads the first line as a period range and turns it
 * into a WHERE clause. It parses every other non-comment, non-blank line into an
 * ApothekenBenchmarkdatensatz. saveToDB then runs a single script that deletes the matching rows
 * and inserts the parsed records, so the constructor must run first. Static members create the
 * catalog, table and views, delete or rename rows, list identifiers, and classify identifier
 * prefixes and class names.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class ApothekenBenchmark
    {
        public const byte BENCHMARK_TYP_REGION = 0;
        public const byte BENCHMARK_TYP_BUNDESLAND = 1;
        public const byte BENCHMARK_TYP_APOTHEKEN_KATEGORISIERUNG = 2;

        public const String BENCHMARK_TYP_REGION_TEXT = "Region";
        public const String BENCHMARK_TYP_BUNDESLAND_TEXT = "Bundesland";
        public const String BENCHMARK_TYP_APOTHEKEN_ART_TEXT = "Apo.-Klasse";

        public const String APO_KLASSE_STADT = "Stadt-Apotheke";
        public const String APO_KLASSE_STADTRAND = "Stadtrand-Apotheke";
        public const String APO_KLASSE_LAND = "Land-Apotheke";

        /// <summary>
        /// The five identifier prefixes: B_BU_ marks Bundesland rows, B_RE_ Region rows, and B_KS_,
        /// B_KR_ and B_KL_ the three pharmacy classes that getApoKlassenIdentifier maps to Stadt,
        /// Stadtrand and Land.
        /// </summary>
        public const String BENCHMARK_TYP_B_BU_ = "B_BU_";
        public const String BENCHMARK_TYP_B_KS_ = "B_KS_";
        public const String BENCHMARK_TYP_B_KR_ = "B_KR_";
        public const String BENCHMARK_TYP_B_KL_ = "B_KL_";
        public const String BENCHMARK_TYP_B_RE_ = "B_RE_";
        

        /// <summary>
        /// The array itself is readonly, but its elements can still be replaced by callers;
        /// getBenchmarkTypenPrefixesAsStringArrayList hands out a copy instead.
        /// </summary>
        public static readonly String[] BENCHMARK_TYPEN = { BENCHMARK_TYP_B_BU_, BENCHMARK_TYP_B_KS_, BENCHMARK_TYP_B_KR_, BENCHMARK_TYP_B_KL_, BENCHMARK_TYP_B_RE_ };

        /// <summary>
        /// Matches by prefix, so a stored name like "Land-Apotheke Nord" counts too;
        /// "Stadt-Apotheke" is not a prefix of "Stadtrand-Apotheke", so the three checks do not
        /// overlap; a null argument throws NullReferenceException.
        /// </summary>
        public static bool isKategorisierungsBenchmark(String benchmarkBezeichungInDB)
        {
            return (benchmarkBezeichungInDB.StartsWith(APO_KLASSE_STADT) ||
                    benchmarkBezeichungInDB.StartsWith(APO_KLASSE_STADTRAND) ||
                    benchmarkBezeichungInDB.StartsWith(APO_KLASSE_LAND)
                    );
        }

        /// <summary>
        /// Prüft die Bezeichung eines Identifiers auf den Identifierprefix Bundesland
        /// </summary>
       
        public static bool isBundeslandIdentifier(String benchmarkPrefix)
        {
            return (benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_BU_));
        }
        /// <summary>
        /// Prüft die Bezeichung eines Identifiers auf den Identifierprefix Region
        /// </summary>
        public static bool isRegionIdentifier(String benchmarkPrefix)
        {
            return (benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_RE_));
        }
        /// <summary>
        /// Prüft die Bezeichung eines Identifiers auf den Identifierprefix Apothekenkategorisierung
        /// </summary>
        public static bool isApoKlassenIdentifier(String benchmarkPrefix)
        {
            return (benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_KS_) ||
                    benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_KR_) ||
                    benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_KL_));
        }
        /// <summary>
        /// Gibt den sprechenden Namen zurück zur DB-Bezeichnung der Apothekenklassen
        /// </summary>
        /// <param name="benchmarkPrefix"></param>
        /// <returns></returns>
        public static String getApoKlassenIdentifier(String benchmarkPrefix)
        {
            // Checked in this order; anything else, including B_BU_ and B_RE_ identifiers, ends in
            // the exception below, e.g. "B_KR_0815" gives "Stadtrand-Apotheke" and "B_BU_01"
            // throws.
            if (benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_KS_)) { return APO_KLASSE_STADT; }
            if (benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_KR_)) { return APO_KLASSE_STADTRAND; }
            if (benchmarkPrefix.StartsWith(BENCHMARK_TYP_B_KL_)) { return APO_KLASSE_LAND; }
            throw new Exception("Unbekannte Apothekenklasse: " + benchmarkPrefix);
        }

        public const String CATALOGNAME = "BENCH";
        public const String TABLENAME = "ApoMonat";

        /// <summary>
        /// Read only for the debug line that reports how many records the constructor parsed.
        /// </summary>
        private  Log log = Log.getInstance();
        private List<ApothekenBenchmarkdatensatz> benchmarkListe = new List<ApothekenBenchmarkdatensatz>();

        private Int16 transferJJMM;
        private Int32 transferApothekenIK;
        /// <summary>
        /// Set from the first CSV line in the constructor and read by saveToDB to scope its DELETE.
        /// </summary>
        private String sqlWhereBedigungBetween;

        private const String NEWLINE = "\n";

        /// <summary>
        /// apotheke must not be null because its region code and Bundesland name go into the WHERE
        /// clause; the period values are also handed to every parsed record.
        /// </summary>
        public ApothekenBenchmark(String csvDatensaetze, Int16 transferJJMM, Int32 transferApothekenIK, Apotheke apotheke)
        {
            this.transferJJMM = transferJJMM;
            this.transferApothekenIK = transferApothekenIK;

            Int32 lineCounter = 0;
            Int32 benchmarkCounter = 0;
            // Splits only on '\n', so a trailing '\r' stays on each line; the blank-line test
            // below trims it away, but non-blank lines reach the record parser unchanged.
            foreach (String zeile in csvDatensaetze.Split(new Char[] { '\n' }))
            {
                lineCounter++;
                // The first line is always treated as the meta line, even when it is blank, so a
                // text without a valid meta line fails in getZeitraumBereich with a
                // FormatException.
                if (lineCounter == 1)   // Metazeile  -->#2007203#22307
                {
                    // The 'Region __' rows and the Land, Stadt, own-region and own-Bundesland
                    // rows are all limited to the period range. The region code and Bundesland name
                    // pass through alsSqlText, so a quote in them cannot end the literal.
                    this.sqlWhereBedigungBetween = " WHERE  "
                                                 + "(Zeitraum BETWEEN " + getZeitraumBereich(zeile) + "     AND " +
                                                  "(   Identifier LIKE 'Region __' "
                                                + "           OR Identifier LIKE 'Land%' "
                                                + "           OR Identifier LIKE 'Stadt%' "
                                                + "          OR Identifier = 'Region " + alsSqlText(apotheke.getRegionCode()) + "' "
                                                + "         OR Identifier = '" + alsSqlText(apotheke.BundeslandName) + "' "
                                                + "        ) "
                                                + "   )";
                } else if (!zeile.StartsWith("#") && zeile.Trim().Length != 0)  // Benchmarkdaten  -->BU_01011402201311B_BU_   10001  5722024.00  1556251.00    35025   129946.00    1557673.00    98171
                {
                    // Any parse error thrown by the record constructor aborts the whole
                    // construction, and no partial list is kept.
                    ApothekenBenchmarkdatensatz benchmark = new ApothekenBenchmarkdatensatz(zeile, transferJJMM, transferApothekenIK);
                    benchmarkListe.Add(benchmark);
                    benchmarkCounter++; 
                }
            }
            log.debug(this, "Gelesene Benchmarkdatensätze: " + benchmarkCounter);
        }

        /// <summary>
        /// Removes every '#', splits at the first "AND" (case-insensitive), and parses both sides
        /// as Int16 with the invariant culture, e.g. "#1301 AND 1312#" gives "1301 AND 1312"; a
        /// non-numeric side or a value above 32767 throws, so only plain integers reach the SQL
        /// text.
        /// </summary>
        private static String getZeitraumBereich(String metazeile)
        {
            String bereich = metazeile.Replace("#", "").Trim();
            int pos = bereich.IndexOf("AND", StringComparison.OrdinalIgnoreCase);
            if (pos < 0)
                throw new FormatException("Ungültige Metazeile: " + metazeile);
            Int16 von = Int16.Parse(bereich.Substring(0, pos).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            Int16 bis = Int16.Parse(bereich.Substring(pos + 3).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
            return von.ToString(CultureInfo.InvariantCulture) + " AND " + bis.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Doubles each single quote for use inside a SQL string literal, e.g. a'b becomes a''b; a
        /// null conversion result becomes an empty string.
        /// </summary>
        private static String alsSqlText(Object wert)
        {
            String text = Convert.ToString(wert);
            return text == null ? String.Empty : text.Replace("'", "''");
        }

        /// <summary>
        /// Deletes first and inserts afterwards, so rows the WHERE clause covers are replaced
        /// rather than colliding with the unique index on Zeitraum, Identifier and TypeOfKennzahl;
        /// identifiers outside that clause are not deleted.
        /// </summary>
        public void saveToDB()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("DELETE FROM bench..ApoMonat " + sqlWhereBedigungBetween);
            // GO separates the DELETE batch from the INSERT batch, and the closing GO ends the
            // insert batch.
            sb.AppendLine("GO");
            foreach (ApothekenBenchmarkdatensatz benchmark in benchmarkListe)
            {
                sb.AppendLine(benchmark.getSQLInsertStm());
            }
            sb.AppendLine("GO");
            DBWork.executeSQLScript(sb.ToString(), getCatalogName());

        }

        #region statische Methoden

        /// <summary>
        /// Does nothing when the BENCH catalog is missing; otherwise it runs the month, quarter and
        /// year view scripts in that order, and a failure in one stops the later ones before the
        /// exception is logged and rethrown.
        /// </summary>
        public static void CreateApoViews()
        {
            if (!DBWork.isDatabaseCatalogExisting(ApothekenBenchmark.CATALOGNAME))
                return;

            try
            {
                //ApoMonat
                Log.getInstance().debug("ApothekenBenchmark", "Erzeuge ApoMonat View");
                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Statistik_Apo_Monat_vs_Vormonat, ApothekenBenchmark.getCatalogName());

                //ApoQuartal
                Log.getInstance().debug("ApothekenBenchmark", "Erzeuge ApoQuartal View");
                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Statistik_Apo_Quartal_vs_VorQuartal, ApothekenBenchmark.getCatalogName());

                //ApoJahr
                Log.getInstance().debug("ApothekenBenchmark", "Erzeuge ApoJahr View");
                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Statistik_Apo_Jahr_vs_Vorjahr, ApothekenBenchmark.getCatalogName());
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenBenchmark", "Exception beim Erzeugen Apo Views in Catalog: '" + ApothekenBenchmark.getCatalogName() + "'\n\n", e);
                throw;

            }
        }

        public static String getCatalogName()
        {
            return CATALOGNAME;
        }

        public static String getTabellenName()
        {
            return TABLENAME;
        }

        /// <summary>
        /// Yields "BENCH..ApoMonat"; the empty middle part lets SQL Server use the default schema.
        /// </summary>
        public static String getCatalogTabellenName()
        {
            return ApothekenBenchmark.CATALOGNAME + ".." + ApothekenBenchmark.TABLENAME;
        }

        /// <summary>
        /// Renames every row with oldName across all periods; null arguments are sent as empty
        /// strings, and the parameter size of 22 matches the Identifier column; the connection is
        /// closed in finally on success and failure.
        /// </summary>
        public static void UpdateIdentifier(String newName, String oldName)
        {
            SqlConnection connection = null;
            SqlCommand command = null;
            try
            {
                connection = DBWork.getConnectionForCatalogBENCH();
                connection.Open();
                command = connection.CreateCommand();
                command.CommandText = "UPDATE ApoMonat SET Identifier = @newName WHERE Identifier = @oldName";

                command.Parameters.Add("@newName", SqlDbType.VarChar, 22);
                command.Parameters.Add("@oldName", SqlDbType.VarChar, 22);

                command.Parameters["@newName"].Value = newName ?? String.Empty;
                command.Parameters["@oldName"].Value = oldName ?? String.Empty;

                // Prepare needs an explicit size for variable-length parameters, which the Add
                // calls above supply.
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenBenchmark", "Exception bei Methode: updateIdentifier()", e);
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
        }

        /// <summary>
        /// Creates the catalog only when it is missing, passing along the statement
        /// GlobalKonfiguration returns for this catalog name.
        /// </summary>
        public static void CreateDatabase()
        {
            if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
                DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));


        }

        /// <summary>
        /// Has no existence check of its own; any exception from the script is logged with the
        /// table name and rethrown.
        /// </summary>
        public static void CreateTable()
        {
            try
            {
                Log.getInstance().info("ApothekenBenchmark", "Erzeuge neue Tabelle: '" + ApothekenBenchmark.getCatalogTabellenName() + "' ...");
                DBWork.executeSQLScript(GetCreateTableScript(), ApothekenBenchmark.getCatalogName());
                Log.getInstance().info("ApothekenBenchmark", ApothekenBenchmark.getCatalogTabellenName() + " erfolgreich erzeugt!");

            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenBenchmark", "Exception beim Erzeugen der neue Tabelle: '" + ApothekenBenchmark.getCatalogTabellenName() + "'\n\n", e);
                throw;
            }
        }

        /// <summary>
        /// Table and index names are unqualified, so they land in the catalog that CreateTable
        /// passes to executeSQLScript; the unique index allows one row per period, identifier and
        /// TypeOfKennzahl, and the TypeOfKennzahlen lookup with codes 0 to 4 is created and filled
        /// only if it does not exist yet.
        /// </summary>
        private static String GetCreateTableScript()
        {

            return "CREATE TABLE " + ApothekenBenchmark.TABLENAME +
                    " (\n" +
                 "    Zeitraum                   SMALLINT   NOT NULL\n" +
                 "  , Identifier                 varchar(22) NOT NULL\n" +
                 "  , TypeOfKennzahl             TinyInt    NOT NULL\n" +
                 "  , AngelegtAm                 DateTime   NOT NULL\n" +
                 "  , Rezeptanzahl               INT\n" +
                 "  , GesamtBrutto               numeric(14,2)\n" +
                 "  , GesamtZuzahlung            numeric(14,2)\n" +
                 "  , Packungen                  INT\n" +
                 "  , ATNP                       numeric(14,2)\n" +
                 "  , RohgewinnNetto             numeric(14,2)\n" +
                 "  , Verordnungen               INT\n" +
                 ")\n" +
                 "GO\n" +
                 "CREATE UNIQUE INDEX " + ApothekenBenchmark.TABLENAME + "_Idx0 ON " + ApothekenBenchmark.TABLENAME + " (Zeitraum, Identifier, TypeOfKennzahl)\n" +
                 "GO\n" +
                 "GRANT SELECT ON " + ApothekenBenchmark.TABLENAME + " TO PUBLIC\n" +
                 "GO\n" +
                 "IF NOT EXISTS (SELECT name FROM sysobjects WHERE name = 'TypeOfKennzahlen' AND Type = 'U')\n" +
                 "BEGIN\n" +
                 "  CREATE TABLE TypeOfKennzahlen ( TypeOfKennzahlen TinyINT, Bezeichnung varchar(50) )\n" +
                 "  INSERT INTO TypeOfKennzahlen VALUES (0, 'Sprechstundenbedarf')\n" +
                 "  INSERT INTO TypeOfKennzahlen VALUES (1, 'Packungsstatistikrelevant')\n" +
                 "  INSERT INTO TypeOfKennzahlen VALUES (2, 'Rezeptpflichtige Arzneimittel')\n" +
                 "  INSERT INTO TypeOfKennzahlen VALUES (3, 'Nicht rezeptpflichtige Arzneimittel')\n" +
                 "  INSERT INTO TypeOfKennzahlen VALUES (4, 'Nicht Arzneimittel')\n" +
                 "END\n" +
                 "GO";


        }

        /// <summary>
        /// Returns silently when the catalog is missing, and the IF EXISTS guard skips the delete
        /// when ApoMonat is absent; jjmm must fit SMALLINT because the parameter is typed that way.
        /// </summary>
        public static void DeleteFromDB(String identifier, Int32 jjmm)
        {
            if (!DBWork.isDatabaseCatalogExisting(ApothekenBenchmark.CATALOGNAME))
                return;

            SqlConnection connection = null;
            Log.getInstance().debug("ApothekenBenchmark", "Lösche Benchmarks des Identifiers: '" + identifier + "' im Zeitraum: '" + jjmm + "'");
            try
            {
                connection = DBWork.getConnectionForCatalogBENCH();
                connection.Open();
                SqlCommand command = connection.CreateCommand();

                command.CommandText =  "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoMonat' AND type = 'U')";
                command.CommandText += "   DELETE FROM ApoMonat WHERE Zeitraum = @jjmm AND Identifier = @identifier";

                command.Parameters.Add("@identifier", SqlDbType.VarChar, 22);
                command.Parameters.Add("@jjmm", SqlDbType.SmallInt);

                command.Parameters["@identifier"].Value = identifier;
                command.Parameters["@jjmm"].Value = jjmm;

                command.Prepare();
                int rowCount = command.ExecuteNonQuery();
                Log.getInstance().debug("ApothekenBenchmark", "Es wurden '" + rowCount + "' Benchmarkdatensätze erfolgreich gelöscht!");
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenBenchmark", "Exception bei Methode: deleteFromDB(identifier, jjmm):\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
        }
        /// <summary>
        /// BETWEEN is inclusive on both ends, e.g. vonJJMM 1301 and bisJJMM 1312 remove Zeitraum
        /// 1301 through 1312; both values must fit SMALLINT.
        /// </summary>
        public static void DeleteFromDB(Int32 vonJJMM, Int32 bisJJMM)
        {
            if (!DBWork.isDatabaseCatalogExisting(ApothekenBenchmark.CATALOGNAME))
                return;

            SqlConnection connection = null;
            Log.getInstance().debug("ApothekenBenchmark", "Lösche alle Benchmarkdatensätze von JJMM: '" +  vonJJMM + " bis '" + bisJJMM + "'");
            try
            {
                connection = DBWork.getConnectionForCatalogBENCH();
                connection.Open();
                SqlCommand command = connection.CreateCommand();

                command.CommandText =  "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoMonat' AND type = 'U')";
                command.CommandText += "   DELETE FROM ApoMonat WHERE Zeitraum BETWEEN @vonJJMM AND @bisJJMM";

                command.Parameters.Add("@vonJJMM", SqlDbType.SmallInt);
                command.Parameters.Add("@bisJJMM", SqlDbType.SmallInt);
                command.Parameters["@vonJJMM"].Value = vonJJMM;
                command.Parameters["@bisJJMM"].Value = bisJJMM;

                command.Prepare();
                int rowCount = command.ExecuteNonQuery();
                Log.getInstance().debug("ApothekenBenchmark", "Es wurden '" + rowCount + "' Benchmarkdatensätz erfolgreich gelöscht!");
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenBenchmark", "Exception bei Methode: deleteFromDB(vonJJMM, bisJJMM):\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                    connection = null;
                }
            }
        }

        

        /// <summary>
        /// Unlike the delete methods, this method has no catalog check; it returns each distinct
        /// Identifier in no defined order and returns an empty array for an empty table; errors are
        /// logged and rethrown, and the reader and connection are closed in finally.
        /// </summary>
        public static String[] getAvailableBenchmarks()
        {
            SqlConnection connection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;

            try
            {
                connection = DBWork.getConnectionForCatalogBENCH();
                command = connection.CreateCommand();
                connection.Open();
                command.CommandText = "SELECT DISTINCT Identifier AS BenchmarkTypen FROM bench..ApoMonat";
                command.Prepare();
                reader = command.ExecuteReader();
                int i_benchTyp = reader.GetOrdinal("BenchmarkTypen");


                ArrayList benchmarks = new ArrayList();
                while (reader.Read())
                {
                    // GetString is safe here because Identifier is declared NOT NULL.
                    benchmarks.Add(reader.GetString(i_benchTyp));
                }
                return (String[])benchmarks.ToArray(typeof(String));
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenBenchmark", "Exception bei Methode: getAvaiableBenchmarks():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        #endregion statische Methoden
        #region statische Konvertierungsmethoden


        /// <summary>
        /// Wraps a copy of the prefix array, so changes to the returned list do not affect
        /// BENCHMARK_TYPEN.
        /// </summary>
        public static ArrayList getBenchmarkTypenPrefixesAsStringArrayList()
        {
            return new ArrayList(BENCHMARK_TYPEN);
        }



        #endregion statische Konvertierungsmethoden


        
    }
}
