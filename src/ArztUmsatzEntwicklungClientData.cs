/*
 * Builds a DataView of per-period prescription figures for one or more pharmacies, restricted to
 * selected doctors or sites, with each figure paired with its percentage change against the
 * preceding period. getDataView validates the figure and period types. Then, on one open KUMUL
 * connection, it runs the statement from getSQLStatement, which writes its result into a session
 * temp table, and reads that table back into a DataSet table named after the period kind.
 * getSQLStatement picks the month, quarter or year view and the Arzt or Btr view family from
 * getViewPrefix, and inserts the shared column list from getSqlSpaltenSelectStatement. The static
 * field-name helpers let a display pick format strings and switch between a percentage column and
 * its _ABS partner.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects {
    public class ArztUmsatzEntwicklungClientData {
        private const string NL = "\n";
        /// <summary>
        /// A local temp table exists only in the session that created it, so the SELECT INTO and
        /// the read-back must share one open connection, as getDataView does.
        /// </summary>
        private const string TMP_TABLE = "#ArztUmsatzEntwicklung";

        /// <summary>
        /// Period kinds accepted by getDataView and getSQLStatement; any other value is rejected in
        /// getDataView before the database is touched.
        /// </summary>
        public const byte TYPE_OF_ZEITRAUM_MONAT = 0;
        public const byte TYPE_OF_ZEITRAUM_QUARTAL = 1;
        public const byte TYPE_OF_ZEITRAUM_JAHR = 2;

        /// <summary>
        /// Used as the DataSet table name, so the filled table is found again under the same
        /// string.
        /// </summary>
        public const string ZEITRAUM_MONAT = "Monat";
        public const string ZEITRAUM_QUARTAL = "Quartal";
        public const string ZEITRAUM_JAHR = "Jahr";

        /// <summary>
        /// Only 0 selects the Arzt views; getViewPrefix maps 1 and every other value to Btr.
        /// </summary>
        public const byte TYPE_OF_KUMU_ARZT = 0;
        public const byte TYPE_OF_KUMU_BETRIEBSSTAETTE = 1;

        private readonly Apotheke[] apotheken;
        private readonly String bezeichnung;
        private readonly String arztNrAuswahl;
        private readonly byte type_Of_Kumu;
        private bool isApothekenGruppe;
        private bool isEinzelApotheke;

        /// <summary>
        /// Underscores on both sides make the match hit the figure name inside names such as
        /// B_KS_Packungen_ABS.
        /// </summary>
        private const string SNIPPED_Rezeptanzahl_ = "_Rezeptanzahl_";
        private const string SNIPPED_Packungen_ = "_Packungen_";
        private const string SNIPPED_Verordnungen_ = "_Verordnungen_";

        /// <summary>
        /// The eight figure columns that getSqlSpaltenSelectStatement produces; benchColumnsAL
        /// holds a per-instance ArrayList copy of them.
        /// </summary>
        private static readonly String[] BENCHMARK_COLUMNS = {"Rezeptanzahl", "GesamtBrutto", "GesamtZuzahlung",
                                                        "Packungen", "RohgewinnNetto", "Verordnungen",
                                                        "Rezeptwert_Q", "ApoRohgewinnProPackung_Q" };
        private readonly ArrayList benchColumnsAL = new ArrayList(BENCHMARK_COLUMNS);

        private const String COLUMN_REZEPTANZAHL = "Rezeptanzahl";
        private const String COLUMN_GESAMTBRUTTO = "GesamtBrutto";
        private const String COLUMN_GESAMTZUZAHLUNG = "GesamtZuzahlung";
        private const String COLUMN_PACKUNGEN = "Packungen";
        private const String COLUMN_ROHGEWINNNETTO = "RohgewinnNetto";
        private const String COLUMN_VERORDNUNGEN = "Verordnungen";
        private const String COLUMN_REZEPTWERT_Q = "Rezeptwert_Q";
        private const String COLUMN_APOROHGEWINNPROPACKUNG_Q = "ApoRohgewinnProPackung_Q";

        private Log log = Log.getInstance();
        
        public ArztUmsatzEntwicklungClientData(Apotheke[] apotheken, String bezeichnung, String arztNrAuswahl, Byte type_Of_Kumu) {
            this.apotheken = apotheken;
            this.bezeichnung = bezeichnung;
            // Derived once from the array length: one pharmacy is a single pharmacy, more than one
            // is a group, and an empty array leaves both flags false. A null array throws here.
            this.isApothekenGruppe = apotheken.Length > 1;
            this.isEinzelApotheke = apotheken.Length == 1;
            this.arztNrAuswahl = arztNrAuswahl;
            this.type_Of_Kumu = type_Of_Kumu;
        }

        public Apotheke[] Apotheken {
            get { return apotheken; }
        }

        public String Bezeichnung {
            get { return bezeichnung; }
        }

        public bool IsApothekengruppe {
            get { return isApothekenGruppe; }
        }

        public bool IsEinzelApotheke {
            get { return isEinzelApotheke; }
        }

        public DataView getDataView(Byte typeOfKennzahl, Byte typeOfZeitraum, int vonPeriode, int bisPeriode) {
            // Validation runs before any connection opens: the figure type goes to
            // Kennzahlen.pruefeTypeOfKennzahl, and the period type is mapped to its table name or
            // rejected with UngueltigerTypeOfZeitraumException. vonPeriode and bisPeriode must use
            // the chosen kind's encoding: Jahr*100+Monat for months, Jahr*10+Quartal for quarters,
            // the plain year for years. For quarter 3, the last digit is 3.
            Kennzahlen.pruefeTypeOfKennzahl(typeOfKennzahl);
            String zeitraumString = null;
            switch (typeOfZeitraum) {
                case TYPE_OF_ZEITRAUM_MONAT:
                    zeitraumString = ArztUmsatzEntwicklungClientData.ZEITRAUM_MONAT;
                    break;
                case TYPE_OF_ZEITRAUM_QUARTAL:
                    zeitraumString = ArztUmsatzEntwicklungClientData.ZEITRAUM_QUARTAL;
                    break;
                case TYPE_OF_ZEITRAUM_JAHR:
                    zeitraumString = ArztUmsatzEntwicklungClientData.ZEITRAUM_JAHR;
                    break;
                default:
                    throw new UngueltigerTypeOfZeitraumException("Unbekannter TypeOfZeitraum: " + typeOfZeitraum);
            }

            SqlConnection connection = null;
            try {
                connection = DBWork.getConnectionForCatalogKUMUL();
                connection.Open();
                SqlCommand command = connection.CreateCommand();
                command.CommandText = getSQLStatement(typeOfKennzahl, typeOfZeitraum, vonPeriode, bisPeriode);
                command.Prepare();
                // Runs the SELECT INTO, which creates and fills the temp table; no rows come back
                // to the client here.
                command.ExecuteNonQuery();

                // The adapter reuses the already open connection and so sees the temp table; Fill
                // leaves a connection open when it was open already.
                SqlDataAdapter sqlDA = new SqlDataAdapter(
                    "SELECT * FROM " + TMP_TABLE, connection);
                DataSet dataset = new DataSet();
                sqlDA.Fill(dataset, zeitraumString);
                DataViewManager viewManager = new DataViewManager(dataset);
                // The DataView rests on the in-memory DataSet, so it stays usable after the
                // finally block closes the connection.
                return viewManager.CreateDataView(dataset.Tables[zeitraumString]);

            } finally {
                if (connection != null) {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Pharmacy list for the IN clause, built by Tools.getStringSqlInClauseFromApothekenArray
        /// and compared with the first nine characters of Identifier.
        /// </summary>
        private string getIdentifiers() {
            return Tools.getStringSqlInClauseFromApothekenArray(apotheken);
        }

        /// <summary>
        /// _ABS columns of counts (Rezeptanzahl, Packungen, Verordnungen) get whole numbers with
        /// group separators, other _ABS columns get currency, and every other name gets two
        /// decimals followed by a literal percent sign, since the SQL already yields percentage
        /// values. For example, B_KS_Packungen_ABS gives {0:#,0}, B_RE_GesamtBrutto_ABS gives
        /// {0:c}, and P_Packungen gives {0:n2}%. IndexOf &gt; 0 also requires that the snippet does
        /// not start the name.
        /// </summary>
        public static String getCustomFormatStringForFieldName(String fieldName) {
            if (fieldName.EndsWith("_ABS")) {
                if (fieldName.IndexOf(SNIPPED_Rezeptanzahl_) > 0 || fieldName.IndexOf(SNIPPED_Packungen_) > 0
                    || fieldName.IndexOf(SNIPPED_Verordnungen_) > 0) {
                    return "{0:#,0}";
                } else {
                    return "{0:c}";
                }
            } else {
                return "{0:n2}%";
            }
        }

        /// <summary>
        /// Toggles the _ABS suffix: B_BU_Packungen_ABS maps to B_BU_Packungen and back, so each
        /// percentage column finds its absolute partner.
        /// </summary>
        public static String getKorrospondierendenFieldNameForFieldName(String fieldName) {
            if (fieldName.EndsWith("_ABS")) {
                return fieldName.Substring(0, fieldName.Length - 4);
            }
            return fieldName + "_ABS";
        }

        /// <summary>
        /// True for the KS, KR and KL placeholder groups; B_BU and B_RE names return false.
        /// </summary>
        public static bool isKategorieFieldName(String fieldName) {
            return fieldName.StartsWith("B_K");
        }

        /// <summary>
        /// For each of the eight figures, yields the aggregate, its P_ change and ten NULL
        /// placeholders. The change is Round(sum*100/sum of the V_ column - 100, 2), so sums of 120
        /// and 100 give 20; it is NULL when either sum is zero or NULL, so no division by zero
        /// occurs. The two _Q figures are averaged, while their P_ columns still divide sums.
        /// Placeholders are numeric(14,4), so B_BU, B_KS, B_KR, B_KL and B_RE columns exist in both
        /// forms. Each line begins with a comma, so the text must follow the leading columns.
        /// </summary>
        private string getSqlSpaltenSelectStatement() {
            //Spalten
            return
"       , sum(Rezeptanzahl)                       AS Rezeptanzahl" + NL +
"       , CASE WHEN (IsNull(sum(Rezeptanzahl), 0) = 0            OR IsNull(sum(V_Rezeptanzahl), 0) = 0)            THEN NULL ELSE Round( (sum(Convert(real, Rezeptanzahl)) * 100 /            sum(Convert(real, V_Rezeptanzahl)) )-100, 2)           END AS P_Rezeptanzahl" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Rezeptanzahl" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Rezeptanzahl" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Rezeptanzahl" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Rezeptanzahl" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Rezeptanzahl" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Rezeptanzahl_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Rezeptanzahl_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Rezeptanzahl_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Rezeptanzahl_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Rezeptanzahl_ABS" + NL +
"       , sum(GesamtBrutto)                       AS GesamtBrutto" + NL +
"       , CASE WHEN (IsNull(sum(GesamtBrutto), 0) = 0            OR IsNull(sum(V_GesamtBrutto), 0) = 0)            THEN NULL ELSE Round( (sum(Convert(real, GesamtBrutto)) * 100 /            sum(Convert(real, V_GesamtBrutto)) )-100, 2)          END AS P_GesamtBrutto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_GesamtBrutto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_GesamtBrutto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_GesamtBrutto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_GesamtBrutto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_GesamtBrutto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_GesamtBrutto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_GesamtBrutto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_GesamtBrutto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_GesamtBrutto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_GesamtBrutto_ABS" + NL +
"       , sum(GesamtZuzahlung)                    AS GesamtZuzahlung" + NL +
"       , CASE WHEN (IsNull(sum(GesamtZuzahlung), 0) = 0         OR IsNull(sum(V_GesamtZuzahlung), 0) = 0)         THEN NULL ELSE Round( (sum(Convert(real, GesamtZuzahlung))* 100 /         sum(Convert(real, V_GesamtZuzahlung)) )-100, 2)       END AS P_GesamtZuzahlung" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_GesamtZuzahlung" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_GesamtZuzahlung" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_GesamtZuzahlung" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_GesamtZuzahlung" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_GesamtZuzahlung" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_GesamtZuzahlung_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_GesamtZuzahlung_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_GesamtZuzahlung_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_GesamtZuzahlung_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_GesamtZuzahlung_ABS" + NL +
"       , sum(Packungen)                          AS Packungen" + NL +
"       , CASE WHEN (IsNull(sum(Packungen), 0) = 0               OR IsNull(sum(V_Packungen), 0) = 0)               THEN NULL ELSE Round( (sum(Convert(real, Packungen)) * 100 /               sum(Convert(real, V_Packungen)) )-100, 2)              END AS P_Packungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Packungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Packungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Packungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Packungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Packungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Packungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Packungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Packungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Packungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Packungen_ABS" + NL +
"       , sum(RohgewinnNetto)                     AS RohgewinnNetto" + NL +
"       , CASE WHEN (IsNull(sum(RohgewinnNetto), 0) = 0          OR IsNull(sum(V_RohgewinnNetto), 0) = 0)          THEN NULL ELSE Round( (sum(Convert(real, RohgewinnNetto)) * 100 /          sum(Convert(real, V_RohgewinnNetto)) )-100, 2)         END AS P_RohgewinnNetto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_RohgewinnNetto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_RohgewinnNetto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_RohgewinnNetto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_RohgewinnNetto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_RohgewinnNetto" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_RohgewinnNetto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_RohgewinnNetto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_RohgewinnNetto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_RohgewinnNetto_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_RohgewinnNetto_ABS" + NL +
"       , sum(Verordnungen)                       AS Verordnungen" + NL +
"       , CASE WHEN (IsNull(sum(Verordnungen), 0) = 0            OR IsNull(sum(V_Verordnungen), 0) = 0)            THEN NULL ELSE Round( (sum(Convert(real, Verordnungen)) * 100 /            sum(Convert(real, V_Verordnungen)) )-100, 2)            END AS P_Verordnungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Verordnungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Verordnungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Verordnungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Verordnungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Verordnungen" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Verordnungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Verordnungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Verordnungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Verordnungen_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Verordnungen_ABS" + NL +
"       , avg(Rezeptwert_Q)                       AS Rezeptwert_Q" + NL +
"       , CASE WHEN (IsNull(sum(Rezeptwert_Q), 0) = 0                     OR IsNull(sum(V_Rezeptwert_Q), 0) = 0)                     THEN NULL ELSE Round( (sum(Convert(real, Rezeptwert_Q))  * 100                    / sum(Convert(real, V_Rezeptwert_Q)) )-100, 2)                    END AS P_Rezeptwert_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Rezeptwert_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Rezeptwert_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Rezeptwert_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Rezeptwert_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Rezeptwert_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_Rezeptwert_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_Rezeptwert_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_Rezeptwert_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_Rezeptwert_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_Rezeptwert_Q_ABS" + NL +
"       , avg(ApoRohgewinnProPackung_Q)            AS ApoRohgewinnProPackung_Q" + NL +
"       , CASE WHEN (IsNull(sum(ApoRohgewinnProPackung_Q), 0) = 0          OR IsNull(sum(V_ApoRohgewinnProPackung_Q), 0) = 0)          THEN NULL ELSE Round( (sum(Convert(real, ApoRohgewinnProPackung_Q)) * 100          / sum(Convert(real, V_ApoRohgewinnProPackung_Q)) )-100, 2)         END AS P_ApoRohgewinnProPackung_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_ApoRohgewinnProPackung_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_ApoRohgewinnProPackung_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_ApoRohgewinnProPackung_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_ApoRohgewinnProPackung_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_ApoRohgewinnProPackung_Q" + NL +
"       , Convert(numeric(14,4), NULL) AS B_BU_ApoRohgewinnProPackung_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KS_ApoRohgewinnProPackung_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KR_ApoRohgewinnProPackung_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_KL_ApoRohgewinnProPackung_Q_ABS" + NL +
"       , Convert(numeric(14,4), NULL) AS B_RE_ApoRohgewinnProPackung_Q_ABS" + NL;
        }

        /// <summary>
        /// Returns null for an unknown period kind, which getDataView has already ruled out. All
        /// three branches share one shape: five leading columns, the shared figure columns, INTO
        /// the temp table, then the pharmacy filter, the doctor or site filter, the figure type and
        /// the period range, grouped by the leading expressions and ordered newest first. Values
        /// are inserted verbatim, so arztNrAuswahl must already be a comma-separated list valid
        /// inside IN (...).
        /// </summary>
        private string getSQLStatement(Byte typeOfKennzahl, Byte typeOfZeitraum, int vonPeriode, int bisPeriode) {
            String sqlText = null;
            switch (typeOfZeitraum) {
                case TYPE_OF_ZEITRAUM_MONAT:
                    // Month rows join stamm..MonatsBez for the short month name; Periode is
                    // Jahr*100+Monat, so month 4 ends in 04.
                    sqlText =
@"SELECT
         Jahr                                              AS Jahr
       , M.Monat                                           AS ZeitraumDetailZahl
       , MB.MonatShortName                                 AS ZeitraumDetailText
       , (Jahr * 100) + M.Monat                            AS Periode
       , MB.MonatShortName + ' ' + Convert(varchar, Jahr)  AS PeriodeText" + NL +
 getSqlSpaltenSelectStatement() +
@"  INTO  " + TMP_TABLE + NL +
@"  FROM
        " + getViewPrefix() +@"MonatVsVorMonat M JOIN stamm..MonatsBez MB
    ON
         M.Monat = MB.Monat
 WHERE
           SubString(Identifier,1,9) IN (" + getIdentifiers() + ")" + NL;
                    // Arzt identifiers carry the doctor number from position 11 up to the '+':
                    // with '+' at position 17, the length is 17-11 = 6, covering positions 11 to
                    // 16. Btr identifiers take a fixed nine characters from position 11.
                    // getViewPrefix returns only these two values, so one filter is always added.
                    if (getViewPrefix().Equals("Arzt")) {
                        sqlText = sqlText + "       AND SubString(Identifier,11,CHARINDEX('+',Identifier)-11) IN (" + arztNrAuswahl + ")" + NL;
                    } else if (getViewPrefix().Equals("Btr")) {
                        sqlText = sqlText + "       AND SubString(Identifier,11,9) IN (" + arztNrAuswahl + ")" + NL;
                    }
                    // The figure type and the period bounds are appended as number text; BETWEEN
                    // includes both bounds.
                    sqlText = sqlText +
@"       AND TypeOfKennzahl = " + typeOfKennzahl + NL +
@"       AND (Jahr * 100) + M.Monat BETWEEN " + vonPeriode + " AND " + bisPeriode + NL +
 @" GROUP BY
         Jahr
       , M.Monat
       , MB.MonatShortName
       , (Jahr * 100) + M.Monat
       , MB.MonatShortName + ' ' + Convert(varchar, Jahr) 
ORDER BY       
         Periode DESC";
                    break;
                case TYPE_OF_ZEITRAUM_QUARTAL:
                    // Quarter labels put the quarter digit before Q, as in 3Q; Periode is
                    // Jahr*10+Quartal, so the quarter is the last digit.
                    sqlText =
@"SELECT
         Jahr                                                             AS Jahr
       , Quartal                                                          AS ZeitraumDetailZahl
       , Convert(varchar(3), Convert(char(1), Quartal) + 'Q')             AS ZeitraumDetailText
       , (Jahr * 10) + Quartal                                            AS Periode
       , Convert(varchar(10), Convert(char(1), Quartal) + 'Q ' + Convert(varchar, Jahr))  AS PeriodeText" + NL +
getSqlSpaltenSelectStatement() +
@"  INTO  " + TMP_TABLE + NL +
@"  FROM
        " + getViewPrefix() + "QuartalVsVorQuartal" + NL +
 @" WHERE       
           SubString(Identifier,1,9) IN (" + getIdentifiers() + ")" + NL;
                    if (getViewPrefix().Equals("Arzt")) {
                        sqlText = sqlText + "       AND SubString(Identifier,11,CHARINDEX('+',Identifier)-11) IN (" + arztNrAuswahl + ")" + NL;
                    } else if (getViewPrefix().Equals("Btr")) {
                        sqlText = sqlText + "       AND SubString(Identifier,11,9) IN (" + arztNrAuswahl + ")" + NL;
                    }
                    sqlText = sqlText +
@"       AND TypeOfKennzahl = " + typeOfKennzahl + NL +
@"       AND (Jahr * 10) + Quartal BETWEEN " + vonPeriode + " AND " + bisPeriode + NL +
@" GROUP BY
         Jahr           
       , Quartal
       , Convert(varchar(3), Convert(char(1), Quartal) + 'Q')
       , (Jahr * 10) + Quartal
       , Convert(varchar(10), Convert(char(1), Quartal) + 'Q ' + Convert(varchar, Jahr))
ORDER BY
         Periode DESC";
                    break;
                case TYPE_OF_ZEITRAUM_JAHR:
                    // The year fills all five leading columns, so the result has the same columns
                    // as the month and quarter statements.
                    sqlText =
@"SELECT
         Jahr                                                             AS Jahr
       , Jahr                                                             AS ZeitraumDetailZahl
       , Convert(char(4), Jahr)                                           AS ZeitraumDetailText
       , Jahr                                                             AS Periode
       , Convert(char(4), Jahr)                                           AS PeriodeText" + NL
       + getSqlSpaltenSelectStatement() +
@"  INTO  " + TMP_TABLE + NL +
@"  FROM
        " + getViewPrefix() + "JahrVsVorJahr" + NL +
 @" WHERE
           SubString(Identifier,1,9) IN (" + getIdentifiers() + ")" + NL;
                    if (getViewPrefix().Equals("Arzt")) {
                        sqlText = sqlText + "       AND SubString(Identifier,11,CHARINDEX('+',Identifier)-11) IN (" + arztNrAuswahl + ")" + NL;
                    } else if (getViewPrefix().Equals("Btr")) {
                        sqlText = sqlText + "       AND SubString(Identifier,11,9) IN (" + arztNrAuswahl + ")" + NL;
                    }
                    sqlText = sqlText +
@"       AND TypeOfKennzahl = " + typeOfKennzahl + NL +
@"       AND Jahr BETWEEN " + vonPeriode + " AND " + bisPeriode + NL +
@" GROUP BY
         Jahr
       , Jahr
       , Convert(char(4), Jahr)
       , Jahr
       , Convert(char(4), Jahr)
ORDER BY
         Periode DESC";
                    break;
            }
            return sqlText;
        }

        /// <summary>
        /// Names the view family, such as ArztMonatVsVorMonat or BtrQuartalVsVorQuartal.
        /// </summary>
        private string getViewPrefix() {
            if (type_Of_Kumu == TYPE_OF_KUMU_ARZT) {
                return "Arzt";
            } else return "Btr";
        }
    }
}
