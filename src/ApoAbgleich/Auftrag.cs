/*
 * Auftrag is the in-memory form of one row in apoabgleich..Auftraege, which describes a batch of
 * prescription images sent for processing. It holds the batch's counters, its amounts in cents, a
 * local status code, a type-of-service code and a per-batch AES key. A new batch is built with the
 * constructor that takes an image list. That constructor creates a fresh key and sets the local
 * status to 0, and insert() stores the row with the key RSA-encrypted under the pharmacy's key
 * pair. FromAuftragsId and the GetAlleAuftraege family read rows back, decrypt the key and rebuild
 * objects through the long constructor. Each database method opens and closes its own connection;
 * most log a failure and rethrow it, while the housekeeping delete only logs it.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {

    public class Auftrag {

        /// <summary>
        /// Codes for statusLocal. Every is* status predicate below tests for exact equality with
        /// one of these, so a stored value outside 0–6 and 999 makes all of them false. A newly
        /// built batch starts at 0, and the query helpers filter on 0 and 1 by formatting the
        /// constant into the SQL text.
        /// </summary>
        private const short STATUS_LOCAL_ZU_SENDEN                      = 0;
        private const short STATUS_LOCAL_WARTE_AUF_VERARBEITUNG_IM_RZ   = 1;
        private const short STATUS_LOCAL_IN_VERARBEITUNG_IM_RZ          = 2;
        private const short STATUS_LOCAL_BEREIT_ZUR_PRUEFUNG            = 3;
        private const short STATUS_LOCAL_IN_PRUEFUNG                    = 4;
        private const short STATUS_LOCAL_TEILWEISE_GEPRUEFT             = 5;
        private const short STATUS_LOCAL_MUSTER16IDS_AKTUALISIERT       = 6;
        private const short STATUS_LOCAL_ERFOLGREICH_GEPRUEFT_OK        = 999;

        /// <summary>
        /// Numeric type-of-service codes stored in the TypeOfService column, with their display
        /// strings. getTypeOfServiceAsString maps only 0, 4 and 5 to a name. Any other value, for
        /// example 1, gives "OTHER".
        /// </summary>
        private const int    TYPE_OF_SERVICE_GKV            = 0;
        private const int    TYPE_OF_SERVICE_PKV            = 4;
        private const int    TYPE_OF_SERVICE_FRX            = 5;
        private const string TYPE_OF_SERVICE_GKV_STRING     = "GKV";
        private const string TYPE_OF_SERVICE_PKV_STRING     = "PKV";
        private const string TYPE_OF_SERVICE_FRX_STRING     = "FRX";
        private const string TYPE_OF_SERVICE_OTHER_STRING   = "OTHER";

        /// <summary>
        /// FKZ value that getAlleBtmRezepte matches in apoabgleich..Images to choose which
        /// FlatRezepte rows to return.
        /// </summary>
        private const int    FKZ_BTM_HOESCHST_NEU           = 555;

        /// <summary>
        /// Unfinished condition fragment. Callers append a day count and the closing parenthesis.
        /// For 14 days the complete text is " Sendedatum &gt; (getDate() - 14) ", and SQL Server
        /// reads getDate() - 14 as fourteen days before the server's current time.
        /// </summary>
        private static System.String erweiterteWhereBedingungFuerAnzahlTageAuftraege = " Sendedatum > (getDate() - ";

        private int                             apoIK                     ;
        private int                             id                        ;
        // ------------------------------------------------------------------
        private string                          workstationName           ;
        private string                          userName                  ;
        // ------------------------------------------------------------------
        private ListOfApoAbgleichImages         listOfApoAbgleichImages    ;
        /// <summary>
        /// Number of prescriptions recorded for the batch. insert() writes the size of the image
        /// list when a list is set and uses this field only when the list is null.
        /// </summary>
        private int                             anzahlRezepte              ;
        private System.DateTime                 sendeDatum                 ;
        /// <summary>
        /// statusRZ is stored and read back without interpretation. statusLocal is the field that
        /// every status predicate and the status-filtered queries look at.
        /// </summary>
        private short                           statusRZ                   ;
        private short                           statusLocal                ;
        private string                          bemerkung                  ;
        /// <summary>
        /// Queue position. A newly built batch gets -1, and the value is otherwise just carried
        /// through insert, update and load.
        /// </summary>
        private int                             queueNr                    ;
        // ------------------------------------------------------------------
        private string                          aesKeyBase64               ;
        // ------------------------------------------------------------------
        private int                             anzahlErkannt              ;
        /// <summary>
        /// Counters read from and written to the table. update() writes all of them except
        /// anzahlErkannt, which is set only by insert() and by loading.
        /// </summary>
        private int                             anzahlApoErfasst           ;
        private int                             anzahlApoKorrigiert        ;
        private int                             anzahlUnkownM16Id          ;
        private int                             anzahlMissingFiveRx        ;
        private int                             anzahlGeprueft             ;
        private int                             anzahlUngeprueft           ;
        /// <summary>
        /// The red, yellow, green, not-billable, unviewed and remark counters are not bound by
        /// insert(); that statement writes literals in their column positions. Only update() sends
        /// their in-memory values.
        /// </summary>
        private int                             anzahlRot                  ;
        private int                             anzahlGelb                 ;
        private int                             anzahlGruen                ;
        private int                             anzahlNichtAbrechenbar     ;
        private int                             anzahlUngesichtet          ;
        private int                             anzahlVermerke             ;
        private string                          auftragsname               ;
        /// <summary>
        /// gesamtBrutto and gesamtZuzahlung are amounts in cents. getSummenForAuftragsId derives
        /// them by scaling the Euro sums in FlatRezepte by 100, and the *AsEuro methods divide them
        /// back.
        /// </summary>
        private int                             gesamtBrutto               ;
        private int                             gesamtZuzahlung            ;
        /// <summary>
        /// gesamt500 is the cent total and anzahl500 the count of the batch's prescriptions whose
        /// gross amount is at or above ApoKonfig.apoabgleichFilterGrenzBetragInCent, both as
        /// computed in getSummenForAuftragsId.
        /// </summary>
        private int                             gesamt500                  ;
        private int                             anzahl500                  ;
        /// <summary>
        /// Defaults to the GKV code 0. An object built with the parameterless constructor therefore
        /// reports "GKV" and isPKV() false until TypeOfService is set.
        /// </summary>
        private int                             typeOfService              = TYPE_OF_SERVICE_GKV;
        /// <summary>
        /// Set only by the loading constructor. On the database side, insert() and the update
        /// methods set LastChangeDate with getDate(). An object built from scratch keeps
        /// DateTime.MinValue here.
        /// </summary>
        private System.DateTime                 lastChangeDate             ;

        /// <summary>
        /// Leaves every field at its default, including a null aesKeyBase64. getAESKey256Bit() and
        /// insert(), which calls it, throw until a key is assigned through setAESKey256Bit or
        /// AesKeyBase64.
        /// </summary>
        public Auftrag ()
        {
            
        }

        /// <param name="typeOfService">GKV = 0, PKV = 4, FRX = 5 OTHER = I.d.R. 5</param>
        public Auftrag (int id                         , int apoIK               , 
                        string workstationName         , string userName         ,
                        ListOfApoAbgleichImages         listOfApoAbgleichImages   ,
                        string bemerkung               , string auftragsname     , int typeOfService)
        {
            // Builds a batch that has not been stored yet. Its counters and sums remain 0 until
            // setters or RecalculateSummen fill them, and the id must be chosen by the caller
            // because insert() writes it as given.
            this.apoIK                      = apoIK;
            this.id                         = id;
            // ------------------------------------------------------------------
            this.workstationName            = workstationName;
            this.userName                   = userName;
            // ------------------------------------------------------------------
            this.listOfApoAbgleichImages    = listOfApoAbgleichImages;
            this.bemerkung                  = bemerkung;
            this.auftragsname               = auftragsname;
            this.typeOfService              = typeOfService;
            // ------------------------------------------------------------------
            this.anzahlRezepte              = listOfApoAbgleichImages == null ? 0 : listOfApoAbgleichImages.ListOfImages.Count;
            // Uses the local machine clock. The day-window queries compare Sendedatum against the
            // database server's getDate(), so the two clocks meet there.
            this.sendeDatum                 = System.DateTime.Now;
            // A status of 0 makes isZuSenden() and isSendToRZ() true, and a queue number of -1
            // marks no queue position. The next statement creates a new AES key and keeps it only
            // as Base64 text. That text is in plain form in memory; insert() is where it gets
            // encrypted.
            this.statusRZ                   = 0;
            this.statusLocal                = 0;
            this.queueNr                    = -1;            
            // ------------------------------------------------------------------
            this.aesKeyBase64               = Convert.ToBase64String(Cipher.createAESKey256Bit());
        }        
        /// <param name="typeOfService">GKV = 0, PKV = 4, FRX = 5 OTHER = I.d.R. 5</param>
        public Auftrag (   int             id      , int              apoIK                             , 
                           int             anzahlRezepte                , System.DateTime  sendeDatum    , string           workstationName      , string     userName,
                           short           statusRZ                     , short            statusLocal   , string           bemerkung            , int        queueNr          ,
                           string          aesKeyBase64                 , int              anzahlErkannt , int              anzahlApoErfasst     , int        anzahlApoKorrigiert   ,
                           int             anzahlUnkownM16Id            , int              anzahlMissingFiveRx,
                           int             anzahlGeprueft               , int              anzahlUngeprueft, 
                           int             anzahlRot                    , int              anzahlGelb      , int            anzahlGruen            , int        anzahlNichtAbrechenbar,
                           int             anzahlUngesichtet            , int              anzahlVermerke  , string         auftragsname         ,
                           int             gesamtBrutto                 , int              gesamtZuzahlung , System.DateTime   lastChangeDate, int typeOfService, int gesamt500 , int anzahl500                           
            )
        {
            // Rebuilds a batch exactly as read by FromAuftragsId or GetAlleAuftraege. aesKeyBase64
            // must already be the decrypted key in Base64, because the loaders run it through
            // DeCryptedRSAData before calling this constructor.
            this.id                     = id;
            this.apoIK                  = apoIK;
            // ------------------------------------------------------------------
            this.anzahlRezepte          = anzahlRezepte ;
            this.sendeDatum             = sendeDatum;
            this.workstationName        = workstationName;
            this.userName               = userName;
            // ------------------------------------------------------------------
            this.bemerkung              = bemerkung;
            this.statusRZ               = statusRZ;
            this.statusLocal            = statusLocal;
            this.queueNr                = queueNr;
            // ------------------------------------------------------------------
            this.aesKeyBase64           = aesKeyBase64;            
            // ------------------------------------------------------------------
            this.anzahlErkannt          = anzahlErkannt;
            this.anzahlApoErfasst       = anzahlApoErfasst;
            this.anzahlApoKorrigiert    = anzahlApoKorrigiert;
            this.anzahlUnkownM16Id      = anzahlUnkownM16Id;
            this.anzahlMissingFiveRx    = anzahlMissingFiveRx;
            this.anzahlGeprueft         = anzahlGeprueft;
            this.anzahlUngeprueft       = anzahlUngeprueft;
            this.anzahlRot              = anzahlRot;
            this.anzahlGelb             = anzahlGelb;
            this.anzahlGruen            = anzahlGruen;
            this.anzahlNichtAbrechenbar = anzahlNichtAbrechenbar;
            this.anzahlUngesichtet      = anzahlUngesichtet;
            this.anzahlVermerke         = anzahlVermerke;
            // ------------------------------------------------------------------
            this.listOfApoAbgleichImages = null;
            this.auftragsname           = auftragsname;
            this.gesamtBrutto           = gesamtBrutto;
            this.gesamtZuzahlung        = gesamtZuzahlung;
            // Goes through the Gesamt500 property, whose setter only assigns the field, so the
            // effect is the same as the direct assignments around it.
            this.Gesamt500              = gesamt500;
            this.anzahl500              = anzahl500;
            this.typeOfService          = typeOfService;
            this.lastChangeDate         = lastChangeDate;
        }

        /// <summary>
        /// Changes only the field. updateAnzahlRezepte(int) writes its own argument rather than
        /// this field, so both calls are needed to keep memory and table in step.
        /// </summary>
        public void setAnzahlRezepte(int anzahlRezepte)
        {
            this.anzahlRezepte = anzahlRezepte;
        }

        // GETTERS --------------------------------------------------
        public int ApoIK                            { get => apoIK;                         set => apoIK = value; }
        /// <summary>
        /// Plain pass-through properties. Changing Id or ApoIK changes which row the update, delete
        /// and query methods of this instance address.
        /// </summary>
        public int Id                               { get => id;                            set => id = value; }
        public string WorkstationName               { get => workstationName;               set => workstationName = value; }
        public string UserName                      { get => userName;                      set => userName = value; }
        // ----------------------------------------------------------------------------------
        public ListOfApoAbgleichImages ListOfApoAbgleichImages { 
            // When a list is set, insert() takes AnzahlRezepteSend from the list size instead of
            // anzahlRezepte. Replacing the list does not change anzahlRezepte itself.
            get => listOfApoAbgleichImages; set { listOfApoAbgleichImages = value; } }        
        // ----------------------------------------------------------------------------------        
        public short StatusRZ                       { get => statusRZ;             set => statusRZ = value; }
        public short StatusLocal                    { get => statusLocal;          set => statusLocal = value; }        
        public string Bemerkung                     { get => bemerkung;            set => bemerkung = value; }        
        public int QueueNr                          { get => queueNr;              set => queueNr = value; }        
        /// <summary>
        /// Holds the unencrypted key in Base64. Setting it affects insert() only, because update()
        /// does not write the AESKey column.
        /// </summary>
        public string AesKeyBase64                  { get => aesKeyBase64;         set => aesKeyBase64 = value; }
        public System.DateTime SendeDatum           { get => sendeDatum;           set => sendeDatum = value; }
        public int AnzahlRezepte                    { get => anzahlRezepte;        set => anzahlRezepte = value; }

        /// <summary>
        /// Performs the same test as isZuSenden(): true only for local status 0.
        /// </summary>
        public bool isSendToRZ()
        {
            return statusLocal == STATUS_LOCAL_ZU_SENDEN;
        }

        /// <summary>
        /// Decodes the stored Base64 text into raw key bytes. Null text throws
        /// ArgumentNullException and malformed text throws FormatException. A 32-byte key
        /// corresponds to 44 Base64 characters.
        /// </summary>
        public byte[] getAESKey256Bit()
        {
            return Convert.FromBase64String(aesKeyBase64);
        }

        public string getAESKey256BitAsBase64()
        {
            return aesKeyBase64;
        }

        /// <summary>
        /// Replaces the in-memory key text without checking it. A malformed value only shows up
        /// when getAESKey256Bit() decodes it.
        /// </summary>
        public void setAESKey256Bit(string aesKeyBase64)
        {
            this.aesKeyBase64 = aesKeyBase64;
        }

        public bool isZuSenden()
        {
            return this.statusLocal == STATUS_LOCAL_ZU_SENDEN;
        }

        /// <summary>
        /// Status 1. The batch is flagged by
        /// GetAlleAuftraegeDerLetzten30TageDieNochbeiDordadexAVNInVerarbeitungSind when its
        /// Sendedatum falls within the last 30 days.
        /// </summary>
        public bool isWarteAufVerarbeitungBeiDordadexAVN()
        {
            return this.statusLocal == STATUS_LOCAL_WARTE_AUF_VERARBEITUNG_IM_RZ;
        }

        public bool isInVerarbeitungBeiDordadexAVN()
        {
            return this.statusLocal == STATUS_LOCAL_IN_VERARBEITUNG_IM_RZ;
        }

        public bool isBereitZurPruefung()
        {
            return this.statusLocal == STATUS_LOCAL_BEREIT_ZUR_PRUEFUNG;
        }

        public bool isInPruefung()
        {
            return this.statusLocal == STATUS_LOCAL_IN_PRUEFUNG;
        }

        public bool isTeilweiseGeprueft()
        {
            return this.statusLocal == STATUS_LOCAL_TEILWEISE_GEPRUEFT;
        }

        /// <summary>
        /// Status 6. It lies numerically between the partial-check status 5 and the final 999, but
        /// the predicates treat every code as an independent value.
        /// </summary>
        public bool isMuster16IdsAktualisiert()
        {
            return this.statusLocal == STATUS_LOCAL_MUSTER16IDS_AKTUALISIERT;
        }

        /// <summary>
        /// The final status 999 is far from the 0–6 sequence, so a check such as statusLocal &gt; 5
        /// would match both 6 and 999.
        /// </summary>
        public bool isErfolgreichGeprueftOK()
        {
            return statusLocal == STATUS_LOCAL_ERFOLGREICH_GEPRUEFT_OK;
        }

        public int getAnzahlErkannt()
        {
            return this.anzahlErkannt;
        }

        public int getAnzahlApoErfasst()
        {
            return this.anzahlApoErfasst;
        }

        public int getAnzahlApoKorrigiert()
        {
            return this.anzahlApoKorrigiert;
        }

        public int getAnzahlUnkownM16Id()
        {
            return this.anzahlUnkownM16Id;
        }

        public int getAnzahlMissingFiveRx()
        {
            return this.anzahlMissingFiveRx;
        }

        public int getAnzahlGeprueft()
        {
            return this.anzahlGeprueft;
        }

        public int getAnzahlUngeprueft()
        {
            return this.anzahlUngeprueft;
        }

        /// <summary>
        /// These setters and the setCnt* methods below change memory only. update() is the only
        /// method that writes them, and it writes all counters together.
        /// </summary>
        public void setAnzahlApoErfasst(int anzahlApoErfasst)
        {
            this.anzahlApoErfasst = anzahlApoErfasst;
        }

        public void setAnzahlApoKorrigiert(int anzahlApoKorrigiert)
        {
            this.anzahlApoKorrigiert = anzahlApoKorrigiert;
        }

        public void setAnzahlUngeprueft(int anzahlUngeprueft)
        {
            this.anzahlUngeprueft = anzahlUngeprueft;
        }

        public void setAnzahlMissingFiveRx(int anzahlMissingFiveRx)
        {
            this.anzahlMissingFiveRx = anzahlMissingFiveRx;
        }

        public void setAnzahlGeprueft(int anzahlGeprueft)
        {
            this.anzahlGeprueft = anzahlGeprueft;
        }

        public void setAnzahlUnkownM16Id(int anzahlUnkownM16Id)
        {
            this.anzahlUnkownM16Id = anzahlUnkownM16Id;
        }

        /// <summary>
        /// setCntGruen, setCntGelb, setCntRot, setCntNichtAbrechenbar and setCntUngesichtet are the
        /// write side of the colour and state counters, and the dec* methods lower those same
        /// fields by one.
        /// </summary>
        public void setCntGruen(int cntGruen)
        {
            anzahlGruen = cntGruen;
        }

        public void setCntGelb(int cntGelb)
        {
            anzahlGelb = cntGelb;
        }

        public void setCntRot(int cntRot)
        {
            anzahlRot = cntRot;
        }

        /// <summary>
        /// Converts the cent total to Euro through getDouble, for example 51234 becomes 512.34.
        /// </summary>
        internal double getGesamt500AsEuro()
        {
            return getDouble(gesamt500);
        }

        public void setCntNichtAbrechenbar(int cntNichtAbrechenbar)
        {
            anzahlNichtAbrechenbar = cntNichtAbrechenbar;
        }
        /// <summary>
        /// Maps the numeric code to its label by checking GKV, PKV and FRX in turn. For example, 5
        /// gives "FRX", while 1, 2, 3 or a negative value give "OTHER".
        /// </summary>
        internal string getTypeOfServiceAsString()
        {
            if (typeOfService == TYPE_OF_SERVICE_GKV)
                return TYPE_OF_SERVICE_GKV_STRING;

            if (typeOfService == TYPE_OF_SERVICE_PKV)
                return TYPE_OF_SERVICE_PKV_STRING;

            if (typeOfService == TYPE_OF_SERVICE_FRX)
                return TYPE_OF_SERVICE_FRX_STRING;

            return TYPE_OF_SERVICE_OTHER_STRING;
        }

        public void setCntUngesichtet(int cntUngesichtet)
        {
            anzahlUngesichtet = cntUngesichtet;
        }

        public int getAnzahlRot()
        {
            return anzahlRot;
        }

        public int getAnzahlGelb()
        {
            return anzahlGelb;
        }

        public int getAnzahlGruen()
        {
            return anzahlGruen;
        }

        public int getAnzahlNichtAbrechenbar()
        {
            return anzahlNichtAbrechenbar;
        }

        /// <summary>
        /// Assigns the same field as setCntUngesichtet; the two methods are interchangeable.
        /// </summary>
        public void setAnzahlUngesichtet(int anzahlUngesichtet)
        {
            this.anzahlUngesichtet = anzahlUngesichtet;
        }

        public int getAnzahlUngesichtet()
        {
            return anzahlUngesichtet;
        }

        public void setAnzahlVermerke(int anzahlVermerke)
        {
            this.anzahlVermerke = anzahlVermerke;
        }

        public int getAnzahlVermerke()
        {
            return anzahlVermerke;
        }

        /// <summary>
        /// Returns the server timestamp as it was when the row was loaded. update() changes the
        /// column but leaves this field as it was.
        /// </summary>
        public System.DateTime getLastChangeDate()
        {
            return lastChangeDate;
        }

        public string getAuftragsname()
        {
            return auftragsname;
        }

        public void setAuftragsname(string auftragsname)
        {
            this.auftragsname = auftragsname;
        }
        /// <summary>
        /// Amounts are in cents. Use getGesamtBruttoAsEuro or getGesamtZuzahlungAsEuro for the Euro
        /// value.
        /// </summary>
        public int getGesamtBrutto()
        {
            return gesamtBrutto;
        }

        public int getGesamtZuzahlung()
        {
            return gesamtZuzahlung;
        }

        public void setGesamtBrutto(int gesamtBrutto)
        {
            this.gesamtBrutto = gesamtBrutto;
        }

        public void setGesamtZuzahlung(int gesamtZuzahlung)
        {
            this.gesamtZuzahlung = gesamtZuzahlung;
        }
        /// <summary>
        /// Changing TypeOfService affects insert() and the predicates below. update() does not
        /// write the TypeOfService column.
        /// </summary>
        public int TypeOfService                    { get => typeOfService; set => typeOfService = value; }
        public int Gesamt500                        { get => gesamt500; set => gesamt500 = value; }
        public int Anzahl500                        { get => anzahl500; set => anzahl500 = value; }

        /// <summary>
        /// Compares with the PKV code 4. isFiveRxSendImage compares with the FRX code 5, and other
        /// codes make both false.
        /// </summary>
        public bool isPKV()
        {
            return typeOfService == TYPE_OF_SERVICE_PKV;
        }

        public bool isFiveRxSendImage()
        {
            return typeOfService == TYPE_OF_SERVICE_FRX;
        }

        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        // ------------------------------------------------------------------
        #region DB Utilities

        /// <summary>
        /// Prüft, ob zu dem Auftrag auch Bilder vorhanden sind, bevor die RZ-Verarbeitung beginnt.
        /// </summary>
        /// <returns>True, falls es Bilder zu diesem Auftrag in der Datenbank vorhanden sind</returns>
        public bool hasImagesLocalAvailable()
        {
            // Counts the rows in apoabgleich..Images that carry this batch's id and returns true
            // for one or more. It uses only the id field, not the in-memory image list. A failure
            // is logged with the id and rethrown, and the finally block closes the connection on
            // both paths.
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM apoabgleich..Images WHERE AuftragsId = @auftragsId";
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters["@auftragsId"].Value = id;
                cmd.Prepare();
                int cnt = Convert.ToInt32(cmd.ExecuteScalar());
                return cnt > 0;
            }
            catch (System.Exception oException)
            {
                Log.getInstance().error(this, "Fehler bei Methode hasImagesLocalAvailable() für AuftragsId:  " + id.ToString(), oException);
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        // Tools zur DatenbankAnbindung --------------------------------
        public void insert()
        {
            // Writes this object as a new row in Auftraege. Because the statement is a plain
            // INSERT, an id that already exists fails according to the table's constraints, and
            // that error is logged and rethrown.
            Log.getInstance().info(this, "apoabgleich..Auftrag - Insert Into DB ...");
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // Raises the command timeout to 240 seconds, compared with ADO.NET's default of
                // 30.
                cmd.CommandTimeout = 240; // ... zur Behebung eines Timeouts bei großen bzw. vielen Aufträgen
                // The VALUES list has no column names, so its order has to match the table's
                // column order exactly. The literal 0s and getDate() fill the positions of the
                // fields this method does not bind. A schema change that adds or reorders columns
                // breaks this statement or moves values into the wrong columns.
                cmd.CommandText = "INSERT INTO Auftraege VALUES ("
                                      + "@auftragsId" 
                                      + ", @apoIK"
                                      + ", @anzahlRezepteSend" 
                                      + ", @sendedatum"
                                      + ", @workstationName"
                                      + ", @userName"
                                      + ", @statusRZ"
                                      + ", @statusLocal"
                                      + ", @bemerkung"
                                      + ", @queueNr"
                                      + ", @aesKey"
                                      + ", @anzahlErkannt"
                                      + ", @anzahlApoErfasst"
                                      + ", @anzahlApoKorrigiert"
                                      + ", @anzahlUnkownM16Id"
                                      + ", @anzahlMissingFiveRx"
                                      + ", @anzahlGeprueft"
                                      + ", @anzahlUngeprueft"
                                      + ", 0"
                                      + ", 0"
                                      + ", getDate()"
                                      + ", 0 "
                                      + ", 0"
                                      + ", 0"
                                      + ", 0"
                                      + ", @auftragsname"
                                      + ", @gesamtBrutto"
                                      + ", @gesamtZuzahlung"
                                      + ", @typeOfService"
                                      + ", @gesamt500"
                                      + ", @anzahl500"
                                      + ")";

                // Every parameter gets an explicit SQL type. The string sizes (32 for workstation
                // and user, 500 for remark, 1024 for the encrypted key, 64 for the name) set the
                // length of each value sent.
                cmd.Parameters.Add("@auftragsId"            , SqlDbType.Int);
                cmd.Parameters.Add("@apoIK"                 , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlRezepteSend"     , SqlDbType.Int);
                cmd.Parameters.Add("@sendedatum"            , SqlDbType.DateTime);
                cmd.Parameters.Add("@workstationName"       , SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@userName"              , SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@statusRZ"              , SqlDbType.SmallInt);
                cmd.Parameters.Add("@statusLocal"           , SqlDbType.SmallInt);
                cmd.Parameters.Add("@bemerkung"             , SqlDbType.VarChar, 500);
                cmd.Parameters.Add("@queueNr"               , SqlDbType.Int);
                cmd.Parameters.Add("@aesKey"                , SqlDbType.VarChar, 1024);
                cmd.Parameters.Add("@anzahlErkannt"         , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlApoErfasst"      , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlApoKorrigiert"   , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlUnkownM16Id"     , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlMissingFiveRx"   , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlGeprueft"        , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlUngeprueft"      , SqlDbType.Int);
                cmd.Parameters.Add("@auftragsname"          , SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@gesamtBrutto"          , SqlDbType.Int);
                cmd.Parameters.Add("@gesamtZuzahlung"       , SqlDbType.Int);
                cmd.Parameters.Add("@typeOfService"         , SqlDbType.Int);
                cmd.Parameters.Add("@gesamt500"             , SqlDbType.Int);
                cmd.Parameters.Add("@anzahl500"             , SqlDbType.Int);

                cmd.Parameters["@auftragsId"].Value             = id;
                cmd.Parameters["@apoIK"].Value                  = ApoIK;
                // When an image list is attached, its size overrides anzahlRezepte. A batch built
                // with 12 images stores 12 even if setAnzahlRezepte(10) was called afterwards.
                cmd.Parameters["@anzahlRezepteSend"].Value      = this.ListOfApoAbgleichImages == null ? anzahlRezepte : this.ListOfApoAbgleichImages.ListOfImages.Count;
                cmd.Parameters["@sendedatum"].Value             = sendeDatum;
                cmd.Parameters["@workstationName"].Value        = workstationName;
                cmd.Parameters["@userName"].Value               = UserName;
                cmd.Parameters["@statusRZ"].Value               = StatusRZ;
                cmd.Parameters["@statusLocal"].Value            = StatusLocal;
                cmd.Parameters["@bemerkung"].Value              = Bemerkung;
                cmd.Parameters["@queueNr"].Value                = QueueNr;
                // The raw AES key is RSA-encrypted with the key pair that
                // PrivatePublicOnlineKey.getKeyPairFromDB loads for ApoIK, and the result is
                // stored as Base64. FromAuftragsId and GetAlleAuftraege reverse this with the same
                // pharmacy's key pair, so the row can only be loaded again while that key pair can
                // be retrieved.
                cmd.Parameters["@aesKey"].Value                 = getAESKey256Bit() == null ? "" : new EnCryptedRSAData(getAESKey256Bit(), PrivatePublicOnlineKey.getKeyPairFromDB(ApoIK)).getEnCryptedDataAsBase64();
                cmd.Parameters["@anzahlErkannt"].Value          = anzahlErkannt;
                cmd.Parameters["@anzahlApoErfasst"].Value       = anzahlApoErfasst;
                cmd.Parameters["@anzahlApoKorrigiert"].Value    = anzahlApoKorrigiert;
                cmd.Parameters["@anzahlUnkownM16Id"].Value      = anzahlUnkownM16Id;
                cmd.Parameters["@anzahlMissingFiveRx"].Value    = anzahlMissingFiveRx;
                cmd.Parameters["@anzahlGeprueft"].Value         = anzahlGeprueft;
                cmd.Parameters["@anzahlUngeprueft"].Value       = anzahlUngeprueft;
                cmd.Parameters["@auftragsname"].Value           = auftragsname;
                cmd.Parameters["@gesamtBrutto"].Value           = gesamtBrutto;
                cmd.Parameters["@gesamtZuzahlung"].Value        = gesamtZuzahlung;
                cmd.Parameters["@typeOfService"].Value          = typeOfService;
                cmd.Parameters["@gesamt500"].Value              = gesamt500;
                cmd.Parameters["@anzahl500"].Value              = anzahl500;

                // Prepare is called after every parameter has been added with its type, which
                // gives the server the complete parameter list.
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                Log.getInstance().info(this, "Hinzufügen erfolgreich!");
            }
            catch (System.Exception oException)
            {
                Log.getInstance().error("Auftrag", "Fehler beim INSERT apoabgleich..Auftraege.", oException);
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Returns true as soon as at least one row for the given ApoIK exists, whatever its
        /// status, type or date. Failures are logged with the IK and rethrown.
        /// </summary>
        public static bool IsAuftragExistingForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM apoabgleich..Auftraege WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@apoIK", SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                int cnt = Convert.ToInt32(cmd.ExecuteScalar());
                return cnt > 0;
            }
            catch (System.Exception oException)
            {
                Log.getInstance().error("Auftrag", "Fehler bei Methode IsAuftragExistingForApoIK() für ApoIK:  " + apoIK.ToString(), oException);
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
   
        }

        /// <summary>
        /// Sets the stored AESKey column of this batch to an empty string. The in-memory
        /// aesKeyBase64 is left unchanged, so this object keeps working, but a later load of the
        /// row no longer has the RSA-encrypted key it decrypts.
        /// </summary>
        public void clearAESKeyInDB()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {                
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "UPDATE apoabgleich..Auftraege SET AESKey = '' WHERE AuftragsId = @auftragsId";

                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters["@auftragsId"].Value     = id;
                
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: clearAESKeyInDB()\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Writes the given count, not the anzahlRezepte field, to AnzahlRezepteSend and stamps
        /// LastChangeDate. Callers who also want the object to match must call setAnzahlRezepte as
        /// well.
        /// </summary>
        public void updateAnzahlRezepte(int newAnzahlRezepte)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "UPDATE apoabgleich..Auftraege SET "
                                        + "AnzahlRezepteSend = @anzahlRezepte" 
                                        + ",LastChangeDate = getDate()"
                                + " WHERE AuftragsId = @auftragsId";

                cmd.Parameters.Add("@anzahlRezepte"         , SqlDbType.Int);
                cmd.Parameters.Add("@auftragsId"            , SqlDbType.Int);

                cmd.Parameters["@anzahlRezepte"].Value      = newAnzahlRezepte;
                cmd.Parameters["@auftragsId"].Value         = id;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: UPDATE AnzahlRezepte  apoabgleich..Auftrag():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Writes the in-memory status, counters, name, sums and queue number to this batch's row
        /// and stamps LastChangeDate. ApoIK, AnzahlRezepteSend, Sendedatum, WorkstationName,
        /// UserName, AESKey, AnzahlErkannt and TypeOfService are not written. An id with no
        /// matching row updates nothing and raises no error.
        /// </summary>
        public void update()
        {
            SqlConnection conn = null;
            SqlCommand cmd   = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                // Each column is paired with a named parameter, so the order of the SET list does
                // not matter. The padding spaces inside the strings only separate the tokens.
                cmd.CommandText = "UPDATE apoabgleich..Auftraege SET "
                        + " StatusRZ             = @statusRZ       "
                        + ", StatusLocal          = @statusLocal       "
                        + ", Bemerkung            = @bemerkung       "
                        + ", QueueNr              = @queueNr       "
                        + ", AnzahlGeprueft       = @anzahlGeprueft       "
                        + ", AnzahlUngeprueft     = @anzahlUngeprueft       "
                        + ", AnzahlApoErfasst     = @anzahlApoErfasst       "
                        + ", AnzahlApoKorrigiert  = @anzahlApoKorrigiert       "
                        + ", AnzahlUnkownM16Id    = @anzahlUnkownM16Id       "
                        + ", AnzahlMissingFiveRx  = @anzahlMissingFiveRx       "
                        + ", AnzahlRot            = @anzahlRot       "
                        + ", AnzahlGelb           = @anzahlGelb       "
                        + ", AnzahlGruen          = @anzahlGruen       "
                        + ", AnzahlNichtAbrechenbar = @anzahlNichtAbrechenbar       "
                        + ", AnzahlUngesichtet    = @anzahlUngesichtet       "
                        + ", AnzahlVermerke       = @anzahlVermerke       "
                        + ", Auftragsname         = @auftragsname       "
                        + ", GesamtBrutto         = @gesamtBrutto       "
                        + ", GesamtZuzahlung      = @gesamtZuzahlung       "
                        + ", LastChangeDate       = getDate()       "
                        + ", Gesamt500            = @gesamt500       "
                        + ", Anzahl500            = @anzahl500  "
                        + "WHERE AuftragsId = @auftragsId";

                // The parameter list matches the placeholders one to one. Adding a column to the
                // SET list needs a new parameter declared here and given a value below, or the
                // command fails when it runs.
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters.Add("@statusRZ"              , SqlDbType.SmallInt);
                cmd.Parameters.Add("@statusLocal"           , SqlDbType.SmallInt);
                cmd.Parameters.Add("@bemerkung"             , SqlDbType.VarChar, 500);
                cmd.Parameters.Add("@queueNr"               , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlGeprueft"        , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlUngeprueft"      , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlApoErfasst"      , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlApoKorrigiert"   , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlUnkownM16Id"     , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlMissingFiveRx"   , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlRot"             , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlGelb"            , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlGruen"           , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlNichtAbrechenbar", SqlDbType.Int);
                cmd.Parameters.Add("@anzahlUngesichtet"     , SqlDbType.Int);
                cmd.Parameters.Add("@anzahlVermerke"        , SqlDbType.Int);
                cmd.Parameters.Add("@auftragsname"          , SqlDbType.VarChar, 64);
                cmd.Parameters.Add("@gesamtBrutto"          , SqlDbType.Int);
                cmd.Parameters.Add("@gesamtZuzahlung"       , SqlDbType.Int);
                cmd.Parameters.Add("@gesamt500"             , SqlDbType.Int);
                cmd.Parameters.Add("@anzahl500"             , SqlDbType.Int); 


                cmd.Parameters["@auftragsId"].Value = id;
                cmd.Parameters["@statusRZ"].Value = StatusRZ;
                cmd.Parameters["@statusLocal"].Value = StatusLocal;
                cmd.Parameters["@bemerkung"].Value = Bemerkung;
                cmd.Parameters["@queueNr"].Value = QueueNr;
                cmd.Parameters["@anzahlGeprueft"].Value = anzahlGeprueft;
                cmd.Parameters["@anzahlUngeprueft"].Value = anzahlUngeprueft;
                cmd.Parameters["@anzahlApoErfasst"].Value = anzahlApoErfasst;
                cmd.Parameters["@anzahlApoKorrigiert"].Value = anzahlApoKorrigiert;
                cmd.Parameters["@anzahlUnkownM16Id"].Value = anzahlUnkownM16Id;
                cmd.Parameters["@anzahlMissingFiveRx"].Value = anzahlMissingFiveRx;
                cmd.Parameters["@anzahlRot"].Value = anzahlRot;
                cmd.Parameters["@anzahlGelb"].Value = anzahlGelb;
                cmd.Parameters["@anzahlGruen"].Value = anzahlGruen;
                cmd.Parameters["@anzahlNichtAbrechenbar"].Value = anzahlNichtAbrechenbar;
                cmd.Parameters["@anzahlUngesichtet"].Value = anzahlUngesichtet;
                cmd.Parameters["@anzahlVermerke"].Value = anzahlVermerke;
                cmd.Parameters["@auftragsname"].Value       = auftragsname;
                cmd.Parameters["@gesamtBrutto"].Value       = gesamtBrutto;
                cmd.Parameters["@gesamtZuzahlung"].Value    = gesamtZuzahlung;
                cmd.Parameters["@gesamt500"].Value          = gesamt500;
                cmd.Parameters["@anzahl500"].Value          = anzahl500;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: UPDATE apoabgleich..Auftrag():\n\n" + e2Ex.ToString());
                throw;                
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Writes only StatusLocal and leaves LastChangeDate alone, unlike the other update
        /// methods. It is meant for status changes without saving the counters.
        /// </summary>
        public void updateLocalStatus()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try            
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "UPDATE apoabgleich..Auftraege SET StatusLocal = @statusLocal WHERE AuftragsId = @auftragsId";                                                                                

                cmd.Parameters.Add("@statusLocal", SqlDbType.SmallInt);
                cmd.Parameters.Add("@auftragsId"   , SqlDbType.Int);

                cmd.Parameters["@statusLocal"].Value   = StatusLocal;
                cmd.Parameters["@auftragsId"].Value    = id;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: UPDATE StatusLocal  apoabgleich..Auftrag():\n\n" + e2Ex.ToString());
                throw;
            }
            finally { if (conn != null) { conn.Close(); conn.Dispose(); } }
        }

        /// <summary>
        /// Writes the in-memory sendeDatum, so set SendeDatum first. The new value changes which
        /// day-window and month queries include the batch.
        /// </summary>
        public void updateSendeDatum()
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "UPDATE apoabgleich..Auftraege SET "
                                     + " Sendedatum           = @sendeDatum "
                                     + ", LastChangeDate       = getDate() " 
                               + " WHERE AuftragsId = @auftragsId";

                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters.Add("@sendeDatum", SqlDbType.DateTime);

                cmd.Parameters["@auftragsId"].Value = id;
                cmd.Parameters["@sendeDatum"].Value = sendeDatum;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: updateSendeDatum() apoabgleich..Auftrag():\n\n" + e2Ex.ToString());
                throw;
            }
            finally { if (conn != null) { conn.Close(); conn.Dispose(); } }
        }

        /// <summary>
        /// Loads a single batch by id and decrypts its AES key. It returns null when no row
        /// matches. Any exception, including one from the key lookup or decryption, is logged and
        /// rethrown.
        /// </summary>
        public static Auftrag FromAuftragsId(int auftragsId)
        {
            SqlConnection conn  = null;
            SqlCommand cmd      = null;
            Auftrag oAuftrag    = null;

            SqlDataReader dr    = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "SELECT * FROM apoabgleich..Auftraege WHERE AuftragsId = @auftragsId";
                cmd.Prepare();
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters["@auftragsId"].Value = auftragsId;

                // The ordinals are looked up before Read because GetOrdinal works from the result
                // schema. Looking up every column once keeps the constructor call to index access.
                dr = cmd.ExecuteReader();
                int ApoIK               = dr.GetOrdinal("ApoIK"                 );
                int AnzahlRezepteSend   = dr.GetOrdinal("AnzahlRezepteSend"     );
                int Sendedatum          = dr.GetOrdinal("Sendedatum"            );
                int WorkstationName     = dr.GetOrdinal("WorkstationName"       );
                int UserName            = dr.GetOrdinal("UserName"              );
                int StatusRZ            = dr.GetOrdinal("StatusRZ"              );
                int StatusLocal         = dr.GetOrdinal("StatusLocal"           );
                int Bemerkung           = dr.GetOrdinal("Bemerkung"             );
                int QueueNr             = dr.GetOrdinal("QueueNr"               );
                int AESKey              = dr.GetOrdinal("AESKey"                );
                int AnzahlErkannt       = dr.GetOrdinal("AnzahlErkannt"         );
                int AnzahlApoErfasst    = dr.GetOrdinal("AnzahlApoErfasst"      );
                int AnzahlApoKorrigiert = dr.GetOrdinal("AnzahlApoKorrigiert"   );
                int AnzahlUnkownM16Id   = dr.GetOrdinal("AnzahlUnkownM16Id"     );
                int AnzahlMissingFiveRx = dr.GetOrdinal("AnzahlMissingFiveRx"   );
                int AnzahlGeprueft      = dr.GetOrdinal("AnzahlGeprueft"        );
                int AnzahlUngeprueft    = dr.GetOrdinal("AnzahlUngeprueft"      );
                int AnzahlRot           = dr.GetOrdinal("AnzahlRot"             );
                int AnzahlGelb          = dr.GetOrdinal("AnzahlGelb"            );
                int AnzahlGruen         = dr.GetOrdinal("AnzahlGruen"           );
                int AnzahlNichtAbrechenbar = dr.GetOrdinal("AnzahlNichtAbrechenbar");
                int AnzahlUngesichtet   = dr.GetOrdinal("AnzahlUngesichtet"     );
                int AnzahlVermerke      = dr.GetOrdinal("AnzahlVermerke"        );
                int LastChangeDate      = dr.GetOrdinal("LastChangeDate"        );
                int Auftragsname        = dr.GetOrdinal("Auftragsname"          );
                int GesamtBrutto        = dr.GetOrdinal("GesamtBrutto"          );
                int GesamtZuzahlung     = dr.GetOrdinal("GesamtZuzahlung"       );
                int TypeOfService       = dr.GetOrdinal("TypeOfService"         );
                int Gesamt500           = dr.GetOrdinal("Gesamt500"             );
                int Anzahl500           = dr.GetOrdinal("Anzahl500"             );

                // Only the first row is read. Every column is read as a non-null value, so a NULL
                // in any of them throws, and the error is logged and rethrown.
                if (dr.Read())
                {
                    // Reads the stored Base64 text, decodes it to the RSA-encrypted bytes and
                    // decrypts them with the pharmacy's key pair for that ApoIK. The constructor
                    // then receives the plain AES key as Base64. The key pair is looked up a
                    // second time here in addition to the lookup in insert.
                    oAuftrag = new Auftrag(auftragsId, dr.GetInt32(ApoIK), dr.GetInt32(AnzahlRezepteSend),
                                            dr.GetDateTime(Sendedatum), dr.GetString(WorkstationName), dr.GetString(UserName),
                                            dr.GetInt16(StatusRZ), dr.GetInt16(StatusLocal), dr.GetString(Bemerkung),
                                            dr.GetInt32(QueueNr), new DeCryptedRSAData(Convert.FromBase64String(dr.GetString(AESKey)), PrivatePublicOnlineKey.getKeyPairFromDB(dr.GetInt32(ApoIK))).getDeCryptedDataAsBase64(),
                                            dr.GetInt32(AnzahlErkannt), dr.GetInt32(AnzahlApoErfasst), dr.GetInt32(AnzahlApoKorrigiert), dr.GetInt32(AnzahlUnkownM16Id),
                                            dr.GetInt32(AnzahlMissingFiveRx),
                                            dr.GetInt32(AnzahlGeprueft), dr.GetInt32(AnzahlUngeprueft),
                                            dr.GetInt32(AnzahlRot), dr.GetInt32(AnzahlGelb), dr.GetInt32(AnzahlGruen),
                                            dr.GetInt32(AnzahlNichtAbrechenbar), dr.GetInt32(AnzahlUngesichtet), dr.GetInt32(AnzahlVermerke),
                                            dr.GetString(Auftragsname), dr.GetInt32(GesamtBrutto), dr.GetInt32(GesamtZuzahlung), dr.GetDateTime(LastChangeDate), dr.GetInt32(TypeOfService), dr.GetInt32(Gesamt500), dr.GetInt32(Anzahl500)
                                            );
                }
                return oAuftrag;
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: FromAuftragsId():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (dr !=   null) { dr.Close(); dr.Dispose(); }
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Selects batches whose Sendedatum is more recent than the server time minus the given
        /// number of days. For 7, the condition is " WHERE Sendedatum &gt; getDate() - 7". The
        /// result has no ORDER BY, so its order is not defined.
        /// </summary>
        public static List<Auftrag> GetAlleAuftraegeDerLetzten_X_Tage(int days)
        {
            return GetAlleAuftraege(" WHERE Sendedatum > getDate() - " + days.ToString());
        }

        /// <summary>
        /// An empty condition loads every row of the table, and each row costs its own key-pair
        /// lookup in GetAlleAuftraege.
        /// </summary>
        public static List<Auftrag> GetAlleAuftraege()
        {
            return GetAlleAuftraege("");
        }

        /// <summary>
        /// Combines local status 1 with a 30-day window on Sendedatum. The status constant is
        /// formatted into the SQL text as its number.
        /// </summary>
        public static List<Auftrag> GetAlleAuftraegeDerLetzten30TageDieNochbeiDordadexAVNInVerarbeitungSind()
        {
            return GetAlleAuftraege(" WHERE StatusLocal = " + STATUS_LOCAL_WARTE_AUF_VERARBEITUNG_IM_RZ + " AND Sendedatum > (getDate() - 30) ");
        }

        /// <summary>
        /// Batches with local status 0 that were sent within the last 30 days. Older unsent batches
        /// are not returned.
        /// </summary>
        public static List<Auftrag> GetAlleAuftraegeDieNochGesendetWerdenMuessenDerLetzten30Tage()
        {
            return GetAlleAuftraege(" WHERE StatusLocal = " + STATUS_LOCAL_ZU_SENDEN + " AND Sendedatum > (getDate() - 30) ");
        }

        
        /// <summary>
        /// A negative typeOfService turns off the service filter and a day limit of exactly -1
        /// turns off the time window. Any other day limit, including 0, is applied.
        /// </summary>
        public static List<Auftrag> GetAlleAuftraegeForApoIKandTypeOfService(int apothekenIK, int typeOfService, int anzahlTageAuftraegeSichtbarFuerBenutzer)
        {
            string condition = typeOfService < 0 ? "" : " AND TypeOfService = " + typeOfService.ToString();
            if (anzahlTageAuftraegeSichtbarFuerBenutzer != -1)
            {
                // With IK 1000, type 4 and 30 days the condition becomes " WHERE ApoIK = 1000 AND
                // TypeOfService = 4 AND  Sendedatum > (getDate() - 30) ". The closing parenthesis
                // appended here completes the shared fragment.
                return GetAlleAuftraege(" WHERE ApoIK = " + apothekenIK.ToString() + condition + " AND " + erweiterteWhereBedingungFuerAnzahlTageAuftraege + anzahlTageAuftraegeSichtbarFuerBenutzer.ToString() + ") ");
            }
            else
            {
                return GetAlleAuftraege(" WHERE ApoIK = " + apothekenIK.ToString() + condition);
            }
        }

        /// <summary>
        /// Sucht alle Aufträge, die im angegebenen yearmonth verarbeitet wurden
        /// </summary>
        /// <param name="jjjjmm">Im Format jjjjMM </param>
        public static List<Auftrag> GetAlleAuftraegeInJJJJMM(int jjjjmm, int apothekenIK, int typeOfService, int anzahlTageAuftraegeSichtbarFuerBenutzer)
        {
            // Same rules as the IK query for the service filter and the -1 day limit. Both filters
            // combine with the month condition by AND.
            string condition = typeOfService < 0 ? "" : " AND TypeOfService = " + typeOfService.ToString();
            if (anzahlTageAuftraegeSichtbarFuerBenutzer != -1)
            { 
               // CONVERT style 112 formats Sendedatum as yyyymmdd, and LEFT(…, 6) keeps yyyymm,
               // which is compared as text with jjjjmm.ToString(). The month argument therefore
               // has to have exactly six digits in year-then-month order to match anything.
               return GetAlleAuftraege(" WHERE ApoIK = " + apothekenIK.ToString() + " AND LEFT(CONVERT(varchar, Sendedatum, 112), 6) = '" + jjjjmm.ToString() + "' " + condition + " AND " + erweiterteWhereBedingungFuerAnzahlTageAuftraege + anzahlTageAuftraegeSichtbarFuerBenutzer.ToString() + ") ");
            }
            else {
               return GetAlleAuftraege(" WHERE ApoIK = " + apothekenIK.ToString() + " AND LEFT(CONVERT(varchar, Sendedatum, 112), 6) = '" + jjjjmm.ToString() + "' " + condition);
            }
        }

        public static List<Auftrag> GetAlleAuftraegeVonJJJJMMTTbisJJJJMMTT(int apothekenIK, int vonJJJJMMTT, int bisJJJJMMTT, int typeOfService, int anzahlTageAuftraegeSichtbarFuerBenutzer)
        {
            string condition = typeOfService < 0 ? "" : " AND TypeOfService = " + typeOfService.ToString();
            if (anzahlTageAuftraegeSichtbarFuerBenutzer != -1)
            {
                // Style 112 gives the yyyymmdd digits, which are converted to INT and compared
                // with BETWEEN, so both the start and the end day are included. Arguments need the
                // same eight-digit year-month-day layout to compare correctly.
                return GetAlleAuftraege(" WHERE  ApoIK = " + apothekenIK.ToString() + " AND Convert(INT, LEFT(CONVERT(varchar, Sendedatum, 112), 8)) BETWEEN " + vonJJJJMMTT.ToString() + " AND " + bisJJJJMMTT.ToString() + condition + " AND " + erweiterteWhereBedingungFuerAnzahlTageAuftraege + anzahlTageAuftraegeSichtbarFuerBenutzer.ToString() + ") ");
            }
            else
            {
                return GetAlleAuftraege(" WHERE  ApoIK = " + apothekenIK.ToString() + " AND Convert(INT, LEFT(CONVERT(varchar, Sendedatum, 112), 8)) BETWEEN " + vonJJJJMMTT.ToString() + " AND " + bisJJJJMMTT.ToString() + condition);
            }
        }  

        public static List<Auftrag> GetAlleAuftraegeNeusteZuerst()
        {     
           // The text passed on is an ORDER BY with no WHERE clause, so every batch is loaded,
           // newest Sendedatum first.
           return GetAlleAuftraege(" Order by Sendedatum DESC ");
        }

        /// <summary>
        /// Shared loader. The given text is appended after the table name, so it must begin with a
        /// space and hold a complete WHERE and/or ORDER BY clause. Rows that cannot be turned into
        /// objects are logged and skipped, so the list can be shorter than the number of matching
        /// rows.
        /// </summary>
        private static List<Auftrag> GetAlleAuftraege(string sqlWhereBedingung)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;

            List<Auftrag> list = new List<Auftrag>();

            SqlDataReader dr = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                // For an empty condition the statement is the full table select. The callers add
                // conditions only by formatting int values and constants into the text.
                cmd.CommandText = "SELECT * FROM apoabgleich..Auftraege " + sqlWhereBedingung;
                cmd.Prepare();
                dr = cmd.ExecuteReader();

                int AuftragsId              = dr.GetOrdinal("AuftragsId"            );
                int ApoIK                   = dr.GetOrdinal("ApoIK"                 );
                int AnzahlRezepteSend       = dr.GetOrdinal("AnzahlRezepteSend"     );
                int Sendedatum              = dr.GetOrdinal("Sendedatum"            );
                int WorkstationName         = dr.GetOrdinal("WorkstationName"       );
                int UserName                = dr.GetOrdinal("UserName"              );
                int StatusRZ                = dr.GetOrdinal("StatusRZ"              );
                int StatusLocal             = dr.GetOrdinal("StatusLocal"           );
                int Bemerkung               = dr.GetOrdinal("Bemerkung"             );
                int QueueNr                 = dr.GetOrdinal("QueueNr"               );
                int AESKey                  = dr.GetOrdinal("AESKey"                );
                int AnzahlErkannt           = dr.GetOrdinal("AnzahlErkannt"         );
                int AnzahlApoErfasst        = dr.GetOrdinal("AnzahlApoErfasst"      );
                int AnzahlApoKorrigiert     = dr.GetOrdinal("AnzahlApoKorrigiert"   );
                int AnzahlUnkownM16Id       = dr.GetOrdinal("AnzahlUnkownM16Id"     );
                int AnzahlMissingFiveRx     = dr.GetOrdinal("AnzahlMissingFiveRx"   );
                int AnzahlGeprueft          = dr.GetOrdinal("AnzahlGeprueft"        );
                int AnzahlUngeprueft        = dr.GetOrdinal("AnzahlUngeprueft"      );
                int AnzahlRot               = dr.GetOrdinal("AnzahlRot"             );
                int AnzahlGelb              = dr.GetOrdinal("AnzahlGelb"            );
                int AnzahlGruen             = dr.GetOrdinal("AnzahlGruen"           );
                int AnzahlNichtAbrechenbar  = dr.GetOrdinal("AnzahlNichtAbrechenbar");
                int AnzahlUngesichtet       = dr.GetOrdinal("AnzahlUngesichtet"     );
                int AnzahlVermerke          = dr.GetOrdinal("AnzahlVermerke"        );
                int Auftragsname            = dr.GetOrdinal("Auftragsname"          );
                int GesamtBrutto            = dr.GetOrdinal("GesamtBrutto"          );
                int GesamtZuzahlung         = dr.GetOrdinal("GesamtZuzahlung"       );
                int LastChangeDate          = dr.GetOrdinal("LastChangeDate"        );
                int TypeOfService           = dr.GetOrdinal("TypeOfService"         );
                int Gesamt500               = dr.GetOrdinal("Gesamt500"             );
                int Anzahl500               = dr.GetOrdinal("Anzahl500"             );

                // Each row is handled in its own try block, so one row with a missing key pair or
                // an unreadable value does not stop the others from loading. Errors outside this
                // loop, such as an open or query failure, are rethrown by the outer handler.
                while (dr.Read())
                {
                    int apoIK = dr.GetInt32(ApoIK);
                    try
                    {
                        // The key pair is fetched once per row, even when consecutive rows share
                        // an ApoIK, so each loaded batch costs an extra key lookup.
                        PrivatePublicOnlineKey privatePublicOnlineKey = PrivatePublicOnlineKey.getKeyPairFromDB(apoIK);
                        Auftrag aktAuftrag = new Auftrag(dr.GetInt32(AuftragsId), dr.GetInt32(ApoIK), dr.GetInt32(AnzahlRezepteSend),
                                                     dr.GetDateTime(Sendedatum), dr.GetString(WorkstationName), dr.GetString(UserName),
                                                     dr.GetInt16(StatusRZ), dr.GetInt16(StatusLocal), dr.GetString(Bemerkung), dr.GetInt32(QueueNr),
                                                     new DeCryptedRSAData(Convert.FromBase64String(dr.GetString(AESKey)), privatePublicOnlineKey).getDeCryptedDataAsBase64(),
                                                     dr.GetInt32(AnzahlErkannt), dr.GetInt32(AnzahlApoErfasst), dr.GetInt32(AnzahlApoKorrigiert), dr.GetInt32(AnzahlUnkownM16Id),
                                                     dr.GetInt32(AnzahlMissingFiveRx),
                                                     dr.GetInt32(AnzahlGeprueft), dr.GetInt32(AnzahlUngeprueft),
                                                     dr.GetInt32(AnzahlRot), dr.GetInt32(AnzahlGelb), dr.GetInt32(AnzahlGruen),
                                                     dr.GetInt32(AnzahlNichtAbrechenbar), dr.GetInt32(AnzahlUngesichtet), dr.GetInt32(AnzahlVermerke),
                                                     dr.GetString(Auftragsname), dr.GetInt32(GesamtBrutto), dr.GetInt32(GesamtZuzahlung), dr.GetDateTime(LastChangeDate),
                                                     dr.GetInt32(TypeOfService), dr.GetInt32(Gesamt500), dr.GetInt32(Anzahl500)
                                         );
                        list.Add(aktAuftrag);
                    }
                    catch(PrivatePublicOnlineKeyNotFoundException)
                    {
                        // A missing key pair is logged at info level and the row is left out. Any
                        // other per-row failure is logged as an error and also left out.
                        Log.getInstance().info("Auftrag", "Fuer das ApoIK " + apoIK.ToString() + " konnte KEIN PPOK ermittelt werden!");
                    }
                    catch(System.Exception e3Ex)
                    { 
                        Log.getInstance().error("Auftrag", "Fehler beim Instanziieren eines Auftrages.", e3Ex);                        
                    }
                }

                return list;
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: getAlleAuftraege():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (dr != null)     { dr.Close();       dr.Dispose();   }
                if (conn != null)   { conn.Close();     conn.Dispose(); }
            }
        }

        /// <summary>
        /// Deletes one batch and its dependent rows in a single transaction; only the argument's Id
        /// is used. Images marked isArchived = 1 are kept, together with their FlatRezepte rows. If
        /// the batch throws, the transaction is not committed, and closing the connection in
        /// finally rolls it back.
        /// </summary>
        public static void DeleteAuftragAndAllImagesEtc(Auftrag auftrag)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();

                conn.Open();
                // The command has to be bound to the transaction before it runs, because SqlClient
                // rejects a command without its Transaction on a connection that has an open
                // transaction.
                SqlTransaction tx = conn.BeginTransaction();
                cmd.Transaction = tx;
                // The five DELETE statements run as one batch and share the single @auftragsId
                // parameter. The Images statement removes only rows whose isArchived is not 1.
                cmd.CommandText = "DELETE FROM apoabgleich..Images WHERE AuftragsId = @auftragsId AND isArchived != 1\n";
                cmd.CommandText += "DELETE FROM apoabgleich..Auftraege WHERE AuftragsId = @auftragsId\n";
                cmd.CommandText += "DELETE FROM apoabgleich..SendM16Data WHERE AuftragsId = @auftragsId\n";
                cmd.CommandText += "DELETE FROM apoabgleich..FiveRxData WHERE AuftragsId = @auftragsId\n";
                // FlatRezepte rows tied to an archived image survive, matching the kept image
                // rows. The subquery checks archived images of every batch, not only this one.
                cmd.CommandText += "DELETE FROM apoabgleich..FlatRezepte WHERE AuftragsId = @auftragsId AND ImageId NOT IN (SELECT ImageId FROM Images WHERE isArchived = 1)";
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters["@auftragsId"].Value = auftrag.Id;

                cmd.Prepare();
                cmd.ExecuteNonQuery();

                // Only reached when the whole batch succeeded, so either all five deletes take
                // effect or none do.
                tx.Commit();
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: DeleteAuftragAndAllImagesEtc():\n\n" + e2Ex.ToString());
                throw;
            }
            finally { if (conn != null) { conn.Close(); conn.Dispose(); } }
        }

        /// <summary>
        /// Fixed 70-day housekeeping window. The image-data blanking inside follows
        /// GlobalKonfiguration.daysOfJPGKeeping instead of this value.
        /// </summary>
        public static void DeleteAuftragAndDependentDataAelterAls70Tage()
        {
            DeleteAuftragWithDependentDataAelterAlsXTage(70);
        }

        /// <summary>
        /// Runs every cleanup statement as one command batch with no transaction, so a failure
        /// partway through keeps the statements that already ran. The error is logged but not
        /// rethrown, and callers get no sign of failure.
        /// </summary>
        public static void DeleteAuftragWithDependentDataAelterAlsXTage(int cntTage)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                Log.getInstance().info("Auftrag", "Housekeeping apoabgleich - alles was aelter ist als " + cntTage.ToString() + " Tage loeschen ...");

                // HOUSEKEEPING - delete alles was aelter ist als xx Tage --------------------
                // UPDATE  der JPGs darf nicht beim FiveRx-Image-File (wg. Appendix) passieren

                cmd.CommandTimeout = 0; // ... zur Behebung eines Timeouts bei großen bzw. vielen Aufträgen -> 30 Sec. Timeout-Limit aufheben
                // Clears the image bytes but keeps the row for non-archived images, except FKZ
                // 123, whose batch was sent more than daysOfJPGKeeping days ago. The next
                // statement deletes the rows themselves once a batch is older than cntTage.
                cmd.CommandText += "UPDATE apoabgleich..Images SET JPGDataSize = 0, JPGByteData = NULL WHERE isArchived != 1 AND FKZ != 123 AND AuftragsId IN (SELECT AuftragsId FROM apoabgleich..Auftraege WHERE Sendedatum < getDate() -" + GlobalKonfiguration.daysOfJPGKeeping.ToString() +")\n";
                cmd.CommandText += "DELETE FROM apoabgleich..Images WHERE isArchived != 1 AND FKZ != 123 AND AuftragsId IN (SELECT AuftragsId FROM apoabgleich..Auftraege WHERE Sendedatum < getDate() -" + cntTage.ToString() + ")\n";
                // This statement and the image delete before it find old batches through
                // Auftraege. They must run before the Auftraege delete further down, or the
                // subqueries would no longer see those batch ids.
                cmd.CommandText += "DELETE FROM apoabgleich..FiveRxData WHERE AuftragsId IN (SELECT AuftragsId FROM apoabgleich..Auftraege WHERE Sendedatum < getDate() -" + cntTage.ToString() + ")\n";
                // Also removes FiveRxData rows whose batch id no longer exists in Auftraege at
                // all, for example batches deleted earlier by other means.
                cmd.CommandText += "DELETE FROM apoabgleich..FiveRxData WHERE AuftragsId NOT IN (SELECT AuftragsId FROM apoabgleich..Auftraege)\n";
                // Removes the batch rows themselves only after their dependent image and FiveRx
                // rows are gone.
                cmd.CommandText += "DELETE FROM apoabgleich..Auftraege WHERE Sendedatum < getDate() -" + cntTage.ToString() + "\n";
                cmd.CommandText += "DELETE FROM apoabgleich..SendM16Data WHERE CreateDate < getDate() -" + cntTage.ToString() + "\n";
                // Old FlatRezepte rows are kept when their image is archived or has FKZ 123, the
                // same exceptions the image deletes make.
                cmd.CommandText += "DELETE FROM apoabgleich..FlatRezepte WHERE Sendedatum < getDate() -" + cntTage.ToString() + " AND ImageId NOT IN (SELECT ImageId FROM Images WHERE isArchived = 1 OR FKZ = 123) \n";
                // A second image sweep based on the image's own CreateDate. It catches images
                // whose batch row is already gone or whose batch date is recent.
                cmd.CommandText += "DELETE FROM apoabgleich..Images WHERE CreateDate < getDate() -" + cntTage.ToString() + " AND isArchived != 1 AND FKZ != 123\n";
                cmd.CommandText += "DELETE FROM apoabgleich..WaWiChecked        WHERE CreateDate < getDate() -" + cntTage.ToString() + "\n";
                cmd.CommandText += "DELETE FROM apoabgleich..ApoAbgleichChecked WHERE CreateDate < getDate() -" + cntTage.ToString() + "";
                cmd.Prepare();
                // The row count that ExecuteNonQuery reports for the whole batch, used only for
                // the log line.
                int deleted = cmd.ExecuteNonQuery();

                Log.getInstance().info("Auftrag", "Housekeeping apoabgleich erfolgreich! Systemdatum: " + Convert.ToString(System.DateTime.Now) + " - Deleted Rows: " + deleted.ToString());
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: DeleteAuftragWithDependentDataAelterAlsXTage():\n\n" + e2Ex.ToString());
            }
            finally
            {
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Recomputes gross, co-payment and threshold sums for every batch that GetAlleAuftraege
        /// can load, then saves each batch with update(). Batches skipped by the loader are not
        /// recalculated. Each batch needs one connection for the sums and one for the update.
        /// update() also writes the batch's current status and counters as loaded.
        /// </summary>
        public static void RecalculateSummen()
        {
            // alle Auftraege holen und jeweils GesamtBrutto und GesamtZuzahlung aktualisieren
            List<Auftrag> allAuftraege = GetAlleAuftraege();
            foreach (Auftrag auftrag in allAuftraege)
            {
                ApoabgleichSummen sums = getSummenForAuftragsId(auftrag.Id);
                auftrag.gesamtBrutto    = sums.GesamtBrutto;
                auftrag.gesamtZuzahlung = sums.GesamtZuzahlung;
                auftrag.Gesamt500       = sums.GesamtBrutto500er;
                auftrag.Anzahl500       = sums.Anzahl500er;
                // Saves through the full update(), which stamps LastChangeDate on every batch
                // touched.
                auftrag.update();
            }
        }

        /// <summary>
        /// Returns one ApoabgleichSummen for the batch from a single query over FlatRezepte. All
        /// sums are Euro values scaled by 100 to integer cents; for example, prescriptions of 12.50
        /// and 7.25 give a GesamtBrutto of 1975. A batch with no FlatRezepte rows returns zeros.
        /// </summary>
        public static ApoabgleichSummen getSummenForAuftragsId(int auftragsId)
        {            
            // Sum and count of prescriptions at or above the threshold, embedded as subqueries in
            // the main select. With a threshold of 50000, a prescription of 600.00 (60000 cents)
            // counts and one of 499.99 (49999) does not.
            string sql500Grenze         = "SELECT Convert(INT, IsNull(sum([GesamtBrutto]), 0) * 100) AS Gesamt500 FROM [FlatRezepte] WHERE AuftragsId = @auftragsId AND ([GesamtBrutto] * 100) >= @grenzwert";
            string sql500GenzeAnzahl    = "SELECT Count(*) AS Anzahl500 FROM [FlatRezepte] WHERE AuftragsId = @auftragsId AND ([GesamtBrutto] * 100) >= @grenzwert";
            string sqlGesamtSum         = "SELECT Convert(INT, IsNull(sum([GesamtZuzahlung]) * 100, 0)) AS GesamtZuzahlung, Convert(INT, IsNull(sum([GesamtBrutto]) * 100, 0)) AS GesamtBrutto, (" + sql500Grenze + ") As Gesamt500, (" + sql500GenzeAnzahl + ") AS Anzahl500 FROM [FlatRezepte] WHERE AuftragsId = @auftragsId"; // -> "GesamtZuzahlung" und "GesamtBrutto" immer noch in Euro gespeichert (jedoch mit Nachkommastellen)

            int gesamtBrutto        = 0;
            int gesamtZuzahlung     = 0;
            int gesamt500           = 0;
            int anzahl500           = 0;
            SqlConnection conn      = null;
            SqlCommand cmd          = null;
            SqlDataReader dr        = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = sqlGesamtSum;
                cmd.Prepare();
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters.Add("@grenzwert", SqlDbType.Int);

                cmd.Parameters["@auftragsId"].Value = auftragsId;
                // The threshold comes from ApoKonfig at call time, so changing that setting
                // changes Gesamt500 and Anzahl500 on the next recalculation.
                cmd.Parameters["@grenzwert"].Value = ApoKonfig.apoabgleichFilterGrenzBetragInCent;

                dr = cmd.ExecuteReader();
                int GesamtZuzahlung = dr.GetOrdinal("GesamtZuzahlung");
                int GesamtBrutto    = dr.GetOrdinal("GesamtBrutto");
                int Gesamt500       = dr.GetOrdinal("Gesamt500");
                int Anzahl500       = dr.GetOrdinal("Anzahl500");

                // An aggregate query without GROUP BY returns exactly one row, even for an empty
                // batch. IsNull turns the empty sums into 0, and COUNT gives 0 by itself.
                if (dr.Read())
                {
                    gesamtBrutto        = dr.GetInt32(GesamtBrutto);
                    gesamtZuzahlung     = dr.GetInt32(GesamtZuzahlung);
                    gesamt500           = dr.GetInt32(Gesamt500);
                    anzahl500           = dr.GetInt32(Anzahl500);
                }

                return new ApoabgleichSummen(gesamtBrutto, gesamtZuzahlung, gesamt500, anzahl500); 
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: getSummenForAuftragsId():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (dr != null) { dr.Close(); dr.Dispose(); }
                if (conn != null) { conn.Close(); conn.Dispose(); }                
            }
        }

        /// <summary>
        /// Lists the batch's FlatRezepte rows flagged IsSprStB = 1 as RezeptNr entries holding the
        /// image id, the gross amount in cents and the plausibility category. An empty list means
        /// no such prescriptions.
        /// </summary>
        public List<RezeptNr> getAlleSprechStundBedarfsRezepte()
        {
            List<RezeptNr> retList  = new List<RezeptNr>();           
            SqlConnection conn      = null;
            SqlCommand cmd          = null;            
            SqlDataReader dr        = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT ImageId, GesamtBrutto, PlausiKategorie FROM apoabgleich..FlatRezepte WHERE AuftragsId = @auftragsId AND IsSprStB = 1";
                cmd.Prepare();
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters["@auftragsId"].Value = this.Id;

                dr = cmd.ExecuteReader();
                int ImageId         = dr.GetOrdinal("ImageId");
                int GesamtBrutto    = dr.GetOrdinal("GesamtBrutto");
                int PlausiKategorie = dr.GetOrdinal("PlausiKategorie");
                while (dr.Read())
                {                    
                    long imageId        = dr.GetInt64(ImageId);
                    // GetSqlMoney requires a money column. Multiplying by 100 and casting through
                    // decimal to int drops any fraction of a cent, so 12.3456 becomes 1234.
                    int gesamtBrutto    = (int)(decimal)(dr.GetSqlMoney(GesamtBrutto) * 100);
                    byte plausiKat      = dr.GetByte(PlausiKategorie);
                    retList.Add(new RezeptNr(imageId, gesamtBrutto, plausiKat));
                }
                
                return retList;
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: getAlleSprechStundBedarfsRezepte():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (dr != null)     { dr.Close();        dr.Dispose(); }
                if (conn != null)   { conn.Close();      conn.Dispose(); }
            }
        }

        /// <summary>
        /// Returns the batch's FlatRezepte rows whose image in apoabgleich..Images has the FKZ in
        /// FKZ_BTM_HOESCHST_NEU. The results are in the same RezeptNr form as the other
        /// prescription lists.
        /// </summary>
        public List<RezeptNr> getAlleBtmRezepte()
        {
            List<RezeptNr> retList = new List<RezeptNr>();
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader dr = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();
                // The subquery repeats the batch filter, so only images of this batch are matched.
                // The FKZ constant is formatted into the SQL text.
                cmd.CommandText = "SELECT ImageId, GesamtBrutto, PlausiKategorie FROM apoabgleich..FlatRezepte " +
                                  "WHERE AuftragsId = @auftragsId AND ImageId IN (SELECT ImageId FROM apoabgleich..Images WHERE AuftragsId = @auftragsId AND FKZ = " + FKZ_BTM_HOESCHST_NEU.ToString() + ")";
                cmd.Prepare();
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters["@auftragsId"].Value = this.Id;

                dr = cmd.ExecuteReader();
                int ImageId = dr.GetOrdinal("ImageId");
                int GesamtBrutto = dr.GetOrdinal("GesamtBrutto");
                int PlausiKategorie = dr.GetOrdinal("PlausiKategorie");
                while (dr.Read())
                {
                    long imageId = dr.GetInt64(ImageId);
                    int gesamtBrutto = (int)(decimal)(dr.GetSqlMoney(GesamtBrutto) * 100);
                    byte plausiKat = dr.GetByte(PlausiKategorie);
                    retList.Add(new RezeptNr(imageId, gesamtBrutto, plausiKat));
                }

                return retList;
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: getAlleSprechStundBedarfsRezepte():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (dr != null) { dr.Close(); dr.Dispose(); }
                if (conn != null) { conn.Close(); conn.Dispose(); }
            }
        }

        /// <summary>
        /// Ermittelt alle Rezepte zu einem Auftrag, die ein gesamtBrutto aufweisen, gleich oder grösser des angegebenen Betrages
        /// Rückgabe ist in einem RezeptNr-Objekt, welches jeweils ein RezeptNr-Objekt mit der ImageId enthält sowie das Brutto-Gesamtbetrag des Rezeptes.
        /// </summary>
        /// <param name="filterBetragInCent"></param>
        public List<RezeptNr> getAlleRezeptGesamtBrutto(int filterBetragInCent)
        {
            // The threshold is given in cents, while GesamtBrutto is stored in Euro, so the query
            // multiplies the column by 100 before comparing. The comparison includes equality:
            // with 50000, a prescription of 500.00 is returned and one of 499.99 is not.
            List<RezeptNr> retList  = new List<RezeptNr>();           
            SqlConnection conn      = null;
            SqlCommand cmd          = null;            
            SqlDataReader dr        = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT ImageId, GesamtBrutto, PlausiKategorie FROM apoabgleich..FlatRezepte WHERE AuftragsId = @auftragsId AND ([GesamtBrutto] * 100) >= @filterBetragInCent";
                cmd.Prepare();
                cmd.Parameters.Add("@auftragsId", SqlDbType.Int);
                cmd.Parameters.Add("@filterBetragInCent", SqlDbType.Int);

                cmd.Parameters["@auftragsId"].Value = this.Id;
                cmd.Parameters["@filterBetragInCent"].Value = filterBetragInCent;
            
                dr = cmd.ExecuteReader();
                int ImageId         = dr.GetOrdinal("ImageId");
                int GesamtBrutto    = dr.GetOrdinal("GesamtBrutto");
                int PlausiKategorie = dr.GetOrdinal("PlausiKategorie");
                while (dr.Read())
                {                    
                    long imageId        = dr.GetInt64(ImageId);
                    int gesamtBrutto    = (int)(decimal)(dr.GetSqlMoney(GesamtBrutto) * 100);
                    byte plausiKat      = dr.GetByte(PlausiKategorie);
                    retList.Add( new RezeptNr(imageId, gesamtBrutto, plausiKat));
                }
                
                return retList;
            }
            catch (Exception e2Ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: getAlleRezeptGesamtBrutto():\n\n" + e2Ex.ToString());
                throw;
            }
            finally
            {
                if (dr != null)     { dr.Close();        dr.Dispose(); }
                if (conn != null)   { conn.Close();      conn.Dispose(); }
            }
        }
        #endregion        

        /// <summary>
        /// Divides the stored cents by 100, for example 123456 becomes 1234.56.
        /// </summary>
        public double getGesamtBruttoAsEuro()
        {
            return getDouble(gesamtBrutto);
        }

        public double getGesamtZuzahlungAsEuro()
        {
            return getDouble(gesamtZuzahlung);
        }

        /// <summary>
        /// getDouble
        /// </summary>
        /// <param name="value">Betrag, der immer in Cent hinterlegt ist</param>
        private double getDouble(double value)
        {
            // The int amounts widen to double when they are passed in. Zero returns 0 directly,
            // and any other value is divided by 100, so 1999 becomes 19.99 and -250 becomes -2.5.
            if (value == 0)
            {
                return 0;
            }
            return value / 100;
        }

        internal short getJJMM()
        {
            // Derives the short year-month value from sendeDatum through
            // Tools.getYYMMFromDateTime. Changing SendeDatum changes the result.
            return Tools.getYYMMFromDateTime(sendeDatum);
        }

        public override string ToString()
        {
            // Display text of the batch name followed by the send date. Convert.ToString formats
            // the date with the current culture, so the output differs between locales.
            return auftragsname + " - vom: " + Convert.ToString(sendeDatum);
        }

        /// <summary>
        /// Lowers the counter by one in memory and never goes below zero, so calling it at 0 leaves
        /// 0. update() is needed to save the new value.
        /// </summary>
        public void decAnzahlGruen()
        {
            anzahlGruen--;
            if (anzahlGruen < 0)
            {
                anzahlGruen = 0;
            }
        }

        /// <summary>
        /// Same floor-at-zero rule for the yellow counter: 3 becomes 2, and 0 stays 0.
        /// </summary>
        public void decAnzahlGelb()
        {
            anzahlGelb--;
            if (anzahlGelb < 0)
            {
                anzahlGelb = 0;
            }
        }

        /// <summary>
        /// Same floor-at-zero rule for the red counter; the change lives in memory until update().
        /// </summary>
        public void decAnzahlRot()
        {
            anzahlRot--;
            if (anzahlRot < 0)
            {
                anzahlRot = 0;
            }
        }

        /// <summary>
        /// Same floor-at-zero rule for the not-billable counter that setCntNichtAbrechenbar sets.
        /// </summary>
        public void decAnzahlNichtabrechbar()
        {
            anzahlNichtAbrechenbar--;
            if (anzahlNichtAbrechenbar < 0)
            {
                anzahlNichtAbrechenbar = 0;
            }
        }

    }

}
