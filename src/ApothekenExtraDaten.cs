/*
 * Maps one table of extra data per pharmacy, keyed by ApoIK and DatTyp, onto instances of this
 * class and back, through static query, delete and existence methods and instance methods for
 * insert and update. Each database method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM and closes and disposes it in a finally block. On any
 * exception a method logs it and rethrows it with "throw;", keeping the stack trace. Three static
 * methods use the BearbeitetAm and BearbeitetVon columns as a time-based edit lock:
 * isLockRecordFirst takes the lock, isLockRecordContinue extends it and isUnLockRecord overwrites
 * it. checkTables runs a creation script from the resources against the STAMM catalog.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// One instance holds one row. The read constructor fills every column, and only Telefon,
    /// Strasse, PLZ and Ort can be changed afterwards before saving with
    /// doUpdateApothekenExtraDaten.
    /// </summary>
    public class ApothekenExtraDaten
    {
        /// <summary>
        /// Used to put blank lines between the heading and the exception text in log entries and
        /// message boxes.
        /// </summary>
        const string NL = "\n"; // neue Zeile

        /// <summary>
        /// Selectors passed to doInsertUpdateApothekenExtraDaten. That method takes a byte, and
        /// these int constants convert to byte implicitly because they are constants whose values
        /// fit.
        /// </summary>
        public const int MODE_INSERT = 1;
        public const int MODE_UPDATE = 2;

        /// <summary>
        /// Together with datTyp this forms the key that the update, delete and single-row lookup
        /// use in their WHERE clauses.
        /// </summary>
        private Int32 apoIK;
        private byte datTyp;
        private string telefon;
        private string fax;
        private string eMail;
        private string webPage;
        private string bankname;
        private string bIC;
        private string iBAN;
        private string stNr;
        private string uStIdNr;
        private string creditorID;
        private string strasse;
        private string pLZ;
        private string ort;
        private string reserve1;
        private string reserve2;
        private string reserve3;

        /// <summary>
        /// Sets all eighteen columns as given. getApothekenExtraDatenFromSdr calls it with the
        /// values read from a data reader.
        /// </summary>
        public ApothekenExtraDaten(Int32 apoIK, byte datTyp, string telefon, string fax, string eMail, string webPage, string bankname,
            string bIC, string iBAN, string stNr, string uStIdNr, string creditorID, string strasse, string pLZ, string ort, string reserve1,
            string reserve2, string reserve3)
        {
            this.apoIK = apoIK;
            this.datTyp = datTyp;
            this.telefon = telefon;
            this.fax = fax;
            this.eMail = eMail;
            this.webPage = webPage;
            this.bankname = bankname;
            this.bIC = bIC;
            this.iBAN = iBAN;
            this.stNr = stNr;
            this.uStIdNr = uStIdNr;
            this.creditorID = creditorID;
            this.strasse = strasse;
            this.pLZ = pLZ;
            this.ort = ort;
            this.reserve1 = reserve1;
            this.reserve2 = reserve2;
            this.reserve3 = reserve3;
        }
        /// <summary>
        /// Takes only the key, the address and the phone number, and sets every other string field
        /// to "", so that an insert built from this object sends empty strings for those columns
        /// rather than null.
        /// </summary>
        public ApothekenExtraDaten(Int32 apoIK, byte datTyp, string strasse, string pLZ, string ort, string telefon)
        {
            this.apoIK = apoIK;
            this.datTyp = datTyp;
            this.telefon = telefon;
            this.strasse = strasse;
            this.pLZ = pLZ;
            this.ort = ort;
            this.fax = "";
            this.eMail = "";
            this.webPage = "";
            this.bankname = "";
            this.bIC = "";
            this.iBAN = "";
            this.stNr = "";
            this.uStIdNr = "";
            this.creditorID = "";
            this.reserve1 = "";
            this.reserve2 = "";
            this.reserve3 = "";
        }

        // Properties
        public Int32 ApoIK { get { return apoIK; } } // PK
        /// <summary>
        /// Both key properties are read-only, so an update always targets the row the object was
        /// built for.
        /// </summary>
        public byte DatTyp { get { return datTyp; } } // PK
        /// <summary>
        /// Telefon and the three address properties are the only setters, so they are the only
        /// fields a caller can change between reading and updating a row.
        /// </summary>
        public string Telefon { get { return telefon; } set { telefon = value; } }
        public string Fax { get { return fax; } }
        public string EMail { get { return eMail; } }
        public string WebPage { get { return webPage; } }
        public string Bankname { get { return bankname; } }
        public string BIC { get { return bIC; } }
        public string IBAN { get { return iBAN; } }
        public string StNr { get { return stNr; } }
        public string UStIdNr { get { return uStIdNr; } }
        public string CreditorID { get { return creditorID; } }
        public string Strasse { get { return strasse; } set { strasse = value; } }
        public string PLZ { get { return pLZ; } set { pLZ = value; } }
        public string Ort { get { return ort; } set { ort = value; } }
        public string Reserve1 { get { return reserve1; } }
        public string Reserve2 { get { return reserve2; } }
        public string Reserve3 { get { return reserve3; } }


        //-----------------------------------------------------------------------------
        // Darstellung als String
        public override string ToString() { return (this.apoIK.ToString()); }

        //------------------------------------------------------------------------------
        // Static Funktionen .........................................
        //------------------------------------------------------------------------------
        // Apotheke ermitteln DatTyp
        static public ApothekenExtraDaten getApothekenExtraDatenForApoIKDatTyp(Int32 apoIK, byte datTyp)
        {
            // Returns the row for the given ApoIK and DatTyp, or null when there is none.
            SqlConnection mySqlConn = null;
            SqlCommand mySqlCmd = null;
            ApothekenExtraDaten retVal = null;
            SqlDataReader myReader = null;

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();
                mySqlCmd.CommandText = "SELECT * FROM Stamm..ApothekenExtraDaten WHERE ApoIK = @ApoIK AND DatTyp = @DatTyp";
                mySqlCmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                mySqlCmd.Parameters.Add("@DatTyp", System.Data.SqlDbType.TinyInt);
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                mySqlCmd.Parameters["@DatTyp"].Value = datTyp;
                mySqlCmd.Prepare();
                myReader = mySqlCmd.ExecuteReader();
                // Only the first row is read. Any further rows for the same key would be ignored.
                if (myReader.HasRows)
                {
                    myReader.Read();
                    retVal = getApothekenExtraDatenFromSdr(myReader);
                }
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: getApothekenExtraDatenForApoIK():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                // The exception is logged and then rethrown, so callers still see the failure.
                throw;
            }
            finally
            {
                // The reader is closed before the connection, and both are closed whether or not
                // the query threw.
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }

            return retVal;
        }

        // ApothekenExtraDaten aus dem Datenbankreader zurückgeben.
        private static ApothekenExtraDaten getApothekenExtraDatenFromSdr(SqlDataReader sdr)
        {
            // Column names must match the table exactly. The argument order must follow the
            // eighteen-parameter constructor, where Telefon comes before the address fields.
            return new ApothekenExtraDaten(Tools.getIntField(sdr, "ApoIK"), Tools.getByteField(sdr, "DatTyp"), 
                Tools.getStringField(sdr, "Telefon"), Tools.getStringField(sdr, "Fax"), Tools.getStringField(sdr, "EMail"), Tools.getStringField(sdr, "WebPage"),
                Tools.getStringField(sdr, "Bankname"), Tools.getStringField(sdr, "BIC"), Tools.getStringField(sdr, "IBAN"), Tools.getStringField(sdr, "StNr"),
                Tools.getStringField(sdr, "UStIdNr"), Tools.getStringField(sdr, "CreditorID"), Tools.getStringField(sdr, "Strasse"), Tools.getStringField(sdr, "PLZ"),
                Tools.getStringField(sdr, "Ort"), Tools.getStringField(sdr, "Reserve1"), Tools.getStringField(sdr, "Reserve2"), Tools.getStringField(sdr, "Reserve3"));
        }

        //-------------------------------------------------------------------------------
        // Löscht die ApothekenExtraDaten zu ApoIK/DatTyp in der DB
        static public bool doDeleteApothekenExtraDaten(Int32 apoIK, byte datTyp)
        {
            SqlConnection mySqlConn = null;
            bool retVal = false;

            try
            {
                // Deletes the row with the given key and returns true only if at least one row was
                // removed.
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();
                mySqlCmd.CommandText = "DELETE FROM Stamm..ApothekenExtraDaten WHERE ApoIK = @ApoIK AND DatTyp = @DatTyp";
                mySqlCmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                mySqlCmd.Parameters.Add("@DatTyp", System.Data.SqlDbType.TinyInt);
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                mySqlCmd.Parameters["@DatTyp"].Value = datTyp;
                mySqlCmd.Prepare();
                // ExecuteNonQuery returns the number of affected rows. A key that doesn't exist
                // gives 0, so the result is false without an exception.
                retVal = (mySqlCmd.ExecuteNonQuery() > 0);
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: doDeleteKunde():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }

            return retVal;
        }

        //-------------------------------------------------------------------------------
        // Löscht alle ApothekenExtraDaten in der DB
        static public bool doDeleteAllApothekenExtraDaten()
        {
            SqlConnection mySqlConn = null;
            bool retVal = false;

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();
                // Removes every row of the table.
                mySqlCmd.CommandText = "DELETE FROM Stamm..ApothekenExtraDaten";
                // Returns false when the table was already empty, because 0 rows were affected.
                retVal = (mySqlCmd.ExecuteNonQuery() > 0);
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: doDeleteAllApothekenExtraDaten():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }

            return retVal;
        }

        //-------------------------------------------------------------------------------
        // Speichert ApothekenExtraDaten in der DB
        public Boolean doInsertApothekenExtraDaten()
        {
            // Writes this object as a new row. A database error, such as a rejected key, comes
            // back as a rethrown exception.
            return doInsertUpdateApothekenExtraDaten(ApothekenExtraDaten.MODE_INSERT);
        }
        // Aktualisiert ApothekenExtraDaten in der DB
        public Boolean doUpdateApothekenExtraDaten()
        {
            // Overwrites the row whose ApoIK and DatTyp match this object. If no row matches, the
            // result is false and the user sees a warning.
            return doInsertUpdateApothekenExtraDaten(ApothekenExtraDaten.MODE_UPDATE);
        }
        /// <summary>
        /// Shared body of insert and update. The SQL text depends on the mode, but the parameter
        /// set and values are the same for both.
        /// </summary>
        private Boolean doInsertUpdateApothekenExtraDaten(byte insertUpdate)
        {
            string sql = "";
            SqlConnection mySqlConn = null;
            bool retVal = false;

            // The two public wrappers are the only callers, and they pass 1 or 2.
            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO Stamm..ApothekenExtraDaten" +
                              " (ApoIK, DatTyp, " +
                                "Telefon, Fax, EMAil, WebPage, Bankname, BIC, IBAN, StNr, UStIdNr, CreditorID, Strasse, PLZ, Ort, Reserve1, Reserve2, Reserve3)" +
                              " Values" +
                              " (@ApoIK, @DatTyp, @Telefon, @Fax, @EMAil, @WebPage, @Bankname, @BIC, @IBAN, @StNr, " +
                                "@UStIdNr, @CreditorID, @Strasse, @PLZ, @Ort, @Reserve1, @Reserve2, @Reserve3)";
                    break;
                case MODE_UPDATE:
                    // ApoIK and DatTyp are set to their own values and also used in the WHERE
                    // clause, so the key of the row stays unchanged.
                    sql = "UPDATE stamm..ApothekenExtraDaten SET ApoIK = @ApoIK, DatTyp = @DatTyp, Telefon = @Telefon, Fax = @Fax, EMail = @EMail, WebPage = @WebPage, Bankname = @Bankname, BIC = @BIC, IBAN = @IBAN, StNr = @StNr, UStIdNr = @UStIdNr, CreditorID = @CreditorID, Strasse = @Strasse, PLZ = @PLZ, Ort = @Ort, Reserve1 = @Reserve1, Reserve2 = @Reserve2, Reserve3 = @Reserve3 WHERE ApoIK = @ApoIK AND DatTyp = @DatTyp";
                    break;
            }

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                mySqlConn.Open();
                SqlCommand mySqlCmd = new SqlCommand(sql, mySqlConn);
                // Adds the eighteen typed parameters. Their values must be assigned after this
                // call and before executing the command.
                ApothekenExtraDaten.getSqlCommandParameter(ref mySqlCmd);

                // Values are taken from the properties. The fields set to "" by the short
                // constructor are sent as empty strings.
                mySqlCmd.Parameters["@ApoIK"].Value = ApoIK;
                mySqlCmd.Parameters["@DatTyp"].Value = DatTyp;
                mySqlCmd.Parameters["@Telefon"].Value = Telefon;
                mySqlCmd.Parameters["@Fax"].Value = Fax;
                mySqlCmd.Parameters["@EMail"].Value = EMail;
                mySqlCmd.Parameters["@WebPage"].Value = WebPage;
                mySqlCmd.Parameters["@Bankname"].Value = Bankname;
                mySqlCmd.Parameters["@BIC"].Value = BIC;
                mySqlCmd.Parameters["@IBAN"].Value = IBAN;
                mySqlCmd.Parameters["@StNr"].Value = StNr;
                mySqlCmd.Parameters["@UStIdNr"].Value = UStIdNr;
                mySqlCmd.Parameters["@CreditorID"].Value = CreditorID;
                mySqlCmd.Parameters["@Strasse"].Value = Strasse;
                mySqlCmd.Parameters["@PLZ"].Value = PLZ;
                mySqlCmd.Parameters["@Ort"].Value = Ort;
                mySqlCmd.Parameters["@Reserve1"].Value = Reserve1;
                mySqlCmd.Parameters["@Reserve2"].Value = Reserve2;
                mySqlCmd.Parameters["@Reserve3"].Value = Reserve3;

                // For both insert and update, success means at least one row was affected.
                if (mySqlCmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    // Zero affected rows is reported with a message box rather than an exception.
                    // This mainly happens when an update finds no row with the key.
                    System.Windows.Forms.MessageBox.Show("Datensatz wurde nicht gespeichert.", "ApothekenExtraDaten", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateApothekenExtraDaten():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }
            return retVal;
        }

        //--------------------------------------------------------------------------------------------
        // Parameterfelder für das Ausfüllen des Sql-Befehls bauen
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            // Declares the parameters with fixed SQL types. Callers must use exactly these names
            // when they assign values.
            sqlCmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@DatTyp", System.Data.SqlDbType.TinyInt));
            // For NVarChar parameters, Size limits how much of a string is sent. For example, a
            // 20-character StNr is sent as its first 15 characters, and a 40-character EMail fits
            // within its 60.
            sqlCmd.Parameters.Add(new SqlParameter("@Telefon", SqlDbType.NVarChar, 30));
            sqlCmd.Parameters.Add(new SqlParameter("@Fax", SqlDbType.NVarChar, 30));
            sqlCmd.Parameters.Add(new SqlParameter("@EMail", SqlDbType.NVarChar, 60));
            sqlCmd.Parameters.Add(new SqlParameter("@WebPage", SqlDbType.NVarChar, 60));
            sqlCmd.Parameters.Add(new SqlParameter("@Bankname", SqlDbType.NVarChar, 60));
            sqlCmd.Parameters.Add(new SqlParameter("@BIC", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@IBAN", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@StNr", SqlDbType.NVarChar, 15));
            sqlCmd.Parameters.Add(new SqlParameter("@UStIdNr", SqlDbType.NVarChar, 15));
            sqlCmd.Parameters.Add(new SqlParameter("@CreditorID", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@Strasse", SqlDbType.NVarChar, 60));
            sqlCmd.Parameters.Add(new SqlParameter("@PLZ", SqlDbType.NVarChar, 10));
            sqlCmd.Parameters.Add(new SqlParameter("@Ort", SqlDbType.NVarChar, 60));
            sqlCmd.Parameters.Add(new SqlParameter("@Reserve1", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@Reserve2", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@Reserve3", SqlDbType.NVarChar, 50));
        }


        //-----------------------------------------------------------------------
        // ApothekenExtraDaten Tabelle auf Existenz prüfen
        /// <summary>
        /// Prüft, ob die Daten-Tabelle vorhanden ist.
        /// </summary>
        /// <returns>true, wenn die ApothekenExtraDaten-Tabelle existiert.</returns>
        public static bool checkTables()
        {
            // Works only if the STAMM catalog exists. Otherwise the user gets an error box and the
            // method returns false without running anything.
            if (DBWork.isDatabaseCatalogExisting("STAMM"))
            {
                try
                {
                    // Runs the creation script from the resources each time the catalog exists.
                    // Whether the script skips a table that already exists depends on the script
                    // itself.
                    DBWork.executeSQLScript(de.bradefen.commonlib.Properties.Resources.ApothekenExtraDaten_Create, "STAMM");
                }
                catch (Exception e)
                {
                    Log.getInstance().error("Pflegehilfsmittel", "Exception beim Erstellen der Tabellen in: 'STAMM'" +
                        ApothekenExtraDaten.NL + ApothekenExtraDaten.NL, e);
                    System.Windows.Forms.MessageBox.Show("Exception beim Erstellen der Tabellen in: 'STAMM'" + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL +
                        e.ToString(), "Stammdaten", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    // A failing script is logged and shown to the user, and then reported as false
                    // instead of being rethrown.
                    return false;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Katalog: 'STAMM'" + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL +
                    " ist nicht vorhanden.", "Stammdaten", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        //-------------------------------------------------------
        // ApoIK in der DB?
        /// <summary>
        /// Testet, ob der Datensatz in der Tabelle schon vorhanden ist.
        /// </summary>
        /// <returns>true, wenn schon vorhanden.</returns>
        static public bool isApoIKExists(Int32 apoIK)
        {
            SqlConnection mySqlConn = null;
            SqlDataReader myReader = null;
            bool retVal = false;

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();
                // Matches ApoIK only, so a row with any DatTyp counts as existing.
                mySqlCmd.CommandText = "SELECT * FROM stamm..ApothekenExtraDaten WHERE ApoIK = @ApoIK";
                mySqlCmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                mySqlCmd.Prepare();
                // HasRows answers the question without reading a row. The reader is closed in the
                // finally block.
                myReader = mySqlCmd.ExecuteReader();
                // gibt es den Datensatz ?
                retVal = myReader.HasRows;
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: isApoIKExists():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }

            return retVal;
        }

        //-------------------------------------------------------
        // ApoIK/DatTyp in der DB?
        /// <summary>
        /// Testet, ob der Datensatz in der Tabelle schon vorhanden ist.
        /// </summary>
        /// <returns>true, wenn schon vorhanden.</returns>
        static public bool isApoIKDatTypExists(Int32 apoIK, byte datTyp)
        {
            SqlConnection mySqlConn = null;
            SqlDataReader myReader = null;
            bool retVal = false;

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();
                // Same check as isApoIKExists, but also restricted to one DatTyp.
                mySqlCmd.CommandText = "SELECT * FROM Stamm..ApothekenExtraDaten WHERE ApoIK = @ApoIK AND DatTyp = @DatTyp";
                mySqlCmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                mySqlCmd.Parameters.Add("@DatTyp", System.Data.SqlDbType.TinyInt);
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                mySqlCmd.Parameters["@DatTyp"].Value = datTyp;
                mySqlCmd.Prepare();
                myReader = mySqlCmd.ExecuteReader();
                // gibt es den Datensatz ?
                retVal = myReader.HasRows;
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: isApoIKDatTypExists():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }

            return retVal;
        }


        // Datensatz sperren
        /// <summary>
        /// Sperrt den Datensatz solange er für einen Wert bearbeitet wird.
        /// </summary>
        /// <returns>true, wenn Datensatz für andere Anwender gesperrt ist.</returns>
        static public bool isLockRecordContinue(Int32 apoIK, DateTime bearbeitetAm, int bearbeitetVon)
        {
            // Extends a lock without checking who holds it. It writes the caller's time plus one
            // minute into every row with this ApoIK, whatever their DatTyp.
            SqlConnection mySqlConn = null;
            SqlDateTime MyDate;
            SqlDataReader myReader = null;

            bool retVal = false;

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();

                // The stored time is one minute ahead of the caller's time. isLockRecordFirst
                // refuses other callers while their own time is at or before this stored value, so
                // the lock runs out about a minute after the last refresh.
                bearbeitetAm = bearbeitetAm.AddMinutes(1.0);

                // The WHERE clause uses ApoIK alone, so all DatTyp rows of the pharmacy get the
                // same lock values.
                mySqlCmd.CommandText = "UPDATE stamm..ApothekenExtraDaten SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon " +
                    "WHERE ApoIK =@ApoIK";
                mySqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                mySqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                mySqlCmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));

                MyDate = System.Data.SqlTypes.SqlDateTime.Null;
                // SqlDateTime cannot hold dates before its MinValue in 1753. Such times, for
                // example DateTime.MinValue plus one minute, are sent as NULL, and NULL counts as
                // unlocked in isLockRecordFirst.
                if (bearbeitetAm <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    mySqlCmd.Parameters["@BearbeitetAm"].Value = MyDate;
                }
                else
                {
                    mySqlCmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }
                mySqlCmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;

                // True when at least one row for ApoIK was updated. With no rows for the pharmacy
                // there is nothing to lock, and the user is warned.
                if (mySqlCmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "ApothekenExtraDaten",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: isLockRecordContinue():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }
            return retVal;
        }

        // Datensatz sperren
        /// <summary>
        /// Sperrt den Datensatz beim er für einen Wert bearbeitet wird.
        /// </summary>
        /// <returns>true, wenn Datensatz für andere Anwender gesperrt ist.</returns>
        static public bool isLockRecordFirst(Int32 apoIK, DateTime bearbeitetAm, int bearbeitetVon, ref DateTime bearbeitetAmVorLock, ref int bearbeitetVonVorLock)
        {
            string sqlUpdate = "";
            string sqlSelect = "";
            SqlConnection mySqlConn = null;
            SqlDateTime MyDate;
            SqlDataReader myReader = null;

            bool retVal = false;

            // Reads the current lock first and reports it to the caller through the two ref
            // parameters. This happens even when the lock is then refused.
            sqlSelect = "SELECT * FROM stamm..ApothekenExtraDaten WHERE ApoIK =@apoIK";
            // Example of the update condition: a caller at 10:02 sends @BearbeitetAm = 10:03.
            // DATEADD gives 10:02, so a stored 10:01 is older and is overwritten, while a stored
            // 10:02:30 is not.
            sqlUpdate = "UPDATE stamm..ApothekenExtraDaten SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon " +
                        "WHERE ApoIK = @apoIK AND (BearbeitetAm IS NULL OR BearbeitetAm < DATEADD(minute, -1, @BearbeitetAm))";

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();

                mySqlCmd.CommandText = sqlSelect;
                mySqlCmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;

                myReader = mySqlCmd.ExecuteReader();
                // Without ORDER BY, the values come from whichever row for this ApoIK the reader
                // returns first.
                if (myReader.Read())
                {
                    bearbeitetAmVorLock = Tools.getDateTimeField(myReader, "BearbeitetAm");
                    bearbeitetVonVorLock = Tools.getIntField(myReader, "BearbeitetVon");
                }
                else
                {
                    // When no row exists, the previous lock is reported as SqlDateTime.MinValue
                    // with user 0. The time check below then passes, but the update finds no row
                    // and the method returns false.
                    bearbeitetAmVorLock = System.Data.SqlTypes.SqlDateTime.MinValue.Value;
                    bearbeitetVonVorLock = 0;
                }
                if (myReader != null)
                {
                    myReader.Close();
                    myReader = null;
                }

                // Refuses while the stored time is at or after the caller's time. For example, a
                // lock stored as 10:01 blocks a caller at 10:00:30 and allows a caller at 10:02.
                // The method returns false but has already set the ref values.
                if (bearbeitetAmVorLock >= bearbeitetAm)
                {
                    System.Windows.Forms.MessageBox.Show("Datensatz ist im Zugriff. " + bearbeitetAmVorLock.ToString(), "ApothekenExtraDaten",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return retVal;
                }

                // As in isLockRecordContinue, the lock is written one minute ahead of the caller's
                // time.
                bearbeitetAm = bearbeitetAm.AddMinutes(1.0);

                mySqlCmd = new SqlCommand(sqlUpdate, mySqlConn);
                mySqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                mySqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                mySqlCmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));

                MyDate = System.Data.SqlTypes.SqlDateTime.Null;
                // Times below the SqlDateTime range are sent as NULL. The same rule is used in all
                // three lock methods.
                if (bearbeitetAm <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    mySqlCmd.Parameters["@BearbeitetAm"].Value = MyDate;
                }
                else
                {
                    mySqlCmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }
                mySqlCmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                // The update repeats the lock test in the database, so a lock written by another
                // user after the read above is not overwritten.

                if (mySqlCmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Datensatz konnte nicht gesperrt werden.", "ApothekenExtraDaten",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }

            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: isLockRecord():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }
            return retVal;
        }

        // Datensatz entsperren
        /// <summary>
        /// Entsperrt den Datensatz wenn der Wert nicht mehr bearbeitet wird.
        /// </summary>
        /// <returns>true, wenn Datensatz entsperrt wurde.</returns>
        static public bool isUnLockRecord(Int32 apoIK, DateTime bearbeitetAm, int bearbeitetVon)
        {
            string sqlUpdate = "";
            SqlConnection mySqlConn = null;
            SqlDateTime MyDate;
            SqlDataReader myReader = null;
            SqlCommand mySqlCmd = null;

            bool retVal = false;

            // Writes the given time and user without any condition besides ApoIK. This works for
            // any holder of the lock, and for every DatTyp row of the pharmacy.
            sqlUpdate = "UPDATE stamm..ApothekenExtraDaten SET BearbeitetAm = @BearbeitetAm, BearbeitetVon = @BearbeitetVon " +
                "WHERE ApoIK = @ApoIK";

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                mySqlConn.Open();

                mySqlCmd = new SqlCommand(sqlUpdate, mySqlConn);
                mySqlCmd.Parameters.Add(new SqlParameter("@BearbeitetAm", SqlDbType.DateTime));
                mySqlCmd.Parameters.Add(new SqlParameter("@BearbeitetVon", SqlDbType.Int));
                mySqlCmd.Parameters.Add(new SqlParameter("@ApoIK", SqlDbType.Int));

                MyDate = System.Data.SqlTypes.SqlDateTime.Null;
                // Passing a time at or below SqlDateTime.MinValue stores NULL. isLockRecordFirst
                // then treats every row as free.
                if (bearbeitetAm <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    mySqlCmd.Parameters["@BearbeitetAm"].Value = MyDate;
                }
                else
                {
                    mySqlCmd.Parameters["@BearbeitetAm"].Value = bearbeitetAm;
                }
                mySqlCmd.Parameters["@BearbeitetVon"].Value = bearbeitetVon;
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                // Fails with a warning only when the pharmacy has no rows at all.
                if (mySqlCmd.ExecuteNonQuery() > 0)
                {
                    retVal = true;
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Datensatz konnte nicht entsperrt werden.", "ApothekenExtraDaten",
                        System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Exception bei Methode: isUnLockRecord():"
                    + ApothekenExtraDaten.NL + ApothekenExtraDaten.NL + e.ToString());
                throw;
            }
            finally
            {
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }
            return retVal;
        }

        // Apotheke nach ApoIK ermitteln
        static public List<ApothekenExtraDaten> getApothekenExtraDatenForApoIK(Int32 apoIK)
        {
            SqlConnection mySqlConn = null;
            SqlCommand mySqlCmd = null;
            SqlDataReader myReader = null;

            try
            {
                mySqlConn = DBWork.getConnectionForCatalogSTAMM();
                mySqlCmd = mySqlConn.CreateCommand();
                mySqlConn.Open();

                // Returns all rows for the ApoIK, one object per DatTyp row. The list is empty
                // when there is no row, never null.
                mySqlCmd.CommandText = "SELECT * FROM Stamm..ApothekenExtraDaten WHERE ApoIK = @ApoIK";
                mySqlCmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                mySqlCmd.Parameters["@ApoIK"].Value = apoIK;
                mySqlCmd.Prepare();

                myReader = mySqlCmd.ExecuteReader();

                List<ApothekenExtraDaten> retList = new List<ApothekenExtraDaten>();
                // Each row is mapped by getApothekenExtraDatenFromSdr, so the column names there
                // apply here too.
                while (myReader.Read())
                {
                    retList.Add(getApothekenExtraDatenFromSdr(myReader));
                }

                // Returning inside try still runs the finally block, so the reader and the
                // connection are closed after the list has been built.
                return retList;
            }
            catch (Exception e)
            {
                Log.getInstance().error("ApothekenExtraDaten", "Fehler beim Ermitteln der ApothekenExtraDaten" +
                    " anhand des ApoIK", e);
                throw;
            }
            finally
            {
                if (myReader != null) { myReader.Close(); }
                if (mySqlConn != null) { mySqlConn.Close(); mySqlConn.Dispose(); }
            }
        }
    }
}
