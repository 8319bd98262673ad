/*
 * Gathers high-price medication data for a set of ApoIKs and a JJMM range into an in-memory
 * DataTable with one row per article, plus one detail DataTable per article kept in a dictionary.
 * The database constructor works on one open connection in a fixed order: it builds #RAW_HP, reads
 * the totals, runs one detail query per total row and counts the prescriptions. The DTO
 * constructor builds the same tables from already loaded HochpreiserDTOs without touching the
 * database. Callers then read the totals, look up detail tables by the key from getKeyFromRow, and
 * turn rows marked IsOrdered into an order table.
 */
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.Hochpreis {
    public class DataPool {

        /// <summary>
        /// Connection that is opened once in the database constructor and used for every later
        /// query. #RAW_HP is a local temp table, which SQL Server keeps only for this session, so
        /// all statements must run on this same connection.
        /// </summary>
        private SqlConnection con;

        private List<int> listOfApoIKs;

        /// <summary>
        /// Totals table with one row per article, defined by DefineDataTableKumuliert. Both
        /// constructors fill it, and getKeyFromRow on its rows gives the keys into
        /// dicOfDetailDataTables.
        /// </summary>
        private DataTable dtKumul = new DataTable("Kumul");

        /// <summary>
        /// Detail tables keyed by the concatenation of PZN, Kurzname, Form, Menge and Einheit.
        /// Adding a second table under an existing key makes Dictionary.Add throw.
        /// </summary>
        private Dictionary<String, DataTable> dicOfDetailDataTables = new Dictionary<string, DataTable>();

        /// <summary>
        /// vonJJMM and bisJJMM are written as plain numbers into the ###VON_JJMM### and
        /// ###BIS_JJMM### placeholders of the raw-data SQL.
        /// </summary>
        private short vonJJMM;

        private short bisJJMM;

        /// <summary>
        /// Written into ###BETRAG_IN_CENT### of the raw-data SQL as an integer.
        /// </summary>
        private int betragInCent;

        private int anzahlRezepte;

        #region Properties

        public DataTable DataTableKumuliert {
            get => dtKumul;

            // Replacing the table does not rebuild dicOfDetailDataTables. Detail lookups then find
            // something only for rows whose key already exists there.
            set => dtKumul = value;
        }

        public int AnzahlRezepte {
            get => anzahlRezepte;
            set => anzahlRezepte = value;
        }

        #endregion

        #region ctor

        /// <summary>
        /// The steps run in a fixed order on one connection. #RAW_HP must exist before
        /// GetAnzahlRezepte counts it, and dtKumul must be filled before
        /// FillDicWithDetailDataTables walks its rows. An exception in any step leaves con open,
        /// because the constructor does not close it.
        /// </summary>
        public DataPool(List<int> listOfApoIKs,
            short vonJJMM, short bisJJMM, int betragInCent) {
            this.listOfApoIKs = listOfApoIKs;
            this.vonJJMM = vonJJMM;
            this.bisJJMM = bisJJMM;
            this.betragInCent = betragInCent;

            con = DBWork.getConnectionForCatalogTMPDB();
            con.Open();

            // Runs the raw-data SQL once per catalog, so the number of database round trips grows
            // with the number of APO2XXX catalogs.
            this.ErzeugeTabelleMitRohdaten();

            this.CreateDataTableKumuliert();
            this.FillDicWithDetailDataTables();
            this.anzahlRezepte = this.GetAnzahlRezepte();
        }

        /// <summary>
        /// DataPool does not implement IDisposable, so callers must call this method themselves.
        /// Exceptions from closing the connection are swallowed, and the null-conditional calls do
        /// nothing when con was never set, as with the DTO constructor.
        /// </summary>
        public void Dispose() {
            try {
                this.con?.Close();
                this.con?.Dispose();
            }
            catch {
            }
        }

        /// <summary>
        /// 2024-12-12 Um in der Auswertung View Analysen die Möglichkeit zu geben, anhand von
        /// M16-Daten die Nutzer zu informieren, was eines Rezept enthalten würde
        /// </summary>
        public DataPool(List<HochpreiserDTO> listOfHochpreiserDTO, int anzahlRezepte) {
            // con stays null here. getDataTableDetail and GetAnzahlRezepte must not run on such an
            // instance, and the recipe count comes from the caller instead.
            this.anzahlRezepte = anzahlRezepte;

            this.DefineDataTableKumuliert(this.dtKumul);

            this.FillDataTableKumuliertUndDetailiert(listOfHochpreiserDTO);
        }

        /// <summary>
        /// Every DTO gives one totals row with IsOrdered false and CntOrdered DBNull, just like the
        /// database path, and then its own detail table.
        /// </summary>
        private void FillDataTableKumuliertUndDetailiert(List<HochpreiserDTO> listOfHochpreiserDTO) {
            foreach (HochpreiserDTO dto in listOfHochpreiserDTO) {
                DataRow drkumul = this.dtKumul.NewRow();

                drkumul["IsOrdered"] = false;
                drkumul["CntOrdered"] = DBNull.Value;
                drkumul["PZN"] = dto.pzn;
                drkumul["Kurzname"] = dto.kurzname;
                drkumul["Form"] = dto.form;
                drkumul["Menge"] = dto.menge;
                drkumul["Einheit"] = dto.einheit;
                drkumul["ApoEK"] = dto.apoEK;
                drkumul["Packungen"] = dto.packungen;
                drkumul["TaxeAusgewiesen"] = dto.taxeAusgewiesen;
                drkumul["Rohgewinn"] = dto.rohgewinn;

                this.dtKumul.Rows.Add(drkumul);

                this.FillDataTableForDetail(dto);
            }
        }

        /// <summary>
        /// The table name and the dictionary key come from GetKeyFromHochpreisDTO. It uses the same
        /// five values in the same order as getKeyFromRow, so a lookup with a totals row finds this
        /// table. Two DTOs with the same five values make the final Add throw.
        /// </summary>
        private void FillDataTableForDetail(HochpreiserDTO hochpreiserDTO) {
            string key = this.GetKeyFromHochpreisDTO(hochpreiserDTO);

            DataTable dt = new DataTable(key);
            this.defineDataTableDetailiert(dt);


            foreach(HochpreiserDetailDTO dtoDetail in hochpreiserDTO.listOfHochpreiserDetailDTO) {
                DataRow drDetail = dt.NewRow();

                drDetail["PZN"] = hochpreiserDTO.pzn;
                drDetail["ApoEK"] = dtoDetail.apoEK;
                drDetail["ApoVK"] = dtoDetail.apoVK;
                drDetail["TaxeAusgewiesen"] = dtoDetail.taxeAusgewiesen;
                drDetail["Rohgewinn"] = dtoDetail.rohgewinn;
                drDetail["Packungen"] = dtoDetail.packungen;
                drDetail["Abgabedatum"] = dtoDetail.abgabedatum;
                drDetail["AbgabedatumYYYYMMDD"] = dtoDetail.abgabedatumJJJJMMDD;
                drDetail["IdStapel"] = dtoDetail.idStapel;
                drDetail["JJMM"] = dtoDetail.jjmm;
                // The column is defined as "Pic". DataTable column lookup falls back to a
                // case-insensitive match, so "PIC" finds it.
                drDetail["PIC"] = dtoDetail.pic;
                drDetail["ApoIK"] = dtoDetail.apoIK;
                drDetail["VersichertenNr"] = dtoDetail.versichertenNr;

                // Without an insured number, both name columns are set to empty text.
                if (string.IsNullOrEmpty(dtoDetail.versichertenNr)) {
                    drDetail["Vorname"] = "";
                    drDetail["Nachname"] = "";
                }
                else {
                    // kdNr stays 0 unless isVersNrExists writes a customer number into it.
                    // getKundenForNr is then asked for that number.
                    int kdNr = 0;
                    VersichertenNr.isVersNrExists(dtoDetail.versichertenNr, ref kdNr);
                    Kunden kd = Kunden.getKundenForNr(kdNr);

                    // When no customer is found, Vorname and Nachname keep the DBNull that NewRow
                    // gives columns without a default.
                    if (kd != null) {
                        drDetail["Vorname"] = kd?.Vorname ?? "";
                        drDetail["Nachname"] = kd?.Nachname ?? "";
                    }
                }

                // Müssen auch in diese Tabelle mit rein, sehe CooisModelHighPriceList.isShowing()
                drDetail["Kurzname"] = hochpreiserDTO.kurzname;
                drDetail["Form"] = hochpreiserDTO.form;
                drDetail["Menge"] = hochpreiserDTO.menge;
                drDetail["Einheit"] = hochpreiserDTO.einheit;

                dt.Rows.Add(drDetail);
            }

            this.dicOfDetailDataTables.Add(key, dt);
        }

        /// <summary>
        /// The first catalog uses the INTO_CREATE variant, so its SELECT creates #RAW_HP. Every
        /// later catalog uses INSERT INTO and appends to it. If getAllDatabasesAPO2XXX yields no
        /// catalog, #RAW_HP is never created and the later count query on it fails.
        /// </summary>
        private void ErzeugeTabelleMitRohdaten() {
            String apoIKs = Tools.GetKommaSepararitenStringForListOfInts(this.listOfApoIKs);

            int cnt = 0;
            foreach (String catalog in DBWork.getAllDatabasesAPO2XXX()) {
                cnt++;
                String sql = de.bradefen.commonlib.Properties.Resources.HochPreisArznei;
                if (cnt == 1) {
                    sql = sql.Replace("###INTO_CREATE###", "INTO #RAW_HP");
                    sql = sql.Replace("###INTO_APPEND###", "");
                }
                else {
                    sql = sql.Replace("###INTO_CREATE###", "");
                    sql = sql.Replace("###INTO_APPEND###", "INSERT INTO #RAW_HP");
                }
                // The catalog name, the month range, the amount and the comma-separated ApoIK list
                // are put into the SQL as text and not as parameters.
                sql = sql.Replace("###APO2YYY###", catalog ?? "");
                sql = sql.Replace("###VON_JJMM###", this.vonJJMM.ToString() ?? "");
                sql = sql.Replace("###BIS_JJMM###", this.bisJJMM.ToString() ?? "");
                sql = sql.Replace("###BETRAG_IN_CENT###", this.betragInCent.ToString() ?? "");
                sql = sql.Replace("###LIST_OF_APOIKS###", apoIKs);

                DBWork.executeSQLStm(this.con, sql);
            }
        }

        #endregion

        #region DataTables Kumuliert und Detailiert

        /// <summary>
        /// Column layout shared by both constructors. IsOrdered and CntOrdered are left for the
        /// caller to set, and getBestellungDataTable reads them back.
        /// </summary>
        private void DefineDataTableKumuliert(DataTable dt) {
            dt.Columns.Add("IsOrdered", typeof(System.Boolean));
            dt.Columns.Add("CntOrdered", typeof(System.Int32));

            dt.Columns.Add("PZN", typeof(System.Int64));
            dt.Columns.Add("Kurzname", typeof(System.String));
            dt.Columns.Add("Form", typeof(System.String));
            dt.Columns.Add("Menge", typeof(System.String));
            dt.Columns.Add("Einheit", typeof(System.String));
            dt.Columns.Add("ApoEK", typeof(System.Double));
            dt.Columns.Add("Packungen", typeof(System.Int32));
            dt.Columns.Add("TaxeAusgewiesen", typeof(System.Double));
            dt.Columns.Add("Rohgewinn", typeof(System.Double));
        }

        /// <summary>
        /// Reads the grouped totals from the HochPreisArznei_Kumul resource SQL into dtKumul and
        /// returns that same table instance.
        /// </summary>
        private DataTable CreateDataTableKumuliert() {
            SqlDataReader rd = null;
            try {
                this.DefineDataTableKumuliert(this.dtKumul);

                String sql = de.bradefen.commonlib.Properties.Resources.HochPreisArznei_Kumul;
                SqlCommand cmd = this.con.CreateCommand();
                cmd.CommandText = sql;

                // @TODAY is the current date as a YYYYMMTT string turned into an int, for example
                // 20240315.
                cmd.Parameters.Add("@TODAY", SqlDbType.Int);
                cmd.Parameters["@TODAY"].Value = Convert.ToInt32(Tools.getDateNowYYYYMMTT());

                cmd.Prepare();
                rd = cmd.ExecuteReader();
                int pos_PZN = rd.GetOrdinal("PZN");
                int pos_Kurzname = rd.GetOrdinal("Kurzname");
                int pos_Form = rd.GetOrdinal("Form");
                int pos_Menge = rd.GetOrdinal("Menge");
                int pos_Einheit = rd.GetOrdinal("Einheit");
                int pos_ApoEK = rd.GetOrdinal("ApoEK");
                int pos_Packungen = rd.GetOrdinal("Packungen");
                int pos_TaxeAusgewiesen = rd.GetOrdinal("TaxeAusgewiesen");
                int pos_Rohgewinn = rd.GetOrdinal("Rohgewinn");

                while (rd.Read()) {
                    DataRow dr = this.dtKumul.NewRow();

                    dr["IsOrdered"] = false;
                    dr["CntOrdered"] = DBNull.Value;
                    // The typed getters throw when a column holds NULL, so the query must return
                    // values in every column read here.
                    dr["PZN"] = rd.GetInt64(pos_PZN);
                    dr["Kurzname"] = rd.GetString(pos_Kurzname);
                    dr["Form"] = rd.GetString(pos_Form);
                    dr["Menge"] = rd.GetString(pos_Menge);
                    dr["Einheit"] = rd.GetString(pos_Einheit);
                    // The three amounts arrive as Int32 and go through Tools.getEuroFromCent
                    // before they are stored in the Double columns.
                    dr["ApoEK"] = Tools.getEuroFromCent(rd.GetInt32(pos_ApoEK));
                    dr["Packungen"] = rd.GetInt32(pos_Packungen);
                    dr["TaxeAusgewiesen"] = Tools.getEuroFromCent(rd.GetInt32(pos_TaxeAusgewiesen));
                    dr["Rohgewinn"] = Tools.getEuroFromCent(rd.GetInt32(pos_Rohgewinn));

                    this.dtKumul.Rows.Add(dr);
                }

                return this.dtKumul;
            }
            catch (Exception ex) {
                Log.getInstance().error(this, "Exception bei Methode createDataTableKumuliert()", ex);
                throw ex;
            }
            finally {
                // The reader is closed on success and on failure. The exception is logged and then
                // thrown again.
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
            }
        }

        private void defineDataTableDetailiert(DataTable dt) {
            dt.Columns.Add("PZN", typeof(System.Int64));
            dt.Columns.Add("Packungen", typeof(System.Int32));
            dt.Columns.Add("ApoEK", typeof(System.Double));                         // €
            dt.Columns.Add("ApoVK", typeof(System.Double));                         // €
            dt.Columns.Add("TaxeAusgewiesen", typeof(System.Double));               // €
            dt.Columns.Add("Rohgewinn", typeof(System.Double));                     // €
            dt.Columns.Add("Abgabedatum", typeof(System.DateTime));
            dt.Columns.Add("AbgabedatumYYYYMMDD", typeof(System.Int32));            // YYYYMMDD
            dt.Columns.Add("IdStapel", typeof(System.Int64));
            dt.Columns.Add("JJMM", typeof(System.Int16));
            dt.Columns.Add("Pic", typeof(System.Int32));
            dt.Columns.Add("ApoIK", typeof(System.Int32));
            dt.Columns.Add("VersichertenNr", typeof(System.String));
            dt.Columns.Add("Vorname", typeof(System.String));
            dt.Columns.Add("Nachname", typeof(System.String));
            dt.Columns.Add("Kurzname", typeof(System.String));
            dt.Columns.Add("Form", typeof(System.String));
            dt.Columns.Add("Menge", typeof(System.String));
            dt.Columns.Add("Einheit", typeof(System.String));
        }

        /// <summary>
        /// Runs HochPreisArznei_Detail for one totals row and returns a new table named "Detail"
        /// plus that row's key. It is filtered by all five key values, so rows that share a PZN but
        /// differ in Kurzname, Form, Menge or Einheit each get their own detail table.
        /// </summary>
        private DataTable getDataTableDetail(DataRow r) {
            DataTable dt = new DataTable("Detail" + this.getKeyFromRow(r));

            this.defineDataTableDetailiert(dt);

            SqlDataReader rd = null;
            try {
                // The PZN is read back from the row through its string form, so the row must hold
                // a number in PZN.
                Int64 pzn = Convert.ToInt64(r["PZN"].ToString());

                String sql = de.bradefen.commonlib.Properties.Resources.HochPreisArznei_Detail;
                SqlCommand cmd = this.con.CreateCommand();
                cmd.CommandText = sql;

                // The string parameters are declared with fixed VarChar lengths of 130, 3, 7 and
                // 3.
                cmd.Parameters.Add("@PZN", SqlDbType.BigInt);
                cmd.Parameters["@PZN"].Value = pzn;
                cmd.Parameters.Add("@Kurzname", SqlDbType.VarChar, 130);
                cmd.Parameters["@Kurzname"].Value = r["Kurzname"].ToString();
                cmd.Parameters.Add("@Form", SqlDbType.VarChar, 3);
                cmd.Parameters["@Form"].Value = r["Form"].ToString();
                cmd.Parameters.Add("@Menge", SqlDbType.VarChar, 7);
                cmd.Parameters["@Menge"].Value = r["Menge"].ToString();
                cmd.Parameters.Add("@Einheit", SqlDbType.VarChar, 3);
                cmd.Parameters["@Einheit"].Value = r["Einheit"].ToString();

                cmd.Prepare();
                rd = cmd.ExecuteReader();
                int pos_ApoEK = rd.GetOrdinal("ApoEK");
                int pos_ApoVK = rd.GetOrdinal("ApoVK");
                int pos_Packungen = rd.GetOrdinal("Packungen");
                int pos_TaxeAusgewiesen = rd.GetOrdinal("TaxeAusgewiesen");
                int pos_Rohgewinn = rd.GetOrdinal("Rohgewinn");
                int pos_Abgabedatum = rd.GetOrdinal("Abgabedatum");
                int pos_AbgabedatumYYYYMMDD = rd.GetOrdinal("AbgabedatumYYYYMMDD");
                int pos_IdStapel = rd.GetOrdinal("IdStapel");
                int pos_JJMM = rd.GetOrdinal("JJMM");
                int pos_Pic = rd.GetOrdinal("PIC");
                int pos_ApoIK = rd.GetOrdinal("ApoIK");
                int pos_versichertenNr = rd.GetOrdinal("VersichertenNr");
                int pos_Vorname = rd.GetOrdinal("Vorname");
                int pos_Nachname = rd.GetOrdinal("Nachname");
                int pos_Kurzname = rd.GetOrdinal("Kurzname");
                int pos_Form = rd.GetOrdinal("Form");
                int pos_Menge = rd.GetOrdinal("Menge");
                int pos_Einheit = rd.GetOrdinal("Einheit");

                while (rd.Read()) {
                    DataRow dr = dt.NewRow();

                    dr["PZN"] = pzn;
                    dr["ApoEK"] = Tools.getEuroFromCent(rd.GetInt32(pos_ApoEK));
                    dr["ApoVK"] = Tools.getEuroFromCent(rd.GetInt32(pos_ApoVK));
                    dr["TaxeAusgewiesen"] = Tools.getEuroFromCent(rd.GetInt32(pos_TaxeAusgewiesen));
                    dr["Rohgewinn"] = Tools.getEuroFromCent(rd.GetInt32(pos_Rohgewinn));
                    dr["Packungen"] = rd.GetInt32(pos_Packungen);
                    dr["Abgabedatum"] = rd.GetDateTime(pos_Abgabedatum);
                    dr["AbgabedatumYYYYMMDD"] = rd.GetInt32(pos_AbgabedatumYYYYMMDD);
                    dr["IdStapel"] = rd.GetInt64(pos_IdStapel);
                    dr["JJMM"] = rd.GetInt16(pos_JJMM);
                    // PIC arrives as Int64 and Convert.ToInt32 narrows it. A value above
                    // Int32.MaxValue throws OverflowException.
                    dr["PIC"] = Convert.ToInt32(rd.GetInt64(pos_Pic));
                    dr["ApoIK"] = rd.GetInt32(pos_ApoIK);
                    dr["VersichertenNr"] = rd.GetString(pos_versichertenNr);
                    dr["Vorname"] = rd.GetString(pos_Vorname);
                    dr["Nachname"] = rd.GetString(pos_Nachname);
                    dr["Kurzname"] = rd.GetString(pos_Kurzname);
                    dr["Form"] = rd.GetString(pos_Form);
                    dr["Menge"] = rd.GetString(pos_Menge);
                    dr["Einheit"] = rd.GetString(pos_Einheit);

                    dt.Rows.Add(dr);
                }

                return dt;
            }
            catch (Exception ex) {
                Log.getInstance().error(this, "Exception bei Methode getDataTableDetail()", ex);
                throw ex;
            }
            finally {
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
            }
        }

        /// <summary>
        /// Counts the distinct JJMMPic values in #RAW_HP, so several lines of one prescription
        /// count as one. It returns 0 if the reader gives no row.
        /// </summary>
        private int GetAnzahlRezepte() {
            SqlDataReader rd = null;
            try {


                String sql = "SELECT Count(DISTINCT JJMMPic) AS AnzahlRezept From #RAW_HP";
                SqlCommand cmd = this.con.CreateCommand();
                cmd.CommandText = sql;

                cmd.Prepare();
                rd = cmd.ExecuteReader();
                int pos_AnzahlRezept = rd.GetOrdinal("AnzahlRezept");

                if (rd.Read()) {
                    return rd.GetInt32(pos_AnzahlRezept);
                }
                else {
                    return 0;
                }
            }
            catch (Exception ex) {
                Log.getInstance().error(this, "Exception bei Methode GetAnzahlRezepte()", ex);
                throw ex;
            }
            finally {
                if (rd != null) {
                    rd.Close();
                    rd.Dispose();
                }
            }
        }

        /// <summary>
        /// One detail query per totals row. Two totals rows with the same key would make Add throw.
        /// </summary>
        private void FillDicWithDetailDataTables() {
            foreach (DataRow r in this.dtKumul.Rows) {
                DataTable dt = this.getDataTableDetail(r);
                this.dicOfDetailDataTables.Add(this.getKeyFromRow(r), dt);
            }
        }

        #endregion


        #region Stats ala CockpitListview

        /// <summary>
        /// Returns null when no detail table exists for the key.
        /// </summary>
        public DataTable getDataTableDetailForPznFromDic(String key) {
            DataTable dt = null;
            this.dicOfDetailDataTables.TryGetValue(key, out dt);
            return dt;
        }

        /// <summary>
        /// Expects a table with the totals layout, usually the totals table after a user has marked
        /// rows. Only rows whose IsOrdered text parses as true are copied. A DBNull in IsOrdered
        /// becomes empty text, which Convert.ToBoolean rejects with FormatException.
        /// </summary>
        public DataTable getBestellungDataTable(DataTable dt) {
            DataTable dtBestellung = new DataTable("Bestellungen");

            this.defineDataTableBestellung(dtBestellung);

            foreach (DataRow r in dt.Rows) {
                if (Convert.ToBoolean(r["IsOrdered"].ToString())) {
                    this.addBestellung(dtBestellung, r);
                }
            }

            return dtBestellung;
        }

        private void defineDataTableBestellung(DataTable dt) {
            dt.Columns.Add("CntOrdered", typeof(System.Int32));
            dt.Columns.Add("Bestellwert", typeof(System.Double));
            dt.Columns.Add("PZN", typeof(System.Int64));
            dt.Columns.Add("Kurzname", typeof(System.String));
            dt.Columns.Add("Form", typeof(System.String));
            dt.Columns.Add("Menge", typeof(System.String));
            dt.Columns.Add("Einheit", typeof(System.String));
        }

        /// <summary>
        /// A row copied here must have CntOrdered set. DBNull gives empty text, which
        /// Convert.ToInt32 rejects with FormatException.
        /// </summary>
        private void addBestellung(DataTable dt, DataRow r) {
            DataRow dr = dt.NewRow();

            dr["CntOrdered"] = Convert.ToInt32(r["CntOrdered"].ToString());
            // Order value is the purchase price times the quantity, for example ApoEK 12.5 with
            // CntOrdered 3 gives 37.5.
            dr["Bestellwert"] = Convert.ToDouble(r["ApoEK"].ToString()) * Convert.ToInt32(r["CntOrdered"].ToString());
            dr["PZN"] = Convert.ToInt64(r["PZN"].ToString());
            dr["Kurzname"] = r["Kurzname"].ToString();
            dr["Form"] = r["Form"].ToString();
            dr["Menge"] = r["Menge"].ToString();
            dr["Einheit"] = r["Einheit"].ToString();

            dt.Rows.Add(dr);
        }

        /// <summary>
        /// True as soon as the totals table holds at least one row.
        /// </summary>
        public bool hasData() {
            return this.dtKumul.Rows.Count > 0;
        }
        #endregion


        #region Support-Funktionen

        /// <summary>
        /// Concatenates the five values with no separator, for example PZN 1234567, ABC, TAB, 100,
        /// ST gives "1234567ABCTAB100ST".
        /// </summary>
        private String GetKeyFromHochpreisDTO(HochpreiserDTO dto) {
            return $"{dto.pzn}{dto.kurzname}{dto.form}{dto.menge}{dto.einheit}";
        }

        /// <summary>
        /// Builds the same concatenation as GetKeyFromHochpreisDTO from a row of the totals layout.
        /// It is used as the dictionary key and in detail table names.
        /// </summary>
        public string getKeyFromRow(DataRow row) {
            StringBuilder sb = new StringBuilder();
            sb.Append(row["PZN"].ToString());
            sb.Append(row["Kurzname"].ToString());
            sb.Append(row["Form"].ToString());
            sb.Append(row["Menge"].ToString());
            sb.Append(row["Einheit"].ToString());

            return sb.ToString();
        }

        #endregion

    }
}
