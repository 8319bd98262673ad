/*
 * Holds one application record (Antrag) for Anlage 2 or 4 and moves it between XML, a
 * HIMIAntragKopf header and the Antrag table of the STAMM catalog. An object is built from a
 * header plus extra values, from a database row, or by XmlSerializer through the parameterless
 * constructor and the public fields. In XML, the birth date travels only through a string
 * property. insert writes the object as one row, delete removes the rows matching its id and type,
 * and the two static methods empty the table or read back every row changed in the last 30 days.
 * Each database method opens its own connection, logs and rethrows any exception, and closes the
 * connection in finally.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online.HimiAnlage2u4
{
    /// <summary>
    /// Basisklasse fr Antrgae in der Himi-Version 2.0
    /// </summary>
    [XmlRoot("Antrag")]
    public class Antrag
    {
        /// <summary>
        /// Intended values for typeOfAnlage. Nothing in this class checks that the field holds one
        /// of them, and delete matches on id and this type together.
        /// </summary>
        public const Byte TYPE_OF_ANLAGE_2 = 2;
        public const Byte TYPE_OF_ANLAGE_4 = 4;

        // eindeutiger key
        [XmlElement("id")]
        public long id;

        /// <summary>
        /// Sent as TinyInt on insert and read back with GetByte, so the byte range 0 to 255 lines
        /// up with the column in both directions.
        /// </summary>
        [XmlElement("typeOfAnlage")]
        public Byte typeOfAnlage;

        [XmlElement("apoIK")]
        public int apoIK; 
       
        [XmlElement("antragNr")]
        public int antragNr;                
        
        [XmlElement("lfdNr")]
        public int lfdNr;

        [XmlElement("versNr")]
        public string versNr;

        [XmlElement("kassenIK")]
        public int kassenIK;
        
        [XmlElement("isVerbucht")]
        public bool isVerbucht;
        
        /// <summary>
        /// These date fields are kept as text. The header constructor fills them through
        /// Tools.getDDpMMpYYYY, the row constructor takes them as stored, and insert sends each one
        /// as VarChar(10).
        /// </summary>
        [XmlElement("antragDatumAsString")]
        public string antragDatumAsString;
        
        /// <summary>
        /// Built in the header constructor by deleting every dot from the header's VersorgungsMonat
        /// and parsing what is left as an int. The field is stored and read back as a plain Int
        /// column.
        /// </summary>
        [XmlElement("versorgungsMonatJJJJMM")]
        public int versorgungsMonatJJJJMM;
        
        [XmlElement("genehmigtAmAsString")]
        public string genehmigtAmAsString;
        
        [XmlElement("angelegtAmAsString")]
        public string angelegtAmAsString;
        
        [XmlElement("isPGAntrag54")]
        public bool isPGAntrag54;

        [XmlElement("isPGAntrag51")]
        public bool isPGAntrag51;

        [XmlElement("pGErteilt54")]
        public int pGErteilt54;

        [XmlElement("pGErteilt51")]
        public int pGErteilt51;

        [XmlElement("kassenArt")]
        public int kassenArt;

        /// <summary>
        /// After the header constructor, the five strings kassenName through apoDaten are never
        /// null, because null is replaced with an empty string. insert sends them as VarChar of 60,
        /// 80, 100, 40 and 100.
        /// </summary>
        [XmlElement("kassenName")]
        public string kassenName;
        [XmlElement("kassenAnschrift")]
        public string kassenAnschrift;
        [XmlElement("kundenDaten")]
        public string kundenDaten;
        [XmlElement("lieferDatumAsString")]
        public string lieferDatumAsString;
        [XmlElement("apoName")]
        public string apoName;
        [XmlElement("apoDaten")]
        public string apoDaten;

        /// <summary>
        /// Holds seconds since the Unix epoch only when the object was loaded by
        /// GetAlleDerLetzten30Tage. The header constructor leaves it at 0, and insert never sends
        /// it because the database fills the column itself.
        /// </summary>
        [XmlElement("lastChangeDate")]
        public long lastChangeDate;      // getDate();

        [XmlElement("isBefreitPG51")]
        public Boolean isBefreitPG51;
        
        [XmlElement("isBeihilfeberechtigt")]
        public Boolean isBeihilfeberechtigt;
        
        /// <summary>
        /// Amounts are whole cents in an int, so no fractional money values or rounding occur in
        /// this class.
        /// </summary>
        [XmlElement("zahlbetragBeihilfePG51InCent")]
        public int zahlbetragBeihilfePG51InCent;
        
        [XmlElement("zahlbetragBeihilfePG54InCent")]
        public int zahlbetragBeihilfePG54InCent;

        [XmlElement("eigenanteilPG51BetragInCent")]
        public int eigenanteilPG51BetragInCent;

        /// <summary>
        /// Excluded from XML. XmlSerializer reaches the birth date only through
        /// GeburtsdatumAsString, under the element name geburtsdatum.
        /// </summary>
        [XmlIgnore]
        public DateTime geburtsdatum;

        /// <summary>
        /// The getter writes year, month, day and 24-hour time, with the rest of the pattern added
        /// after the seconds. An object made by the parameterless constructor and never given a
        /// date holds DateTime.MinValue, so the getter then yields year 0001. The setter uses
        /// DateTime.Parse with the current culture, so text it cannot read makes deserialization
        /// fail.
        /// </summary>
        [XmlElement("geburtsdatum")]
        public string GeburtsdatumAsString
        {
            get { return geburtsdatum.ToString("yyyy-MM-dd HH:mm:ss.000 UTC-00:00"); }
            set { geburtsdatum = DateTime.Parse(value); }
        }

        /// <summary>
        /// Required by XmlSerializer, which creates the object this way and then assigns the public
        /// fields and GeburtsdatumAsString. Until then every field keeps its default, including a
        /// null versNr and a DateTime.MinValue birth date.
        /// </summary>
        public Antrag()
        {
        }

        public Antrag(long id, byte typeOfAnlage, HIMIAntragKopf himiAntragKopf, Boolean isBefreitPG51, Boolean isBeihilfeberechtigt, int zahlbetragBeihilfePG51InCent, int zahlbetragBeihilfePG54InCent, int eigenanteilPG51BetragInCent, DateTime geburtsdatum)
        {
            // Copies the header's values one by one and turns its dates into text with
            // Tools.getDDpMMpYYYY. lastChangeDate stays 0 because only the database sets it.
            this.id = id;
            this.typeOfAnlage = typeOfAnlage;
            this.apoIK = himiAntragKopf.ApoIK;
            this.antragNr = himiAntragKopf.AntragNr;
            this.lfdNr = himiAntragKopf.LfdNr;
            this.versNr = himiAntragKopf.VersNr;
            this.kassenIK = himiAntragKopf.KassenIK;
            this.isVerbucht = himiAntragKopf.IsVerbucht;
            this.antragDatumAsString = Tools.getDDpMMpYYYY(himiAntragKopf.AntragDatum);
            // Removes all dots before parsing; for example the text 1.2.3 becomes 123. A null
            // VersorgungsMonat throws NullReferenceException at Replace, and any leftover
            // non-digit makes Convert.ToInt32 throw FormatException.
            this.versorgungsMonatJJJJMM = Convert.ToInt32(himiAntragKopf.VersorgungsMonat.Replace(".", ""));
            this.genehmigtAmAsString = Tools.getDDpMMpYYYY(himiAntragKopf.GenehmigtAm);
            this.angelegtAmAsString = Tools.getDDpMMpYYYY(himiAntragKopf.AngelegtAm);
            this.isPGAntrag51 = himiAntragKopf.IsPGAntrag51;
            this.isPGAntrag54 = himiAntragKopf.IsPGAntrag54;
            this.pGErteilt51 = himiAntragKopf.PGErteilt51;
            this.pGErteilt54 = himiAntragKopf.PGErteilt54;
            this.kassenArt = himiAntragKopf.KassenArt;
            this.kassenName = himiAntragKopf.KassenName;
            this.kassenAnschrift = himiAntragKopf.KassenAnschrift;
            this.kundenDaten = himiAntragKopf.KundenDaten;
            this.lieferDatumAsString = Tools.getDDpMMpYYYY(himiAntragKopf.LieferDatum);
            this.apoName = himiAntragKopf.ApoName;
            this.apoDaten = himiAntragKopf.ApoDaten;

            // Replacing null with an empty string means insert never gives these five parameters a
            // null value. A SqlParameter whose Value is null counts as not supplied, and the
            // statement would fail.
            if (this.kassenName == null)
                this.kassenName = "";
            if (this.kassenAnschrift == null)
                this.kassenAnschrift = "";
            if (this.kundenDaten == null)
                this.kundenDaten = "";
            if (this.apoName == null)
                this.apoName = "";
            if (this.apoDaten == null)
                this.apoDaten = "";

            // These values are not carried by the header, so they come in as separate arguments.
            this.isBefreitPG51 = isBefreitPG51;
            this.isBeihilfeberechtigt = isBeihilfeberechtigt;
            this.zahlbetragBeihilfePG51InCent = zahlbetragBeihilfePG51InCent;
            this.zahlbetragBeihilfePG54InCent = zahlbetragBeihilfePG54InCent;
            this.eigenanteilPG51BetragInCent = eigenanteilPG51BetragInCent;
            this.geburtsdatum = geburtsdatum;
        }

        /// <summary>
        /// Konstruktor benutzt von der SQL Datenbank
        /// </summary>
        public Antrag(long id, byte typeOfAnlage, int apoIK, int antragNr, int lfdNr, string versNr, int kassenIK, bool isVerbucht, string antragDatumAsString, int versorgungsMonatJJJJMM, string genehmigtAmAsString, string angelegtAmAsString, bool isPGAntrag54, bool isPGAntrag51, int pGErteilt54, int pGErteilt51, int kassenArt, string kassenName, string kassenAnschrift, string kundenDaten, string lieferDatumAsString, string apoName, string apoDaten, long lastChangeDate, Boolean isBefreitPG51, Boolean isBeihilfeberechtigt, int zahlbetragBeihilfePG51InCent, int zahlbetragBeihilfePG54InCent, int eigenanteilPG51BetragInCent, DateTime geburtsdatum)
        {
            // Takes every column exactly as read, with lastChangeDate already converted to Unix
            // seconds by the caller. No null replacement happens here.
            this.id = id;
            this.typeOfAnlage = typeOfAnlage;
            this.apoIK = apoIK;
            this.antragNr = antragNr;
            this.lfdNr = lfdNr;
            this.versNr = versNr;
            this.kassenIK = kassenIK;
            this.isVerbucht = isVerbucht;
            this.antragDatumAsString = antragDatumAsString;
            this.versorgungsMonatJJJJMM = versorgungsMonatJJJJMM;
            this.genehmigtAmAsString = genehmigtAmAsString;
            this.angelegtAmAsString = angelegtAmAsString;
            this.isPGAntrag54 = isPGAntrag54;
            this.isPGAntrag51 = isPGAntrag51;
            this.pGErteilt54 = pGErteilt54;
            this.pGErteilt51 = pGErteilt51;
            this.kassenArt = kassenArt;
            this.kassenName = kassenName;
            this.kassenAnschrift = kassenAnschrift;
            this.kundenDaten = kundenDaten;
            this.lieferDatumAsString = lieferDatumAsString;
            this.apoName = apoName;
            this.apoDaten = apoDaten;
            this.lastChangeDate = lastChangeDate;
            this.isBefreitPG51 = isBefreitPG51;
            this.isBeihilfeberechtigt = isBeihilfeberechtigt;
            this.zahlbetragBeihilfePG51InCent = zahlbetragBeihilfePG51InCent;
            this.zahlbetragBeihilfePG54InCent = zahlbetragBeihilfePG54InCent;
            this.eigenanteilPG51BetragInCent = eigenanteilPG51BetragInCent;
            this.geburtsdatum = geburtsdatum;
        }

        /// <summary>
        /// fuegt dieses objekt in die db dazu
        /// </summary>
        public void insert()
        {
            // Logs with this object as the source before any connection is opened, so the entry
            // appears even if getting the connection fails.
            Log.getInstance().info(this, "stamm..Antrag - Insert Into DB ...");

            SqlConnection con = null;
            try
            {
                // die geburtsdatum wird auf das minimalste feld in der sql datenbank gesetzt
                if (geburtsdatum.Date < Constants.DATETIME_01_01_1753)
                {
                    // This changes the object's own field, not just the value sent, so after
                    // insert geburtsdatum keeps the raised value. A default DateTime.MinValue, for
                    // example from an XML-created object, is one case that gets raised.
                    geburtsdatum = Constants.DATETIME_01_01_1753;
                }

                // Opens a connection for this single statement only; finally closes and disposes
                // it whether the insert succeeds or fails.
                con = DBWork.getConnectionForCatalogSTAMM();
                con.Open();
                SqlCommand command = con.CreateCommand();

                // Allows 240 seconds instead of the default 30 before the command is aborted with
                // a timeout exception.
                command.CommandTimeout = 240;
                
                // Values are given by position without column names, so their order must match the
                // table's column order exactly. The 24th value is getDate(), so LastChangeDate
                // comes from the server clock at insert time.
                command.CommandText = "INSERT INTO stamm..Antrag VALUES (@id, @typeOfAnlage, @apoIK, @antragNr, @lfdNr,  @versNr, @kassenIK, @isVerbucht, @antragDatumAsString, @versorgungsMonatJJJJMM, @genehmigtAmAsString, @angelegtAmAsString,  @isPGAntrag54, @isPGAntrag51, @pGErteilt54, @pGErteilt51, @kassenArt, @kassenName, @kassenAnschrift, @kundenDaten,  @lieferDatumAsString, @apoName, @apoDaten, getDate(),  @IsBefreitPG51, @IsBeihilfeberechtigt, @ZahlbetragBeihilfePG51InCent, @ZahlbetragBeihilfePG54InCent, @EigenanteilPG51BetragInCent, @Geburtsdatum)";

                // Each parameter gets an explicit SQL type and each VarChar a size, which Prepare
                // requires for variable-length parameters.
                command.Parameters.Add("@id", System.Data.SqlDbType.BigInt);
                command.Parameters.Add("@typeOfAnlage", System.Data.SqlDbType.TinyInt);
                command.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);
                command.Parameters.Add("@lfdNr", System.Data.SqlDbType.BigInt);
                command.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
                command.Parameters.Add("@kassenIK", System.Data.SqlDbType.Int);
                command.Parameters.Add("@isVerbucht", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@antragDatumAsString", System.Data.SqlDbType.VarChar, 10);
                command.Parameters.Add("@versorgungsMonatJJJJMM", System.Data.SqlDbType.Int);
                command.Parameters.Add("@genehmigtAmAsString", System.Data.SqlDbType.VarChar, 10);
                command.Parameters.Add("@angelegtAmAsString", System.Data.SqlDbType.VarChar, 10);
                command.Parameters.Add("@isPGAntrag54", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@isPGAntrag51", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@pGErteilt54", System.Data.SqlDbType.Int);
                command.Parameters.Add("@pGErteilt51", System.Data.SqlDbType.Int);
                command.Parameters.Add("@kassenArt", System.Data.SqlDbType.Int);
                command.Parameters.Add("@kassenName", System.Data.SqlDbType.VarChar, 60);
                command.Parameters.Add("@kassenAnschrift", System.Data.SqlDbType.VarChar, 80);
                command.Parameters.Add("@kundenDaten", System.Data.SqlDbType.VarChar, 100);
                command.Parameters.Add("@lieferDatumAsString", System.Data.SqlDbType.VarChar, 10);
                command.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 40);
                command.Parameters.Add("@apoDaten", System.Data.SqlDbType.VarChar, 100);
                command.Parameters.Add("@IsBefreitPG51", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@IsBeihilfeberechtigt", System.Data.SqlDbType.Bit);
                command.Parameters.Add("@ZahlbetragBeihilfePG51InCent", System.Data.SqlDbType.Int);
                command.Parameters.Add("@ZahlbetragBeihilfePG54InCent", System.Data.SqlDbType.Int);
                command.Parameters.Add("@EigenanteilPG51BetragInCent", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Geburtsdatum", System.Data.SqlDbType.DateTime);


                // Booleans go to Bit parameters as 0 or 1, and the ints and long go in unchanged.
                command.Parameters["@id"].Value = this.id;
                command.Parameters["@typeOfAnlage"].Value = this.typeOfAnlage;
                command.Parameters["@apoIK"].Value = this.apoIK;
                command.Parameters["@antragNr"].Value = this.antragNr;
                command.Parameters["@lfdNr"].Value = this.lfdNr;
                command.Parameters["@versNr"].Value = this.versNr;
                command.Parameters["@kassenIK"].Value = this.kassenIK;
                command.Parameters["@isVerbucht"].Value = this.isVerbucht;
                command.Parameters["@antragDatumAsString"].Value = this.antragDatumAsString;
                command.Parameters["@versorgungsMonatJJJJMM"].Value = this.versorgungsMonatJJJJMM;
                command.Parameters["@genehmigtAmAsString"].Value = this.genehmigtAmAsString;
                command.Parameters["@angelegtAmAsString"].Value = this.angelegtAmAsString;

                command.Parameters["@isPGAntrag54"].Value = this.isPGAntrag54;
                command.Parameters["@isPGAntrag51"].Value = this.isPGAntrag51;
                command.Parameters["@pGErteilt54"].Value = this.pGErteilt54;
                command.Parameters["@pGErteilt51"].Value = this.pGErteilt51;
                command.Parameters["@kassenArt"].Value = this.kassenArt;
                command.Parameters["@kassenName"].Value = this.kassenName;
                command.Parameters["@kassenAnschrift"].Value = this.kassenAnschrift;
                command.Parameters["@kundenDaten"].Value = this.kundenDaten;
                command.Parameters["@lieferDatumAsString"].Value = this.lieferDatumAsString;
                command.Parameters["@apoName"].Value = this.apoName;
                command.Parameters["@apoDaten"].Value = this.apoDaten;
                
                command.Parameters["@IsBefreitPG51"].Value = this.isBefreitPG51;
                command.Parameters["@IsBeihilfeberechtigt"].Value = this.isBeihilfeberechtigt;
                command.Parameters["@ZahlbetragBeihilfePG51InCent"].Value = this.zahlbetragBeihilfePG51InCent;
                command.Parameters["@ZahlbetragBeihilfePG54InCent"].Value = this.zahlbetragBeihilfePG54InCent;
                command.Parameters["@EigenanteilPG51BetragInCent"].Value = this.eigenanteilPG51BetragInCent;
                command.Parameters["@Geburtsdatum"].Value = this.geburtsdatum;
                // Runs the insert once. The affected-row count from ExecuteNonQuery is not
                // checked, so success here means only that no exception was raised.
                command.Prepare();
                command.ExecuteNonQuery();
                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception ex)
            {
                // Logs with the exception attached, then rethrows with a bare throw, which keeps
                // the original stack trace for the caller.
                Log.getInstance().error(this, "Fehler beim INSERT stamm..Antrag.", ex);
                throw;
            }
            finally
            {
                // con is still null only when getting the connection failed. The check keeps
                // finally from raising a NullReferenceException that would hide the original
                // exception.
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes every row of the table in one statement. The table name has no catalog prefix,
        /// so it resolves in the database the connection is opened on.
        /// </summary>
        public static void TruncateTable()
        {
            SqlConnection con = null;
            SqlCommand command = null;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                command = con.CreateCommand();
                // The command was created before Open. The connection only has to be open by the
                // time ExecuteNonQuery runs.
                con.Open();
                command.CommandText = "TRUNCATE TABLE Antrag";
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // A static method has no instance, so the log source is the literal text Antrag;
                // the exception text is part of the message, and the exception is then rethrown.
                Log.getInstance().error("Antrag", "Exception bei Methode: TRUNCATE():\n\n" + ex.ToString());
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
        }

        /// <summary>
        /// Removes the rows whose Id and TypeOfAnlage both equal this object's fields. No matching
        /// row is not an error, because the count returned by ExecuteNonQuery is ignored.
        /// </summary>
        public void delete()
        {
            SqlConnection con = null;
            SqlCommand command = null;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                command = con.CreateCommand();
                con.Open();
                command.CommandText = "DELETE FROM stamm..Antrag WHERE Id = @id AND TypeOfAnlage = @typeOfAnlage";
                command.Parameters.Add("@id", System.Data.SqlDbType.BigInt);
                command.Parameters.Add("@typeOfAnlage", System.Data.SqlDbType.Int);
                command.Parameters["@id"].Value = this.id;
                command.Parameters["@typeOfAnlage"].Value = this.typeOfAnlage;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Logs the full exception text and rethrows; finally then closes the connection.
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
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
        }

        /// <summary>
        /// wegen Laufzeit reduziert auf Sicht auf 30 Tage
        /// </summary>
        public static List<Antrag> GetAlleDerLetzten30Tage()
        {
            // Reads every row whose LastChangeDate lies within 30 days of the server's current
            // time, newest first. With no matching rows, the result is an empty list and never
            // null.
            SqlConnection con = null;
            SqlCommand command = null;
            List<Antrag> antraege = new List<Antrag>();
            SqlDataReader reader = null;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                command = con.CreateCommand();
                con.Open();
                // getDate() - 30 subtracts 30 days from the server's datetime, so the window
                // reaches back to the same time of day, not to midnight.
                command.CommandText = "SELECT * FROM stamm..Antrag WHERE LastChangeDate >= (getDate() -30) Order By LastChangeDate DESC";
                command.Prepare();

                reader = command.ExecuteReader();
                // Column ordinals are looked up by name once before the loop, so each row is read
                // by position only. A column name the result lacks throws IndexOutOfRangeException
                // here, before any row is read.
                int id = reader.GetOrdinal("Id");
                int typeOfAnlage = reader.GetOrdinal("TypeOfAnlage");
                int apoIK = reader.GetOrdinal("ApoIK");
                int antragNr = reader.GetOrdinal("AntragNr");
                int lfdNr = reader.GetOrdinal("LfdNr");
                int versNr = reader.GetOrdinal("VersNr");
                int kassenIK = reader.GetOrdinal("KassenIK");
                int isVerbucht = reader.GetOrdinal("IsVerbucht");
                int antragDatumAsString = reader.GetOrdinal("AntragDatumAsString");
                int versorgungsMonatJJJJMM = reader.GetOrdinal("VersorgungsMonatJJJJMM");
                int genehmigtAmAsString = reader.GetOrdinal("GenehmigtAmAsString");
                int angelegtAmAsString = reader.GetOrdinal("AngelegtAmAsString");
                int isPGAntrag54 = reader.GetOrdinal("IsPGAntrag54");
                int isPGAntrag51 = reader.GetOrdinal("IsPGAntrag51");
                int pGErteilt54 = reader.GetOrdinal("PGErteilt54");
                int pGErteilt51 = reader.GetOrdinal("pGErteilt51");
                int kassenArt = reader.GetOrdinal("KassenArt");
                int kassenName = reader.GetOrdinal("kassenName");
                int kassenAnschrift = reader.GetOrdinal("kassenAnschrift");
                int kundenDaten = reader.GetOrdinal("kundenDaten");
                int lieferDatumAsString = reader.GetOrdinal("lieferDatumAsString");
                int apoName = reader.GetOrdinal("apoName");
                int apoDaten = reader.GetOrdinal("apoDaten");
                int lastChangeDate = reader.GetOrdinal("LastChangeDate");
                int isBefreitPG51 = reader.GetOrdinal("IsBefreitPG51");
                int isBeihilfeberechtigt = reader.GetOrdinal("IsBeihilfeberechtigt");
                int zahlbetragBeihilfePG51InCent = reader.GetOrdinal("ZahlbetragBeihilfePG51InCent");
                int zahlbetragBeihilfePG54InCent = reader.GetOrdinal("ZahlbetragBeihilfePG54InCent");
                int eigenanteilPG51BetragInCent = reader.GetOrdinal("EigenanteilPG51BetragInCent");
                int geburtsdatum = reader.GetOrdinal("Geburtsdatum");

                // Each typed getter throws on a database NULL, so every listed column must hold a
                // value in each returned row, or the whole read fails and nothing is returned.
                while (reader.Read())
                {
                    // LastChangeDate is converted to Unix seconds through Tools before the row
                    // constructor receives it, matching how lastChangeDate is used on objects
                    // loaded here.
                    Antrag antrag = new Antrag(
                        reader.GetInt64(id),
                        reader.GetByte(typeOfAnlage),
                        reader.GetInt32(apoIK),
                        reader.GetInt32(antragNr),
                        reader.GetInt32(lfdNr),
                        reader.GetString(versNr),
                        reader.GetInt32(kassenIK),
                        reader.GetBoolean(isVerbucht),
                        reader.GetString(antragDatumAsString),
                        reader.GetInt32(versorgungsMonatJJJJMM),
                        reader.GetString(genehmigtAmAsString),
                        reader.GetString(angelegtAmAsString),
                        reader.GetBoolean(isPGAntrag54),
                        reader.GetBoolean(isPGAntrag51),
                        reader.GetInt32(pGErteilt54),
                        reader.GetInt32(pGErteilt51),
                        reader.GetInt32(kassenArt),
                        reader.GetString(kassenName),
                        reader.GetString(kassenAnschrift),
                        reader.GetString(kundenDaten),
                        reader.GetString(lieferDatumAsString),
                        reader.GetString(apoName),
                        reader.GetString(apoDaten),
                        Tools.getUnixTimestampFromDateTimeInSekunden(reader.GetDateTime(lastChangeDate)),
                        reader.GetBoolean(isBefreitPG51),
                        reader.GetBoolean(isBeihilfeberechtigt),
                        reader.GetInt32(zahlbetragBeihilfePG51InCent),
                        reader.GetInt32(zahlbetragBeihilfePG54InCent),
                        reader.GetInt32(eigenanteilPG51BetragInCent),
                        reader.GetDateTime(geburtsdatum));
                    antraege.Add(antrag);
                }
                // Returning inside try still runs finally, so the reader and connection are closed
                // before the caller receives the list.
                return antraege;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Antrag", "Exception bei Methode: GetAlle():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection. Each null check covers a failure
                // that happened before that object was created.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }
    }
}
