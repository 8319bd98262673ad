/*
 * Builds, for one pharmacy IK, the summary and detail DataTables for an e-prescription overview,
 * in one of two modes chosen by the constructor: a monthly view over the yearly catalog, or a
 * comparison against a supplied list of prescription ids. All database work runs in
 * GenerateEManagerData during construction. It runs a mode-specific base-data script into a table
 * named by GetTemporaerenTabellenname, then one query per summary table and per keyed detail table
 * against that table, and finally drops it. Error codes are loaded into a per-id dictionary before
 * any detail table is filled, and the Alle detail pass stores per-id PZN entries that
 * GetDataTableOfArzneidataFor reads later. After construction, callers read the live tables and
 * counts, and can patch the Auge flag and custom status into every detail table in place.
 */
using De.BradeFen.CommonLib.Forms;
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using de.bradefen.commonlib.De.BradeFen.CommonLib.Objects.Enums;
using de.bradefen.commonlib.Properties;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /// <summary>
    /// E-Rezept eManager Resource
    /// </summary>
    public class EManagerResource
    {
        /// <summary>
        /// Set once by the constructor that ran. It chooses which script builds the base data,
        /// whether error codes are loaded, and whether the not-found summary row and the
        /// Einlieferungsabgleich detail table are added.
        /// </summary>
        private Modus modus;
        /// <summary>
        /// Art value the summary fill methods compare against. When isRestrictedView is set, source
        /// rows with exactly this Art are skipped in every summary table except the Alle table,
        /// which labels every row Alle whatever Art the reader returns.
        /// </summary>
        private const string ART_OHNE_MELDUNGEN = "Ohne Meldungen";

        private const string SQL_SELECT_MELDUNGSTEXTE =
            "SELECT ERezeptId, Stelle, Titel, Text FROM #GRUNDDATEN WHERE Titel IS NOT NULL ORDER BY ERezeptId ASC, Stelle ASC";

        private const string SQL_SELECT_ARZNEIMITTEL =
            "SELECT ERezeptId, Stelle, PZN, Packungen FROM #GRUNDDATEN WHERE Titel IS NOT NULL ORDER BY ERezeptId ASC, Stelle ASC";

        /// <summary>
        /// Text placeholder in the embedded SQL scripts. String.Replace swaps every occurrence for
        /// the generated table name, including the placeholder inside the inline subqueries built
        /// in GenerateEManagerData and GetReplacementStringForFilter.
        /// </summary>
        private const string TABLENAME_GRUNDDATEN = "###GRUNDDATEN###";
        /// <summary>
        /// Placeholder in the all-prescriptions summary script. It becomes the AND-prefixed hiding
        /// condition from GetSQLBedingungForPotentiellAusgeblendete(false), or nothing when neither
        /// hiding setting is active.
        /// </summary>
        private const string SQL_WHERE_OHNE_VOR_PRUEFUNG = "###OHNE_VORPRUEFUNG###";
        /// <summary>
        /// Placeholder in the shared detail script EManagerDetaildaten. Each detail table replaces
        /// it with its own WHERE clause, so one script yields most keyed detail tables with the
        /// same reader columns.
        /// </summary>
        private const string SQL_WHERE_BEDINGUNG = "###WHERE###";
        /// <summary>
        /// Placeholder in the must-act summary script. It becomes either the AND subquery from
        /// GetReplacementStringForFilter or an empty string, the same text later appended to the
        /// Nicht abrechenbar detail filter.
        /// </summary>
        private const string SQL_FILTER = "###FILTER###";
        /// <summary>
        /// Placeholder in the comparison base-data script, replaced by the text the caller passed
        /// as sqlBetweenForEinlieferungsAbgleich.
        /// </summary>
        private const string SQL_JJMM_BETWEEN = "###JJMM_BETWEEN###";
        private const string WHERE_MIT_MELDUNGEN = " WHERE Text IS NOT NULL";
        private const int STATUS_ID_666_FOR_EINLIEFERUNGSABGLEICH_EREZEPT_ID_NOT_FOUND = 666;
        public const int STATUS_ID_999_FOR_NICHT_VORHANDENE_EREZEPTE = 999;
        /// <summary>
        /// Label for ids from the comparison list that have no base-data row. It is the Art of the
        /// extra summary row and the Statustext and Zustandtext of every row in the
        /// Einlieferungsabgleich detail table.
        /// </summary>
        private const string TEXT_NICHT_VORHANDEN = "NICHT vorhanden";
        /// <summary>
        /// Status label for prescriptions from the caller's incomplete-transfer list. It is written
        /// both into the per-month overview rows and into the Statustext and Zustandtext of each
        /// per-month detail table.
        /// </summary>
        private const string TEXT_BITTE_NOCHMAL_SENDEN = "Datenübertragung unvollständig";

        private int jjmm;
        /// <summary>
        /// Year derived from jjmm through Tools. Appended to EREZEPT, it names the catalog that the
        /// EManager build, the CSV export and both error-code queries connect to.
        /// </summary>
        private int jjjj;

        /// <summary>
        /// Summary tables that share the columns Art, EinzelTaxe, KostenVersicherter, Packungen and
        /// AnzahlRezepte, except the incomplete-transfer table. Each is created once in
        /// DefineDataTableStructures and filled once during construction by its own query, and the
        /// GetAnzahl methods read counts back from them.
        /// </summary>
        private DataTable dataTableAlleERezepte;
        private DataTable dataTableAbgerechnet;
        private DataTable dataTableAbgerechnetHinweisVerbesserbarFehler;
        private DataTable dataTableInAbrechnungFehlerfrei;
        private DataTable dataTableHandlungOptionalEmpfohlen;
        private DataTable dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen;
        /// <summary>
        /// Shaped differently from the other summary tables: Statustext, AnzahlRezepte, jjmmText
        /// and jjmm. It has one row per month, counted by the helper from the caller's list instead
        /// of from SQL.
        /// </summary>
        private DataTable dataTableDatenuebertragungUnvollstaendig;
        private DataTable dataTableStorniert;
        private DataTable dataTableVorPruefung;
        /// <summary>
        /// Single table that GetDataTableOfArzneidataFor clears and refills on every call. A
        /// reference returned earlier therefore changes its contents with the next call.
        /// </summary>
        private DataTable dataTableArznei;
        /// <summary>
        /// Created in DefineDataTableStructures. GetDataTableOfMeldungenFor uses it to turn a list
        /// of messages into a table.
        /// </summary>
        private MeldungResource meldungResource;
        /// <summary>
        /// Ids handed to the comparison constructor. GenerateEManagerData inserts them one
        /// statement each into a session temporary table before the comparison base-data script
        /// runs.
        /// </summary>
        private List<string> listOfERezeptIds;
        /// <summary>
        /// Ids from the comparison list that have no base-data row, in the order the SQL returns
        /// them. Only comparison mode assigns it; in EManager mode it stays null.
        /// </summary>
        private List<string> listOfERezeptIdsFromWawiNotFound;
        /// <summary>
        /// Text inserted unchanged for the JJMM_BETWEEN placeholder of the comparison base-data
        /// script.
        /// </summary>
        private string sqlBetweenForEinlieferungsAbgleich;
        /// <summary>
        /// Restricted-view flag from the EManager constructor. It hides summary rows whose Art is
        /// Ohne Meldungen. Combined with the global setting, it also decides whether the must-act
        /// filter and the message filter apply.
        /// </summary>
        private bool isRestrictedView;
        /// <summary>
        /// Counts the incomplete-transfer prescriptions per month. It is used twice: once for the
        /// overview table and once for the per-month detail tables.
        /// </summary>
        private ERezeptHelper helper = new ERezeptHelper();

        /// <summary>
        /// Detail tables by key, such as Alle, Abgerechnet, VorPruefung, Einlieferungsabgleich or
        /// UebertragungUnvollstaendig- plus a month. Keys are added with Add, which throws
        /// ArgumentException on a repeated key. GetDataTableWithDetaildatenFor and the Auge and
        /// custom-status updates all work on these same table instances.
        /// </summary>
        private Dictionary<string, DataTable> dicOfDataTableOfDetaildaten = new Dictionary<string, DataTable>();

        // ERezeptId, PznPositionAbgabedatum
        private Dictionary<string, List<PznPositionAbgabedatum>> dicOfERezeptIdsWithPznPositionAbgabedatum =
            new Dictionary<string, List<PznPositionAbgabedatum>>();

        /// <summary>
        /// In EManager mode the constructor replaces this with the caller's list itself. In
        /// comparison mode it keeps this empty list, so both incomplete-transfer steps add nothing.
        /// A null argument would make the Count checks throw NullReferenceException.
        /// </summary>
        private List<NichtVorhandenesERezeptDTO> listOfDatenuebertragungUnvollstaendigERezepte =
            new List<NichtVorhandenesERezeptDTO>();

        /// <summary>
        /// Maps each prescription id to its distinct error codes joined by comma and space. In
        /// EManager mode it is filled before any detail table and read by
        /// FillDataTablesWithDetaildaten. In comparison mode it stays empty, so every Fehlercodes
        /// cell is an empty string.
        /// </summary>
        private Dictionary<string, string> dicOfERezeptIdsWithAllFehlercodes =
            new Dictionary<string, string>();

        public int ApoIK { get; }

        /// <summary>
        /// Monthly mode. All database work runs inside the constructor. If GenerateEManagerData
        /// throws, the exception is logged and rethrown, so no instance is returned.
        /// </summary>
        public EManagerResource(
            int apoIK,
            int jjmm,
            List<NichtVorhandenesERezeptDTO> listOfDatenuebertragungUnvollstaendigERezepte,
            bool isRestrictedView)
        {
            this.ApoIK = apoIK;
            this.jjmm = jjmm;
            // Must be set before GenerateEManagerData, because the yearly catalog name is built
            // from it.
            this.jjjj = Tools.getJJJJFromJJMM(jjmm);
            // The caller's list is kept by reference. Items the caller adds later change
            // IsDatenuebertragungUnvollstaendigERezepteHasData and
            // HasListOfDatenuebertragungUnvollstaendigERezepteData, but not the tables already
            // built from it.
            this.listOfDatenuebertragungUnvollstaendigERezepte = listOfDatenuebertragungUnvollstaendigERezepte;
            this.isRestrictedView = isRestrictedView;
            this.modus = Modus.EManager;
            // Order matters here. The fill methods call NewRow on the tables created by
            // DefineDataTableStructures, and they would throw NullReferenceException if those
            // tables were still null.
            DefineDataTableStructures();
            GenerateEManagerData();
        }

        /// <summary>
        /// Einlieferungsabgleich
        /// </summary>
        public EManagerResource(int apoIK, List<string> listOfERezeptIds, string sqlBetweenForEinlieferungsAbgleich)
        {
            // Comparison mode. jjmm, jjjj and isRestrictedView keep their defaults (0, 0 and
            // false), and the incomplete-transfer list stays empty.
            this.ApoIK = apoIK;
            this.listOfERezeptIds = listOfERezeptIds;
            this.sqlBetweenForEinlieferungsAbgleich = sqlBetweenForEinlieferungsAbgleich;
            this.modus = Modus.Einlieferungsabgleich;
            DefineDataTableStructures();
            GenerateEManagerData();
        }

        /// <summary>
        /// Builds every table in one pass over one connection. A mode-specific base-data script
        /// runs first, then one query per summary table and per detail table, each reading the
        /// generated base-data table. The fill methods close their readers, and the finally block
        /// closes them again, drops the generated table and closes the connection. This also
        /// happens after an exception, which is logged and rethrown.
        /// </summary>
        private void GenerateEManagerData()
        {
            // Computed once, so the base-data script, every later query and the final DROP TABLE
            // all name the same table.
            string TMP_TABLENAME = GetTemporaerenTabellenname();
            // Declared outside the try, so the finally block can close whichever readers were
            // opened before an exception.
            SqlConnection sqlConn = null;
            SqlCommand sqlCmd = null;
            SqlDataReader sdr = null;
            SqlDataReader sdrAlleERezepte = null;
            SqlDataReader sdrAbgerechnet = null;
            SqlDataReader sdrAbgerechnetHinweisVerbesserbar = null;
            SqlDataReader sdrInAbrechnungErezepte = null;
            SqlDataReader sdrHandlungOptionalEmpfohlen = null;
            SqlDataReader sdrHandlungNotwendigFehlerNichtAbrechenbarZurueckgewiesen = null;
            SqlDataReader sdrStorniertZurueckgeforderter = null;
            SqlDataReader sdrErezepteVorPruefung = null;
            SqlDataReader sdrAlleDetails = null;
            SqlDataReader sdrAbgerechnetDetails = null;
            SqlDataReader sdrAbgerechnetHinweisDetails = null;
            SqlDataReader sdrAbgerechnetVerbesserbarDetails = null;
            SqlDataReader sdrAbgerechnetFehlerDetails = null;
            SqlDataReader sdrInAbrechnungDetails = null;
            SqlDataReader sdrInAbrechnungHinweisDetails = null;
            SqlDataReader sdrNichtAbgerechnetVerbesserbarDetails = null;
            SqlDataReader sdrHandlungNotwendigFehlerDetails = null;
            SqlDataReader sdrHandlungNotwendigZurueckgewiesenDetails = null;
            SqlDataReader sdrStorniertDetails = null;
            SqlDataReader sdrVorPruefungDetails = null;

            try
            {
                if (IsModusEManager())
                {
                    // EManager mode reads the yearly catalog. It runs the base-data script with
                    // the IK and month as parameters and a 600 second timeout. The same connection
                    // then serves every later query and the DROP in finally.
                    sqlConn = DBWork.getConnectionForCatalog("EREZEPT" + this.jjjj);
                    sqlConn.Open();

                    sqlCmd = sqlConn.CreateCommand();
                    sqlCmd.CommandText =
                        Resources.EManagerGrunddaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);

                    sqlCmd.CommandTimeout = 600;
                    sqlCmd.Parameters.Add("@apoIK", SqlDbType.Int);
                    sqlCmd.Parameters.Add("@jjmm", SqlDbType.Int);
                    sqlCmd.Parameters["@apoIK"].Value = this.ApoIK;
                    sqlCmd.Parameters["@jjmm"].Value = this.jjmm;
                    sqlCmd.Prepare();
                    // The base-data command is disposed here. Each following query gets its own
                    // command from the same open connection.
                    sqlCmd.ExecuteNonQuery();
                    sqlCmd.Dispose();
                }
                else if (IsModusEinlieferungsabgleich())
                {
                    // Comparison mode connects to the EREZEPT catalog without a year suffix, and
                    // jjjj is not used.
                    sqlConn = DBWork.getConnectionForCatalog("EREZEPT");
                    sqlConn.Open();

                    // Eintagstabelle aufbauen
                    Log.getInstance().info(this, "Temporäre Tabelle anlegen ...");
                    sqlCmd = sqlConn.CreateCommand();
                    // A name starting with # makes a SQL Server local temporary table, visible
                    // only on this connection. Its column width comes from
                    // Constants.MAX_LEN_OF_EREZEPTID.
                    sqlCmd.CommandText = string.Format("CREATE Table #TMP_ERezept_Id (ERezeptId VARCHAR({0}) NOT NULL)",
                        Constants.MAX_LEN_OF_EREZEPTID);
                    sqlCmd.CommandTimeout = 600;
                    sqlCmd.ExecuteNonQuery();

                    // in TMP_ERezept_Id Tabelle speichern
                    Log.getInstance().info(this,
                        "E-Rezept-Ids aus der CSV-Datei in der Tabelle speichern ...");
                    // One INSERT per id on the same command, so n ids mean n round trips. The
                    // @value1 parameter stays in the command's collection when the base-data
                    // script runs on this command next, alongside @apoIK.
                    sqlCmd.CommandText = "INSERT INTO #TMP_ERezept_Id (ERezeptId) Values (@value1)";
                    sqlCmd.Parameters.Add("@value1", SqlDbType.VarChar, 22);
                    // Duplicates in the list are inserted as often as they occur, because the
                    // table has no key.
                    foreach (var eRezeptId in this.listOfERezeptIds)
                    {
                        sqlCmd.Parameters["@value1"].Value = eRezeptId;
                        sqlCmd.ExecuteNonQuery();
                    }

                    // Datentabelle mit den relevanten Daten für den Export erzeugen
                    Log.getInstance().info(this,
                        "C) Erzeuge Tabelle mit den Grunddaten für die E-Rezept-Ids aus der CSV-Datei, die bei DORDADEX/AVN vorhanden sind ...");
                    // Both the generated table name and the caller's month condition are inserted
                    // into the comparison script as text before it runs.
                    sqlCmd.CommandText = Resources.EinlieferungsabgleichGrunddaten
                        .Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME).Replace(SQL_JJMM_BETWEEN,
                            this.sqlBetweenForEinlieferungsAbgleich);
                    sqlCmd.Parameters.Add("@apoIK", SqlDbType.Int);
                    sqlCmd.Parameters["@apoIK"].Value = this.ApoIK;

                    sqlCmd.Prepare();
                    sqlCmd.ExecuteNonQuery();

                    // Ermittle die E-Rezept-Ids, die NICHT im Perseus bzw. lokal vorhanden sind und NICHT abgeglichen werden können
                    Log.getInstance().info(this,
                        "D) Ermittle die E-Rezept-Ids, die NICHT im Perseus bzw. lokal vorhanden sind und NICHT abgeglichen werden können ...");
                    // Finds list ids with no base-data row. With the list A, B, C and base rows
                    // only for A and C, the reader returns B. The result feeds the not-found
                    // summary row and the Einlieferungsabgleich detail table.
                    sqlCmd.CommandText =
                        "SELECT ERezeptId FROM #TMP_ERezept_Id WHERE ERezeptId NOT IN (SELECT DISTINCT ERezeptId FROM " +
                        TMP_TABLENAME + ")";
                    sdr = sqlCmd.ExecuteReader();
                    // Must run before FillDataTableForAlleERezepte, which reads the count of the
                    // list filled here. It also closes the reader, so the connection is free for
                    // the next command.
                    FillListeWithERezeptIdsNotFound(sdr);

                    sqlCmd.Dispose();
                }
                else
                {
                    // Each constructor sets one of the two known modes. If this branch runs, the
                    // finally block still executes with sqlConn null, so nothing is dropped or
                    // closed.
                    InfoMessageBox.ShowBox(null, "Unbekannter Modus für EManagerResource.", "Fehler", "Abbruch");
                    return;
                }

                // EManager mode only. This must run before any detail table is filled, because
                // FillDataTablesWithDetaildaten reads the Fehlercodes column from this dictionary.
                // It uses its own connection on the yearly catalog, so it does not need the
                // temporary table.
                if (IsModusEManager()) FillDictionaryWithFehlercodesForERezeptIds();

                // AND-prefixed form for the summary script. The WHERE-prefixed form is built later
                // for the Alle detail table. Both come out empty when neither hiding setting is
                // active.
                string sqlBedingungForPotentiellAusgeblendete =
                    GetSQLBedingungForPotentiellAusgeblendete(false);

                // From here on, both modes run the same queries against the generated table.
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandText =
                    Resources.EManagerAlleERezepte.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME).Replace(
                        SQL_WHERE_OHNE_VOR_PRUEFUNG,
                        sqlBedingungForPotentiellAusgeblendete);
                // The all-prescriptions summary. In comparison mode its fill method also appends
                // the not-found row.
                sdrAlleERezepte = sqlCmd.ExecuteReader();
                FillDataTableForAlleERezepte(sdrAlleERezepte, this.dataTableAlleERezepte);
                sqlCmd.Dispose();

                // Each summary table gets a fresh command with a 600 second timeout. Its fill
                // method closes the reader before the next command runs, because without MARS a
                // SqlConnection allows one open reader at a time.
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText =
                    Resources.EManagerAbgerechnet.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sdrAbgerechnet = sqlCmd.ExecuteReader();
                FillDataTableForAbgerechnet(sdrAbgerechnet, this.dataTableAbgerechnet);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText =
                    Resources.EManagerAbgerechnetHinweisVerbesserbar.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sdrAbgerechnetHinweisVerbesserbar = sqlCmd.ExecuteReader();
                FillDataTableForAbgerechnetHinweisVerbesserbar(sdrAbgerechnetHinweisVerbesserbar,
                    this.dataTableAbgerechnetHinweisVerbesserbarFehler);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText =
                    Resources.EManagerInAbrechnungFehlerfrei.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sdrInAbrechnungErezepte = sqlCmd.ExecuteReader();
                FillDataTableForInAbrechnungFehlerfrei(sdrInAbrechnungErezepte);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText =
                    Resources.EManagerHandlungOptionalEmpfohlen.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sdrHandlungOptionalEmpfohlen = sqlCmd.ExecuteReader();

                FillDataTableForHandlungOptionalEmpfohlen(sdrHandlungOptionalEmpfohlen);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                // Both the table name and the optional filter subquery go into this script. The
                // filter is the same text used later for the Nicht abrechenbar detail table, so
                // summary and detail agree.
                sqlCmd.CommandText = Resources.EManagerHandlungNotwendigFehlerNichtAbrechenbar.Replace(
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME).Replace(SQL_FILTER,
                    GetReplacementStringForFilter(TMP_TABLENAME));
                sdrHandlungNotwendigFehlerNichtAbrechenbarZurueckgewiesen = sqlCmd.ExecuteReader();
                FillDataTableForHandlungNotwenidgFehlerNichtAbrechenbar(
                    sdrHandlungNotwendigFehlerNichtAbrechenbarZurueckgewiesen);
                sqlCmd.Dispose();

                // Builds the incomplete-transfer overview from the caller's list. It uses no SQL
                // and depends on none of the queries around it.
                FillDataTableForDatenuebertragungUnvollstaendig(this.dataTableDatenuebertragungUnvollstaendig);

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerStorniertZurueckgefordert.Replace(TABLENAME_GRUNDDATEN,
                    TMP_TABLENAME);
                sdrStorniertZurueckgeforderter = sqlCmd.ExecuteReader();
                FillDataTableForStorniertZurueckgefordert(sdrStorniertZurueckgeforderter);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerVorPruefung.Replace(
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sdrErezepteVorPruefung = sqlCmd.ExecuteReader();
                FillDataTableForVorPruefung(sdrErezepteVorPruefung);
                sqlCmd.Dispose();

                // Starts the keyed detail tables from empty. Each key below is added once, and Add
                // would throw on a key already present.
                this.dicOfDataTableOfDetaildaten.Clear();

                // WHERE-prefixed form, because in the detail script this text replaces the whole
                // WHERE placeholder. When it is empty, the Alle table gets no filter at all.
                string sqlBedingungForPotentiellAusgeblendeteWithWhere =
                    GetSQLBedingungForPotentiellAusgeblendete(true);

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(
                    SQL_WHERE_BEDINGUNG,
                    sqlBedingungForPotentiellAusgeblendeteWithWhere);

                // The Alle table is filled with isAlleRezepte true, so it fills the per-id PZN
                // dictionary that GetDataTableOfArzneidataFor reads. Pre-check rows hidden from
                // Alle can reach that dictionary through VorPruefung below; hidden cancelled rows
                // cannot.
                sdrAlleDetails = sqlCmd.ExecuteReader();
                string key = "Alle";
                DataTable dtAlleDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtAlleDetaildaten);
                FillDataTablesWithDetaildaten(sdrAlleDetails, dtAlleDetaildaten, true);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // Abgerechnet takes rows with StatusId 1, a ZustandId that is neither 6 nor 7, and
                // no Art (NULL or empty).
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE (StatusId = 1 AND ZustandId != 7 AND ZustandId != 6) AND (Art IS NULL OR Art = '') ");
                sdrAbgerechnetDetails = sqlCmd.ExecuteReader();
                key = "Abgerechnet";
                DataTable dtAbgerechnetDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtAbgerechnetDetaildaten);
                FillDataTablesWithDetaildaten(sdrAbgerechnetDetails, dtAbgerechnetDetaildaten, false);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // Excludes ids that have any base row whose Art is not Hinweis. SQL's != is not
                // true for NULL, so a row with a NULL Art does not exclude its id. An id with one
                // Hinweis row and one NULL-Art row stays; an id with a Hinweis row and a Fehler
                // row is dropped.
                string notExistsHinweisOfHinweisUndVerbesserbar =
                    " AND g.ERezeptId NOT IN(SELECT DISTINCT x.ERezeptId FROM ###GRUNDDATEN### x WHERE Art != 'Hinweis') ".Replace(
                        TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // AbgerechnetHinweis takes rows with StatusId 1 and Art Hinweis, excluding two
                // listed codes. Unlike the neighbouring Abgerechnet filters, it sets no ZustandId
                // condition.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE StatusId = 1 AND Art = 'Hinweis' AND Fehlercode NOT IN ('VSYS-004', 'INT-001') " +
                    notExistsHinweisOfHinweisUndVerbesserbar);
                sdrAbgerechnetHinweisDetails = sqlCmd.ExecuteReader();
                key = "AbgerechnetHinweis";
                DataTable dtAbgerechnetHinweisDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtAbgerechnetHinweisDetaildaten);
                FillDataTablesWithDetaildaten(sdrAbgerechnetHinweisDetails, dtAbgerechnetHinweisDetaildaten, false);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // Excludes ids that also have a Fehler row. An id with both a Verbesserbar and a
                // Fehler row therefore appears only in AbgerechnetFehler.
                string notExistsFehlerOfFehlerUndVerbesserbar =
                    " AND g.ERezeptId NOT IN(SELECT DISTINCT x.ERezeptId FROM ###GRUNDDATEN### x WHERE Art = 'Fehler') ".Replace(
                        TABLENAME_GRUNDDATEN, TMP_TABLENAME);

                // AbgerechnetVerbesserbar takes rows with StatusId 1, a ZustandId that is neither
                // 6 nor 7, Art Verbesserbar, and no Fehler row for the same id.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE (StatusId = 1 AND ZustandId != 7 AND ZustandId != 6) AND Art = 'Verbesserbar' " +
                    notExistsFehlerOfFehlerUndVerbesserbar);
                sdrAbgerechnetVerbesserbarDetails = sqlCmd.ExecuteReader();
                key = "AbgerechnetVerbesserbar";
                DataTable dtAbgerechnetVerbesserbarDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtAbgerechnetVerbesserbarDetaildaten);
                FillDataTablesWithDetaildaten(sdrAbgerechnetVerbesserbarDetails, dtAbgerechnetVerbesserbarDetaildaten,
                    false);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE (StatusId = 1 AND ZustandId != 7 AND ZustandId != 6) AND Art = 'Fehler' ");
                sdrAbgerechnetFehlerDetails = sqlCmd.ExecuteReader();
                key = "AbgerechnetFehler";
                DataTable dtAbgerechnetFehlerDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtAbgerechnetFehlerDetaildaten);
                FillDataTablesWithDetaildaten(sdrAbgerechnetFehlerDetails, dtAbgerechnetFehlerDetaildaten, false);
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // InAbrechnung takes rows with StatusId 4, or ZustandId 3, or StatusId 5 with a
                // ZustandId that is neither 6 nor 7, and in each case no Art. The outer
                // parentheses make the Art test apply to all three alternatives.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE (StatusId = 4 OR ZustandId = 3 OR (StatusId = 5 AND ZustandId != 7 AND ZustandId != 6)) AND (Art IS NULL OR Art = '')");
                sdrInAbrechnungDetails = sqlCmd.ExecuteReader();
                key = "InAbrechnung";
                DataTable dtInAbrechnungDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtInAbrechnungDetaildaten);
                FillDataTablesWithDetaildaten(sdrInAbrechnungDetails, dtInAbrechnungDetaildaten, false);
                sqlCmd.Dispose();

                // Reiter: Handlung empfohlen -> Zusätzliche Hinweise -> In Abrechnung
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                // Uses its own resource script. Only the table name is replaced, and no WHERE
                // clause is inserted.
                sqlCmd.CommandText = Resources.EManagerDetaildatenNichtAbgerechnetHinweis
                    .Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sdrInAbrechnungHinweisDetails = sqlCmd.ExecuteReader();
                key = "NichtAbgerechnetHinweis";
                DataTable dtInAbrechnungHinweisDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtInAbrechnungHinweisDetaildaten);
                FillDataTablesWithDetaildaten(sdrInAbrechnungHinweisDetails, dtInAbrechnungHinweisDetaildaten, false);
                sqlCmd.Dispose();

                // Reiter: Handlung empfohlen -> Zusätzliche Hinweise -> Verbesserbare Fehler
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // NichtAbgerechnetVerbesserbar takes rows with StatusId 7, a ZustandId that is
                // neither 6 nor 7, and Art Verbesserbar.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    "  WHERE (StatusId = 7 AND ZustandId != 7 AND ZustandId != 6) AND Art = 'Verbesserbar' ");
                sdrNichtAbgerechnetVerbesserbarDetails = sqlCmd.ExecuteReader();
                key = "NichtAbgerechnetVerbesserbar";
                DataTable dtNichtAbgerechnetVerbesserbarDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtNichtAbgerechnetVerbesserbarDetaildaten);
                FillDataTablesWithDetaildaten(sdrNichtAbgerechnetVerbesserbarDetails,
                    dtNichtAbgerechnetVerbesserbarDetaildaten, false);
                sqlCmd.Dispose();

                // Reiter: Handlung NOTWENDIG -> Nicht Abrechenbar bzw. Zurückgewiesen
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace( // Fehler - Nicht abrechenbar
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // Takes rows with StatusId 8, 7 or 6, Art Fehler, and a ZustandId that is neither
                // 6 nor 7. The optional filter then keeps only ids that have some base row with a
                // code other than AH-006.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE StatusId IN (8, 7, 6) AND Art = 'Fehler' AND ZustandId != 7 AND ZustandId != 6 " +
                    GetReplacementStringForFilter(TMP_TABLENAME));
                sdrHandlungNotwendigFehlerDetails = sqlCmd.ExecuteReader();
                // Keys for the must-act tables are two phrases joined without a separator. A
                // caller of GetDataTableWithDetaildatenFor has to pass exactly this text.
                key = "Handlung notwendigNicht abrechenbar";
                DataTable dtHandlungNotwendigFehlerDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtHandlungNotwendigFehlerDetaildaten);
                FillDataTablesWithDetaildaten(sdrHandlungNotwendigFehlerDetails, dtHandlungNotwendigFehlerDetaildaten,
                    false);
                // After filling, Statustext values Hinweis or Verbesserbar in this table are
                // rewritten to Nicht abrechenbar. Other values are left as they are, and no other
                // table is touched.
                UpdateCellValues("Statustext",
                    new string[] { "Hinweis", "Verbesserbar" },
                    dtHandlungNotwendigFehlerDetaildaten, "Nicht abrechenbar");
                sqlCmd.Dispose();

                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace( // Zurückgewiesen
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE StatusId = 3 AND ZustandId != 7 AND ZustandId != 6 ");
                sdrHandlungNotwendigZurueckgewiesenDetails = sqlCmd.ExecuteReader();
                key = "Handlung notwendigZurückgewiesen";
                DataTable dtHandlungNotwendigZurueckgewiesenDetaildaten = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtHandlungNotwendigZurueckgewiesenDetaildaten);
                FillDataTablesWithDetaildaten(sdrHandlungNotwendigZurueckgewiesenDetails,
                    dtHandlungNotwendigZurueckgewiesenDetaildaten, false);
                sqlCmd.Dispose();

                // Reiter: Handlungempfohlen-Storniert-zurückgeholt
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText =
                    Resources.EManagerDetaildaten.Replace(TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // Storniert takes rows with StatusId 2 or ZustandId 6, but never ZustandId 7. Rows
                // with ZustandId 7 are picked up by VorPruefung instead.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    " WHERE (StatusId = 2 OR ZustandId = 6) AND ZustandId != 7 ");
                sdrStorniertDetails = sqlCmd.ExecuteReader();
                key = "Storniert";
                DataTable dtStorniertZurueckgeholt = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtStorniertZurueckgeholt);
                FillDataTablesWithDetaildaten(sdrStorniertDetails, dtStorniertZurueckgeholt, false);
                sqlCmd.Dispose();

                // Reiter: Handlungempfohlen-VorPrüfung
                sqlCmd = sqlConn.CreateCommand();
                sqlCmd.CommandTimeout = 600;
                sqlCmd.CommandText = Resources.EManagerDetaildaten.Replace(
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
                // VorPruefung takes rows with StatusId 0 or ZustandId 7. These are the same rows
                // the pre-check hiding condition removes from Alle.
                sqlCmd.CommandText = sqlCmd.CommandText.Replace(SQL_WHERE_BEDINGUNG,
                    "WHERE StatusId = 0 OR ZustandId = 7 ");
                sdrVorPruefungDetails = sqlCmd.ExecuteReader();
                key = "VorPruefung";
                DataTable dtVorPruefung = GetNewDataTableForDetaildaten(key);
                this.dicOfDataTableOfDetaildaten.Add(key, dtVorPruefung);

                // The pre-check rows feed the PZN dictionary only when "Alle" hides them; otherwise
                // "Alle" has already put them there.
                bool isWithZusatzdaten = Konfiguration.isEManagerVorPruefungInReiterAlleAusblenden;
                FillDataTablesWithDetaildaten(sdrVorPruefungDetails, dtVorPruefung, isWithZusatzdaten);
                sqlCmd.Dispose();

                // Comparison mode only: after the SQL detail tables, adds a detail table with one
                // placeholder row per not-found id.
                if (IsModusEinlieferungsabgleich())
                {
                    AddDataTableDetailDatenForEinlieferungsabgleich();
                }

                // Adds one detail table per month from the caller's incomplete-transfer list. The
                // list is empty in comparison mode, so nothing is added there.
                GeneriereDataTableForERezepteDatenuebertragungUnvollstaendigNachEinreichungsmonatJJMM();


                // Log Anzahl -----------------------------------------
                foreach (var keyValue in this.dicOfDataTableOfDetaildaten)
                {
                    // Logs each detail key with its row count, including the comparison and
                    // per-month tables.
                    Log.getInstance().info(this,
                        "Key: " + keyValue.Key + " - Anzahl Values: " + keyValue.Value.Rows.Count);
                }
                // ------------------------------------------------------
            }
            catch (Exception e)
            {
                // throw without an operand rethrows the original exception with its stack trace.
                // The finally block below runs before the exception reaches the caller.
                Log.getInstance().error(this, "Exception bei Methode: GenerateEManagerData()", e);
                throw;
            }
            finally
            {
                // The fill methods close their readers themselves. Closing again here is harmless
                // and also covers readers left open by an exception.
                if (sdr != null)
                {
                    sdr.Close();
                    sdr.Dispose();
                }

                if (sdrAlleERezepte != null)
                {
                    sdrAlleERezepte.Close();
                    sdrAlleERezepte.Dispose();
                }

                if (sdrAbgerechnet != null)
                {
                    sdrAbgerechnet.Close();
                    sdrAbgerechnet.Dispose();
                }

                if (sdrAbgerechnetHinweisVerbesserbar != null)
                {
                    sdrAbgerechnetHinweisVerbesserbar.Close();
                    sdrAbgerechnetHinweisVerbesserbar.Dispose();
                }

                if (sdrInAbrechnungErezepte != null)
                {
                    sdrInAbrechnungErezepte.Close();
                    sdrInAbrechnungErezepte.Dispose();
                }

                if (sdrHandlungOptionalEmpfohlen != null)
                {
                    sdrHandlungOptionalEmpfohlen.Close();
                    sdrHandlungOptionalEmpfohlen.Dispose();
                }

                if (sdrHandlungNotwendigFehlerNichtAbrechenbarZurueckgewiesen != null)
                {
                    sdrHandlungNotwendigFehlerNichtAbrechenbarZurueckgewiesen.Close();
                    sdrHandlungNotwendigFehlerNichtAbrechenbarZurueckgewiesen.Dispose();
                }

                if (sdrStorniertZurueckgeforderter != null)
                {
                    sdrStorniertZurueckgeforderter.Close();
                    sdrStorniertZurueckgeforderter.Dispose();
                }

                if (sdrErezepteVorPruefung != null)
                {
                    sdrErezepteVorPruefung.Close();
                    sdrErezepteVorPruefung.Dispose();
                }

                if (sdrAlleDetails != null)
                {
                    sdrAlleDetails.Close();
                    sdrAlleDetails.Dispose();
                }

                if (sdrAbgerechnetDetails != null)
                {
                    sdrAbgerechnetDetails.Close();
                    sdrAbgerechnetDetails.Dispose();
                }

                if (sdrAbgerechnetHinweisDetails != null)
                {
                    sdrAbgerechnetHinweisDetails.Close();
                    sdrAbgerechnetHinweisDetails.Dispose();
                }

                if (sdrAbgerechnetVerbesserbarDetails != null)
                {
                    sdrAbgerechnetVerbesserbarDetails.Close();
                    sdrAbgerechnetVerbesserbarDetails.Dispose();
                }

                if (sdrAbgerechnetFehlerDetails != null)
                {
                    sdrAbgerechnetFehlerDetails.Close();
                    sdrAbgerechnetFehlerDetails.Dispose();
                }

                if (sdrInAbrechnungDetails != null)
                {
                    sdrInAbrechnungDetails.Close();
                    sdrInAbrechnungDetails.Dispose();
                }

                if (sdrInAbrechnungHinweisDetails != null)
                {
                    sdrInAbrechnungHinweisDetails.Close();
                    sdrInAbrechnungHinweisDetails.Dispose();
                }

                if (sdrNichtAbgerechnetVerbesserbarDetails != null)
                {
                    sdrNichtAbgerechnetVerbesserbarDetails.Close();
                    sdrNichtAbgerechnetVerbesserbarDetails.Dispose();
                }

                if (sdrHandlungNotwendigFehlerDetails != null)
                {
                    sdrHandlungNotwendigFehlerDetails.Close();
                    sdrHandlungNotwendigFehlerDetails.Dispose();
                }

                if (sdrHandlungNotwendigZurueckgewiesenDetails != null)
                {
                    sdrHandlungNotwendigZurueckgewiesenDetails.Close();
                    sdrHandlungNotwendigZurueckgewiesenDetails.Dispose();
                }

                if (sdrStorniertDetails != null)
                {
                    sdrStorniertDetails.Close();
                    sdrStorniertDetails.Dispose();
                }

                if (sdrVorPruefungDetails != null)
                {
                    sdrVorPruefungDetails.Close();
                    sdrVorPruefungDetails.Dispose();
                }

                // Tries the DROP whenever a connection object exists, even if the failure came
                // before the base-data table was created. An exception from the drop is only
                // logged as a warning, so it cannot replace an exception already in flight.
                if (sqlConn != null)
                {
                    // Uses a new command on the same connection, since the command variable may
                    // hold a disposed or failed one.
                    try
                    {
                        string sql = string.Format("DROP TABLE {0}", TMP_TABLENAME);
                        Log.getInstance().info(this, sql);
                        sqlCmd = sqlConn.CreateCommand();
                        sqlCmd.CommandText = sql;
                        sqlCmd.ExecuteNonQuery();
                        sqlCmd.Dispose();
                    }
                    catch
                    {
                        Log.getInstance().warn(this,
                            "Grunddaten Tabelle des eManager konnte NICHT gedroppt werden.");
                    }
                }

                // Closed and disposed last, because the DROP above needs the connection open.
                if (sqlConn != null)
                {
                    sqlConn.Close();
                    sqlConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the extra filter for the must-act queries. &amp;&amp; binds tighter than ||, so
        /// the filter applies when the setting is AllUsers, or when it is RestrictedUsers and this
        /// view is restricted. For example, RestrictedUsers with an unrestricted view returns an
        /// empty string.
        /// </summary>
        private string GetReplacementStringForFilter(string TMP_TABLENAME)
        {
            AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung auswahlOfERezeptFehlendeQuittung =
                GlobalKonfiguration.auswahlERezepteOhneQuittungAusgeblendetImEManager.ToEnum<AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung>();
            if (auswahlOfERezeptFehlendeQuittung ==
                AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung.AllUsers ||
                isRestrictedView && auswahlOfERezeptFehlendeQuittung ==
                AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung.RestrictedUsers)
            {
                // Keeps only ids with at least one base row whose code is other than AH-006. An id
                // whose only rows carry that code, or whose codes are all NULL, drops out, because
                // <> is not true for NULL.
                return " AND g.ERezeptId IN (SELECT ERezeptId FROM ###GRUNDDATEN### WHERE Fehlercode <> 'AH-006') ".Replace(
                    TABLENAME_GRUNDDATEN, TMP_TABLENAME);
            }

            return "";
        }

        /// <summary>
        /// Every kept row is labelled Alle whatever Art the reader returns. Amounts arrive in cents
        /// and are stored as euros through Tools; KostenVersicherter is read as a 64-bit value.
        /// </summary>
        private void FillDataTableForAlleERezepte(SqlDataReader sdr, DataTable dataTableAlleERezepte)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");

            while (sdr.Read())
            {
                DataRow row = dataTableAlleERezepte.NewRow();

                string art = sdr.GetString(artOrdinal);
                row["Art"] = "Alle";

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                // Rows with an AnzahlRezepte of 0 are not added, so a month without prescriptions
                // leaves the table empty and HasDataAvailable false in EManager mode.
                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    dataTableAlleERezepte.Rows.Add(row);
                }
            }

            sdr.Close();

            // Comparison mode adds one more row for ids without base data. It has empty amounts
            // and the not-found count, and is added even when that count is 0. HasDataAvailable
            // and GetAnzahlRezeptFromDataTableAlleERezepte see this row too.
            if (IsModusEinlieferungsabgleich())
            {
                DataRow row = dataTableAlleERezepte.NewRow();
                row["Art"] = TEXT_NICHT_VORHANDEN;
                row["EinzelTaxe"] = DBNull.Value;
                row["KostenVersicherter"] = DBNull.Value;
                row["Packungen"] = DBNull.Value;
                row["AnzahlRezepte"] = this.listOfERezeptIdsFromWawiNotFound.Count;
                dataTableAlleERezepte.Rows.Add(row);
            }
        }

        private void FillListeWithERezeptIdsNotFound(SqlDataReader sdr)
        {
            // Replaces the list on each call and adds the ids in reader order.
            this.listOfERezeptIdsFromWawiNotFound = new List<string>();
            int eRezeptIdOrdinal = sdr.GetOrdinal("ERezeptId");

            while (sdr.Read())
            {
                string eRezeptId = sdr.GetString(eRezeptIdOrdinal);
                this.listOfERezeptIdsFromWawiNotFound.Add(eRezeptId);
            }

            sdr.Close();
            Log.getInstance().info(this, "Es konnte " + this.listOfERezeptIdsFromWawiNotFound.Count +
                                         " E-Rezept-Ids NICHT abgeglichen werden.");
        }

        /// <summary>
        /// In a restricted view, source rows whose Art is Ohne Meldungen are skipped; every other
        /// row is labelled In Abrechnung. If several source rows remain, several rows with that
        /// label are added, and GetAnzahlRezeptFromDataTableInAbrechnungERezepte reads only the
        /// first.
        /// </summary>
        private void FillDataTableForInAbrechnungFehlerfrei(SqlDataReader sdr)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = this.dataTableInAbrechnungFehlerfrei.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = "In Abrechnung";
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    this.dataTableInAbrechnungFehlerfrei.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Keeps the source Art, because the Hinweis and Verbesserbar count methods look rows up by
        /// that text.
        /// </summary>
        private void FillDataTableForHandlungOptionalEmpfohlen(SqlDataReader sdr)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = this.dataTableHandlungOptionalEmpfohlen.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = art;
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    this.dataTableHandlungOptionalEmpfohlen.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Follows the same pattern as the other summary fills and keeps the source Art. The count
        /// methods look up rows whose Art is Nicht abrechenbar or Zurückgewiesen.
        /// </summary>
        private void FillDataTableForHandlungNotwenidgFehlerNichtAbrechenbar(SqlDataReader sdr)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = sdr.GetString(artOrdinal);
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Labels every kept row Abgerechnet. GetAnzahlRezeptFromDataTableAbgerechnetERezepte reads
        /// only its first row.
        /// </summary>
        private void FillDataTableForAbgerechnet(SqlDataReader sdr, DataTable dt)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = dt.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = "Abgerechnet";
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    dt.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Keeps the source Art. GetAnzahlRezeptFromDataTableAbgerechnetERezepte adds up the rows
        /// whose Art is Hinweis, Verbesserbar or Fehler.
        /// </summary>
        private void FillDataTableForAbgerechnetHinweisVerbesserbar(SqlDataReader sdr, DataTable dt)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = dt.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = art;
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                int anzahlRezepte = sdr.GetInt32(anzahlRezepteOrdinal);
                row["AnzahlRezepte"] = anzahlRezepte;

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    dt.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Adds one row per month in the helper's dictionary, in its enumeration order, and nothing
        /// when the caller's list is empty.
        /// </summary>
        private void FillDataTableForDatenuebertragungUnvollstaendig(DataTable dt)
        {
            if (IsDatenuebertragungUnvollstaendigERezepteHasData())
            {
                // jjmm, Anzahl
                Dictionary<int, int> dicOfJJMMnichtVorhandenerERezepte =
                    helper.GetDictionaryOfAnzahlAndJJMMNichtVorhandenerERezepte(
                        this.listOfDatenuebertragungUnvollstaendigERezepte);

                foreach (var keyValue in dicOfJJMMnichtVorhandenerERezepte)
                {
                    DataRow row = dt.NewRow();
                    row["Statustext"] = TEXT_BITTE_NOCHMAL_SENDEN;
                    int jjmm = keyValue.Key;
                    row["jjmm"] = jjmm;
                    // jjmm plus 200000 is passed to a JJJJMM formatter; for a jjmm of 2403 it
                    // receives 202403. The local jjmm hides the field of the same name.
                    row["jjmmText"] = Tools.getMonatShortJahrTextForJJJJMM(jjmm + 200000);
                    int anzahl = keyValue.Value;
                    row["AnzahlRezepte"] = anzahl;
                    dt.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Labels every kept row Storniert - zurückgeholt. Its count method reads only the first
        /// row.
        /// </summary>
        private void FillDataTableForStorniertZurueckgefordert(SqlDataReader sdr)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = this.dataTableStorniert.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = "Storniert - zurückgeholt";
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    this.dataTableStorniert.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Labels every kept row Vor Prüfung. Its count method reads only the first row.
        /// </summary>
        private void FillDataTableForVorPruefung(SqlDataReader sdr)
        {
            int artOrdinal = sdr.GetOrdinal("Art");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int kostenVersichrerterOrdinal = sdr.GetOrdinal("KostenVersicherter");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int anzahlRezepteOrdinal = sdr.GetOrdinal("AnzahlRezepte");
            while (sdr.Read())
            {
                DataRow row = this.dataTableVorPruefung.NewRow();

                string art = sdr.GetString(artOrdinal);
                if (isRestrictedView && art.Equals(ART_OHNE_MELDUNGEN))
                {
                    continue;
                }
                else
                {
                    row["Art"] = "Vor Prüfung";
                }

                row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                row["KostenVersicherter"] = Tools.getEuroFromCent(sdr.GetInt64(kostenVersichrerterOrdinal));
                row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                row["AnzahlRezepte"] = sdr.GetInt32(anzahlRezepteOrdinal);

                if (sdr.GetInt32(anzahlRezepteOrdinal) != 0)
                {
                    this.dataTableVorPruefung.Rows.Add(row);
                }
            }

            sdr.Close();
        }

        /// <summary>
        /// Turns one detail reader into rows of dt. Rows without a Stelle are skipped, each
        /// id/position/batch combination is kept once, row colours alternate per id, and each row
        /// gets that id's codes from dicOfERezeptIdsWithAllFehlercodes. With isAlleRezepte, the
        /// PZN, position, date, packs, batch and factor are also stored per id for
        /// GetDataTableOfArzneidataFor. At the end, every row of an id that has any batch-position
        /// row is marked as Zusatzdaten.
        /// </summary>
        private void FillDataTablesWithDetaildaten(SqlDataReader sdr, DataTable dt, bool isAlleRezepte)
        {
            int eRezeptIdOrdinal = sdr.GetOrdinal("ERezeptId");
            int statustextOrdinal = sdr.GetOrdinal("Statustext");
            int zustandtextOrdinal = sdr.GetOrdinal("Zustandtext");
            int artOrdinal = sdr.GetOrdinal("Art");
            int jjmmOrdinal = sdr.GetOrdinal("JJMM");
            int picOrdinal = sdr.GetOrdinal("PIC");
            int positionOrdinal = sdr.GetOrdinal("Stelle");
            int chargenNrOrdinal = sdr.GetOrdinal("ChargenNr");
            int chargenPosOrdinal = sdr.GetOrdinal("ChargenPos");
            int statusIdOrdinal = sdr.GetOrdinal("StatusId");
            int zustandIdOrdinal = sdr.GetOrdinal("ZustandId");
            int pznOrdinal = sdr.GetOrdinal("PZN");
            int packungenOrdinal = sdr.GetOrdinal("Packungen");
            int faktordezimalOrdinal = sdr.GetOrdinal("Faktordezimal");
            int einzeltaxeOrdinal = sdr.GetOrdinal("EinzelTaxe");
            int zuzahlungOrdinal = sdr.GetOrdinal("Zuzahlung");
            int versicherteNrOrdinal = sdr.GetOrdinal("VersichertenNr");
            // The reader column is spelled KostentreagerIK and the table column KostentraegerIK.
            // The script's alias must match this spelling, or GetOrdinal throws
            // IndexOutOfRangeException.
            int kostentraegerIKOrdinal = sdr.GetOrdinal("KostentreagerIK");
            int betriebsstaettenNrOrdinal = sdr.GetOrdinal("BetriebsstaettenNr");
            int arztNrOrdinal = sdr.GetOrdinal("ArztNr");
            int geburtsdatumOrdinal = sdr.GetOrdinal("Geburtsdatum");
            int abgabedatumOrdinal = sdr.GetOrdinal("Abgabedatum");
            int ausstellungsdatumOrdinal = sdr.GetOrdinal("Ausstellungsdatum");
            int einreichungsdatumOrdinal = sdr.GetOrdinal("EinreichungsDatum");
            int signierungsdatumOrdinal = sdr.GetOrdinal("SignierungsDatum");
            int quittungsdatumOrdinal = sdr.GetOrdinal("QuittungsDatum");
            int augeOrdinal = sdr.GetOrdinal("Auge");
            int customZustandOrdinal = sdr.GetOrdinal("CustomZustand");

            // Created per call, so duplicates are only removed within one table. Contains scans
            // the list, so each lookup costs time linear in the number of rows kept so far.
            List<string> listOfVisitedPicAndPositionCombination = new List<string>();
            // Ids with at least one row whose batch position is not 0. It drives the flag on
            // dictionary entries and the back-fill at the end.
            List<string> listOfERezeptIdsWithZusatzdaten = new List<string>();
            // Starts as false, and the empty lastERezeptId differs from any id, so the first row
            // toggles it to true and gets RowFormatId 0.
            bool isAlternateRowColor = false;
            string lastERezeptId = "";

            while (sdr.Read())
            {
                // Reader rows with a NULL Stelle are dropped entirely: they produce no table row
                // and no dictionary entry.
                if (sdr.IsDBNull(positionOrdinal) == false)
                {
                    string eRezeptId = sdr.GetString(eRezeptIdOrdinal);
                    // GetByte does no conversion, so Stelle must arrive as tinyint. Any other SQL
                    // type throws InvalidCastException.
                    int position = sdr.GetByte(positionOrdinal);
                    // NULL batch values become empty text in the key, while 0 stays 0. For id X
                    // and position 1, ChargenNr NULL gives X|1|| and ChargenNr 0 gives X|1|0|.
                    // Both rows are kept, although both show an empty ChargenNr below.
                    var chargenNrValue = sdr.IsDBNull(chargenNrOrdinal) ? "" : sdr.GetInt16(chargenNrOrdinal) + "";
                    var chargenPosValue = sdr.IsDBNull(chargenPosOrdinal) ? "" : sdr.GetInt16(chargenPosOrdinal) + "";
                    // Rows are de-duplicated per table by prescription id, position, batch number
                    // and batch position, joined with a separator. Only the first reader row
                    // for a combination becomes a row; later ones are skipped completely,
                    // including their entry in the PZN dictionary.
                    string distinctCombination = eRezeptId + "|" + position + "|" + chargenNrValue + "|" + chargenPosValue;
                    if (!listOfVisitedPicAndPositionCombination.Contains(distinctCombination))
                    {
                        listOfVisitedPicAndPositionCombination.Add(distinctCombination);
                        DataRow row = dt.NewRow();

                        row["ERezeptId"] = eRezeptId;

                        row["Statustext"] = sdr.GetString(statustextOrdinal);
                        row["Zustandtext"] = sdr.GetString(zustandtextOrdinal);
                        row["JJMM"] = sdr.GetInt32(jjmmOrdinal);
                        row["PIC"] = sdr.GetInt32(picOrdinal);
                        row["Stelle"] = position;

                        // 0 and NULL are both shown as empty. The same applies to ChargenPos
                        // below.
                        if (sdr.IsDBNull(chargenNrOrdinal) || sdr.GetInt16(chargenNrOrdinal) == 0)
                        {
                            row["ChargenNr"] = DBNull.Value;
                        }
                        else
                        {
                            row["ChargenNr"] = sdr.GetInt16(chargenNrOrdinal);
                        }

                        if (sdr.IsDBNull(chargenPosOrdinal) || sdr.GetInt16(chargenPosOrdinal) == 0)
                        {
                            row["ChargenPos"] = DBNull.Value;
                        }
                        else
                        {
                            row["ChargenPos"] = sdr.GetInt16(chargenPosOrdinal);
                        }

                        // A batch position other than 0 marks the row and records its id for the
                        // dictionary flag and the back-fill.
                        if (sdr.IsDBNull(chargenPosOrdinal) || sdr.GetInt16(chargenPosOrdinal) == 0)
                        {
                            row["IsZusatzdatenRow"] = false;
                        }
                        else
                        {
                            row["IsZusatzdatenRow"] = true;
                            if (!listOfERezeptIdsWithZusatzdaten.Contains(eRezeptId))
                            {
                                listOfERezeptIdsWithZusatzdaten.Add(eRezeptId);
                            }
                        }

                        // GetInt64 needs PZN to be a non-null bigint. The value goes into the row
                        // and, for Alle, into the dictionary.
                        long pzn = sdr.GetInt64(pznOrdinal);
                        row["PZN"] = pzn;

                        // 0 packs is shown as empty. The column must not be NULL, since GetInt32
                        // throws on NULL.
                        if (sdr.GetInt32(packungenOrdinal) == 0)
                        {
                            row["Packungen"] = DBNull.Value;
                        }
                        else
                        {
                            row["Packungen"] = sdr.GetInt32(packungenOrdinal);
                        }

                        // Whole factors are formatted as integer text and others with their
                        // decimals. The result is then put into the Decimal column Faktordezimal.
                        row["Faktordezimal"] = GetFaktorDezimalAsString(sdr.GetDecimal(faktordezimalOrdinal));
                        row["EinzelTaxe"] = Tools.getEuroFromCent(sdr.GetInt32(einzeltaxeOrdinal));
                        row["Zuzahlung"] = Tools.getEuroFromCent(sdr.GetInt32(zuzahlungOrdinal));

                        // An IK of 0 and a NULL IK both become DBNull.
                        if (sdr.IsDBNull(kostentraegerIKOrdinal) || sdr.GetInt32(kostentraegerIKOrdinal) == 0)
                        {
                            row["KostentraegerIK"] = DBNull.Value;
                        }
                        else
                        {
                            row["KostentraegerIK"] = sdr.GetInt32(kostentraegerIKOrdinal);
                        }

                        if (sdr.IsDBNull(versicherteNrOrdinal))
                        {
                            row["VersichertenNr"] = DBNull.Value;
                        }
                        else
                        {
                            row["VersichertenNr"] = sdr.GetString(versicherteNrOrdinal);
                        }

                        if (sdr.IsDBNull(betriebsstaettenNrOrdinal))
                        {
                            row["BetriebsstaettenNr"] = DBNull.Value;
                        }
                        else
                        {
                            row["BetriebsstaettenNr"] = sdr.GetString(betriebsstaettenNrOrdinal);
                        }

                        if (sdr.IsDBNull(arztNrOrdinal))
                        {
                            row["ArztNr"] = DBNull.Value;
                        }
                        else
                        {
                            row["ArztNr"] = sdr.GetString(arztNrOrdinal);
                        }

                        if (sdr.IsDBNull(geburtsdatumOrdinal))
                        {
                            row["Geburtsdatum"] = DBNull.Value;
                        }
                        else
                        {
                            row["Geburtsdatum"] = sdr.GetDateTime(geburtsdatumOrdinal);
                        }

                        if (sdr.IsDBNull(ausstellungsdatumOrdinal))
                        {
                            row["Ausstellungsdatum"] = DBNull.Value;
                        }
                        else
                        {
                            row["Ausstellungsdatum"] = sdr.GetDateTime(ausstellungsdatumOrdinal);
                        }

                        // DateTime.MinValue marks a missing or default Abgabedatum. The dictionary
                        // step below turns it into 0.
                        DateTime abgabedatum;
                        if (sdr.IsDBNull(abgabedatumOrdinal) ||
                            DateTime.Compare(sdr.GetDateTime(abgabedatumOrdinal), Constants.DEFAULT_DATUM_01_01_1900) ==
                            0)
                        {
                            row["Abgabedatum"] = DBNull.Value;
                            abgabedatum = DateTime.MinValue;
                        }
                        else
                        {
                            row["Abgabedatum"] = sdr.GetDateTime(abgabedatumOrdinal);
                            abgabedatum = sdr.GetDateTime(abgabedatumOrdinal);
                        }

                        // Toggles whenever the id differs from the last added row, so the reader
                        // must deliver rows grouped by id. For ids A, A, B, A the RowFormatId
                        // values are 0, 0, 1, 0. Skipped duplicates do not change lastERezeptId.
                        if (!lastERezeptId.Equals(eRezeptId))
                        {
                            isAlternateRowColor = !isAlternateRowColor;
                        }

                        row["RowFormatId"] = isAlternateRowColor ? 0 : 1;

                        // IsAuge is true only when the column holds 1. GetInt32 requires the
                        // column to be non-null.
                        row["IsAuge"] = sdr.GetInt32(augeOrdinal) == 1;

                        if (sdr.IsDBNull(customZustandOrdinal))
                        {
                            row["CustomZustand"] = DBNull.Value;
                        }
                        else
                        {
                            row["CustomZustand"] = sdr.GetString(customZustandOrdinal);
                        }

                        // neue Datums-Spalten
                        if (IsDatumNullOrDefault(sdr, einreichungsdatumOrdinal))
                        {
                            row["EinreichungsDatum"] = DBNull.Value;
                        }
                        else
                        {
                            row["EinreichungsDatum"] = sdr.GetDateTime(einreichungsdatumOrdinal);
                        }

                        if (IsDatumNullOrDefault(sdr, signierungsdatumOrdinal))
                        {
                            row["SignierungsDatum"] = DBNull.Value;
                        }
                        else
                        {
                            row["SignierungsDatum"] = sdr.GetDateTime(signierungsdatumOrdinal);
                        }

                        if (IsDatumNullOrDefault(sdr, quittungsdatumOrdinal))
                        {
                            row["QuittungsDatum"] = DBNull.Value;
                        }
                        else
                        {
                            row["QuittungsDatum"] = sdr.GetDateTime(quittungsdatumOrdinal);
                        }

                        // Fehlercodes

                        string fehlercodes = null;
                        // TryGetValue leaves fehlercodes null for ids without codes, and those
                        // rows show an empty string.
                        this.dicOfERezeptIdsWithAllFehlercodes.TryGetValue(eRezeptId, out fehlercodes);
                        if (fehlercodes == null)
                        {
                            row["Fehlercodes"] = "";
                        }
                        else
                        {
                            row["Fehlercodes"] = fehlercodes;
                        }

                        dt.Rows.Add(row);

                        lastERezeptId = eRezeptId;

                        // Abgabedatum und PZN im Dictionary ablegen

                        if (isAlleRezepte)
                        {
                            // The list for an id is created on its first added row. Later rows of
                            // the same id append to it in reader order.
                            List<PznPositionAbgabedatum> listOfPznPositionAbgabedatum = null;
                            if (!this.dicOfERezeptIdsWithPznPositionAbgabedatum.TryGetValue(eRezeptId,
                                    out listOfPznPositionAbgabedatum))
                            {
                                listOfPznPositionAbgabedatum = new List<PznPositionAbgabedatum>();
                                this.dicOfERezeptIdsWithPznPositionAbgabedatum.Add(
                                    eRezeptId, listOfPznPositionAbgabedatum);
                            }

                            PznPositionAbgabedatum pznPositionAbgabedatum = new PznPositionAbgabedatum();

                            // Stored as a YYYYMMDD number, or as 0 when the date was missing or
                            // the default. GetDataTableOfArzneidataFor compares it with 20220101
                            // to choose the lookup.
                            pznPositionAbgabedatum.AbgabedatumAsYYYYMMDD =
                                DateTime.Compare(abgabedatum, DateTime.MinValue) == 0
                                    ? 0
                                    : Tools.getYYYYMMDDFromDateTime(abgabedatum);
                            pznPositionAbgabedatum.Position = position;
                            pznPositionAbgabedatum.Pzn = pzn;
                            pznPositionAbgabedatum.Packungen = sdr.GetInt32(packungenOrdinal);
                            pznPositionAbgabedatum.ChargenNr = sdr.IsDBNull(chargenNrOrdinal) ? (short)0 : sdr.GetInt16(chargenNrOrdinal);
                            pznPositionAbgabedatum.ChargenPos = sdr.IsDBNull(chargenPosOrdinal) ? (short)0 : sdr.GetInt16(chargenPosOrdinal);
                            pznPositionAbgabedatum.Faktor = sdr.GetDecimal(faktordezimalOrdinal);
                            // Reflects only the ids seen so far in this call. If an id's first row
                            // has no batch position and a later one has, the earlier entry keeps
                            // false; GetDataTableOfArzneidataFor still reports true once a flagged
                            // entry of that id yields a row.
                            pznPositionAbgabedatum.IsZusatzdatenRow = listOfERezeptIdsWithZusatzdaten.Contains(eRezeptId);
                            listOfPznPositionAbgabedatum.Add(pznPositionAbgabedatum);
                        }
                    }
                }
            }

            // Back-fill step: rows added before the id's first batch-position row are marked too,
            // so every row of such an id carries true in the table.
            SetZusatzdatenTrueForUebergeordneteERezeptIds(listOfERezeptIdsWithZusatzdaten, dt);

            sdr.Close();
        }

        /// <summary>
        /// Sets IsZusatzdatenRow on every row of dt whose id, compared as text, is in the list. It
        /// leaves other rows as they are.
        /// </summary>
        private void SetZusatzdatenTrueForUebergeordneteERezeptIds(List<string> listOfERezeptIdsWithZusatzdaten, DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                if (listOfERezeptIdsWithZusatzdaten.Contains(row["ERezeptId"].ToString()))
                {
                    row["IsZusatzdatenRow"] = true;
                }
            }
        }

        /// <summary>
        /// True for NULL or for the 1900 default date. GetDateTime throws if the column is not a
        /// date type.
        /// </summary>
        private bool IsDatumNullOrDefault(SqlDataReader sdr, int datumPos)
        {
            return sdr.IsDBNull(datumPos) || sdr.GetDateTime(datumPos) == Constants.DATUM_01_01_1900;
        }

        /// <summary>
        /// Comparison mode only: builds a detail table with one row per not-found id, with the
        /// status texts set and every data column empty. Columns not set here, such as Fehlercodes,
        /// CustomZustand, KostenVersicherter or the submission dates, stay DBNull as NewRow leaves
        /// them.
        /// </summary>
        private void AddDataTableDetailDatenForEinlieferungsabgleich()
        {
            string key = "Einlieferungsabgleich";
            DataTable dtEinlieferungsabgleich = GetNewDataTableForDetaildaten(key);
            this.dicOfDataTableOfDetaildaten.Add(key, dtEinlieferungsabgleich);

            bool isAlternateRowColor = false;
            string lastERezeptId = "";

            // Runs in list order. An id listed twice gives two rows with the same colour when they
            // are adjacent.
            foreach (var eRezeptId in this.listOfERezeptIdsFromWawiNotFound)
            {
                DataRow row = dtEinlieferungsabgleich.NewRow();

                row["ERezeptId"] = eRezeptId;

                row["Statustext"] = TEXT_NICHT_VORHANDEN;
                row["Zustandtext"] = TEXT_NICHT_VORHANDEN;

                if (!lastERezeptId.Equals(eRezeptId))
                {
                    isAlternateRowColor = !isAlternateRowColor;
                }

                row["RowFormatId"] = isAlternateRowColor ? 0 : 1;

                // Looked up per row through AugeResource, so the number of lookups equals the
                // number of not-found ids.
                row["IsAuge"] = AugeResource.IsERezeptIdExistingForAuge(eRezeptId);

                lastERezeptId = eRezeptId;

                row["JJMM"] = DBNull.Value;
                row["PIC"] = DBNull.Value;
                row["Stelle"] = DBNull.Value;
                row["ChargenNr"] = DBNull.Value;
                row["ChargenPos"] = DBNull.Value;
                row["PZN"] = DBNull.Value;
                row["Packungen"] = DBNull.Value;
                row["Faktordezimal"] = DBNull.Value;
                row["EinzelTaxe"] = DBNull.Value;
                row["Zuzahlung"] = DBNull.Value;
                row["VersichertenNr"] = DBNull.Value;
                row["KostentraegerIK"] = DBNull.Value;
                row["BetriebsstaettenNr"] = DBNull.Value;
                row["ArztNr"] = DBNull.Value;
                row["Geburtsdatum"] = DBNull.Value;
                row["Abgabedatum"] = DBNull.Value;
                row["Ausstellungsdatum"] = DBNull.Value;

                dtEinlieferungsabgleich.Rows.Add(row);
            }
        }

        /// <summary>
        /// Returns null when no Alle table exists.
        /// </summary>
        private DataTable GetDataTableWithDetaildatenForAlleRezepte()
        {
            DataTable dt = null;
            this.dicOfDataTableOfDetaildaten.TryGetValue("Alle", out dt);

            return dt;
        }

        /// <summary>
        /// Builds one detail table per month from the caller's incomplete-transfer list, keyed
        /// UebertragungUnvollstaendig- plus the month. For each month the whole list is scanned, so
        /// m months and n entries mean m times n checks.
        /// </summary>
        private void GeneriereDataTableForERezepteDatenuebertragungUnvollstaendigNachEinreichungsmonatJJMM()
        {
            if (IsDatenuebertragungUnvollstaendigERezepteHasData())
            {
                // jjmm, Anzahl
                Dictionary<int, int> dicOfJJMMnichtVorhandenerERezepte =
                    helper.GetDictionaryOfAnzahlAndJJMMNichtVorhandenerERezepte(
                        this.listOfDatenuebertragungUnvollstaendigERezepte);

                // Declared outside the month loop, so the row colour alternation carries on from
                // one month's table into the next.
                bool isAlternateRowColor = false;
                string lastERezeptId = "";

                foreach (var keyValue in dicOfJJMMnichtVorhandenerERezepte)
                {
                    int jjmm = keyValue.Key;
                    // Key text for GetDataTableWithDetaildatenFor; for month 2403 it is
                    // UebertragungUnvollstaendig-2403. Dictionary keys are unique, so each month's
                    // Add uses a new key.
                    string key = "UebertragungUnvollstaendig-" + jjmm;
                    DataTable dt = GetNewDataTableForDetaildaten(key);
                    this.dicOfDataTableOfDetaildaten.Add(key, dt);

                    foreach (var nichtVorhandenerERezepteDTO in this.listOfDatenuebertragungUnvollstaendigERezepte)
                    {
                        if (nichtVorhandenerERezepteDTO.jjmm == jjmm)
                        {
                            string eRezeptId = nichtVorhandenerERezepteDTO.eRezeptId;
                            DataRow row = dt.NewRow();
                            row["ERezeptId"] = eRezeptId;
                            row["Statustext"] = TEXT_BITTE_NOCHMAL_SENDEN;
                            row["Zustandtext"] = TEXT_BITTE_NOCHMAL_SENDEN;

                            if (!lastERezeptId.Equals(eRezeptId))
                            {
                                isAlternateRowColor = !isAlternateRowColor;
                            }

                            row["RowFormatId"] = isAlternateRowColor ? 0 : 1;
                            row["IsAuge"] = AugeResource.IsERezeptIdExistingForAuge(eRezeptId);

                            lastERezeptId = eRezeptId;

                            row["JJMM"] = DBNull.Value;
                            row["PIC"] = DBNull.Value;
                            row["Stelle"] = DBNull.Value;
                            row["ChargenNr"] = DBNull.Value;
                            row["ChargenPos"] = DBNull.Value;
                            row["PZN"] = DBNull.Value;
                            row["Packungen"] = DBNull.Value;
                            row["Faktordezimal"] = DBNull.Value;
                            row["EinzelTaxe"] = DBNull.Value;
                            row["KostenVersicherter"] = DBNull.Value;
                            row["VersichertenNr"] = DBNull.Value;
                            row["KostentraegerIK"] = DBNull.Value;
                            row["BetriebsstaettenNr"] = DBNull.Value;
                            row["ArztNr"] = DBNull.Value;
                            row["Geburtsdatum"] = DBNull.Value;
                            row["Abgabedatum"] = DBNull.Value;
                            row["Ausstellungsdatum"] = DBNull.Value;
                            // The only data column filled here: the date of the attempted
                            // submission, taken from the DTO.
                            row["EinreichungsDatum"] = nichtVorhandenerERezepteDTO.datumVersuchteEinreichung;
                            dt.Rows.Add(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the column layout of every summary table and of the medicine table, then creates
        /// the message resource. Money columns are Double because the fill methods store euro
        /// values converted from cents.
        /// </summary>
        private void DefineDataTableStructures()
        {
            this.dataTableAlleERezepte = new DataTable("Alle");

            this.dataTableAlleERezepte.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableAlleERezepte.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableAlleERezepte.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableAlleERezepte.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableAlleERezepte.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableAbgerechnet = new DataTable("Abgerechnet");

            this.dataTableAbgerechnet.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableAbgerechnet.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableAbgerechnet.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableAbgerechnet.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableAbgerechnet.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableAbgerechnetHinweisVerbesserbarFehler =
                new DataTable("AbgerechnetHinweisVerbesserbar");

            this.dataTableAbgerechnetHinweisVerbesserbarFehler.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableAbgerechnetHinweisVerbesserbarFehler.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableAbgerechnetHinweisVerbesserbarFehler.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableAbgerechnetHinweisVerbesserbarFehler.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableAbgerechnetHinweisVerbesserbarFehler.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableInAbrechnungFehlerfrei = new DataTable("InAbrechnungFehlerfrei");

            this.dataTableInAbrechnungFehlerfrei.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableInAbrechnungFehlerfrei.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableInAbrechnungFehlerfrei.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableInAbrechnungFehlerfrei.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableInAbrechnungFehlerfrei.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableHandlungOptionalEmpfohlen = new DataTable("HandlungOptionalEmpfohlen");

            this.dataTableHandlungOptionalEmpfohlen.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableHandlungOptionalEmpfohlen.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableHandlungOptionalEmpfohlen.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableHandlungOptionalEmpfohlen.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableHandlungOptionalEmpfohlen.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen =
                new DataTable("HandlungNotwendig");

            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableDatenuebertragungUnvollstaendig = new DataTable("UebersichtNichtVorhandeneERezepte");

            this.dataTableDatenuebertragungUnvollstaendig.Columns.Add(
                "Statustext",
                Type.GetType("System.String"));

            this.dataTableDatenuebertragungUnvollstaendig.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableDatenuebertragungUnvollstaendig.Columns.Add(
                "jjmmText",
                Type.GetType("System.String"));

            this.dataTableDatenuebertragungUnvollstaendig.Columns.Add(
                "jjmm",
                Type.GetType("System.Int32"));

            this.dataTableStorniert = new DataTable("StorniertZurueckgeholt");

            this.dataTableStorniert.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableStorniert.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableStorniert.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableStorniert.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableStorniert.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            this.dataTableVorPruefung = new DataTable("VorPruefung");

            this.dataTableVorPruefung.Columns.Add(
                "Art",
                Type.GetType("System.String"));

            this.dataTableVorPruefung.Columns.Add(
                "EinzelTaxe",
                Type.GetType("System.Double"));

            this.dataTableVorPruefung.Columns.Add(
                "KostenVersicherter",
                Type.GetType("System.Double"));

            this.dataTableVorPruefung.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableVorPruefung.Columns.Add(
                "AnzahlRezepte",
                Type.GetType("System.Int32"));

            // Columns for GetDataTableOfArzneidataFor: article and maker text, form, amount with
            // unit, pack size text, PZN, position, packs, batch number and position, and factor.
            this.dataTableArznei = new DataTable("Arzneidaten");

            this.dataTableArznei.Columns.Add(
                "ERezeptId",
                Type.GetType("System.String"));

            this.dataTableArznei.Columns.Add(
                "ArtikelnameHersteller",
                Type.GetType("System.String"));

            this.dataTableArznei.Columns.Add(
                "Form",
                Type.GetType("System.String"));

            this.dataTableArznei.Columns.Add(
                "MengeEinheit",
                Type.GetType("System.String"));

            this.dataTableArznei.Columns.Add(
                "PackungsGroesse",
                Type.GetType("System.String"));

            this.dataTableArznei.Columns.Add(
                "PZN",
                Type.GetType("System.Int64"));

            this.dataTableArznei.Columns.Add(
                "Stelle",
                Type.GetType("System.Int32"));

            this.dataTableArznei.Columns.Add(
                "Packungen",
                Type.GetType("System.Int32"));

            this.dataTableArznei.Columns.Add(
                "ChargenNr",
                Type.GetType("System.Int32"));

            this.dataTableArznei.Columns.Add(
                "ChargenPos",
                Type.GetType("System.Int32"));

            this.dataTableArznei.Columns.Add(
                "Faktor",
                Type.GetType("System.Decimal"));

            this.meldungResource = new MeldungResource();
        }

        /// <summary>
        /// Returns a fresh table with the same 29 columns for every detail key, so all detail
        /// tables can be bound the same way. RowFormatId, Stelle, ChargenNr and ChargenPos are
        /// Int16, so the int values set by the fill code are converted on assignment.
        /// </summary>
        private DataTable GetNewDataTableForDetaildaten(string extensionTableName)
        {
            return new DataTable("DetaildatenFor" + extensionTableName)
            {
                Columns =
                {
                    { "RowFormatId", Type.GetType("System.Int16") },
                    { "ERezeptId", Type.GetType("System.String") },
                    { "Statustext", Type.GetType("System.String") },
                    { "Zustandtext", Type.GetType("System.String") },
                    { "CustomZustand", Type.GetType("System.String") },
                    { "JJMM", Type.GetType("System.Int32") },
                    { "PIC", Type.GetType("System.Int32") },
                    { "Stelle", Type.GetType("System.Int16") },
                    { "ChargenNr", Type.GetType("System.Int16") },
                    { "ChargenPos", Type.GetType("System.Int16") },
                    { "PZN", Type.GetType("System.Int64") },
                    { "Packungen", Type.GetType("System.Int32") },
                    { "Faktordezimal", Type.GetType("System.Decimal") },
                    { "EinzelTaxe", Type.GetType("System.Double") },
                    { "Zuzahlung", Type.GetType("System.Double") },
                    { "KostenVersicherter", Type.GetType("System.Double") },
                    { "VersichertenNr", Type.GetType("System.String") },
                    { "KostentraegerIK", Type.GetType("System.Int32") },
                    { "BetriebsstaettenNr", Type.GetType("System.String") },
                    { "ArztNr", Type.GetType("System.String") },
                    { "Geburtsdatum", Type.GetType("System.DateTime") },
                    { "Abgabedatum", Type.GetType("System.DateTime") },
                    { "Ausstellungsdatum", Type.GetType("System.DateTime") },
                    { "IsAuge", Type.GetType("System.Boolean") },
                    { "EinreichungsDatum", Type.GetType("System.DateTime") },
                    { "SignierungsDatum", Type.GetType("System.DateTime") },
                    { "QuittungsDatum", Type.GetType("System.DateTime") },
                    { "Fehlercodes", Type.GetType("System.String") },
                    { "IsZusatzdatenRow", Type.GetType("System.Boolean") }
                }
            };
        }

        /// <summary>
        /// The name is TMP_ plus the time value from Tools. It has no # prefix, so SQL Server
        /// treats it as an ordinary table, which the DROP in GenerateEManagerData removes.
        /// </summary>
        private string GetTemporaerenTabellenname()
        {
            return string.Format("TMP_{0}", Tools.getTimeInMilliSecSince1970());
        }

        /// <summary>
        /// Returns null and logs a warning when the key is unknown, so callers must handle null.
        /// </summary>
        public DataTable GetDataTableWithDetaildatenFor(string key)
        {
            DataTable dt = null;
            this.dicOfDataTableOfDetaildaten.TryGetValue(key, out dt);
            if (dt == null)
            {
                Log.getInstance().warn(this, "KEINE DataTable (aller Rezepte) für Key (zusammengesetzt aus Status-Id und Art): " + key + " vorhanden");
            }

            return dt;
        }

        /// <summary>
        /// Values below 2020 return null without any query. A null or empty id gives an empty
        /// message list, which still goes through meldungResource, so a table comes back.
        /// </summary>
        public DataTable GetDataTableOfMeldungenFor(string eRezeptId, int myJJMM)
        {
            if (myJJMM < 2020)
            {
                return null;
            }

            AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung
                auswahlOfERezeptFehlendeQuittungInEmanagerView =
                    GlobalKonfiguration.auswahlERezepteOhneQuittungAusgeblendetImEManager
                        .ToEnum<AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung>();

            // Applies the same rule as GetReplacementStringForFilter: the setting is AllUsers, or
            // it is RestrictedUsers and the view is restricted.
            bool isOhneArtImEManagerAusblenden = auswahlOfERezeptFehlendeQuittungInEmanagerView == AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung.AllUsers ||
                                                 (isRestrictedView && auswahlOfERezeptFehlendeQuittungInEmanagerView ==
                                                  AuswahlERezeptFehlendeQuittungVisible.AuswahlOfERezeptFehlendeQuittung.RestrictedUsers);

            List<Meldung> listOfMeldungen = String.IsNullOrEmpty(eRezeptId)
                ? new List<Meldung>()
                : Meldung.GetListOfMeldungenFor(eRezeptId, myJJMM, isOhneArtImEManagerAusblenden);

            return meldungResource.GetDataTableForMeldungen(listOfMeldungen, eRezeptId);
        }

        /// <summary>
        /// Builds medicine rows for one id from the entries the Alle pass stored. The shared table
        /// is cleared first, so a null or unknown id returns it empty. isZusatzdatenRow is true
        /// when at least one entry that produced a row was flagged.
        /// </summary>
        public DataTable GetDataTableOfArzneidataFor(string eRezeptId, out bool isZusatzdatenRow)
        {
            isZusatzdatenRow = false;

            this.dataTableArznei.Clear();

            if (eRezeptId == null)
            {
                return this.dataTableArznei;
            }

            List<PznPositionAbgabedatum> listOfPznPositionAbgabedatum = null;
            if (this.dicOfERezeptIdsWithPznPositionAbgabedatum.TryGetValue(eRezeptId,
                    out listOfPznPositionAbgabedatum))
            {
                foreach (var pznPositionAbgabedatum in listOfPznPositionAbgabedatum)
                {
                    // Entries with a PZN of 0 or below are skipped.
                    if (pznPositionAbgabedatum.Pzn > 0)
                    {
                        // A date after 20220101 selects the cached record valid on that date.
                        // Otherwise, including the 0 stored for a missing date, the newest record
                        // for the PZN is used. When no record is found, no row is added.
                        Arzneimitteldatensatz arzneimitteldatensatz = pznPositionAbgabedatum.AbgabedatumAsYYYYMMDD > 20220101
                            ? Arzneimitteldatensatz.GetCachedDatensatzForPZNGueltigkeitsDatum(pznPositionAbgabedatum.Pzn,
                                pznPositionAbgabedatum.AbgabedatumAsYYYYMMDD)
                            : Arzneimitteldatensatz.GetAktuellstenDatensatzForPZN(pznPositionAbgabedatum.Pzn);
                        if (arzneimitteldatensatz != null)
                        {
                            DataRow row = this.dataTableArznei.NewRow();
                            row["ERezeptId"] = eRezeptId;
                            // Short name followed by ' | ' and the maker name, or by nothing when
                            // the maker is not found.
                            row["ArtikelnameHersteller"] = arzneimitteldatensatz.Kurzname +
                                                           GetHerstellerName(arzneimitteldatensatz.HerstellerNr);
                            row["Form"] = arzneimitteldatensatz.Form;
                            row["MengeEinheit"] = arzneimitteldatensatz.Menge + " " + arzneimitteldatensatz.Einheit;
                            row["PackungsGroesse"] =
                                new PackungsGroesse(arzneimitteldatensatz.PackungsGroesse).ToString();
                            row["PZN"] = arzneimitteldatensatz.Pzn;
                            row["Stelle"] = pznPositionAbgabedatum.Position;
                            // 0 packs, 0 batch number and 0 batch position are shown as empty, as
                            // in the detail tables.
                            if (pznPositionAbgabedatum.Packungen == 0)
                            {
                                row["Packungen"] = DBNull.Value;
                            }
                            else
                            {
                                row["Packungen"] = pznPositionAbgabedatum.Packungen;
                            }

                            if (pznPositionAbgabedatum.ChargenNr == 0)
                            {
                                row["ChargenNr"] = DBNull.Value;
                            }
                            else
                            {
                                row["ChargenNr"] = pznPositionAbgabedatum.ChargenNr;
                            }

                            if (pznPositionAbgabedatum.ChargenPos == 0)
                            {
                                row["ChargenPos"] = DBNull.Value;
                            }
                            else
                            {
                                row["ChargenPos"] = pznPositionAbgabedatum.ChargenPos;
                            }

                            row["Faktor"] = GetFaktorDezimalAsString(pznPositionAbgabedatum.Faktor);

                            if (pznPositionAbgabedatum.IsZusatzdatenRow)
                            {
                                isZusatzdatenRow = true;
                            }

                            this.dataTableArznei.Rows.Add(row);
                        }
                    }
                }
            }

            return this.dataTableArznei;
        }

        /// <summary>
        /// Builds the hiding condition from two settings. Both off returns an empty string without
        /// a prefix. Both on with isWithWhere true returns ' WHERE  NOT (StatusId IN (0, 2) OR
        /// ZustandId IN (6, 7)) '. Only the pre-check setting with isWithWhere false gives ' AND
        /// NOT (StatusId = 0 OR ZustandId = 7) '.
        /// </summary>
        private string GetSQLBedingungForPotentiellAusgeblendete(bool isWithWhere)
        {
            string sql = isWithWhere ? " WHERE " : " AND ";

            if (Konfiguration.isEManagerVorPruefungInReiterAlleAusblenden &&
                !Konfiguration.isEManagerStornierteInReiterAlleAusblenden)
            {
                sql += " NOT (StatusId = 0 OR ZustandId = 7) ";
            }
            else if (!Konfiguration.isEManagerVorPruefungInReiterAlleAusblenden &&
                     Konfiguration.isEManagerStornierteInReiterAlleAusblenden)
            {
                sql += " NOT (StatusId = 2 OR ZustandId = 6) ";
            }
            else if (Konfiguration.isEManagerVorPruefungInReiterAlleAusblenden &&
                     Konfiguration.isEManagerStornierteInReiterAlleAusblenden)
            {
                sql += " NOT (StatusId IN (0, 2) OR ZustandId IN (6, 7)) ";
            }
            else
            {
                return "";
            }

            return sql;
        }

        /// <summary>
        /// For a factor of 2.00 the remainder is 0 and the result is 2. For 1.5 it is the decimal's
        /// own text, written with the current culture's separator. A whole value outside the int
        /// range throws OverflowException on the cast.
        /// </summary>
        private object GetFaktorDezimalAsString(decimal faktor)
        {
            return faktor % 1 == 0 ? (int)faktor + "" : faktor + "";
        }

        /// <summary>
        /// Aktualisiert alle Spalten (des angegebenen Spalten-Namens) in einer Data-Tabelle bei bestimmten Werten in einer anderen Spalte
        /// </summary>
        /// <param name="columnNameToCheck"> z.B. Statustext bzw. Art</param>
        /// <param name="valuesToCheck">Die jeweiligen Werte z.B. Hinweis und Verbesserbar UND NICHT Fehler</param>
        /// <param name="dt">Die Datatable mit allen E-Rezep-Ids</param>
        /// <param name="newValue">z.B. Nicht abrechenbar</param>
        private void UpdateCellValues(string columnNameToCheck, string[] valuesToCheck, DataTable dt, string newValue)
        {
            // Compares the cell text with ordinal string equality. A DBNull cell yields an empty
            // string and matches only if valuesToCheck contains an empty string.
            foreach (DataRow row in dt.Rows)
            {
                // Überprüfen Sie, ob der Wert in der jeweiligen Spalte enthalten ist.
                if (Array.Exists(valuesToCheck, element => element == row[columnNameToCheck].ToString()))
                {
                    // Aktualisieren Sie die Spalte im Dataset.
                    row[columnNameToCheck] = newValue;
                }
            }
        }

        /// <summary>
        /// Any exception from the maker cache is swallowed and treated like a missing maker, which
        /// gives an empty string.
        /// </summary>
        public string GetHerstellerName(int herstellerNr)
        {
            Hersteller hersteller = null;
            try
            {
                hersteller = Hersteller.getFromCache(herstellerNr);
            }
            catch { }

            if (hersteller == null)
            {
                return "";
            }
            else
            {
                return " | " + hersteller.getName();
            }
        }

        /// <summary>
        /// True with at least one row. In comparison mode the not-found row is always added, so
        /// this is true there even without base data.
        /// </summary>
        public bool HasDataAvailable()
        {
            return this.dataTableAlleERezepte != null && this.dataTableAlleERezepte.Rows.Count >= 1;
        }

        /// <summary>
        /// Sets IsAuge on every row of every detail table whose id matches exactly, so the flag is
        /// the same across all tabs.
        /// </summary>
        public void AktualisiereDetaildatenForAugeInDataTables(string eRezeptId, bool isAugeChecked)
        {
            foreach (var dt in this.dicOfDataTableOfDetaildaten.Values)
            {
                AktualisiereDataTableForAuge(dt, eRezeptId, isAugeChecked);
            }
        }

        private void AktualisiereDataTableForAuge(DataTable dt, string eRezeptId, bool isAugeChecked)
        {
            foreach (DataRow row in dt.Rows)
            {
                if (row["ERezeptId"].ToString().Equals(eRezeptId))
                {
                    row["IsAuge"] = isAugeChecked;
                }
            }
        }

        /// <summary>
        /// Reads the first row only, and any exception, such as an empty table, gives 0. In
        /// comparison mode with no base rows, the first row is the not-found row, so its count is
        /// returned.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableAlleERezepte()
        {
            try
            {
                return Convert.ToInt32(DataTableAlleERezepte.Rows[0]["AnzahlRezepte"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Adds the first Abgerechnet row to the Hinweis, Verbesserbar and Fehler counts. Other Art
        /// values are ignored, and a repeated Art keeps its last value. For 10 Abgerechnet, 3
        /// Hinweis and 2 Fehler the result is 15. Any exception gives 0.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableAbgerechnetERezepte()
        {
            try
            {
                int Abgerechnet = 0;
                if (DataTableAbgerechnet.Rows.Count > 0)
                {
                    Abgerechnet = DataTableAbgerechnet.Rows[0].IsNull("AnzahlRezepte")
                        ? 0
                        : Convert.ToInt32(DataTableAbgerechnet.Rows[0]["AnzahlRezepte"].ToString());
                }

                int Hinweis = 0;
                int Verbesserbar = 0;
                int Fehler = 0;
                if (DataTableAbgerechnetHinweisVerbesserbarFehler.Rows.Count > 0)
                {
                    foreach (DataRow row in DataTableAbgerechnetHinweisVerbesserbarFehler.Rows)
                    {
                        string art = row["Art"].ToString();
                        int anzahlRezepte = Convert.ToInt32(row["AnzahlRezepte"]);
                        switch (art)
                        {
                            case "Hinweis":
                                Hinweis = anzahlRezepte;
                                break;
                            case "Verbesserbar":
                                Verbesserbar = anzahlRezepte;
                                break;
                            case "Fehler":
                                Fehler = anzahlRezepte;
                                break;
                        }
                    }
                }

                return Abgerechnet + Hinweis + Verbesserbar + Fehler;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the first row only; an empty table gives 0 through the catch.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableInAbrechnungERezepte()
        {
            try
            {
                return Convert.ToInt32(DataTableInAbrechnungFehlerfrei.Rows[0]["AnzahlRezepte"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the count of the first row whose Art is Hinweis, or 0 when there is none or a
        /// conversion fails.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableHandlungOptionalHinweisERezepte()
        {
            try
            {
                foreach (DataRow item in DataTableHandlungOptionalEmpfohlen.Rows)
                {
                    if (item["Art"].ToString().Equals("Hinweis"))
                    {
                        return Convert.ToInt32(item["AnzahlRezepte"].ToString());
                    }
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the count of the first row whose Art is Verbesserbar, or 0 when there is none or
        /// a conversion fails.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableHandlungOptionalVerbesserbarERezepte()
        {
            try
            {
                foreach (DataRow item in DataTableHandlungOptionalEmpfohlen.Rows)
                {
                    if (item["Art"].ToString().Equals("Verbesserbar"))
                    {
                        return Convert.ToInt32(item["AnzahlRezepte"].ToString());
                    }
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the count of the first row whose Art is Nicht abrechenbar, or 0 when there is
        /// none or a conversion fails.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableNichtAbrechenbarERezepte()
        {
            try
            {
                foreach (DataRow item in DataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Rows)
                {
                    if (item["Art"].ToString().Equals("Nicht abrechenbar"))
                    {
                        return Convert.ToInt32(item["AnzahlRezepte"].ToString());
                    }
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the count of the first row whose Art is Zurückgewiesen, or 0 when there is none
        /// or a conversion fails.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableZurueckgewiesenERezepte()
        {
            try
            {
                foreach (DataRow item in DataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Rows)
                {
                    if (item["Art"].ToString().Equals("Zurückgewiesen"))
                    {
                        return Convert.ToInt32(item["AnzahlRezepte"].ToString());
                    }
                }

                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the first row only; an empty table gives 0 through the catch.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableStorniertERezepte()
        {
            try
            {
                return Convert.ToInt32(DataTableStorniert.Rows[0]["AnzahlRezepte"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads the first row only; an empty table gives 0 through the catch.
        /// </summary>
        internal int GetAnzahlRezeptFromDataTableVorPruefungERezepte()
        {
            try
            {
                return Convert.ToInt32(DataTableVorPruefung.Rows[0]["AnzahlRezepte"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        public bool IsModusEinlieferungsabgleich()
        {
            return this.modus == Modus.Einlieferungsabgleich;
        }

        public bool IsModusEManager()
        {
            return this.modus == Modus.EManager;
        }

        /// <summary>
        /// These properties return the live tables built during construction, not copies. A
        /// caller's changes show up wherever the same table is used.
        /// </summary>
        public DataTable DataTableAlleERezepte => dataTableAlleERezepte;

        public DataTable DataTableAbgerechnet => dataTableAbgerechnet;

        public DataTable DataTableAbgerechnetHinweisVerbesserbarFehler =>
            dataTableAbgerechnetHinweisVerbesserbarFehler;

        public bool HasAbgerechnetDataAvailable
        {
            get { return this.dataTableAbgerechnet != null && this.dataTableAbgerechnet.Rows.Count > 0; }
        }

        public bool HasAbgerechnetHinweisVerbesserbarFehlerDataAvailable
        {
            get
            {
                return this.dataTableAbgerechnetHinweisVerbesserbarFehler != null &&
                       this.dataTableAbgerechnetHinweisVerbesserbarFehler.Rows.Count > 0;
            }
        }

        public DataTable DataTableInAbrechnungFehlerfrei => dataTableInAbrechnungFehlerfrei;

        public bool HasInAbrechnungFehlerfreiDataAvailable
        {
            get
            {
                return this.dataTableInAbrechnungFehlerfrei != null &&
                       this.dataTableInAbrechnungFehlerfrei.Rows.Count > 0;
            }
        }

        public DataTable DataTableHandlungOptionalEmpfohlen => dataTableHandlungOptionalEmpfohlen;

        public bool HasHandlungOptionalEmpfohlenDataAvailable
        {
            get
            {
                return this.dataTableHandlungOptionalEmpfohlen != null &&
                       this.dataTableHandlungOptionalEmpfohlen.Rows.Count > 0;
            }
        }

        public DataTable DataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen =>
            dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen;

        public bool HasHandlungNotwendigNichtAbrechenbarZurueckgewiesenDataAvailable =>
            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen != null &&
            this.dataTableHandlungNotwendigNichtAbrechenbarZurueckgewiesen.Rows.Count > 0;

        /// <summary>
        /// Throws NullReferenceException if the EManager constructor received a null list.
        /// </summary>
        public bool IsDatenuebertragungUnvollstaendigERezepteHasData()
        {
            return this.listOfDatenuebertragungUnvollstaendigERezepte.Count > 0;
        }

        public DataTable DataTableDatenuebertragungUnvollstaendig => dataTableDatenuebertragungUnvollstaendig;

        public DataTable DataTableStorniert => dataTableStorniert;

        public bool HasStorniertDataAvailable
        {
            get { return this.dataTableStorniert != null && this.dataTableStorniert.Rows.Count > 0; }
        }

        public DataTable DataTableVorPruefung => dataTableVorPruefung;

        public bool HasVorPruefungDataAvailable
        {
            get { return this.dataTableVorPruefung != null && this.dataTableVorPruefung.Rows.Count > 0; }
        }

        /// <summary>
        /// Reads Count of a list that only comparison mode assigns; in EManager mode that list is
        /// null.
        /// </summary>
        public bool HasListOfERezeptIdsFromWawiNotFoundERezepteData =>
            this.listOfERezeptIdsFromWawiNotFound.Count > 0;

        public bool HasListOfDatenuebertragungUnvollstaendigERezepteData =>
            this.listOfDatenuebertragungUnvollstaendigERezepte.Count > 0;

        public void AktualisiereDetailDataTablesWithCustomZustand(string customZustandText, string eRezeptId,
            int position)
        {
            // Every detail table is scanned, so the custom status shows up wherever the
            // prescription position appears. A null text clears it to DBNull. Rows without a
            // position (Stelle is DBNull) match no position.
            foreach (var keyVal in dicOfDataTableOfDetaildaten)
            {
                foreach (DataRow row in keyVal.Value.Rows)
                {
                    string eRezeptIdOfDatatable = row["ERezeptId"].ToString();
                    int? positionOfDataTable = row.IsNull("Stelle") ? (int?)null : Convert.ToInt32(row["Stelle"].ToString());
                    // Both the id and the position must match. The same position can appear in
                    // several detail tables, and each copy is updated.
                    if (eRezeptIdOfDatatable.Equals(eRezeptId) && positionOfDataTable == position)
                    {
                        if (customZustandText == null)
                        {
                            row["CustomZustand"] = DBNull.Value;
                        }
                        else
                        {
                            row["CustomZustand"] = customZustandText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns CSV text for this IK and month: a header, then one line per prescription with
        /// status, state and the two summed amounts. Returns null when no prescription is found, or
        /// when an exception occurs, which is logged.
        /// </summary>
        public string GetCSVExportDataForERXCheck()
        {
            SqlConnection sqlConn = null;
            SqlCommand sqlCmd = null;
            SqlDataReader sdr = null;

            try
            {
                // Each data line is prefixed with a line break, so the text has no trailing
                // newline. With one prescription it is the header plus one line.
                StringBuilder sb = new StringBuilder("ERezeptId,JJMM,ApoTI-Status,ZustandId,Taxe,BerechneteTaxe");
                sqlConn = DBWork.getConnectionForCatalog("EREZEPT" + this.jjjj);
                sqlConn.Open();

                sqlCmd = sqlConn.CreateCommand();
                // The LEFT JOIN keeps prescriptions that have no positions. Their sums come back
                // as 0 through IsNull. Positions are taken from the same month only, as an id
                // sent again in a later month has positions in both.
                sqlCmd.CommandText = "SELECT c.ERezeptId, c.StatusId, c.ZustandId, IsNull(sum(p.EinzelTaxe), 0) As Taxe, IsNull(sum(p.BerechneteTaxe), 0) As BerechneteTaxe FROM ERezeptCore c LEFT JOIN EPositionsdaten p On c.ERezeptId = p.ERezeptId AND p.JJMM = c.JJMM WHERE c.JJMM = @JJMM AND c.ApoIK = @ApoIK GROUP BY c.ERezeptId, c.StatusId, c.ZustandId ORDER BY c.ERezeptId ASC";

                sqlCmd.CommandTimeout = 600;
                sqlCmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                sqlCmd.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlCmd.Parameters["@ApoIK"].Value = this.ApoIK;
                sqlCmd.Parameters["@JJMM"].Value = this.jjmm;
                sqlCmd.Prepare();

                sdr = sqlCmd.ExecuteReader();

                int eRezeptIdOrdinal = sdr.GetOrdinal("ERezeptId");
                int statusIdOrdinal = sdr.GetOrdinal("StatusId");
                int zustandIdOrdinal = sdr.GetOrdinal("ZustandId");
                int taxeOrdinal = sdr.GetOrdinal("Taxe");
                int berechneteTaxeOrdinal = sdr.GetOrdinal("BerechneteTaxe");
                bool hasData = false;

                while (sdr.Read())
                {
                    string eRezeptId = sdr.GetString(eRezeptIdOrdinal);
                    // StatusId and ZustandId are read with GetInt16, so they must be smallint.
                    // Taxe and BerechneteTaxe are read with GetInt32, so the sums must be int.
                    int statusId = sdr.GetInt16(statusIdOrdinal);
                    int zustandId = sdr.GetInt16(zustandIdOrdinal);
                    int taxe = sdr.GetInt32(taxeOrdinal);
                    int berechneteTaxe = sdr.GetInt32(berechneteTaxeOrdinal);
                    // For ids starting with 980, the calculated amount is replaced by the summed
                    // Taxe.
                    if (eRezeptId.StartsWith("980"))
                    {
                        berechneteTaxe = taxe;
                    }

                    // Writes one line in the form Id,JJMM,Status,Zustand,Taxe,BerechneteTaxe, for
                    // example X,2403,1,0,1234,1234.
                    sb.AppendLine().Append(string.Format("{0},{1},{2},{3},{4},{5}", eRezeptId, this.jjmm, statusId,
                        zustandId, taxe, berechneteTaxe));
                    hasData = true;
                }

                // Returns null rather than a header-only text when the query returned no rows.
                return hasData ? sb.ToString() : null;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, string.Format("Exception beim CSV-Export der eRXCheck Daten für ApoIK. {0} JJJJMM: {1}.", this.ApoIK, this.jjmm), e);
                return null;
            }
            finally
            {
                // Each object is released only if it was created. The command is disposed first,
                // then the reader and the connection are closed.
                if (sqlCmd != null)
                {
                    sqlCmd.Dispose();
                }

                if (sdr != null)
                {
                    sdr.Close();
                }

                if (sqlConn != null)
                {
                    sqlConn.Close();
                }

                if (sqlConn != null)
                {
                    sqlConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns one item per error code for this IK and month, leaving out three listed codes.
        /// The query yields distinct code and title pairs, the titles are grouped per code, and a
        /// code with several titles gets the words they share. Exceptions are logged and rethrown.
        /// </summary>
        public List<De.BradeFen.CommonLib.Objects.ERezept.Entities.FehlercodeItem> GetListOfDistinctFehlercodes()
        {
            Dictionary<string, List<string>> dicOfFehlercodesListOfTitel =
                new Dictionary<string, List<string>>();

            SqlConnection sqlConn = null;
            SqlCommand sqlCmd = null;
            SqlDataReader sdr = null;

            try
            {
                sqlConn = DBWork.getConnectionForCatalog("EREZEPT" + this.jjjj);
                sqlConn.Open();

                sqlCmd = sqlConn.CreateCommand();

                // DISTINCT applies to code and title together, so a code appears once per
                // different title.
                sqlCmd.CommandText =
                    "SELECT DISTINCT Fehlercode, Titel FROM [PerseusMeldungen] WHERE JJMM = @JJMM AND ApoIK = @ApoIK AND Fehlercode NOT IN ('VSYS-004', 'AH-006', 'INT-001')";
                sqlCmd.CommandTimeout = 120;
                sqlCmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                sqlCmd.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlCmd.Parameters["@ApoIK"].Value = this.ApoIK;
                sqlCmd.Parameters["@JJMM"].Value = this.jjmm;
                sqlCmd.Prepare();

                sdr = sqlCmd.ExecuteReader();

                int fehlercodeOrdinal = sdr.GetOrdinal("Fehlercode");
                int fehlerTitelOrdinal = sdr.GetOrdinal("Titel");

                while (sdr.Read())
                {
                    var fehlercode = sdr.GetString(fehlercodeOrdinal);
                    var titelOfFehlercode = sdr.GetString(fehlerTitelOrdinal);

                    List<string> listOfTitel;
                    // For an unseen code, TryGetValue sets listOfTitel to null, which starts a new
                    // list.
                    dicOfFehlercodesListOfTitel.TryGetValue(fehlercode, out listOfTitel);
                    if (listOfTitel == null)
                    {
                        listOfTitel = new List<string>{ titelOfFehlercode };
                        dicOfFehlercodesListOfTitel.Add(fehlercode, listOfTitel);
                    }
                    else
                    {
                        listOfTitel.Add(titelOfFehlercode);
                    }
                }

                // königliche Titelzusammensetzung
                return GetListOfDistinctFehlercodesWithTitel(dicOfFehlercodesListOfTitel);
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, string.Format("Exception bei Methode GetListOfDistinctFehlercodes(). {0} JJJJMM: {1}.", this.ApoIK, this.jjmm), e);
                throw e;
            }
            finally
            {
                if (sqlCmd != null)
                {
                    sqlCmd.Dispose();
                }

                if (sdr != null)
                {
                    sdr.Close();
                }

                if (sqlConn != null)
                {
                    sqlConn.Close();
                }

                if (sqlConn != null)
                {
                    sqlConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills dicOfERezeptIdsWithAllFehlercodes from all messages of the IK and month on its own
        /// connection, independent of the base-data table. Errors are logged and rethrown, which
        /// also aborts GenerateEManagerData.
        /// </summary>
        private void FillDictionaryWithFehlercodesForERezeptIds()
        {
            SqlConnection sqlConn = null;
            SqlCommand sqlCmd = null;
            SqlDataReader sdr = null;

            try
            {
                sqlConn = DBWork.getConnectionForCatalog("EREZEPT" + this.jjjj);
                sqlConn.Open();

                sqlCmd = sqlConn.CreateCommand();

                // Reads all codes, including the three that GetListOfDistinctFehlercodes leaves
                // out, so Fehlercodes cells can list those as well.
                sqlCmd.CommandText =
                    "SELECT ERezeptId, Fehlercode FROM [PerseusMeldungen] WHERE JJMM = @JJMM AND ApoIK = @ApoIK";
                sqlCmd.CommandTimeout = 120;
                sqlCmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                sqlCmd.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlCmd.Parameters["@ApoIK"].Value = this.ApoIK;
                sqlCmd.Parameters["@JJMM"].Value = this.jjmm;
                sqlCmd.Prepare();

                sdr = sqlCmd.ExecuteReader();

                int eRezeptIdOrdinal = sdr.GetOrdinal("ERezeptId");
                int fehlercodeOrdinal = sdr.GetOrdinal("Fehlercode");

                while (sdr.Read())
                {
                    var eRezeptId = sdr.GetString(eRezeptIdOrdinal);
                    var fehlercode = sdr.GetString(fehlercodeOrdinal);

                    // A code is appended with comma and space only when the stored text does not
                    // already contain it. For the codes A, B, A of one id, the value becomes A, B.
                    if (this.dicOfERezeptIdsWithAllFehlercodes.ContainsKey(eRezeptId))
                    {
                        if (!this.dicOfERezeptIdsWithAllFehlercodes[eRezeptId].Contains(fehlercode))
                        {
                            this.dicOfERezeptIdsWithAllFehlercodes[eRezeptId] += ", " + fehlercode;
                        }
                    }
                    else
                    {
                        this.dicOfERezeptIdsWithAllFehlercodes[eRezeptId] = fehlercode;
                    }

                    // Progress log, checked after every reader row against the number of distinct
                    // ids so far.
                    if (this.dicOfERezeptIdsWithAllFehlercodes.Count % 100 == 0)
                    {
                        Log.getInstance().info(this,
                            string.Format("Das Dictionary mit den Fehlercodes enthält: {0} Einträge.",
                                this.dicOfERezeptIdsWithAllFehlercodes.Count));
                    }
                } // WHILE

                Log.getInstance().info(this,
                    string.Format("Das Dictionary mit den Fehlercodes enthält: {0} Einträge.",
                        this.dicOfERezeptIdsWithAllFehlercodes.Count));
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, string.Format("Exception bei Methode FillDictionaryWithFehlercodesForERezeptIds(). {0} JJJJMM: {1}.", this.ApoIK, this.jjmm), ex);
                throw ex;
            }
            finally
            {
                if (sqlCmd != null)
                {
                    sqlCmd.Dispose();
                }

                if (sdr != null)
                {
                    sdr.Close();
                }

                if (sqlConn != null)
                {
                    sqlConn.Close();
                }

                if (sqlConn != null)
                {
                    sqlConn.Dispose();
                }
            }
        }

        /// <summary>
        /// A code with one title keeps it; a code with several titles gets the result of
        /// FindCommonTitle.
        /// </summary>
        private List <De.BradeFen.CommonLib.Objects.ERezept.Entities.FehlercodeItem> GetListOfDistinctFehlercodesWithTitel(
            Dictionary<string, List<string>> dicOfFehlercodesListOfTitel)
        {
            List<De.BradeFen.CommonLib.Objects.ERezept.Entities.FehlercodeItem> listOfFehlercodesAndTitel =
                new List<De.BradeFen.CommonLib.Objects.ERezept.Entities.FehlercodeItem>();

            foreach (var kvp in dicOfFehlercodesListOfTitel)
            {
                var fehlercode = kvp.Key;
                var titles = kvp.Value;

                if (titles.Count == 1)
                {
                    // Nur ein einziger Titel -> übernehmen
                    listOfFehlercodesAndTitel.Add(new De.BradeFen.CommonLib.Objects.ERezept.Entities.FehlercodeItem(fehlercode, titles[0]));
                }
                else
                {
                    // Gemeinsamen Titel bilden
                    var commonTitle = FindCommonTitle(titles);
                    listOfFehlercodesAndTitel.Add(new De.BradeFen.CommonLib.Objects.ERezept.Entities.FehlercodeItem(fehlercode, commonTitle));
                }
            }

            return listOfFehlercodesAndTitel;
        }

        /// <summary>
        /// Compares titles word by word at the same index, split on single spaces, up to the length
        /// of the shortest title. A word is kept when every title has it at that index, even after
        /// a differing word. 'Angabe fehlt bei Arzt' and 'Angabe fehlt bei Kasse' give 'Angabe
        /// fehlt bei'; 'A x C' and 'A y C' give 'A C'. Comparison is case-sensitive.
        /// </summary>
        private string FindCommonTitle(List<string> titles)
        {
            if (titles == null || titles.Count == 0)
            {
                return string.Empty;
            }

            if (titles.Count == 1)
            {
                return titles[0]; // Falls nur ein Titel existiert
            }

            // Splitte alle Titel in Wörter
            var splitTitles = titles.Select(t => t.Split(' ')).ToList();

            // Finde die maximale Länge unter allen Titeln
            int maxLength = splitTitles.Max(t => t.Length);

            List<string> commonWords = new List<string>();

            // The break below stops at the shortest title, so maxLength only bounds the loop from
            // above.
            for (int i = 0; i < maxLength; i++)
            {
                // Prüfe, ob i im gültigen Bereich liegt
                if (splitTitles.Any(t => t.Length <= i)) break;

                // Nimm das erste Wort als Referenz
                var referenceWord = splitTitles[0][i];
                // The first title's word is the reference, and every title, the first included, is
                // compared with it.
                bool allMatch = true;

                foreach (var splitTitle in splitTitles)
                {
                    if (splitTitle[i] != referenceWord)
                    {
                        allMatch = false;
                        break;
                    }
                }

                if (allMatch)
                {
                    commonWords.Add(referenceWord);
                }
            }

            // Returns an empty string when no word is shared at any index.
            return String.Join(" ", commonWords).Trim();
        }

        /// <summary>
        /// The two modes set by the constructors. GenerateEManagerData branches on them, and the
        /// Einlieferungsabgleich extras depend on them.
        /// </summary>
        private enum Modus
        {
            EManager,
            Einlieferungsabgleich
        }

    }
}
