/*
 * Maps rows of the HimiAntragKopf table in the PFLHIMI catalog to a read-only object, and holds
 * the static ADO.NET methods that read, write, delete, lock and migrate that table. Rows are keyed
 * by AntragNr plus LfdNr. getHIMIAntragKopfFromSDR builds objects from reader rows through the
 * positional constructor, and DoInsertAntragKopf or DoUpdateAntragKopf write every column back
 * through one shared parameter list. The data methods open their own DBWork connection and close
 * it in finally, except the two month queries, which hand an open connection back through a ref
 * parameter. Editing is guarded by a timestamp lease in BearbeitetAm and BearbeitetVon, taken,
 * extended and released by the three lock methods. A resend path turns Anlage-3 rows into send
 * DTOs whose article lines are priced from HIMIAntragPos joined with Zahlbetraege.
 */
namespace De.BradeFen.CommonLib.Objects
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using De.BradeFen.DBCoreLib;
    using System.Data.SqlTypes;
    using De.BradeFen.CommonLib.Objects.P105;
    using De.BradeFen.CommonLib.Objects.P105.Anlage3;

    /// <summary>
    /// Instances have no setters: every field is set once by the constructor, so changing a value
    /// means building a new object with all arguments before calling DoUpdateAntragKopf.
    /// </summary>
    public class HIMIAntragKopf
    {
        /// <summary>
        /// Selects the statement in doInsertUpdateAntragKopf. The constants are int but convert
        /// implicitly to its byte parameter, because they are compile-time constants inside byte
        /// range.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;

        /// <summary>
        /// Together with lfdNr, forms the key that the row lookups, updates, locks and deletes in
        /// this class match on, apart from the updates that go by GUID. Queries that filter LfdNr
        /// &gt; 0 leave rows with LfdNr 0 out.
        /// </summary>
        private int antragNr;
        private int lfdNr;
        /// <summary>
        /// Written as BigInt. SetRzIdAuf9ForResendAnlage3 sets it to 9, and
        /// GetListOfResendAnlage3AusOktUndNov2025 skips rows holding 9, so that value takes a row
        /// out of the resend list.
        /// </summary>
        private long rzID;
        /// <summary>
        /// doInsertUpdateAntragKopf writes this and the other DateTime fields as NULL when they are
        /// at or below SqlDateTime.MinValue, which includes the DateTime default of an unset field.
        /// </summary>
        private DateTime uebertragenAm;
        private int kundenNr;
        /// <summary>
        /// Starts as empty, but the constructor overwrites it with whatever is passed, including
        /// null. doInsertUpdateAntragKopf logs only a four-character prefix of it.
        /// </summary>
        private string versNr = "";
        private int kassenIK;
        private bool isVerbucht;
        private DateTime antragDatum;
        /// <summary>
        /// Compared as a seven-character string with the Versorgungsmonat column by the month
        /// queries. GetP105Anlage3SendDataDTOFromHIMIAntragKopf converts it with
        /// Tools.getJJMMFromJJJJpMM.
        /// </summary>
        private string versorgungsMonat = "";
        private DateTime genehmigtAm;
        private DateTime genehmigtBis;
        private DateTime angelegtAm;
        private int angelegtVon;
        /// <summary>
        /// Lease fields: BearbeitetAm holds the time up to which the row counts as in use and
        /// BearbeitetVon holds the holder, as the lock methods write them. A full update writes the
        /// values this object carries, so it overwrites any lease set since the object was read.
        /// </summary>
        private DateTime bearbeitetAm;
        private int bearbeitetVon;
        private bool isPGAntrag54;
        private bool isPGAntrag51;
        /// <summary>
        /// Sent as TinyInt and read back with getByteField, so only values from 0 to 255
        /// round-trip.
        /// </summary>
        private int pGErteilt54;
        private int pGErteilt51;
        private int kassenArt;
        private string kassenName;
        private string kassenAnschrift;
        private string kundenDaten;
        private DateTime lieferDatum;
        private int apoIK;
        private string apoName;
        private string apoDaten;
        private string historie;
        private string notiz;
        private string guid;
        private string vorname;
        private string nachname;
        /// <summary>
        /// 3 marks the rows that the short insert creates and the rows that the Anlage-3 lookup and
        /// the resend query select. IsAnlageImAktuellenVersorgungsmonatVorhanden ignores rows with
        /// 4 or 5.
        /// </summary>
        private int typeOfAnlage;
        private string genehmigungskennzeichen;
        private string apoAnschrift;
        /// <summary>
        /// -1 is the value doInsertAntragKopfAntragNr writes, and it is the only status
        /// DeleteAnlage3HimiAntragKopfDatenuebertragungUnvollstaendig deletes.
        /// UpdateAbrechnungsStatus changes it by GUID.
        /// </summary>
        private int abrechnungsStatus;
        private int abgerechentInYYMM;
        private string grund;
        /// <summary>
        /// Zero is written as NULL and any other value is stored as it is.
        /// </summary>
        private int ta1;

        /// <summary>
        /// Takes every column positionally and stores it without checks. getHIMIAntragKopfFromSDR
        /// passes reader columns in exactly this order, so adding a column means changing this
        /// parameter list, that call, getSqlCommandParameter and both SQL statements in
        /// doInsertUpdateAntragKopf together.
        /// </summary>
        public HIMIAntragKopf(int antragNr, int lfdNr, long rzID, DateTime uebertragenAm, int kundenNr, String versNr , int kassenIK, bool isVerbucht, DateTime antragDatum, String versorgungsMonat, DateTime genehmigtAm, DateTime genehmigtBis, DateTime angelegtAm, int angelegtVon, DateTime bearbeitetAm, int bearbeitetVon, bool isPGAntrag54, bool isPGAntrag51, int pGErteilt54, int pGErteilt51, int kassenArt, String kassenName, String kassenAnschrift, String kundenDaten, DateTime lieferDatum, int apoIK, String apoName, String apoDaten, String historie, String notiz, String guid, String vorname, String nachname, int typeOfAnlage, string genehmigungskennzeichen, string apoAnschrift, int abrechnungsStatus, int abgerechentInYYMM, string grund, int ta1)
        {
            this.antragNr = antragNr;
            this.lfdNr = lfdNr;
            this.rzID = rzID;
            this.uebertragenAm = uebertragenAm;
            this.kundenNr = kundenNr;
            this.versNr = versNr;
            this.kassenIK = kassenIK;
            this.isVerbucht = isVerbucht;
            this.antragDatum = antragDatum;
            this.versorgungsMonat = versorgungsMonat;
            this.genehmigtAm = genehmigtAm;
            this.genehmigtBis = genehmigtBis;
            this.angelegtAm = angelegtAm;
            this.angelegtVon = angelegtVon;
            this.bearbeitetAm = bearbeitetAm;
            this.bearbeitetVon = bearbeitetVon;
            this.isPGAntrag54 = isPGAntrag54;
            this.isPGAntrag51 = isPGAntrag51;
            this.pGErteilt54 = pGErteilt54;
            this.pGErteilt51 = pGErteilt51;
            this.kassenArt = kassenArt;
            this.kassenName = kassenName;
            this.kassenAnschrift = kassenAnschrift;
            this.kundenDaten = kundenDaten;
            this.lieferDatum = lieferDatum;
            this.apoIK = apoIK;
            this.apoName = apoName;
            this.apoDaten = apoDaten;
            this.historie = historie;
            this.notiz = notiz;
            this.guid = guid;
            this.vorname = vorname;
            this.nachname = nachname;
            this.typeOfAnlage = typeOfAnlage;
            this.genehmigungskennzeichen = genehmigungskennzeichen;
            this.apoAnschrift = apoAnschrift;
            this.abrechnungsStatus = abrechnungsStatus;
            this.abgerechentInYYMM = abgerechentInYYMM;
            this.grund = grund;
            this.ta1 = ta1;
        }

        public int AntragNr
        {
            get { return this.antragNr; }
        }

        public int LfdNr
        {
            get { return this.lfdNr; }
        }

        public long RzID
        {
            get { return this.rzID; }
        }

        public DateTime UebertragenAm
        {
            get { return this.uebertragenAm; }
        }

        public int KundenNr
        {
            get { return this.kundenNr; }
        }

        public String VersNr
        {
            get { return this.versNr; }
        }

        public int KassenIK
        {
            get { return this.kassenIK; }
        }

        public bool IsVerbucht
        {
            get { return this.isVerbucht; }
        }

        public DateTime AntragDatum
        {
            get { return this.antragDatum; }
        }

        public String VersorgungsMonat
        {
            get { return this.versorgungsMonat; }
        }

        public DateTime GenehmigtAm
        {
            get { return this.genehmigtAm; }
        }

        public DateTime GenehmigtBis
        {
            get { return this.genehmigtBis; }
        }

        public DateTime AngelegtAm
        {
            get { return this.angelegtAm; }
        }

        public int AngelegtVon
        {
            get { return this.angelegtVon; }
        }

        public DateTime BearbeitetAm
        {
            get { return this.bearbeitetAm; }
        }

        public int BearbeitetVon
        {
            get { return this.bearbeitetVon; }
        }

        public bool IsPGAntrag54
        {
            get { return this.isPGAntrag54; }
        }

        public bool IsPGAntrag51
        {
            get { return this.isPGAntrag51; }
        }

        public int PGErteilt54
        {
            get { return this.pGErteilt54; }
        }

        public int PGErteilt51
        {
            get { return this.pGErteilt51; }
        }

        public int KassenArt
        {
            get { return this.kassenArt; }
        }

        public String KassenName
        {
            get { return this.kassenName; }
        }

        public String KassenAnschrift
        {
            get { return this.kassenAnschrift; }
        }

        public String KundenDaten
        {
            get { return this.kundenDaten; }
        }

        public DateTime LieferDatum
        {
            get { return this.lieferDatum; }
        }

        public int ApoIK
        {
            get { return this.apoIK; }
        }

        public String ApoName
        {
            get { return this.apoName; }
        }

        public String ApoDaten
        {
            get { return this.apoDaten; }
        }

        public String Historie
        {
            get { return this.historie; }
        }

        public String Notiz
        {
            get { return this.notiz; }
        }

        /// <summary>
        /// A plain string, not a System.Guid. The three-argument doInsertAntragKopfAntragNr fills
        /// it as AntragNr, hyphen, LfdNr, and UpdateAbrechnungsStatus and
        /// SetRzIdAuf9ForResendAnlage3 find rows by it.
        /// </summary>
        public string GUID
        {
            get { return this.guid; }
        }

        public string Vorname
        {
            get { return this.vorname; }
        }

        public string Nachname
        {
            get { return this.nachname; }
        }

        public int TypeOfAnlage
        {
            get { return this.typeOfAnlage; }
        }

        public string Genehmigungskennzeichen
        {
            get { return this.genehmigungskennzeichen; }
        }
        public string ApoAnschrift
        {
            get { return this.apoAnschrift; }
        }

        public int AbrechnungsStatus
        {
            get { return this.abrechnungsStatus; }
        }
        public int AbgerechnetInYYMM
        {
            get { return this.abgerechentInYYMM; }
        }
        public string Grund
        {
            get { return this.grund; }
        }
        public int TA1
        {
            get { return this.ta1; }
        }

        /// <summary>
        /// Removes the row for this key only while AbrechnungsStatus is still -1, the value
        /// doInsertAntragKopfAntragNr gives its short rows. A row whose status was changed through
        /// UpdateAbrechnungsStatus stays. Returns true when at least one row went. A result of
        /// false, logged as failed, also covers a key with no row. Database errors are logged and
        /// rethrown.
        /// </summary>
        public static bool DeleteAnlage3HimiAntragKopfDatenuebertragungUnvollstaendig(int antragNr, int lfdNr)
        {
            Log.getInstance().info("HIMIAntragKopf", "Delete HIMIAntragKopf aufgrund unvollständiger Datenübertragung zu Antrags-Nr.: " + antragNr + " LfdNr.: " + lfdNr + " ...");

            SqlConnection con = null;
            bool result = false;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "DELETE PFLHIMI..HimiAntragKopf WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr AND AbrechnungsStatus = - 1";

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                cmd.Prepare();

                // ExecuteNonQuery returns the number of affected rows, so success means one or
                // more rows were deleted.
                result = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: DeleteAnlage3HimiAntragKopfDatenuebertragungUnvollstaendig():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Runs on success and after the rethrow alike, so the connection is closed and
                // disposed on both paths.
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            if (result)
            {
                Log.getInstance().info("HIMIAntragKopf", "Delete erfolgreich.");
            }
            else
            {
                Log.getInstance().info("HIMIAntragKopf", "Delete fehlerhaft.");
            }
            return result;
        }

        /// <summary>
        /// Deletes the row for this key whatever its AbrechnungsStatus, unlike
        /// DeleteAnlage3HimiAntragKopfDatenuebertragungUnvollstaendig, which removes only status -1
        /// rows. Returns true if one or more rows were removed and false when none matched.
        /// Exceptions are logged and rethrown.
        /// </summary>
        public static bool doDeleteAntragKopf(int antragNr, int lfdNr)
        {
            Log.getInstance().info("HIMIAntragKopf", "Delete HIMIAntragKopf zu Antrags-Nr.: " + antragNr + " LfdNr.: " + lfdNr + " ...");

            SqlConnection con = null;
            bool result = false;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "DELETE PFLHIMI..HimiAntragKopf WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                cmd.Prepare();

                result = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: doDeleteAntragKopf():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            if (result)
            {
                Log.getInstance().info("HIMIAntragKopf", "Delete erfolgreich.");
            }
            else
            {
                Log.getInstance().info("HIMIAntragKopf", "Delete fehlerhaft.");
            }
            return result;
        }

        /// <summary>
        /// Deletes every HimiAntragKopf row of the customer, across all AntragNr and LfdNr values.
        /// Returns true when rows were removed and false when the customer had none. The SQL
        /// touches only this table.
        /// </summary>
        public static bool doDeleteAntragKopfForKundenNr(int kundenNr)
        {
            Log.getInstance().info("HIMIAntragKopf", "Delete HIMIAntragKopf by Kunden-Nr.: " + kundenNr + " ...");

            SqlConnection con = null;
            bool result = false;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "DELETE PFLHIMI..HimiAntragKopf WHERE KundenNr = @KundenNr";

                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);

                cmd.Parameters["@KundenNr"].Value = kundenNr;

                cmd.Prepare();

                result = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: doDeleteAntragKopfForKundenNr():\n\n" + ex.ToString());
                throw;

            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            if (result)
            {
                Log.getInstance().info("HIMIAntragKopf", "Delete erfolgreich.");
            }
            else
            {
                Log.getInstance().info("HIMIAntragKopf", "Delete fehlerhaft.");
            }
            return result;
        }

        /// <summary>
        /// Writes all columns as a new row. Returns true when the insert reported a row, and shows
        /// a warning dialog when it did not.
        /// </summary>
        public bool DoInsertAntragKopf()
        {
            return doInsertUpdateAntragKopf(MODE_INSERT);
        }

        /// <summary>
        /// Rewrites all columns of the row matched by this object's AntragNr and LfdNr. A key with
        /// no row changes nothing, shows the warning dialog and returns false.
        /// </summary>
        public bool DoUpdateAntragKopf()
        {
            return doInsertUpdateAntragKopf(MODE_UPDATE);
        }

        /// <summary>
        /// Shared body of DoInsertAntragKopf and DoUpdateAntragKopf. It picks the statement by
        /// mode, declares the full parameter list through getSqlCommandParameter and fills each
        /// parameter from the fields. Returns true when at least one row changed. Zero rows shows a
        /// warning dialog and returns false. A database exception is logged and rethrown after the
        /// connection is closed.
        /// </summary>
        private bool doInsertUpdateAntragKopf(byte insertUpdate)
        {
            String vkTmp = "";
            // Only a VersNr longer than four characters is cut for the log line: ten characters
            // log the first four, while exactly four characters log an empty code.
            if (!String.IsNullOrEmpty(this.versNr) && this.versNr.Length > 4)
            {
                vkTmp = this.versNr.Substring(0, 4);
            }
            Log.getInstance().info(this, "Speicher HIMIAntragKopf zu Antrags-Nr.: " + this.antragNr + " LfdNr.: " + this.lfdNr + " Code: " + vkTmp + " ...");

            String sql = "";

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO PFLHIMI..HimiAntragKopf (AntragNr,LfdNr,RzID,UebertragenAm,KundenNr,VersNr,KassenIK,IsVerbucht,AntragDatum,VersorgungsMonat,GenehmigtAm,GenehmigtBis,AngelegtAm,AngelegtVon,BearbeitetAm,BearbeitetVon,IsPGAntrag54,IsPGAntrag51,PGErteilt54,PGErteilt51,KassenArt,KassenName,KassenAnschrift,KundenDaten,LieferDatum,ApoIK,ApoName,ApoDaten,Historie,Notiz,GUID, Vorname, Nachname, TypeOfAnlage, Genehmigungskennzeichen, ApoAnschrift, AbrechnungsStatus, AbgerechnetInYYMM, Grund, TA1) Values (@AntragNr,@LfdNr,@RzID,@UebertragenAm,@KundenNr,@VersNr,@KassenIK,@IsVerbucht,@AntragDatum,@VersorgungsMonat,@GenehmigtAm,@GenehmigtBis,@AngelegtAm,@AngelegtVon,@BearbeitetAm,@BearbeitetVon,@IsPGAntrag54,@IsPGAntrag51,@PGErteilt54,@PGErteilt51,@KassenArt,@KassenName,@KassenAnschrift,@KundenDaten,@LieferDatum,@ApoIK,@ApoName,@ApoDaten,@Historie,@Notiz,@GUID, @Vorname, @Nachname, @TypeOfAnlage, @Genehmigungskennzeichen, @ApoAnschrift, @AbrechnungsStatus, @AbgerechnetInYYMM, @Grund, @TA1)";
                    break;

                case MODE_UPDATE:
                    // SET also assigns AntragNr and LfdNr, but with the same values the WHERE
                    // matches on, so the key of the row stays unchanged.
                    sql = "UPDATE PFLHIMI..HimiAntragKopf SET AntragNr = @AntragNr,LfdNr = @LfdNr,RzID = @RzID,UebertragenAm = @UebertragenAm,KundenNr = @KundenNr,VersNr = @VersNr,KassenIK = @KassenIK,IsVerbucht = @IsVerbucht,AntragDatum = @AntragDatum,VersorgungsMonat = @VersorgungsMonat,GenehmigtAm = @GenehmigtAm,GenehmigtBis = @GenehmigtBis,AngelegtAm = @AngelegtAm,AngelegtVon = @AngelegtVon,BearbeitetAm = @BearbeitetAm,BearbeitetVon = @BearbeitetVon,IsPGAntrag54 = @IsPGAntrag54,IsPGAntrag51 = @IsPGAntrag51,PGErteilt54 = @PGErteilt54,PGErteilt51 = @PGErteilt51,KassenArt = @KassenArt,KassenName = @KassenName,KassenAnschrift = @KassenAnschrift,KundenDaten = @KundenDaten,LieferDatum = @LieferDatum,ApoIK = @ApoIK,ApoName = @ApoName,ApoDaten = @ApoDaten,Historie = @Historie,Notiz = @Notiz, GUID = @GUID, Vorname = @Vorname, Nachname = @Nachname, TypeOfAnlage = @TypeOfAnlage, Genehmigungskennzeichen = @Genehmigungskennzeichen, ApoAnschrift = @ApoAnschrift, AbrechnungsStatus = @AbrechnungsStatus, AbgerechnetInYYMM = @AbgerechnetInYYMM, Grund = @Grund, TA1 = @TA1 WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";
                    break;
            }

            SqlConnection con = null;
            SqlDateTime dtNull;
            bool result = false;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con);

                // Declares the typed parameters once. They are then filled by name, so the order
                // in which they were added does not matter.
                getSqlCommandParameter(ref cmd);

                dtNull = SqlDateTime.Null;

                cmd.Parameters["@AntragNr"].Value = this.antragNr;
                cmd.Parameters["@LfdNr"].Value = this.lfdNr;
                cmd.Parameters["@RzID"].Value = this.rzID;

                // An unset DateTime field holds DateTime.MinValue, which is below the range
                // SqlDateTime can carry. Values at or below that bound therefore go to the
                // database as NULL instead of as an out-of-range date.
                if (this.uebertragenAm <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@UebertragenAm"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@UebertragenAm"].Value = this.uebertragenAm;
                }

                cmd.Parameters["@KundenNr"].Value = this.kundenNr;
                cmd.Parameters["@VersNr"].Value = this.versNr;
                cmd.Parameters["@KassenIK"].Value = this.kassenIK;
                cmd.Parameters["@IsVerbucht"].Value = this.isVerbucht;

                cmd.Parameters["@AntragDatum"].Value = this.antragDatum;

                if (antragDatum <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@AntragDatum"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@AntragDatum"].Value = this.antragDatum;
                }

                cmd.Parameters["@VersorgungsMonat"].Value = this.versorgungsMonat;

                if (genehmigtAm <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@GenehmigtAm"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@GenehmigtAm"].Value = this.genehmigtAm;
                }

                if (genehmigtBis <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@GenehmigtBis"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@GenehmigtBis"].Value = this.genehmigtBis;
                }

                if (angelegtAm <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@AngelegtAm"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@AngelegtAm"].Value = this.angelegtAm;
                }

                cmd.Parameters["@AngelegtVon"].Value = this.angelegtVon;

                if (bearbeitetAm <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@BearbeitetAm"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@BearbeitetAm"].Value = this.bearbeitetAm;
                }
                cmd.Parameters["@BearbeitetVon"].Value = this.bearbeitetVon;

                cmd.Parameters["@IsPGAntrag54"].Value = this.isPGAntrag54;
                cmd.Parameters["@IsPGAntrag51"].Value = this.isPGAntrag51;
                cmd.Parameters["@PGErteilt54"].Value = this.pGErteilt54;
                cmd.Parameters["@PGErteilt51"].Value = this.pGErteilt51;

                cmd.Parameters["@KassenArt"].Value = this.kassenArt;
                cmd.Parameters["@KassenName"].Value = this.kassenName;
                cmd.Parameters["@KassenAnschrift"].Value = this.kassenAnschrift;
                cmd.Parameters["@KundenDaten"].Value = this.kundenDaten;

                if (lieferDatum <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@LieferDatum"].Value = dtNull;
                }
                else
                {
                    cmd.Parameters["@LieferDatum"].Value = this.lieferDatum;
                }
                cmd.Parameters["@ApoIK"].Value = this.apoIK;
                cmd.Parameters["@ApoName"].Value = this.apoName;
                cmd.Parameters["@ApoDaten"].Value = this.apoDaten;
                cmd.Parameters["@Historie"].Value = this.historie;
                cmd.Parameters["@Notiz"].Value = this.notiz;
                cmd.Parameters["@GUID"].Value = this.guid;
                cmd.Parameters["@Vorname"].Value = this.vorname;
                cmd.Parameters["@Nachname"].Value = this.nachname;
                cmd.Parameters["@TypeOfAnlage"].Value = this.typeOfAnlage;
                cmd.Parameters["@Genehmigungskennzeichen"].Value = this.genehmigungskennzeichen;
                cmd.Parameters["@ApoAnschrift"].Value = this.apoAnschrift;
                cmd.Parameters["@AbrechnungsStatus"].Value = this.abrechnungsStatus;
                cmd.Parameters["@AbgerechnetInYYMM"].Value = this.abgerechentInYYMM;
                cmd.Parameters["@Grund"].Value = this.grund;
                // Only TA1 maps 0 to NULL; AngelegtVon, ApoIK and the other int columns store 0 as
                // 0.
                if (this.ta1 == 0)
                {
                    cmd.Parameters["@TA1"].Value = DBNull.Value;
                }
                else
                {
                    cmd.Parameters["@TA1"].Value = this.ta1;
                }

                // Zero affected rows is not treated as an exception. It shows a modal warning
                // first, so a caller gets false only after the dialog is closed.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    result = true;
                }
                else
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "HimiAntragKopf", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Logged with this instance as source and rethrown with a bare throw, so the
                // caller receives the original exception and stack trace.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateAntragKopf():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            if (result)
            {
                Log.getInstance().info(this, "Speichern erfolgreich.");
            }
            else
            {
                Log.getInstance().info(this, "Speichern fehlerhaft.");
            }
            return result;
        }

        /// <summary>
        /// Insert eines HIMI-Antrags über Antrags- und Laufende-Nr. mit GUID. Wird verwendet für Anlage-3-Antrag, kein Update für vorhandene Datensätze!
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <param name="kundenNr"></param>
        /// <returns></returns>
        public static bool doInsertAntragKopfAntragNr(int antragNr, int lfdNr, int kundenNr)
        {
            // Builds the GUID from the key as AntragNr, hyphen, LfdNr. For example, 1234 and 2
            // give "1234-2", well inside the 36-character GUID parameter. It then delegates to the
            // four-argument overload.
            String guid = antragNr + "-" + lfdNr;
            return doInsertAntragKopfAntragNr(antragNr, lfdNr, guid, kundenNr);
        }

        /// <summary>
        /// Insert eines HIMI-Antrags über Antrags- und Laufende-Nr. mit GUID. Wird verwendet für Anlage-3-Antrag, kein Update für vorhandene Datensätze!
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <param name="guid"></param>
        /// <param name="kundenNr"></param>
        /// <returns></returns>
        public static bool doInsertAntragKopfAntragNr(int antragNr, int lfdNr, string guid, int kundenNr)
        {
            // Writes only the key, GUID and KundenNr, with AbrechnungsStatus -1 and TypeOfAnlage 3
            // as literals in the SQL. Every other column gets whatever the table gives columns
            // left out of an INSERT. DeleteAnlage3HimiAntragKopfDatenuebertragungUnvollstaendig
            // removes such a row while its status is still -1.
            Log.getInstance().info("HIMIAntragKopf", "Speicher SHORT HIMIAntragKopf zu Antrags-Nr.: " + antragNr + " LfdNr.: " + lfdNr + " kundenNr: " + kundenNr + " ...");

            String sql = "";

            sql = "INSERT INTO PFLHIMI..HimiAntragKopf (AntragNr, LfdNr, GUID, KundenNr, AbrechnungsStatus, TypeOfAnlage) Values (@AntragNr, @LfdNr, @GUID, @KundenNr, -1, 3)";

            SqlConnection con = null;
            bool result = false;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();

                SqlCommand cmd = new SqlCommand(sql, con)
                {
                    Parameters =
                    {
                       new SqlParameter("@AntragNr", SqlDbType.Int),
                       new SqlParameter("@LfdNr", SqlDbType.Int),
                       new SqlParameter("@GUID", SqlDbType.VarChar, 36),
                       new SqlParameter("@KundenNr", SqlDbType.Int)
                    }
                };

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;
                cmd.Parameters["@GUID"].Value = guid;
                cmd.Parameters["@KundenNr"].Value = kundenNr;

                if (cmd.ExecuteNonQuery() > 0)
                {
                    result = true;
                }
                else
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "HimiAntragKopf", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Here the exception is handed to the logger as an object, with null as the
                // source, before it is rethrown.
                Log.getInstance().error(null, "Exception bei Methode: doInsertAntragKopfAntragNr():\n\n", ex);
                throw;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            if (result)
            {
                Log.getInstance().info("HIMIAntragKopf", "Speichern erfolgreich.");
            }
            else
            {
                Log.getInstance().info("HIMIAntragKopf", "Speichern fehlerhaft.");
            }
            return result;
        }

        /// <summary>
        /// Adds to sqlCmd one typed parameter for each placeholder of the INSERT and UPDATE in
        /// doInsertUpdateAntragKopf. String sizes cap the values: for example, VersNr 12,
        /// VersorgungsMonat 7, GUID 36 and Grund 512. A size of -1 makes Historie and Notiz
        /// nvarchar(max).
        /// </summary>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            sqlCmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@LfdNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@RzID", SqlDbType.BigInt));
            // UebertragenAm, AntragDatum, GenehmigtAm, GenehmigtBis and LieferDatum go as
            // SmallDateTime, which keeps only minute precision. AngelegtAm and BearbeitetAm go as
            // DateTime and keep their seconds.
            sqlCmd.Parameters.Add(new SqlParameter("@UebertragenAm", SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@VersNr", SqlDbType.NVarChar, 12));
            sqlCmd.Parameters.Add(new SqlParameter("@KassenIK", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@IsVerbucht", SqlDbType.Bit));

            sqlCmd.Parameters.Add(new SqlParameter("@AntragDatum", SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@VersorgungsMonat", SqlDbType.NVarChar, 7));
            sqlCmd.Parameters.Add(new SqlParameter("@GenehmigtAm", SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@AngelegtAm", SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@AngelegtVon", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));

            sqlCmd.Parameters.Add(new SqlParameter("@IsPGAntrag54", SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@IsPGAntrag51", SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@PGErteilt54", SqlDbType.TinyInt));
            sqlCmd.Parameters.Add(new SqlParameter("@PGErteilt51", SqlDbType.TinyInt));

            sqlCmd.Parameters.Add(new SqlParameter("@KassenArt", SqlDbType.Bit));
            sqlCmd.Parameters.Add(new SqlParameter("@KassenName", SqlDbType.NVarChar, 60));
            sqlCmd.Parameters.Add(new SqlParameter("@KassenAnschrift", SqlDbType.NVarChar, 80));
            sqlCmd.Parameters.Add(new SqlParameter("@KundenDaten", SqlDbType.NVarChar, 100));
            sqlCmd.Parameters.Add(new SqlParameter("@LieferDatum", SqlDbType.SmallDateTime));

            sqlCmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoName", SqlDbType.VarChar, 40));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoDaten", SqlDbType.VarChar, 100));

            sqlCmd.Parameters.Add(new SqlParameter("@Historie", SqlDbType.NVarChar, -1));
            sqlCmd.Parameters.Add(new SqlParameter("@Notiz", SqlDbType.NVarChar, -1));
            sqlCmd.Parameters.Add(new SqlParameter("@GenehmigtBis", SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@GUID", SqlDbType.VarChar, 36));
            sqlCmd.Parameters.Add(new SqlParameter("@Vorname", SqlDbType.VarChar, 40));
            sqlCmd.Parameters.Add(new SqlParameter("@Nachname", SqlDbType.VarChar, 40));
            sqlCmd.Parameters.Add(new SqlParameter("@TypeOfAnlage", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@Genehmigungskennzeichen", SqlDbType.VarChar, 32));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoAnschrift", SqlDbType.VarChar, 100));
            sqlCmd.Parameters.Add(new SqlParameter("@AbrechnungsStatus", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@AbgerechnetInYYMM", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@Grund", SqlDbType.VarChar, 512));
            sqlCmd.Parameters.Add(new SqlParameter("@TA1", SqlDbType.Int));
        }

        /// <summary>
        /// Such nach dem HIMIAntragKopf zu einer AntragsNr.
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <returns></returns>
        public static HIMIAntragKopf getHIMIAntragKopfForAntragNr(int antragNr, int lfdNr)
        {
            // Returns the row for this key as an object, or null when there is none. If several
            // rows match, only the first one the reader returns is used. The return inside try
            // still runs finally, which closes the reader before the connection.
            SqlConnection con = null;
            SqlCommand cmd = null;
            HIMIAntragKopf useHIMIAntragKopf = null;
            SqlDataReader sdr = null;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM PFLHIMI..HimiAntragKopf WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                cmd.Prepare();

                sdr = cmd.ExecuteReader();

                if (sdr.HasRows)
                {
                    sdr.Read();
                    useHIMIAntragKopf = getHIMIAntragKopfFromSDR(sdr);
                }
                return useHIMIAntragKopf;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: getKundenGrpForGrNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads one row at the reader's current position, so Read must already have returned true.
        /// Each column is fetched by name through the Tools helpers and passed positionally, so the
        /// argument order must match the constructor. PGErteilt54, PGErteilt51 and KassenArt come
        /// in as bytes and widen to the int parameters.
        /// </summary>
        private static HIMIAntragKopf getHIMIAntragKopfFromSDR(SqlDataReader sdr)
        {
            return new HIMIAntragKopf(Tools.getIntField(sdr, "AntragNr"),
                                      Tools.getIntField(sdr, "LfdNr"),
                                      Tools.getInt64Field(sdr, "RzID"),
                                      Tools.getDateTimeField(sdr, "UebertragenAm"),
                                      Tools.getIntField(sdr, "KundenNr"),
                                      Tools.getStringField(sdr, "VersNr"),
                                      Tools.getIntField(sdr, "KassenIK"),
                                      Tools.getBooleanField(sdr, "IsVerbucht"),
                                      Tools.getDateTimeField(sdr, "AntragDatum"),
                                      Tools.getStringField(sdr, "VersorgungsMonat"),
                                      Tools.getDateTimeField(sdr, "GenehmigtAm"),
                                      Tools.getDateTimeField(sdr, "GenehmigtBis"),
                                      Tools.getDateTimeField(sdr, "AngelegtAm"),
                                      Tools.getIntField(sdr, "AngelegtVon"),
                                      Tools.getDateTimeField(sdr, "BearbeitetAm"),
                                      Tools.getIntField(sdr, "BearbeitetVon"),
                                      Tools.getBooleanField(sdr, "IsPGAntrag54"),
                                      Tools.getBooleanField(sdr, "IsPGAntrag51"),
                                      Tools.getByteField(sdr, "PGErteilt54"),
                                      Tools.getByteField(sdr, "PGErteilt51"),
                                      Tools.getByteField(sdr, "KassenArt"),
                                      Tools.getStringField(sdr, "KassenName"),
                                      Tools.getStringField(sdr, "KassenAnschrift"),
                                      Tools.getStringField(sdr, "KundenDaten"),
                                      Tools.getDateTimeField(sdr, "LieferDatum"),
                                      Tools.getIntField(sdr, "ApoIK"),
                                      Tools.getStringField(sdr, "ApoName"),
                                      Tools.getStringField(sdr, "ApoDaten"),
                                      Tools.getStringField(sdr, "Historie"),
                                      Tools.getStringField(sdr, "Notiz"),
                                      Tools.getStringField(sdr, "GUID"),
                                      Tools.getStringField(sdr, "Vorname"),
                                      Tools.getStringField(sdr, "Nachname"),
                                      Tools.getIntField(sdr, "TypeOfAnlage"),
                                      Tools.getStringField(sdr, "Genehmigungskennzeichen"),
                                      Tools.getStringField(sdr, "ApoAnschrift"),
                                      Tools.getIntField(sdr, "AbrechnungsStatus"),
                                      Tools.getIntField(sdr, "AbgerechnetInYYMM"),
                                      Tools.getStringField(sdr, "Grund"),
                                      Tools.getIntField(sdr, "TA1"));
        }

        /// <summary>
        /// True when any row, whatever its LfdNr, has this AntragNr. Only HasRows is checked; no
        /// row is read.
        /// </summary>
        public static bool isAntragNrExists(int antragNr)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;
            bool result = false;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM PFLHIMI..HimiAntragKopf WHERE AntragNr = @AntragNr";

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;

                cmd.Prepare();

                sdr = cmd.ExecuteReader();

                result = sdr.HasRows;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isAntragNrExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the number of rows with this AntragNr and an LfdNr above 0, not a bool, so
        /// callers compare it with 0. COUNT without GROUP BY always yields one row, so the count is
        /// read even when nothing matches, giving 0.
        /// </summary>
        public static int isAnyAnlageExists(int antragNr)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;
            int retInt = 0;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT Count(AntragNr) AS Anzahl FROM PFLHIMI..HimiAntragKopf WHERE AntragNr = @AntragNr AND LfdNr > 0";

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;

                cmd.Prepare();

                sdr = cmd.ExecuteReader();

                if (sdr.HasRows)
                {
                    sdr.Read();

                    retInt = Tools.getIntField(sdr, "Anzahl");
                }
                else
                {
                    retInt = 0;
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isAntragNrExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return retInt;
        }

        /// <summary>
        /// Counts all rows of the customer across every AntragNr and LfdNr, including the LfdNr 0
        /// rows that isAnyAnlageExists leaves out.
        /// </summary>
        static public int isAnyAntragExists(int kundenNr)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;
            int retInt = 0;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT Count(KundenNr) AS Anzahl FROM PFLHIMI..HimiAntragKopf WHERE KundenNr = @KundenNr";

                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                
                cmd.Parameters["@KundenNr"].Value = kundenNr;

                cmd.Prepare();

                sdr = cmd.ExecuteReader();

                if (sdr.HasRows)
                {
                    sdr.Read();

                    retInt = Tools.getIntField(sdr, "Anzahl");
                }
                else
                {
                    retInt = 0;
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isAnyAntragExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return retInt;
        }

        /// <summary>
        /// Runs the same lookup as getHIMIAntragKopfForAntragNr but only reports whether a row
        /// exists, without building an object.
        /// </summary>
        public static bool isAntragForAntragsNrAndLaufendeNrExisting(int antragNr, int lfdNr)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;
            bool result = false;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM PFLHIMI..HimiAntragKopf WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                cmd.Prepare();

                sdr = cmd.ExecuteReader();

                result = sdr.HasRows;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isAntragNrExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Ermittle Genehmigungskennzeichen UND GenehmigtAm von einem älteren HIMIAntragKopf für eine bestimmte Versichertennummer. 
        /// Hierbei wird der jüngste Antrag für die Versichnnr. genommen welches ein Genehmigungskennzeichen oder ein GenehmigtAm enthält.
        /// </summary>
        /// <param name="versichertennr"></param>
        /// <param name="isPG54"></param>
        /// <param name="genehmigungskennzeichen"></param>
        /// <param name="GenehmigtAm"></param>
        /// <returns></returns>
        public static bool IsAnlage3GenehmigungskennzeichenOrGenehmigtAmExisting(string versichertennr, bool isPG54, out string genehmigungskennzeichen, out DateTime GenehmigtAm)
        {
            // The out values start as null and DateTime.MinValue. They keep those values whenever
            // false comes back, whether because no row matched or because the query failed.
            genehmigungskennzeichen = null;
            GenehmigtAm = DateTime.MinValue;

            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                // Rows must be TypeOfAnlage 3, carry the given PG54 flag and have at least one of
                // the two values. ORDER BY AngelegtAm DESC puts the newest row first and rows with
                // a NULL AngelegtAm last, and only that first row is read.
                cmd.CommandText = "SELECT genehmigungskennzeichen, GenehmigtAm FROM PFLHIMI..HIMIAntragKopf WHERE\n" +
                                  "VersNr = @VersNr AND TypeOfAnlage = 3 AND IsPGAntrag54 = @IsPG54 AND (Genehmigungskennzeichen IS NOT NULL OR GenehmigtAm IS NOT NULL) ORDER BY AngelegtAM DESC";

                cmd.Prepare();

                cmd.Parameters.Add(new SqlParameter("@VersNr", SqlDbType.VarChar, 12));
                cmd.Parameters.Add(new SqlParameter("@IsPG54", SqlDbType.Bit));

                cmd.Parameters["@VersNr"].Value = versichertennr;
                cmd.Parameters["@IsPG54"].Value = isPG54;

                sdr = cmd.ExecuteReader();

                // Read moves to the first row and reports in the same step whether there was one.
                if (sdr.Read())
                {
                    genehmigungskennzeichen = Tools.getStringField(sdr, "Genehmigungskennzeichen");
                    GenehmigtAm = Tools.getDateTimeField(sdr, "GenehmigtAm");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Fehler beim Ermitteln des Genehmigungskennzeichen und GenehmigtAm für die VersichertenNr.: " + versichertennr +
                                                          " von einem älteren Antrag.", ex);
                // Errors here are logged and turned into false instead of being rethrown, so a
                // caller cannot tell a failed query from a query with no match.
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// Ermittle Liste mit AntragsNummern für eine Kundennummer mit allen Typen (alle Anlagen alle Zeiträume)
        /// </summary>
        /// <param name="kundenNr"></param>
        /// <returns></returns>
        public static List<int> getAllHIMIAntragAsArrayForKundenNr(int kundenNr)
        {
            // Returns one AntragNr per matching row, so an AntragNr with several LfdNr rows
            // appears several times. Without ORDER BY, the order is whatever the server returns.
            // An empty list means the customer has no rows.
            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT AntragNr FROM PFLHIMI..HIMIAntragKopf WHERE\n" +
                                  "KundenNr = @KundenNr";

                cmd.Prepare();

                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));

                cmd.Parameters["@KundenNr"].Value = kundenNr;

                sdr = cmd.ExecuteReader();

                List<int> array = new List<int>();
                
                while (sdr.Read())
                {
                    int x = Tools.getIntField(sdr, "AntragNr");
                    array.Add(x);
                }

                return array;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Fehler beim Ermitteln der Anträge für einen Kunden", ex);
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Hole die nächte freie AntragsNr.
        /// </summary>
        /// <returns></returns>
        public static int getNewAntragNr()
        {
            // Returns one above the highest AntragNr in the table; for example, 41 gives 42.
            // Nothing is written, so the number counts as taken only once a row with it has been
            // inserted.
            SqlConnection con = null;
            SqlCommand cmd = null;
            int antragNr = 1;
            SqlDataReader sdr = null;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT Max(AntragNr) AS AntragNr FROM PFLHIMI..HimiAntragKopf";

                sdr = cmd.ExecuteReader();

                // MAX without GROUP BY returns one row even on an empty table, holding NULL, so
                // this branch runs then too. The result in that case follows from how
                // Tools.getIntField reads NULL.
                if (sdr.HasRows)
                {
                    sdr.Read();
                    antragNr = Tools.getIntField(sdr, "AntragNr") + 1;
                }

                return antragNr;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Exception bei Methode: getNewAntragNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Pessimistisches Sperren des HIMIAntragsKopf.
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <param name="bearbeitetVon"></param>
        /// <param name="bearbeitetAmVorLock"></param>
        /// <param name="bearbeitetVonVorLock"></param>
        /// <returns></returns>
        public static bool isLockRecordFirst(int antragNr, int lfdNr, int bearbeitetVon, ref DateTime bearbeitetAmVorLock, ref int bearbeitetVonVorLock)
        {
            // Takes the edit lease in two steps on one connection. First it reads the current
            // BearbeitetAm and BearbeitetVon into the ref parameters and refuses, with a dialog,
            // if BearbeitetAm is not earlier than now. Then it writes now plus one minute and
            // bearbeitetVon. That UPDATE matches only while BearbeitetAm is NULL or older than the
            // new stamp minus one minute, so a lease another client set between the read and the
            // write makes it affect no row and return false.
            Log.getInstance().info("HIMIAntragKopf", "Versuche Datensatz zu sperren: Antrag-Nr.: " + antragNr + " und LdfNr.: " + lfdNr);

            String sql = "";
            String sqlSelect = "";
            SqlConnection con = null;
            SqlDateTime nullDate;
            SqlDataReader sdr = null;
            bool result = false;
            // This one value from DBWork.getDateTimeNow serves both the comparison and, plus one
            // minute, the new lease.
            DateTime nowStamp = DBWork.getDateTimeNow();

            sqlSelect = "SELECT * FROM PFLHIMI..HimiAntragKopf WHERE AntragNr =@AntragNr AND LfdNr = @LfdNr";

            sql = "UPDATE PFLHIMI..HimiAntragKopf SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr " +
                  "AND (BearbeitetAm IS NULL OR BearbeitetAm < DATEADD(minute, -1, @BearbeitetAm))";

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();

                cmd.CommandText = sqlSelect;

                cmd.Parameters.Add("@AntragNr", SqlDbType.Int);
                cmd.Parameters.Add("@LfdNr", SqlDbType.Int);

                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                sdr = cmd.ExecuteReader();

                // A missing row gives SqlDateTime.MinValue and 0, which pass the check below. The
                // UPDATE then matches nothing, so false comes back with the cannot-lock dialog.
                if (sdr.Read())
                {
                    bearbeitetAmVorLock = Tools.getDateTimeField(sdr, "BearbeitetAm");
                    bearbeitetVonVorLock = Tools.getIntField(sdr, "BearbeitetVon");
                }
                else
                {
                    bearbeitetAmVorLock = SqlDateTime.MinValue.Value;
                    bearbeitetVonVorLock = 0;
                }

                // The reader is closed before the second command runs on the same connection,
                // because a SqlConnection with an open reader cannot run another command unless
                // multiple active result sets are enabled. Setting it to null makes finally skip
                // it.
                if (sdr != null)
                {
                    sdr.Close();
                    sdr = null;
                }

                // Worked case: with now at 10:00, a stored lease of 10:00:30 means the row is
                // still held, so the method stops here; a stored 09:59 passes on.
                if (bearbeitetAmVorLock >= nowStamp)
                {
                    MessageBox.Show("Datensatz ist im Zugriff. " + bearbeitetAmVorLock, "HimiAntragKopf", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return result;
                }

                // Example: with now at 10:00, the method writes 10:01. DATEADD(minute, -1, 10:01)
                // in the WHERE compares the stored value against 10:00 again, so the database
                // repeats the check the read just made, atomically with the write.
                nowStamp = nowStamp.AddMinutes(1);
                cmd = new SqlCommand(sql, con);

                cmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@LfdNr", SqlDbType.Int));

                nullDate = SqlDateTime.Null;

                if (nowStamp <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@BearbeitetAm"].Value = nullDate;
                }
                else
                {
                    cmd.Parameters["@BearbeitetAm"].Value = nowStamp;
                }

                cmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                // Zero rows here means the conditional WHERE no longer held or the row is gone.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    result = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "HimiAntragKopf", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isLockRecord():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Erhöhe Zeitstempel zur Lock-Abfrage / Lock continue.
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <param name="bearbeitetVon"></param>
        /// <returns></returns>
        public static bool isLockRecordContinue(int antragNr, int lfdNr, int bearbeitetVon)
        {
            // Extends the lease to now plus one minute with an UPDATE that matches only the key,
            // so it succeeds whoever held the row and writes bearbeitetVon over the stored holder.
            // For the row to keep counting as held in isLockRecordFirst, it has to be called again
            // before the minute runs out.
            Log.getInstance().info("HIMIAntragKopf", $"Sperre continue Datensatz Antrag-Nr.: {antragNr} LfdNr.: {lfdNr} ...");

            SqlConnection con = null;
            SqlDateTime nullDate;
            SqlDataReader sdr = null;
            bool result = false;

            DateTime nowStamp = DBWork.getDateTimeNow();
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();

                SqlCommand cmd = con.CreateCommand();

                con.Open();

                // One minute ahead, the same lease length that isLockRecordFirst sets.
                nowStamp = nowStamp.AddMinutes(1);

                cmd.CommandText = "UPDATE PFLHIMI..HimiAntragKopf SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE AntragNr = @AntragNr AND LfdNr = @LfdNr";

                cmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@LfdNr", SqlDbType.Int));

                nullDate = SqlDateTime.Null;

                if (nowStamp <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@BearbeitetAm"].Value = nullDate;
                }
                else
                {
                    cmd.Parameters["@BearbeitetAm"].Value = nowStamp;
                }
                cmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                cmd.Parameters["@AntragNr"].Value = antragNr;
                cmd.Parameters["@LfdNr"].Value = lfdNr;

                if (cmd.ExecuteNonQuery() > 0)
                {
                    result = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "HimiAntragKopf", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isLockRecordContinue():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Entsperre den HIMIAntrag.
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <param name="bearbeitetAm"></param>
        /// <param name="bearbeitetVon"></param>
        /// <returns></returns>
        public static bool isUnLockRecord(int antragNr, int lfdNr, DateTime bearbeitetAm, int bearbeitetVon)
        {
            // Writes the given BearbeitetAm and BearbeitetVon back without a condition. Passing
            // the values that isLockRecordFirst returned through its ref parameters puts the row
            // back into its pre-lock state. A date at or below SqlDateTime.MinValue, which
            // isLockRecordFirst reports for a missing row, is stored as NULL, and the lock query
            // treats NULL as free.
            Log.getInstance().info("HIMIAntragKopf", $"Entsperre Datensatz Antrag-Nr.: {antragNr} LfdNr.: {lfdNr} ...");

            String sql = "";
            SqlConnection con = null;
            SqlDateTime nullDate;
            SqlDataReader sdr = null;
            bool result = false;

            SqlCommand cmd = null;

            // The key goes into the statement text as integers, while the two lease values are
            // passed as parameters.
            sql = "UPDATE PFLHIMI..HimiAntragKopf SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon WHERE AntragNr = " + antragNr + " AND LfdNr = " + lfdNr;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();

                cmd = new SqlCommand(sql, con);
                cmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                cmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));

                nullDate = SqlDateTime.Null;

                if (bearbeitetAm <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@BearbeitetAm"].Value = nullDate;
                }
                else
                {
                    cmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }
                cmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;

                if (cmd.ExecuteNonQuery() > 0)
                {
                    result = true;
                }
                else
                {
                    MessageBox.Show("Datensatz konnte nicht entsperrt werden.", "HimiAntragKopf", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: isUnLockRecord():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
            return result;
        }

         
        /// <summary>
        /// Such nach allen AnlageHIMIAntragKopf für eine KundenNr und VersMonat.
        /// </summary>
        /// <param name="kundenNr"></param>
        /// <param name="versorgungsMonat"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        static public HIMIAntragKopf[] getHIMIAntragKopfAsObjectForVersorgungsMonatForAnlage2(int kundenNr, String versorgungsMonat, ref SqlConnection con)
        {
            // Returns every row of the customer for the month with LfdNr above 0, as an array that
            // is empty when none match. Whatever con holds on entry is replaced by a new open
            // connection. finally leaves that connection open, so the caller owns it and must
            // close and dispose it after the call.
            SqlDataReader sdr = null;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIAntragKopf WHERE\n" +
                                  "KundenNr = @KundenNr AND LfdNr > 0 AND VersorgungsMonat = @VersorgungsMonat";

                cmd.Prepare();

                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
                cmd.Parameters.Add("@VersorgungsMonat", SqlDbType.VarChar, 7);

                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Parameters["@VersorgungsMonat"].Value = versorgungsMonat;

                sdr = cmd.ExecuteReader();

                ArrayList array = new ArrayList();

                while (sdr.Read())
                {
                    array.Add(getHIMIAntragKopfFromSDR(sdr));
                }

                // ToArray with the element type yields a typed HIMIAntragKopf[]; the loop adds
                // only HIMIAntragKopf objects, so the cast holds.
                return (HIMIAntragKopf[])array.ToArray(typeof(HIMIAntragKopf));
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Fehler beim Ermitteln der Anträge für einen Versorgungsmonat", ex);
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// Holt die HIMIAntragKopf für einen Versorgungsmonat, einen Kunden und eine Apotheke bis einschließlich der aktuellen AntragNr.
        /// </summary>
        /// <param name="kundenNr"></param>
        /// <param name="versorgungsMonat"></param>
        /// <param name="con"></param>
        /// <param name="apoIK"></param>
        /// <param name="aktuelleAntragNr"></param>
        /// <returns></returns>
        static public HIMIAntragKopf[] GetHIMIAntragKopfAsObjectForVersorgungsMonatForAnlage3(int kundenNr, String versorgungsMonat, ref SqlConnection con, int apoIK, int aktuelleAntragNr)
        {
            // Follows the same contract as the Anlage-2 query, including the connection left open
            // in con for the caller. The result is narrowed to one ApoIK and to AntragNr values up
            // to and including aktuelleAntragNr, so later applications are left out.
            Log.getInstance().info("HIMIAntragKopf", $"Ermittle Informationen zu bereits gelieferten Artikeln für den Versorgungsmonat: {versorgungsMonat} AntragNr.: {aktuelleAntragNr}" +
            										 $"  ApoIK: {apoIK} KundenNr: {kundenNr} ...");

            SqlDataReader sdr = null;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIAntragKopf WHERE\n" +
                                  "KundenNr = @KundenNr AND ApoIK = @ApoIK AND AntragNr <= @AktuelleAntragNr AND LfdNr > 0 AND VersorgungsMonat = @VersorgungsMonat";

                cmd.Prepare();

                cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@AktuelleAntragNr", SqlDbType.Int));
                cmd.Parameters.Add("@VersorgungsMonat", SqlDbType.VarChar, 7);

                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@AktuelleAntragNr"].Value = aktuelleAntragNr;
                cmd.Parameters["@VersorgungsMonat"].Value = versorgungsMonat;

                sdr = cmd.ExecuteReader();

                ArrayList array = new ArrayList();

                while (sdr.Read())
                {
                    array.Add(getHIMIAntragKopfFromSDR(sdr));
                }

                Log.getInstance().info("HIMIAntragKopf", $"Ermittlung Informationen zu bereits gelieferten Artikeln abgeschlossen, ich habe {array.Count} Anlage-3 Datensätze gefunden!");

                return (HIMIAntragKopf[])array.ToArray(typeof(HIMIAntragKopf));
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Fehler beim Ermitteln der Anträge für einen Versorgungsmonat", ex);
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// Sets AbrechnungsStatus on every row with this GUID. Returns true only when exactly one
        /// row changed. No match and more than one match both give false, though in the second case
        /// the rows have already been updated.
        /// </summary>
        public static bool UpdateAbrechnungsStatus(string guid, int idAbrechnungsStatus)
        {
            string sql = "UPDATE PFLHIMI..HimiAntragKopf SET Abrechnungsstatus = @abrechnungsStatus WHERE GUID = @guid";

            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con)
                {
                    Parameters =
                    {
                       new SqlParameter("@abrechnungsStatus", SqlDbType.Int),
                       new SqlParameter("@guid", SqlDbType.VarChar, 36)
                    }
                };
                cmd.Parameters["@abrechnungsStatus"].Value = idAbrechnungsStatus;
                cmd.Parameters["@guid"].Value = guid;

                return cmd.ExecuteNonQuery() == 1;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: UpdateAbrechnungsStatus() für GUID: " + guid + " auf AbrechnungsStatus: " + idAbrechnungsStatus + "\n\n", ex);
                throw ex;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the PFLHIMI catalog when DBWork reports it missing, then runs the PflHIMI_Create
        /// script in it on every call, whether the catalog is new or not. Either failure is logged,
        /// shown in an error dialog and reported as false. True means both steps went through.
        /// </summary>
        public static bool checkTables()
        {
            if (!DBWork.isDatabaseCatalogExisting("PFLHIMI"))
            {
                try
                {
                    Log.getInstance().info("HIMIAntragKopf", "Erstelle neuen Catalog PFLHIMI");
                    DBWork.CreateDatabase("PFLHIMI", GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung("PFLHIMI"));
                    Log.getInstance().info("HIMIAntragKopf", "PFLHIMI erfolgreich erstellt!");
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("HIMIAntragKopf", "Exception beim Erzeugen des neuen Catalogs: 'PFLHIMI'\n\n", ex);
                    MessageBox.Show("Exception beim Erzeugen des neuen Catalogs: 'PFLHIMI'\n\n" + ex.ToString(), "Pflegehilfsmittel",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            try
            {
                Log.getInstance().info("HIMIAntragKopf", "Execute Skript PflHIMI_Create ...");
                DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.PflHIMI_Create, "PFLHIMI");
                Log.getInstance().info("HIMIAntragKopf", "Done.");
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Exception beim Erstellen der Tabellen in: 'PFLHIMI'\n\n", ex);
                MessageBox.Show("Exception beim Erstellen der Tabellen in: 'PFLHIMI'\n\n" + ex.ToString(), "Pflegehilfsmittel",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs three schema scripts in a fixed order, each guarded by its own key in AlterDB. A
        /// script runs only when its key is absent, and the key is stored as successful right after
        /// the script. A failure logs, shows a dialog and returns false at once, so later scripts
        /// wait for the next call. A script that ran but whose key was not stored runs again next
        /// time.
        /// </summary>
        static public bool AlterPFLHIMIDatenbank()
        {
            //Anlage-3 nach §105
            try
            {
                // Execution order is set by the order of these try blocks, not by how the key
                // strings compare.
                if (!AlterDB.isAppVersionExisting(@"25.07.0.0"))
                {
                    Log.getInstance().debug("HIMIAntragKopf", "Datenbankanpassung Pflege-HIMI Antragskopf bzgl. Anlage-3 ...");
                    DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Alter19050, "PFLHIMI");
                    Log.getInstance().debug("HIMIAntragKopf", "Setze Flag Alter erfolgreich in DB");
                    AlterDB.setAppVersionStatusIntoDB(@"25.07.0.0", AlterDB.STATUS_ERFOLGREICH);
                    Log.getInstance().debug("HIMIAntragKopf", "Alter erfolgreich abgeschlossen!");
                }
            }
            catch (Exception ex)
            {
                string message = "Fehler beim Erweitern der Tabelle '[dbo].[HIMIAntragKopf]' in Bezug auf §105 Anlage-3.";
                Log.getInstance().error("HIMIAntragKopf", message, ex);
                MessageBox.Show(message,"Fehler", MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return false;
            }

            try
            {
                if (!AlterDB.isAppVersionExisting(@"20.0.2.0"))
                {
                    Log.getInstance().debug("HIMIAntragKopf", "Datenbankanpassung Pflege-HIMI Antragskopf ...");
                    DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.Alter20020, "PFLHIMI");
                    Log.getInstance().debug("HIMIAntragKopf", "Setze Flag Alter erfolgreich in DB");
                    AlterDB.setAppVersionStatusIntoDB(@"20.0.2.0", AlterDB.STATUS_ERFOLGREICH);
                    Log.getInstance().debug("HIMIAntragKopf", "Alter erfolgreich abgeschlossen!");
                }
            }
            catch (Exception ex)
            {
                string message = "Fehler beim Anlegen der Tabelle 'Zahlbetraege'";
                Log.getInstance().error("HIMIAntragKopf", message, ex);
                MessageBox.Show(message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                if (!AlterDB.isAppVersionExisting(@"20.0.9.1-PFH"))
                {
                    Log.getInstance().debug("HIMIAntragKopf", "Anlegen der Tabelle 'HIMIGenehmigungAntrag ...");
                    DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.PflHIMI_GenehmigungAntrag_Create, "PFLHIMI");
                    Log.getInstance().debug("HIMIAntragKopf", "Setze Flag Alter erfolgreich in DB");
                    AlterDB.setAppVersionStatusIntoDB(@"20.0.9.1-PFH", AlterDB.STATUS_ERFOLGREICH);
                    Log.getInstance().debug("HIMIAntragKopf", "Alter erfolgreich abgeschlossen!");
                }
            }
            catch (Exception ex)
            {
                string message = "Fehler beim Anlegen der Tabelle 'HIMIGenehmigungAntrag'";
                Log.getInstance().error("HIMIAntragKopf", message, ex);
                MessageBox.Show(message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the same ApoIK, VersNr and month have a row with IsPGAntrag54 = 1 and a higher
        /// AntragNr than antragsNrToDelete. Example: with rows 100 and 101 for the same VersNr and
        /// month, asking for 100 gives true and asking for 101 gives false. Rows with IsPGAntrag54
        /// = 0 are not counted.
        /// </summary>
        public static bool IsNeuereAnlageVorhanden(int antragsNrToDelete, string versNr, int apoIK, string versorgungsmonatYYYYpMM)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();

                SqlCommand cmd = new SqlCommand("SELECT count(*) FROM PFLHIMI..HimiAntragKopf WHERE IsPGAntrag54 = 1 AND ApoIK = @ApoIK AND Versorgungsmonat = @VersorgungsmonatYYYYpMM AND VersNr = @VersNr AND AntragNr > @AntragNr", con)
                {
                    Parameters =
                    {
                       new SqlParameter("@ApoIK", SqlDbType.Int),
                       new SqlParameter("@AntragNr", SqlDbType.Int),
                       new SqlParameter("@VersNr", SqlDbType.VarChar, 12),
                       new SqlParameter("@VersorgungsmonatYYYYpMM", SqlDbType.VarChar, 7)
                    }
                };
                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@AntragNr"].Value = antragsNrToDelete;
                cmd.Parameters["@VersNr"].Value = versNr;
                cmd.Parameters["@VersorgungsmonatYYYYpMM"].Value = versorgungsmonatYYYYpMM;
                cmd.Prepare();
                
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Exception bei Methode: IsNeuererAntragVorhanden() für ApoIK: " + apoIK + " antragsNrToDelete: " + antragsNrToDelete + " versNr: " + versNr + " versorgungsmonatYYYYpMM: " + versorgungsmonatYYYYpMM + "\n\n", ex);
                throw ex;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Counts rows for this VersNr, ApoIK and PG54 flag in the month Tools.GetDateNowYYYYpMM
        /// gives at call time, leaving out TypeOfAnlage 4 and 5. An isPG54 of false matches rows
        /// with IsPGAntrag54 = 0; IsPGAntrag51 is not checked.
        /// </summary>
        public static bool IsAnlageImAktuellenVersorgungsmonatVorhanden(string versNr, int apoIK, bool isPG54)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();

                SqlCommand cmd = new SqlCommand("SELECT count(*) FROM PFLHIMI..HimiAntragKopf WHERE TypeOfAnlage NOT IN (4, 5) AND IsPGAntrag54 = @IsPG54 AND ApoIK = @ApoIK AND Versorgungsmonat = @VersorgungsmonatYYYYpMM AND VersNr = @VersNr", con)
                {
                    Parameters =
                    {
                       new SqlParameter("@ApoIK", SqlDbType.Int),
                       new SqlParameter("@VersNr", SqlDbType.VarChar, 12),
                       new SqlParameter("@IsPG54", SqlDbType.Bit),
                       new SqlParameter("@VersorgungsmonatYYYYpMM", SqlDbType.VarChar, 7)
                    }
                };

                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@VersNr"].Value = versNr;
                cmd.Parameters["@IsPG54"].Value = isPG54;
                // The month is not a parameter of the method. It is computed here and computed
                // again for the error log.
                cmd.Parameters["@VersorgungsmonatYYYYpMM"].Value = Tools.GetDateNowYYYYpMM();

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Exception bei Methode: IsAnlageImAktuellenVersorgungsmonatVorhanden() für ApoIK: " + apoIK +
                                                                                                                                     " versNr: " + versNr + " versorgungsmonatYYYYpMM: " + Tools.GetDateNowYYYYpMM() + "\n\n", ex);
                throw ex;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Applies the same filter as IsAnlageImAktuellenVersorgungsmonatVorhanden, without the
        /// TypeOfAnlage exclusion, to months after the current one. The &gt; compares strings,
        /// which orders months correctly only as long as both sides use the same zero-padded layout
        /// of year, separator and month.
        /// </summary>
        public static bool IsAnlageInFolgendenVersorgungsmonatenVorhanden(string versNr, int apoIK, bool isPG54)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();

                SqlCommand cmd = new SqlCommand("SELECT count(*) FROM PFLHIMI..HimiAntragKopf WHERE IsPGAntrag54 = @IsPG54 AND ApoIK = @ApoIK AND Versorgungsmonat > @VersorgungsmonatYYYYpMM AND VersNr = @VersNr", con)
                {
                    Parameters =
                    {
                       new SqlParameter("@ApoIK", SqlDbType.Int),
                       new SqlParameter("@VersNr", SqlDbType.VarChar, 12),
                       new SqlParameter("@IsPG54", SqlDbType.Bit),
                       new SqlParameter("@VersorgungsmonatYYYYpMM", SqlDbType.VarChar, 7)
                    }
                };

                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@VersNr"].Value = versNr;
                cmd.Parameters["@IsPG54"].Value = isPG54;
                cmd.Parameters["@VersorgungsmonatYYYYpMM"].Value = Tools.GetDateNowYYYYpMM();

                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HIMIAntragKopf", "Exception bei Methode: IsAnlageInFolgendenVersorgungsmonatenVorhanden() für ApoIK: " + apoIK +
                                                                                                                                     " versNr: " + versNr + " versorgungsmonatYYYYpMM: " + Tools.GetDateNowYYYYpMM() + "\n\n", ex);
                throw ex;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// PG54 variant: counts matching rows with IsPGAntrag54 = 1.
        /// </summary>
        public static bool IsPG54Anlage3ExistingFor(int apoIK, string versNr, string versorgungsmonatYYYYpMM)
        {
            return IsPGAnlage3ExistingFor(apoIK, versNr, versorgungsmonatYYYYpMM, true);
        }

        /// <summary>
        /// PG51 variant: counts matching rows with IsPGAntrag51 = 1.
        /// </summary>
        public static bool IsPG51Anlage3ExistingFor(int apoIK, string versNr, string versorgungsmonatYYYYpMM)
        {
            return IsPGAnlage3ExistingFor(apoIK, versNr, versorgungsmonatYYYYpMM, false);
        }

        /// <summary>
        /// Counts rows for the ApoIK, VersNr and month whose PG flag, chosen by isPG54, is 1, with
        /// any TypeOfAnlage. The flag only picks one of two fixed SQL fragments, so no caller value
        /// is placed in the SQL text.
        /// </summary>
        private static bool IsPGAnlage3ExistingFor(int apoIK, string versNr, string versorgungsmonatYYYYpMM, bool isPG54)
        {
            SqlConnection con = null;
            SqlDataReader sdr = null;

            try
            {
                string isPG = isPG54 ? " AND IsPGAntrag54 = 1 " : " AND IsPGAntrag51 = 1 ";

                con = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT count(*) AS Anzahl FROM PFLHIMI..HimiAntragKopf WHERE ApoIK = @ApoIK AND VersNr = @VersNr AND Versorgungsmonat = @YYYYpMM " + isPG;

                cmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                cmd.Parameters.Add("@VersNr", SqlDbType.VarChar, 12);
                cmd.Parameters.Add("@YYYYpMM", SqlDbType.VarChar, 7);

                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@VersNr"].Value = versNr;
                cmd.Parameters["@YYYYpMM"].Value = versorgungsmonatYYYYpMM;

                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: IsPGAnlage3ExistingFor():\n\n", ex);
                throw ex;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                }
                con?.Dispose();
            }
        }



        /// <summary>
        /// Sets RzId to 9 on every row with this GUID and ignores how many rows changed, so a GUID
        /// with no row passes silently. Rows marked this way no longer appear in
        /// GetListOfResendAnlage3AusOktUndNov2025.
        /// </summary>
        public static void SetRzIdAuf9ForResendAnlage3(string guid)
        {
            string sql = "UPDATE PFLHIMI..HimiAntragKopf SET RzId = 9 WHERE GUID = @guid";

            SqlConnection con = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                con.Open();
                
                SqlCommand cmd = new SqlCommand(sql, con)
                {
                    Parameters =
                    {
                       new SqlParameter("@guid", SqlDbType.VarChar, 36)
                    }
                };
                cmd.Parameters["@guid"].Value = guid;

                cmd.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: SetRzIdAuf9ForResendAnlage3() für GUID: " + guid, ex);
                throw ex;
            }
            finally
            {
                if (con != null)
                {
                    con.Close();
                }
                con?.Dispose();
            }
        }

        /// <summary>
        /// Holt eine Liste aller Anlage-3 Anträge aus Oktober und November 2025
        /// </summary>
        /// <returns></returns>
        public static List<P105Anlage3SendDataDTO> GetListOfResendAnlage3AusOktUndNov2025()
        {
            // Collects resend DTOs for Anlage-3 rows of the two months fixed in the query that
            // still have a Nachname and an RzID other than 9. Each row becomes an object and then
            // a DTO. Rows whose DTO is null because no articles were found are skipped. The result
            // is an empty list, never null, when nothing qualifies.
            SqlConnection con = null;
            SqlCommand cmd = null;
            List<P105Anlage3SendDataDTO> listReturn = new List<P105Anlage3SendDataDTO>();
            SqlDataReader sdr = null;
            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = con.CreateCommand();
                con.Open();
                // In SQL a NULL RzID fails RzID != 9, so rows without an RzID are left out as
                // well.
                cmd.CommandText = "SELECT * FROM PFLHIMI..[HIMIAntragKopf] WHERE TypeOfAnlage = 3 AND VersorgungsMonat IN ('2025.10','2025.11') AND RzID != 9 AND Nachname IS NOT NULL";

                cmd.Prepare();

                sdr = cmd.ExecuteReader();

                while (sdr.Read())
                {
                    // The header is read from the current row first. The DTO builder then runs its
                    // article query on its own connection while this reader stays open.
                    P105Anlage3SendDataDTO dtoSendAnlage3 = GetP105Anlage3SendDataDTOFromHIMIAntragKopf(getHIMIAntragKopfFromSDR(sdr));
                    if(dtoSendAnlage3 != null)
                    {
                        listReturn.Add(dtoSendAnlage3);
                    }
                }

                return listReturn;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: GetListOfResendAnlage3AusOktUndNov2025():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                }
                con?.Dispose();
            }
        }

        
        /// <summary>
        /// Holt ein P105Anlage3SendDataDTO mit allen Infos aus HIMIAntragKopf, HIMIAntragPos und ZahlBetraege für die aktuelle AntragsNr und LfdNr aus dem 
        /// HIMIAntragKopf
        /// </summary>
        /// <param name="himiAntragKopf"></param>
        /// <returns></returns>
        private static P105Anlage3SendDataDTO GetP105Anlage3SendDataDTOFromHIMIAntragKopf(HIMIAntragKopf himiAntragKopf)
        {
            // Copies the header fields into a send DTO, using AngelegtAm both as abgabedatum and
            // as createDateClient, and converts the month with Tools.getJJMMFromJJJJpMM. Returns
            // null when GetListOfBelieferteArtikel finds no positions, which the caller treats as
            // nothing to send.
            P105Anlage3SendDataDTO dtoSendAnlage3 = new P105Anlage3SendDataDTO();
            dtoSendAnlage3.guid = himiAntragKopf.GUID;
            dtoSendAnlage3.apoIK = himiAntragKopf.apoIK;
            dtoSendAnlage3.apoName = himiAntragKopf.apoName;
            dtoSendAnlage3.apoAnschrift = himiAntragKopf.apoAnschrift;
            dtoSendAnlage3.typeOfAnlage = himiAntragKopf.typeOfAnlage;
            dtoSendAnlage3.antragsNr = himiAntragKopf.antragNr;
            dtoSendAnlage3.lfdNr = himiAntragKopf.lfdNr;
            dtoSendAnlage3.versorgungsmonatYYMM = Tools.getJJMMFromJJJJpMM(himiAntragKopf.versorgungsMonat);
            dtoSendAnlage3.genehmigungskennzeichen = himiAntragKopf.genehmigungskennzeichen;
            dtoSendAnlage3.abgabedatum = himiAntragKopf.angelegtAm;
            dtoSendAnlage3.versichertenNr = himiAntragKopf.versNr;
            dtoSendAnlage3.vorname = himiAntragKopf.vorname;
            dtoSendAnlage3.nachname = himiAntragKopf.nachname;
            dtoSendAnlage3.kassenIK = himiAntragKopf.kassenIK;
            dtoSendAnlage3.kassenname = himiAntragKopf.KassenName;
            dtoSendAnlage3.kassenanschrift = himiAntragKopf.kassenAnschrift;
            dtoSendAnlage3.createDateClient = himiAntragKopf.angelegtAm;
            // Takes Application.ProductVersion, removes its dots and parses the rest as an int.
            // For example, parts 1, 2, 3, 4 give 1234, and a two-digit part adds one more digit.
            dtoSendAnlage3.apokompassVersion = Convert.ToInt32(Application.ProductVersion.Replace(".", String.Empty));
            dtoSendAnlage3.listOfBelieferteArtikel = GetListOfBelieferteArtikel(himiAntragKopf.antragNr, himiAntragKopf.lfdNr, dtoSendAnlage3.abgabedatum);
            if(dtoSendAnlage3.listOfBelieferteArtikel.Count == 0)
            {
                return null;
            }
            return dtoSendAnlage3;
        }

        /// <summary>
        /// Holt die belieferten Artikel für eine AntragsNr + LfdNr
        /// </summary>
        /// <param name="antragNr"></param>
        /// <param name="lfdNr"></param>
        /// <param name="abgabedatum"></param>
        /// <returns></returns>
        private static List<P105ArtikelBeliefertDTO> GetListOfBelieferteArtikel(int antragNr, int lfdNr, DateTime abgabedatum)
        {
            // Reads each position of the key joined with its Zahlbetraege row and turns it into an
            // article DTO priced through ResendUtils and PflegeUtils. The inner JOIN drops
            // positions that have no Zahlbetraege row for the key, and several Zahlbetraege rows
            // for one key repeat each position. Returns an empty list when nothing matches.
            Log.getInstance().info("HIMIAntragKopf", $"Ermittle belieferte Artikel für Antrags-Nr.: {antragNr}  - LdfNr.: {lfdNr}");

            List<P105ArtikelBeliefertDTO> listOfBelieferterArtikel = new List<P105ArtikelBeliefertDTO>();

            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlDataReader sdr = null;

            try
            {
                con = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT p.*, z.IsBeihilfeberechtigt, z.VersorgungsMonatJJJJMM FROM HIMIAntragPos p JOIN Zahlbetraege z ON p.AntragNr = z.AntragNr AND p.LfdNr = z.LfdNr WHERE p.antragNr = @antragNr AND p.lfdNr = @lfdNr";
                cmd.Prepare();

                cmd.Parameters.Add(new SqlParameter("@antragNr", SqlDbType.Int));
                cmd.Parameters.Add(new SqlParameter("@lfdNr", SqlDbType.Int));

                cmd.Parameters["@antragNr"].Value = antragNr;
                cmd.Parameters["@lfdNr"].Value = lfdNr;

                sdr = cmd.ExecuteReader();

                while (sdr.Read())
                {
                    // A new ResendUtils is built for each row from VersorgungsMonatJJJJMM minus
                    // 200000, which removes the leading 20 of a six-digit value laid out as
                    // four-digit year then month before it is passed on.
                    ResendUtils resendUtils = new ResendUtils(Tools.getIntField(sdr, "VersorgungsMonatJJJJMM") - 200000);

                    string artikelNr = Tools.getStringField(sdr, "ArtikelNr");
                    P105ArtikelBeliefertDTO dtoArtikelBeliefert = new P105ArtikelBeliefertDTO();
                    dtoArtikelBeliefert.name = resendUtils.GetNameForArtikelNummer(artikelNr);
                    dtoArtikelBeliefert.posIndex = resendUtils.GetPosIndexForArtikelNummer(artikelNr);
                    dtoArtikelBeliefert.nr = artikelNr;
                    // The raw Anzahl column feeds the delivered quantity and both price calls. The
                    // net unit price and rechengroesse set in these lines are passed on below, so
                    // these assignments must stay in this order.
                    dtoArtikelBeliefert.belieferteMenge = resendUtils.GetBelieferteMenge(artikelNr, Tools.getIntField(sdr, "Anzahl"));
                    dtoArtikelBeliefert.einheit = resendUtils.GetMengenEinheit(artikelNr);
                    dtoArtikelBeliefert.rechengroesse = resendUtils.GetRechengroesse(artikelNr);
                    dtoArtikelBeliefert.einzelpreisNettoInCent = resendUtils.GetEinzelPreisNettoInCentForArtikelNummer(artikelNr);
                    // The gross total also depends on IsBeihilfeberechtigt from Zahlbetraege and
                    // on abgabedatum, which is the header's AngelegtAm.
                    dtoArtikelBeliefert.gesamtpreisBruttoInCent = resendUtils.GetGesamtpreisIntCent(Tools.getIntField(sdr, "Anzahl"), 
                                                                                                    dtoArtikelBeliefert.einzelpreisNettoInCent,
                                                                                                    dtoArtikelBeliefert.rechengroesse,
                                                                                                    Tools.getBooleanField(sdr, "IsBeihilfeberechtigt"),
                                                                                                    abgabedatum);
                    // The VAT total comes from a new PflegeUtils for each row, using the same
                    // Anzahl, net unit price, date and rechengroesse, but without the
                    // IsBeihilfeberechtigt flag.
                    dtoArtikelBeliefert.gesamtMwStInCent = new PflegeUtils().GetGesamtMwStInCentForAnlage3(Tools.getIntField(sdr, "Anzahl"), 
                                                                                                    dtoArtikelBeliefert.einzelpreisNettoInCent,
                                                                                                    abgabedatum,
                                                                                                    dtoArtikelBeliefert.rechengroesse);
                    // Every article built here has this set to false.
                    dtoArtikelBeliefert.isFreipreisgestaltung = false;
                    listOfBelieferterArtikel.Add(dtoArtikelBeliefert);
                }
                return listOfBelieferterArtikel;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("HimiAntragKopf", "Exception bei Methode: GetListOfBelieferteArtikel():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
                if (con != null)
                {
                    con.Close();
                }
                con?.Dispose();
            }
        }
    }
}
