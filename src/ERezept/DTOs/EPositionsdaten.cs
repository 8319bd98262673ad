/*
 * Holds one position row of a prescription and moves it into SQL Server tables kept in one
 * database per year, named EREZEPT followed by the four-digit year. Single rows go in through Save
 * and Insert, whole lists through ConvertToDataTable and BulkInsertToDatabase, and Delete clears
 * one pharmacy's month. Each call opens its own connection and closes it in finally.
 * CreateTableEPositionsdatenFor makes sure a year database and its table exist, and
 * CreateOrReplaceViewForEPositionsdaten calls it for each year it adds to a union view in the
 * EREZEPT catalog. Failures are logged and rethrown, so callers still see the original exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml.Serialization;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs {

    // EPositionsdaten relevant für Rohdatenexport

    public class EPositionsdaten {

        /// <summary>
        /// Used as the bulk-copy destination, as the view name passed to DropView and as the log
        /// source in static methods; the Delete and Insert SQL name the table directly, so renaming
        /// this constant alone does not change them.
        /// </summary>
        public const string TABLENAME = "EPositionsdaten";

        //Key ERezeptId|STELLE
        //ERezeptId aus ERezepte

        public string eRezeptId { get; set; }                               // Table ERezepte..ERezept

        /// <summary>
        /// Sent as TinyInt in Insert and held in a byte column for the bulk path, so only values 0
        /// to 255 fit.
        /// </summary>
        public int stelle { get; set; }                                     // EZP/WAH/T4/T5/OMT/NNN - TMP/POS/NE2/WPS/ART
        /// <summary>
        /// Left out of XML; AbgabedatumAsString carries the value in its place.
        /// </summary>
        [XmlIgnore]
        public DateTime abgabedatum { get; set; }                           // EZP/WAH/ART

        public int kostentragerIK { get; set; }                             // TMP/NNN
        public int abrechnungsKennzeichen { get; set; }                     // EZP/WAH
        public long aporabatt { get; set; }                                 // TMP
        public int artikelkennzeichen { get; set; }                         // ART
        public long aufzahlung { get; set; }                                // ART
        public int chargenNr { get; set; }                                  // ART
        public int chargenPos { get; set; }                                 // ART
        public long eigenbeteiligung { get; set; }                          // EZP
        public bool isPackungsstatistikRelevant { get; set; }               // ART
        public bool isProduktabgabe { get; set; }                           // ART
        public bool isSonderkennzeichen { get; set; }                       // ART
        public bool isSprStBedarf { get; set; }                             // ART
        public bool isZusatzdatenVorhanden { get; set; }                    // ART

        public int einzelTaxe { get; set; }                                 // TMP
        public int berechneteTaxe { get; set; }                             // TMP
        public int zuzahlung { get; set; }                                  // TMP

        public int packungen { get; set; }                                  // ARTs
        /// <summary>
        /// Written as decimal(12,6), so at most six digits before and six after the point; a factor
        /// of 1.5 is stored as 1.500000.
        /// </summary>
        public double faktordezimal { get; set; }                           // PACKUNGSFAKTOR
        public long pzn { get; set; }                                       // ARTs
        /// <summary>
        /// Also chooses the yearly database: Insert and Delete pass it to Tools.getJJJJFromJJMM and
        /// open EREZEPT plus that year.
        /// </summary>
        public int jjmm { get; set; }                                       // ERezeptId aufgeteiltin YYmm]
        public int pic { get; set; }                                        // ERezeptId (PIC der verteilenden Apotheke)
        public int apoIK { get; set; }                                      // ERezeptId (IK der verteilenden Apotheke)


        /// <summary>
        /// Every property keeps its type default here: null id, zero numbers, false flags and
        /// DateTime.MinValue for abgabedatum.
        /// </summary>
        public EPositionsdaten() {
            // Empty Constructor required for the Serialization in EPositionsdatenSerializer
        }

        /// <summary>
        /// XML form of abgabedatum, written as yyyy-MM-dd, so the time of day is lost on a round
        /// trip; reading uses DateTime.Parse with the current culture and throws on null or
        /// unparsable text.
        /// </summary>
        [XmlElement("abgabedatum")]
        public string AbgabedatumAsString {
            get { return this.abgabedatum.ToString("yyyy-MM-dd"); }
            set { this.abgabedatum = DateTime.Parse(value); }
        }


        /// <summary>
        /// Lists every persisted field for logging, mehrkosten and kostenVersicherter included; the
        /// date uses the culture-dependent default DateTime format.
        /// </summary>
        public override string ToString() {
            return "EPositionsdaten [" +
                   "eRezeptId=" + this.eRezeptId +
                   ", stelle=" + this.stelle +
                   ", abrechnungsKennzeichen=" + this.abrechnungsKennzeichen +
                   ", aporabatt=" + this.aporabatt +
                   ", artikelkennzeichen=" + this.artikelkennzeichen +
                   ", aufzahlung=" + this.aufzahlung +
                   ", chargenNr=" + this.chargenNr +
                   ", chargenPos=" + this.chargenPos +
                   ", eigenbeteiligung=" + this.eigenbeteiligung +
                   ", isPackungsstatistikRelevant=" + this.isPackungsstatistikRelevant +
                   ", isProduktabgabe=" + this.isProduktabgabe +
                   ", isSonderkennzeichen=" + this.isSonderkennzeichen +
                   ", isSprStBedarf=" + this.isSprStBedarf +
                   ", isZusatzdatenVorhanden=" + this.isZusatzdatenVorhanden +
                   ", einzelTaxe=" + this.einzelTaxe +
                   ", berechneteTaxe=" + this.berechneteTaxe +
                   ", zuzahlung=" + this.zuzahlung +
                   ", packungen=" + this.packungen +
                   ", faktordezimal=" + this.faktordezimal +
                   ", pzn=" + this.pzn +
                   ", jjmm=" + this.jjmm +
                   ", pic=" + this.pic +
                   ", apoIK=" + this.apoIK +
                   ", kostentragerIK=" + this.kostentragerIK +
                   ", abgabedatum=" + this.abgabedatum.ToString() +
                   ", mehrkosten=" + this.mehrkosten +
                   ", kostenVersicherter=" + this.kostenVersicherter +
                   "]";
        }


        /// <summary>
        /// Only inserts: no existing row for the same ERezeptId and stelle is removed first, so
        /// whether a second Save adds a duplicate depends on the table's keys.
        /// </summary>
        public void Save() {
            this.Insert();
        }

        /// <summary>
        /// Removes every position of one pharmacy IK in one month from that year's database,
        /// regardless of ERezeptId; a month with no rows simply deletes nothing.
        /// </summary>
        public static void Delete(int apoIk, int jjmm) {
            SqlConnection con = null;
            SqlCommand sqlCommand = null;

            try {
                // The year derived from jjmm picks the catalog, so a month's rows are only looked
                // for in its own year's database.
                int jjjj = Tools.getJJJJFromJJMM(jjmm);
                con = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                sqlCommand = con.CreateCommand();

                con.Open();

                sqlCommand.CommandText = "DELETE FROM EPositionsdaten WHERE jjmm = @jjmm AND apoIK = @apoIk";

                sqlCommand.Parameters.Add("@jjmm", SqlDbType.Int);
                sqlCommand.Parameters["@jjmm"].Value = jjmm;

                sqlCommand.Parameters.Add("@apoIk", SqlDbType.Int);
                sqlCommand.Parameters["@apoIk"].Value = apoIk;

                sqlCommand.Prepare();

                sqlCommand.ExecuteNonQuery();

            } catch (Exception e) {
                // Logged with the IK and month, then rethrown with throw so the caller keeps the
                // original stack trace; finally still closes the connection.
                Log.getInstance().error(TABLENAME, "Exception bei Methode: Delete() für ApoIk:" + apoIk + " und JJMM: " + jjmm, e);
                throw;
            } finally {
                if (con != null) {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes this object as one row into the year database chosen by jjmm, binding all 27
        /// values as typed parameters.
        /// </summary>
        public void Insert() {
            SqlConnection conrezept = null;

            try {
                int jjjj = Tools.getJJJJFromJJMM(this.jjmm);
                conrezept = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                conrezept.Open();

                SqlCommand sqlCommandRezept = conrezept.CreateCommand();
                // Allows up to 240 seconds for the insert instead of the 30-second default.
                sqlCommandRezept.CommandTimeout = 240;




                // No column list is given, so values are matched to table columns by position:
                // this parameter order must follow the column order of the table script, and
                // adding a column means changing both together.
                sqlCommandRezept.CommandText = "INSERT INTO EPositionsdaten VALUES (" +
                    "@ERezeptId, @JJMM, @ApoIK, @PIC, @Stelle, @Pzn, @Faktordezimal, @Packungen, @EinzelTaxe, @BerechneteTaxe, @Zuzahlung, @Abgabedatum, @KostentraegerIK, @AbrechnungsKennzeichen, @ApoRabatt, @ArtikelKennzeichen, @Aufzahlung, @ChargenNr, @ChargenPos, @Eigenbeteiligung, @PackungsstatistikRelevant, @Produktabgabe, @Sonderkennzeichen, @SprStBedarf, @ZusatzdatenVorhanden, @Mehrkosten, @KostenVersicherter)";

                // Prepare needs an explicit size for variable-length types, hence the 22 for the
                // VarChar id.
                sqlCommandRezept.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                sqlCommandRezept.Parameters.Add("@JJMM", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@ApoIK", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@PIC", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@Stelle", SqlDbType.TinyInt);
                sqlCommandRezept.Parameters.Add("@Pzn", SqlDbType.Int);

                // Built by hand because precision and scale must be set on a decimal parameter
                // before Prepare; its value is assigned right here, while all others are set
                // further down.
                SqlParameter spfaktor = new SqlParameter();
                spfaktor.ParameterName = "@Faktordezimal";
                spfaktor.SqlDbType = System.Data.SqlDbType.Decimal;
                spfaktor.Precision = 12;
                spfaktor.Scale = 6;
                spfaktor.Value = this.faktordezimal;
                sqlCommandRezept.Parameters.Add(spfaktor);

                sqlCommandRezept.Parameters.Add("@Packungen", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@EinzelTaxe", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@BerechneteTaxe", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@Zuzahlung", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@Abgabedatum", SqlDbType.DateTime);
                sqlCommandRezept.Parameters.Add("@KostentraegerIK", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@AbrechnungsKennzeichen", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@ApoRabatt", SqlDbType.BigInt);
                sqlCommandRezept.Parameters.Add("@ArtikelKennzeichen", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@Aufzahlung", SqlDbType.BigInt);
                sqlCommandRezept.Parameters.Add("@ChargenNr", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@ChargenPos", SqlDbType.Int);
                sqlCommandRezept.Parameters.Add("@Eigenbeteiligung", SqlDbType.BigInt);
                sqlCommandRezept.Parameters.Add("@PackungsstatistikRelevant", SqlDbType.Bit);
                sqlCommandRezept.Parameters.Add("@Produktabgabe", SqlDbType.Bit);
                sqlCommandRezept.Parameters.Add("@Sonderkennzeichen", SqlDbType.Bit);
                sqlCommandRezept.Parameters.Add("@SprStBedarf", SqlDbType.Bit);
                sqlCommandRezept.Parameters.Add("@ZusatzdatenVorhanden", SqlDbType.Bit);
                sqlCommandRezept.Parameters.Add("@Mehrkosten", SqlDbType.BigInt);
                sqlCommandRezept.Parameters.Add("@KostenVersicherter", SqlDbType.BigInt);




                // Parameters are looked up by name, so the order of these assignments does not
                // matter; only the order in the VALUES list is tied to the table.
                sqlCommandRezept.Parameters["@ERezeptId"].Value = this.eRezeptId;
                sqlCommandRezept.Parameters["@JJMM"].Value = this.jjmm;
                sqlCommandRezept.Parameters["@ApoIK"].Value = this.apoIK;
                sqlCommandRezept.Parameters["@Pic"].Value = this.pic;
                sqlCommandRezept.Parameters["@Stelle"].Value = this.stelle;

                sqlCommandRezept.Parameters["@Pzn"].Value = this.pzn;
                sqlCommandRezept.Parameters["@Packungen"].Value = this.packungen;
                sqlCommandRezept.Parameters["@EinzelTaxe"].Value = this.einzelTaxe;
                sqlCommandRezept.Parameters["@BerechneteTaxe"].Value = this.berechneteTaxe;
                sqlCommandRezept.Parameters["@Zuzahlung"].Value = this.zuzahlung;
                // SqlDbType.DateTime accepts nothing before the year 1753, so an unset abgabedatum
                // (DateTime.MinValue) makes the insert fail.
                sqlCommandRezept.Parameters["@Abgabedatum"].Value = this.abgabedatum;
                sqlCommandRezept.Parameters["@KostentraegerIK"].Value = this.kostentragerIK;
                sqlCommandRezept.Parameters["@AbrechnungsKennzeichen"].Value = this.abrechnungsKennzeichen;
                sqlCommandRezept.Parameters["@ApoRabatt"].Value = this.aporabatt;
                sqlCommandRezept.Parameters["@ArtikelKennzeichen"].Value = this.artikelkennzeichen;
                sqlCommandRezept.Parameters["@Aufzahlung"].Value = this.aufzahlung;
                sqlCommandRezept.Parameters["@ChargenNr"].Value = this.chargenNr;
                sqlCommandRezept.Parameters["@ChargenPos"].Value = this.chargenPos;
                sqlCommandRezept.Parameters["@Eigenbeteiligung"].Value = this.eigenbeteiligung;
                sqlCommandRezept.Parameters["@PackungsstatistikRelevant"].Value = this.isPackungsstatistikRelevant;
                sqlCommandRezept.Parameters["@Produktabgabe"].Value = this.isProduktabgabe;
                sqlCommandRezept.Parameters["@Sonderkennzeichen"].Value = this.isSonderkennzeichen;
                sqlCommandRezept.Parameters["@SprStBedarf"].Value = this.isSprStBedarf;
                sqlCommandRezept.Parameters["@ZusatzdatenVorhanden"].Value = this.isZusatzdatenVorhanden;
                sqlCommandRezept.Parameters["@Mehrkosten"].Value = this.mehrkosten;
                sqlCommandRezept.Parameters["@KostenVersicherter"].Value = this.kostenVersicherter;

                sqlCommandRezept.Prepare();

                sqlCommandRezept.ExecuteNonQuery();

            } catch (Exception e) {
                // Rethrown after logging; finally closes the connection whether or not the insert
                // worked.
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..EPositionsdaten.", e);
                throw;
            } finally {
                if (conrezept != null) {
                    conrezept.Close();
                    conrezept.Dispose();
                }
            }
        }

        /// <summary>
        /// Bound as the second-to-last value both in Insert and in ConvertToDataTable.
        /// </summary>
        public long mehrkosten { get; set; }  //Diese Props nicht löschen! Das sind derzeit die tatsächlich im RohdatenExport verwendeten Props.


        /// <summary>
        /// Bound as the last value in both the single insert and the bulk table.
        /// </summary>
        public long kostenVersicherter { get; set; }

        /// <summary>
        /// Makes sure the database EREZEPT plus jjjj exists, creating it with the sort-order
        /// statement from GlobalKonfiguration, then runs the embedded Create_EPositionsdaten script
        /// against it. The script runs every time, also for years whose table already exists.
        /// </summary>
        public static void CreateTableEPositionsdatenFor(int jjjj) {
            SqlConnection conrezept = null;

            try {
                // jjjj is appended as given, so 2024 yields the catalog EREZEPT2024.
                var databaseCatalog = "EREZEPT" + jjjj;
                if (!DBWork.isDatabaseCatalogExisting(databaseCatalog)) {
                    DBWork.CreateDatabase(databaseCatalog, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(databaseCatalog));
                }

                conrezept = DBWork.getConnectionForCatalog(databaseCatalog);
                conrezept.Open();

                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Create_EPositionsdaten, conrezept);
            } catch (Exception e) {
                Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der Tabelle: EPositionsdaten", e);
                throw;
            } finally {
                if (conrezept != null) {
                    conrezept.Close();
                    conrezept.Dispose();
                }
            }
        }

        //hier wird die V-Server-View an die jeweiligen Gegebenheit beim Kunden angepasst
        public static void CreateOrReplaceViewForEPositionsdaten() {
            // The view lives in the catalog without a year suffix and reads from the yearly ones.
            var datenbankKatalog = "EREZEPT";

            SqlConnection conrezept = null;

            try {
                // Dropped first, so when no yearly database is found below, the method returns
                // with no view left at all.
                DBWork.DropView(datenbankKatalog, TABLENAME);

                StringBuilder sqlstatement = new StringBuilder();
                sqlstatement.AppendLine("CREATE View EPositionsdaten AS (");

                // The order returned here decides which years reach the view, since the loop stops
                // after three.
                var alleDatenbanken = DBWork.getAllDatabasesEREZEPTYYYY();

                int i = 0;
                foreach (var datenbank in alleDatenbanken) {
                    i++;

                    // UNION goes before every SELECT but the first; plain UNION also drops
                    // identical rows that occur in more than one year.
                    if (i > 1) {
                        sqlstatement.AppendLine("UNION");
                    }

                    // For EREZEPT2023 and EREZEPT2024 the text becomes SELECT * FROM
                    // EREZEPT2023..EPositionsdaten, UNION, SELECT * FROM
                    // EREZEPT2024..EPositionsdaten; the last four characters of each name are then
                    // parsed as the year so the table exists before the view refers to it.
                    sqlstatement.AppendLine("SELECT * FROM " + datenbank + "..EPositionsdaten");

                    // Create the target EPositionsdaten datenbanke iff necessary.
                    CreateTableEPositionsdatenFor(Convert.ToInt32(datenbank.Substring(datenbank.Length - 4)));

                    // At most three yearly tables are joined; later databases in the list are
                    // neither included nor given a table here.
                    if (i == 3) {
                        break;
                    }
                }

                // Das erste Mal - es ist noch kein EREZEPT..EPositionsdaten vorhanden - wird i == 0 sein.
                if (i == 0) {
                    return;
                }

                sqlstatement.AppendLine(")"); // Beendigung der View Erstellung

                // Ends the batch after CREATE VIEW, which SQL Server requires to be the only
                // statement in its batch.
                sqlstatement.AppendLine("GO");

                // The connection is opened only when there is a view to create, so on the early
                // return finally finds conrezept still null.
                conrezept = DBWork.getConnectionForCatalog(datenbankKatalog);
                conrezept.Open();

                DBWork.executeSQLScript(sqlstatement.ToString( ), conrezept);

            } catch (Exception e) {
                Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der View: EREZEPT..EPositionsdaten", e);
                throw;
            } finally {
                if (conrezept != null) {
                    conrezept.Close();
                    conrezept.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds an in-memory table whose 27 columns follow the same order as the INSERT above;
        /// SqlBulkCopy without column mappings matches columns by position, so this order must
        /// match the database table.
        /// </summary>
        private static DataTable ConvertToDataTable(List<EPositionsdaten> listOfEPositionsdaten) {
            var dataTable = new DataTable();

            dataTable.Columns.Add("ERezeptId", typeof(string));
            dataTable.Columns.Add("JJMM", typeof(int));
            dataTable.Columns.Add("ApoIK", typeof(int));
            dataTable.Columns.Add("PIC", typeof(int));
            dataTable.Columns.Add("Stelle", typeof(byte));
            dataTable.Columns.Add("Pzn", typeof(long));
            dataTable.Columns.Add("Faktordezimal", typeof(decimal));
            dataTable.Columns.Add("Packungen", typeof(int));
            dataTable.Columns.Add("EinzelTaxe", typeof(int));
            dataTable.Columns.Add("BerechneteTaxe", typeof(int));
            dataTable.Columns.Add("Zuzahlung", typeof(int));
            dataTable.Columns.Add("Abgabedatum", typeof(DateTime));
            dataTable.Columns.Add("KostentraegerIK", typeof(int));
            dataTable.Columns.Add("AbrechnungsKennzeichen", typeof(int));
            dataTable.Columns.Add("ApoRabatt", typeof(long));
            dataTable.Columns.Add("Artikelkennzeichen", typeof(int));
            dataTable.Columns.Add("Aufzahlung", typeof(long));
            dataTable.Columns.Add("ChargenNr", typeof(short));
            dataTable.Columns.Add("ChargenPos", typeof(short));
            dataTable.Columns.Add("Eigenbeteiligung", typeof(long));
            dataTable.Columns.Add("PackungsstatistikRelevant", typeof(bool));
            dataTable.Columns.Add("Produktabgabe", typeof(bool));
            dataTable.Columns.Add("Sonderkennzeichen", typeof(bool));
            dataTable.Columns.Add("SprStBedarf", typeof(bool));
            dataTable.Columns.Add("ZusatzdatenVorhanden", typeof(bool));
            dataTable.Columns.Add("Mehrkosten", typeof(long));
            dataTable.Columns.Add("KostenVersicherter", typeof(long));

            //hier DBWork.getDateTimeNow() bewusst woanders gefragt!
            var now = DBWork.getDateTimeNow( );

            // One row per list entry, in input order; an empty list gives an empty table.
            foreach (var epos in listOfEPositionsdaten) {

                dataTable.Rows.Add(epos.eRezeptId
                    , epos.jjmm
                    , epos.apoIK
                    , epos.pic
                    , epos.stelle
                    , epos.pzn
                    , epos.faktordezimal
                    , epos.packungen
                    , epos.einzelTaxe
                    , epos.berechneteTaxe
                    , epos.zuzahlung
                    , epos.abgabedatum
                    , epos.kostentragerIK
                    , epos.abrechnungsKennzeichen
                    , epos.aporabatt
                    , epos.artikelkennzeichen
                    , epos.aufzahlung
                    , epos.chargenNr
                    , epos.chargenPos
                    , epos.eigenbeteiligung
                    , epos.isPackungsstatistikRelevant
                    , epos.isProduktabgabe
                    , epos.isSonderkennzeichen
                    , epos.isSprStBedarf
                    , epos.isZusatzdatenVorhanden
                    , epos.mehrkosten
                    , epos.kostenVersicherter
                    );


            }

            return dataTable;
        }

        /// <summary>
        /// Writes the whole list in one bulk copy into the database of the given year; jjjj is used
        /// as passed and not taken from each row's jjmm, so the caller must keep rows of other
        /// years out.
        /// </summary>
        public static void BulkInsertToDatabase(List<EPositionsdaten> listOfEPositionsdaten, int jjjj) {

            // Converted before the try block, so a conversion error is thrown without the log
            // entry below.
            var dataTable = ConvertToDataTable(listOfEPositionsdaten);

            SqlConnection con = null;
            try {
                con = DBWork.getConnectionForCatalog("EREZEPT" + jjjj);
                con.Open();

                // Runs on the already open connection with default options, so table triggers are
                // not fired and check constraints are not checked.
                var sqlBulkCopy = new SqlBulkCopy(con)
                {
                    // Specify the destination table on the SQL Server Express database.
                    DestinationTableName = TABLENAME
                };

                // Write the DataTable rows to the destination table on the SQL Server Express database.
                sqlBulkCopy.WriteToServer(dataTable);

                // The logged count is the DataTable's row count, which equals the list size.
                Log.getInstance().info(TABLENAME, "Es wurden " + dataTable.Rows.Count + " EPositionsdaten Datensätze eingefügt.");
            } catch (Exception e) {
                // Here the exception text is folded into the message instead of being passed as a
                // separate argument; it is rethrown afterwards.
                Log.getInstance().error(TABLENAME, "Exception bei Methode: BulkInsertToDatabase():\n\n" + e.ToString());
                throw;
            } finally {
                if (con != null) {
                    con.Close();
                    con.Dispose();
                }
            }
        }
    }
}
