/*
 * Stores, reads and maintains a customer's care-insurance numbers in table PflVersichertenNr of
 * the STAMM catalog database. Each row is identified by KundenNr, PflVersNr and PflKassenIK and
 * carries a start date, an end date and a current flag. Instances are read-only holders of one
 * row: instance methods write that row, and static methods delete rows, look them up and test
 * whether they exist. Every database method opens its own connection through
 * DBWork.getConnectionForCatalogSTAMM, logs and rethrows any exception, and closes the connection
 * in finally. After deletes, and by default after inserts and updates, setAktuellePflVersNr
 * recomputes which of the customer's rows is marked current.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Klasse für PflegeKassenVerisicherten Nr.
    /// </summary>
    public class PflVersichertenNr
    {
        /// <summary>
        /// Table and column names are concatenated directly into the SQL text, and only the values
        /// travel as parameters, so these strings must match the real schema exactly.
        /// </summary>
        private static string TableVersNr = "PflVersichertenNr";
        private static string FieldVersNr = "PflVersNr";
        private static string FieldKassenIK = "PflKassenIK";
        private static string FieldDatum_Ab = "PflDatum_Ab";
        private static string FieldDatum_Bis = "PflDatum_Bis";
        private static string FieldIsAktuell = "PflIsAktuell";
        /// <summary>
        /// Used only to break up the longer SQL statements into lines; SQL Server treats the
        /// newline as ordinary whitespace.
        /// </summary>
        private const string NL = "\n";

        // 170504 für Methode doUpdatePflVersichertenNr()
        public const int MODE_INSERT = 1;
        /// <summary>
        /// Both constants are passed as byte to doInsertUpdatePflVersichertenNr, which works
        /// because the values fit. The shown callers pass only these two values; any other value
        /// would leave the command text empty.
        /// </summary>
        public const int MODE_UPDATE = 2;

        // 211008 Kassen IKNr in die nicht eine PflVersNr automatisch generiert wird
        private static Dictionary<int, int> kassenPG_einzelnDIC = new Dictionary<int, int>();
        /// <summary>
        /// Liste an KassenIKs bei denen keine PflVersNr automatisch generiert wird sondern einzeln erfasst werden muss.
        /// </summary>
        public static Dictionary<int, int> KassenPG_einzelnDIC
        {
            // Delegates to getKassenPG_einzelnDIC, so the first access through either the property
            // or the method fills the dictionary.
            get { return getKassenPG_einzelnDIC(); }
        }


        /// <summary>
        /// Set only in the constructor and exposed only through getters, so an instance never
        /// changes after it is built; to change a row, create a new instance and call the update
        /// method.
        /// </summary>
        private int kundenNr;
        private string pflVersNr;
        private int pflKassenIK;
        private DateTime pflDatum_Ab;
        private DateTime pflDatum_Bis;
        private bool pflIsAktuell;

        // Konstruktor für PflVersichertenNr ohne Custom Felder
        public PflVersichertenNr(int kundenNr, string pflVersNr, int pflKassenIK, DateTime pflDatum_Ab, DateTime pflDatum_Bis, bool pflIsAktuell)
        {
            // Parameter
            this.kundenNr = kundenNr;
            this.pflVersNr = pflVersNr;
            this.pflKassenIK = pflKassenIK;
            this.pflDatum_Ab = pflDatum_Ab;
            this.pflDatum_Bis = pflDatum_Bis;
            this.pflIsAktuell = pflIsAktuell;
        }

        #region Parameter Properties
        public int KundenNr
        {
            get { return this.kundenNr; }
        }
        public string PflVersNr
        {
            get { return this.pflVersNr; }
        }
        public int PflKassenIK
        {
            get { return this.pflKassenIK; }
        }
        public DateTime PflDatum_Ab
        {
            get { return this.pflDatum_Ab; }
        }
        public DateTime PflDatum_Bis
        {
            get { return this.pflDatum_Bis; }
        } 
        public bool PflIsAktuell
        {
            get { return this.pflIsAktuell; }
        }

        #endregion

        // 211008 Kassen IKNr in die nicht eine PflVersNr automatisch generiert wird
        /// <summary>
        /// Liste an KassenIKs bei denen keine PflVersNr automatisch generiert wird sondern einzeln erfasst werden muss.
        /// </summary>
        public static Dictionary<int, int> getKassenPG_einzelnDIC()
        {
            // Lazy initialisation: the IKs are added only while the dictionary is empty, so the
            // first call fills it and later calls return the same instance. Each key is stored
            // with itself as the value, so the dictionary effectively serves as a set for
            // ContainsKey lookups.
            if (kassenPG_einzelnDIC.Count == 0)
            {
                kassenPG_einzelnDIC.Add(100395611 ,100395611); // BKK VBU
                kassenPG_einzelnDIC.Add(180696012 ,180696012); // KNAPPSCHAFFT
                kassenPG_einzelnDIC.Add(189519005 ,189519005); // Gemeinsame Einrichtung BG des Energie- und Wasserversorgung sowie ASt im Einzugsbereich der EWE-AG-Nieders.
                kassenPG_einzelnDIC.Add(185998018 ,185998018); // Knappschaft-Bahn-See
                kassenPG_einzelnDIC.Add(187299005 ,187299005); // VDR
                kassenPG_einzelnDIC.Add(181570104 ,181570104); // IKK Direkt
                kassenPG_einzelnDIC.Add(108310400 ,108310400); // BPS
                kassenPG_einzelnDIC.Add(181097008 ,181097008); // IKK SÜDWEST
                kassenPG_einzelnDIC.Add(189920558 ,189920558); // Immelborn
                kassenPG_einzelnDIC.Add(189938331 ,189938331); // Biostoff
                kassenPG_einzelnDIC.Add(880000070 ,880000070); // Livalia
                kassenPG_einzelnDIC.Add(189938503 ,189938503); // Barmeniadl
            }
            return kassenPG_einzelnDIC;
        }

        // Delete Methoden
        // -------------------------------------------------------------
        public static bool doDeleteAllPflVersNr(int kundenNr)
        {
            // The method either returns true after the statement has run, even if it deleted no
            // rows, or it throws. The false value is never returned, because the catch block
            // rethrows.
            bool result = false;

            SqlConnection db_conn = null;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();

                // T-SQL allows DELETE without FROM. This removes every row of the customer, and it
                // does not recompute the current flag afterwards because no rows of that customer
                // remain.
                cmd.CommandText = "DELETE " + TableVersNr + " WHERE KundenNr =  @kundenNr";
                cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@kundenNr"].Value = kundenNr;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: doDeleteAllPflVersNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        public static Boolean doDeletePflVersichertenNr(int kundenNr, string pflVersNr, int pflKassenIK)
        {
            // Deletes exactly the rows matching the full key and then reassigns the current flag
            // among the customer's remaining rows.
            bool result = false;

            SqlConnection db_conn = null;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();

                cmd.CommandText = "DELETE " + TableVersNr + " WHERE KundenNr = @kundenNr And " +
                            FieldVersNr + " = @PflVersNr And " + FieldKassenIK + " = @PflKassenIK";
                cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters.Add("@PflKassenIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                cmd.Parameters["@PflVersNr"].Value = pflVersNr;
                cmd.Parameters["@PflKassenIK"].Value = pflKassenIK;
                // True only if at least one row was removed. setAktuellePflVersNr runs either way,
                // using its own separate connections while this one is still open. If the customer
                // has no rows left, it does nothing.
                result = (cmd.ExecuteNonQuery() > 0);



                // letzte PflVersNr als aktuell setzen (isAktuell == 1)
                setAktuellePflVersNr(kundenNr);
            }
            catch (Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: doDeleteVersichertenNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        public static bool doDeleteAllPflVersichertenNr()
        {
            // Empties the whole table for all customers. It returns true if at least one row was
            // deleted and false if the table was already empty.
            bool result = false;

            SqlConnection db_conn = null;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();

                cmd.CommandText = "DELETE " + TableVersNr;
                result = (cmd.ExecuteNonQuery() > 0);
            }
            catch (Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: doDeleteAllPflVersichertenNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        // Select Methoden
        // ---------------------------------------------------------------
        public static PflVersichertenNr getAktuellePflVersNr(int kundenNr)
        {
            // Returns the customer's row with the latest PflDatum_Ab, or null if the customer has
            // none. The stored PflIsAktuell flag plays no part in the choice, which is what lets
            // setAktuellePflVersNr derive the flag from this result.
            SqlConnection db_conn = null;
            SqlDataReader reader = null;

            PflVersichertenNr versNr = null;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();
                // With DESC ordering, the newest start date comes first. In SQL Server a NULL
                // start date sorts last, and rows with equal start dates come back in no defined
                // order.
                cmd.CommandText = "SELECT * FROM " + TableVersNr + " WHERE KundenNr = @kundenNr ORDER BY " + FieldDatum_Ab + " DESC";
                cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters["@kundenNr"].Value = kundenNr;

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    int fKundenNr = 0;
                    string fPflVersNr = "";
                    int fPflKassenIK = 0;
                    DateTime fPflDatum_Ab = DateTime.MinValue;
                    DateTime fPflDatum_Bis = DateTime.MinValue;
                    bool fPflIsAktuell = false;
                    // Only the first row is read, because of the break below. For example, with
                    // two rows whose start dates differ, the one with the later start date is
                    // returned.
                    while (reader.Read())
                    {
                        fKundenNr = Tools.getIntField(reader, "KundenNr");
                        fPflVersNr = Tools.getStringField(reader, FieldVersNr);
                        fPflKassenIK = Tools.getIntField(reader, FieldKassenIK);
                        fPflDatum_Ab = Tools.getDateTimeField(reader, FieldDatum_Ab);
                        fPflDatum_Bis = Tools.getDateTimeField(reader, FieldDatum_Bis);
                        fPflIsAktuell = Tools.getBooleanField(reader, FieldIsAktuell);

                        break;
                    }
                    // Built only when rows exist, so a customer without rows yields null rather
                    // than an object holding default values.
                    versNr = new PflVersichertenNr(fKundenNr, fPflVersNr, fPflKassenIK, fPflDatum_Ab, fPflDatum_Bis, fPflIsAktuell);
                }
            }
            catch (Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: getAktuellePflVersNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (reader != null)
                {
                    // The reader is closed before the connection, so the connection is no longer
                    // in use when it is closed.
                    reader.Close();
                }
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return versNr;
        }

        /// <summary>
        /// Setzt die aktuelle Pflegekassen Versicherten Nr eines Kunden
        /// </summary>
        /// <param name="kundenNr"></param>
        /// <returns></returns>
        public static bool setAktuellePflVersNr(int kundenNr)
        {
            // Marks exactly the customer's latest row, as chosen by getAktuellePflVersNr, as
            // current and every other row of the customer as not current. It returns false only
            // when the customer has no rows at all.
            SqlConnection db_conn = null;

            bool result = false;

            // This lookup uses its own connection and must run first, because the UPDATE below
            // needs that row's PflVersNr and PflKassenIK as parameters.
            PflVersichertenNr versNr = getAktuellePflVersNr(kundenNr);

            if (versNr == null)
            {
                return result;
            }


            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();


                // bei gesetztem aktuell Flag auch gleich UpdateDate auf MaxDate setzen
                cmd.CommandText = 
                    "UPDATE " + NL
                    + TableVersNr + NL + "SET " + NL
                    + FieldIsAktuell + " = " + NL
                    + "CASE WHEN " + FieldVersNr + "   = @PflVersNr And " + NL
                    + FieldKassenIK + "   = @PflKassenIK" + NL
                    + "THEN 1 ELSE 0 END" + NL
                    + " , PflDatum_Bis =" + NL
                    + "CASE WHEN " + FieldVersNr + "   = @PflVersNr And " + NL
                    + FieldKassenIK + "   = @PflKassenIK" + NL
                    + "THEN @MaxDate ELSE PflDatum_Bis END" + NL
                    + "WHERE" + NL
                    + "   KundenNr = @KundenNr";

                // The single UPDATE covers every row of the customer. Rows that match the latest
                // number and IK get flag 1 and an end date of SqlDateTime.MaxValue. All other rows
                // get flag 0 and keep their existing end date. For example, with row A having an
                // earlier start and row B a later start, B becomes 1 with an open end and A
                // becomes 0. If the same number and IK appear twice for one customer, both rows
                // become current.
                cmd.Parameters.Add("@KundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters.Add("@PflKassenIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@MaxDate", System.Data.SqlDbType.DateTime);
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Parameters["@PflVersNr"].Value = versNr.PflVersNr;
                cmd.Parameters["@PflKassenIK"].Value = versNr.PflKassenIK;
                // SqlDateTime.MaxValue is the upper bound of the SQL datetime type and serves as
                // an open end date for the current row.
                cmd.Parameters["@MaxDate"].Value = SqlDateTime.MaxValue;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
                result = true;
            }
            catch (Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: setAktuellePflVersNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        // Insert Methoden
        // --------------------------------------------------------------
        public bool doInsertPflVersichertenNr()
        {
            // The overloads without an argument always recompute the current flag after a
            // successful write.
            return doInsertUpdatePflVersichertenNr(MODE_INSERT, true);
        }

        public bool doInsertPflVersichertenNr(bool isSetAktuellePflVersNr)
        {
            return doInsertUpdatePflVersichertenNr(MODE_INSERT, isSetAktuellePflVersNr);
        }

        // Update Methoden
        // ---------------------------------------------------------------
        public bool doUpdatePflVersichertenNr()
        {
            return doInsertUpdatePflVersichertenNr(MODE_UPDATE, true);
        }

        public bool doUpdatePflVersichertenNr(bool isSetAktuellePflVersNr)
        {
            return doInsertUpdatePflVersichertenNr(MODE_UPDATE, isSetAktuellePflVersNr);
        }

        // 170504: Methode so erweitert das auch ein Update abgewickelt wird
        // Insert / Update Methoden
        // ---------------------------------------------------------------
        /// <summary>
        /// Einfügen / Aktualisieren der PflVersichertenNr
        /// </summary>
        /// <param name="insertUpdate">
        /// MODE_INSERT = 1;
        /// MODE_UPDATE = 2;
        /// </param>
        /// <param name="isSetAktuellePflVersNr"></param>
        private bool doInsertUpdatePflVersichertenNr(byte insertUpdate, bool isSetAktuellePflVersNr)
        {
            // Builds either an INSERT or an UPDATE from the mode, fills the same six parameters
            // for both, and runs it. On success it optionally recomputes the current flag. If no
            // row is affected, it warns the user through a dialog.
            string sqlCommand = "";

            SqlConnection db_conn = null;
            SqlDateTime nullDate;

            bool result = false;

            // 170504 Insert oder Update ?
            switch (insertUpdate)
            {
                // The INSERT writes all six columns from this instance's fields.
                case MODE_INSERT:
                    sqlCommand = "INSERT INTO " + TableVersNr + " (KundenNr, " + FieldVersNr + ", " + FieldKassenIK + ", " + 
                        FieldDatum_Ab + ", " + FieldDatum_Bis + ", " + FieldIsAktuell + ") " +
                        "Values (@KundenNr, @PflVersNr, @PflKassenIK, @PflDatum_Ab, @PflDatum_Bis, @PflIsAktuell)";
                    break;
                // The WHERE clause uses the same three key values that the SET clause writes, so
                // the key never changes. In effect only the dates and the flag of an existing row
                // with the same KundenNr, PflVersNr and PflKassenIK are rewritten. If no row
                // matches, zero rows are affected and the warning dialog appears.
                case MODE_UPDATE:
                    sqlCommand = "UPDATE " + TableVersNr + " SET KundenNr = @KundenNr, " + FieldVersNr + " = @PflVersNr, " + FieldKassenIK + " = @PflKassenIK, " + 
                        FieldDatum_Ab + " = @PflDatum_Ab, " + FieldDatum_Bis + " = @PflDatum_Bis, " + FieldIsAktuell + " = @PflIsAktuell" + 
                        " WHERE KundenNr = @KundenNr And " + FieldVersNr + " = @PflVersNr And " + FieldKassenIK + " = @PflKassenIK";
                    break;
                        
            }


            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();

                cmd.CommandText = sqlCommand;

                // Adds all six named parameters; both statement variants refer to every one of
                // them.
                getSqlCommandParameter(ref cmd);

                nullDate = System.Data.SqlTypes.SqlDateTime.Null;

                cmd.Parameters["@KundenNr"].Value = this.KundenNr;

                cmd.Parameters["@PflVersNr"].Value = this.PflVersNr;

                cmd.Parameters["@PflKassenIK"].Value = this.PflKassenIK;

                // Start dates at or below the lowest value SQL datetime accepts, such as
                // DateTime.MinValue, are stored as NULL instead, because the DateTime parameter
                // cannot hold them.
                if (this.PflDatum_Ab <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@PflDatum_Ab"].Value = nullDate;
                }
                else
                {
                    cmd.Parameters["@PflDatum_Ab"].Value = this.PflDatum_Ab;
                }

                // Same rule for the end date; an unset end date becomes NULL in the table.
                if (this.PflDatum_Bis <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@PflDatum_Bis"].Value = nullDate;
                }
                else
                {
                    cmd.Parameters["@PflDatum_Bis"].Value = this.PflDatum_Bis;
                }

                // Written as given. When isSetAktuellePflVersNr is true, setAktuellePflVersNr
                // overwrites it straight afterwards, so the new row ends up current only if it has
                // the customer's latest start date.
                cmd.Parameters["@PflIsAktuell"].Value = this.PflIsAktuell;

                // The recomputation runs only after a write that affected a row, so a failed
                // insert or update leaves the existing flags untouched.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    if (isSetAktuellePflVersNr == true)
                    {
                        // wenn nun die aktuell ist... setze wenn andere dieses Kunden auf inaktiv.
                        setAktuellePflVersNr(this.kundenNr);
                    }
                    result = true;
                }
                else
                {
                    // A write that affected no row does not raise an exception: the user sees a
                    // Windows Forms warning and the method returns false.
                    System.Windows.Forms.MessageBox.Show("Datensatz wurde nicht gespeichert.", TableVersNr, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (System.Exception oEx)
            {
                // Logs with the instance itself as the source, whereas the static methods pass a
                // fixed text.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdatePflVersichertenNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            // Meant to be called once on a fresh command, because each call adds all six
            // parameters again. ref is not needed for adding parameters, since the command object
            // itself is modified.
            sqlCmd.Parameters.Add(new SqlParameter("@KundenNr", System.Data.SqlDbType.Int));
            // NVarChar with size 12: for variable-length types, Size limits how much data is sent,
            // so a longer number reaches the server shortened to 12 characters.
            sqlCmd.Parameters.Add(new SqlParameter("@PflVersNr", System.Data.SqlDbType.NVarChar, 12));
            sqlCmd.Parameters.Add(new SqlParameter("@PflKassenIK", System.Data.SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@PflDatum_Ab", System.Data.SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@PflDatum_Bis", System.Data.SqlDbType.DateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@PflIsAktuell", System.Data.SqlDbType.Bit));
        }

        /// <summary>
        /// Suche nach einer PflegeeKassenVersichertenNr anhand einer übergebenen Kundennummer 
        /// </summary>
        /// <param name="kundenNr"></param>
        /// <param name="pflVersNr"></param>
        /// <returns></returns>
        public static PflVersichertenNr getPflVersichertenNrForNr(int kundenNr, string pflVersNr)
        {
            // Looks up a row by customer and number regardless of KassenIK and returns null if
            // none matches.
            SqlConnection db_conn = null;
            SqlDataReader reader = null;

            PflVersichertenNr versNr = null;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();
                // No ORDER BY is used. If the customer has the same number with several IKs, the
                // loop reads all matching rows and keeps the values of whichever row came last.
                cmd.CommandText = "SELECT * FROM " + TableVersNr + " WHERE KundenNr = @kundenNr And " + FieldVersNr + " = @PflVersNr";
                cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                cmd.Parameters["@PflVersNr"].Value = pflVersNr;

                reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    int fKundenNr = 0;
                    string fPflVersNr = "";
                    int fPflKassenIK = 0;
                    DateTime fPflDatum_Ab = DateTime.MinValue;
                    DateTime fPflDatum_Bis = DateTime.MinValue;
                    bool fPflIsAktuell = false;
                    while (reader.Read())
                    {
                        fKundenNr = Tools.getIntField(reader, "KundenNr");
                        fPflVersNr = Tools.getStringField(reader, FieldVersNr);
                        fPflKassenIK = Tools.getIntField(reader, FieldKassenIK);
                        fPflDatum_Ab = Tools.getDateTimeField(reader, FieldDatum_Ab);
                        fPflDatum_Bis = Tools.getDateTimeField(reader, FieldDatum_Bis);
                        fPflIsAktuell = Tools.getBooleanField(reader, FieldIsAktuell);
                    }
                    // Built from the last row read; the local defaults are used only if HasRows
                    // was true but no row could be read.
                    versNr = new PflVersichertenNr(fKundenNr, fPflVersNr, fPflKassenIK, fPflDatum_Ab, fPflDatum_Bis, fPflIsAktuell);
                }
            }
            catch (System.Exception oEx)
            {
                // Logged under the source name "Kunden" rather than the class name.
                Log.getInstance().error("Kunden", "Exception bei Methode: getPflVersichertenNrForNr():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (reader != null)
                {
                    reader.Close();
                }
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return versNr;
        }


        /// <summary>
        /// Suche nach einer PflegeeKassenVersichertenNr anhand einer übergebenen Kundennummer und PflegeKassenNr und KassenIKNr
        /// </summary>
        /// <param name="kundenNr"></param>
        /// <param name="pflVersNr"></param>
        /// <returns></returns>
        public static PflVersichertenNr getPflVersichertenNrForKundenNrPflVersNrPflKassenIK(int kundenNr, string pflVersNr, int pflKassenIK)
        {
            // Looks up by the full three-part key, so at most the rows sharing that exact key are
            // read, and the last one is kept.
            SqlConnection db_conn = null;
            SqlDataReader reader = null;

            PflVersichertenNr versNr = null;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();
                // Filtering on all three key columns matches the WHERE clause of the update and
                // delete methods, so this can check beforehand whether those statements will find
                // a row.
                cmd.CommandText = "SELECT * FROM " + TableVersNr + " WHERE KundenNr = @kundenNr And " + FieldVersNr + " = @PflVersNr And " + FieldKassenIK + " = @PflKassenIK";
                cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters.Add("@PflKassenIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                cmd.Parameters["@PflVersNr"].Value = pflVersNr;
                cmd.Parameters["@PflKassenIK"].Value = pflKassenIK;

                reader = cmd.ExecuteReader();

                if (reader.HasRows)
                {
                    int fKundenNr = 0;
                    string fPflVersNr = "";
                    int fPflKassenIK = 0;
                    DateTime fPflDatum_Ab = DateTime.MinValue;
                    DateTime fPflDatum_Bis = DateTime.MinValue;
                    bool fPflIsAktuell = false;
                    while (reader.Read())
                    {
                        fKundenNr = Tools.getIntField(reader, "KundenNr");
                        fPflVersNr = Tools.getStringField(reader, FieldVersNr);
                        fPflKassenIK = Tools.getIntField(reader, FieldKassenIK);
                        fPflDatum_Ab = Tools.getDateTimeField(reader, FieldDatum_Ab);
                        fPflDatum_Bis = Tools.getDateTimeField(reader, FieldDatum_Bis);
                        fPflIsAktuell = Tools.getBooleanField(reader, FieldIsAktuell);
                    }
                    versNr = new PflVersichertenNr(fKundenNr, fPflVersNr, fPflKassenIK, fPflDatum_Ab, fPflDatum_Bis, fPflIsAktuell);
                }
            }
            catch (System.Exception oEx)
            {
                Log.getInstance().error("Kunden", "Exception bei Methode: getPflVersichertenNrForKundenNrPflVersNrPflKassenIK():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (reader != null)
                {
                    reader.Close();
                }
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return versNr;
        }


        /// <summary>
        /// Testet ob eine Pflege KassenVersicherungsnummer in der DB PflegeKasse vorhanden ist
        /// </summary>
        /// <param name="pflVersNr">Zu suchende VersNr</param>
        /// <param name="kundenNr">Ausgabe Kundennr zu dem die VersNr gehört</param>
        /// <returns></returns>
        public static bool isPflVersNrExists(string pflVersNr, ref int kundenNr)
        {
            // Searches for the number across all customers. It returns whether any row has it and,
            // if so, writes that row's customer into kundenNr.
            SqlConnection db_conn = null;
            SqlDataReader reader = null;
            bool result = false;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();
                // Without ORDER BY, if several customers hold the same number, the customer
                // reported is the one in whichever row the server returns first.
                cmd.CommandText = "SELECT * FROM " + TableVersNr + " WHERE " + FieldVersNr + " = @PflVersNr";
                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters["@PflVersNr"].Value = pflVersNr;

                cmd.Prepare();
                reader = cmd.ExecuteReader();


                result = reader.HasRows;
                if (result == true)
                {
                    // kundenNr is assigned only when a row is found; otherwise the caller's value
                    // stays as it was passed in, because it is a ref parameter.
                    if (reader.Read())
                    {
                        kundenNr = Tools.getIntField(reader, "KundenNr");
                    }
                }
            }
            catch (System.Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: isPflVersNrExists():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (reader != null)
                {
                    reader.Close();
                }
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Testet ob die Pflegekasse Versicherungsnummer und PflegeKassenIK in der DB vorhanden
        /// ist
        /// </summary>
        /// <param name="pflVersNr">zu suchende Pflegekassen Versicherungsnummer</param>
        /// <param name="pflkassenIK">Die IK der Zugehörigen Pflegekasse der Versicherungsnummer</param>
        /// <param name="kundenNr"></param>
        /// <returns></returns>
        public static bool isPflVersNrKassenIKExists(string pflVersNr, int pflkassenIK, ref int kundenNr)
        {
            // Like isPflVersNrExists, but a match also requires the same KassenIK, so the same
            // number under a different fund does not count.
            SqlConnection db_conn = null;
            SqlDataReader reader = null;
            bool result = false;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();
                // The NL breaks are only for readability; the query is a plain SELECT with two
                // equality conditions.
                cmd.CommandText = "SELECT * FROM " + TableVersNr +
                        NL + " WHERE" +
                        NL + FieldVersNr + " = @PflVersNr And" +
                        NL + FieldKassenIK + " = @PflKassenIK";

                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters.Add("@PflKassenIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@PflVersNr"].Value = pflVersNr;
                cmd.Parameters["@PflKassenIK"].Value = pflkassenIK;

                cmd.Prepare();
                reader = cmd.ExecuteReader();


                result = reader.HasRows;
                if (result == true)
                {
                    if (reader.Read())
                    {
                        // As in isPflVersNrExists, kundenNr comes from the first returned row and
                        // is left unchanged when no row matches.
                        kundenNr = Tools.getIntField(reader, "KundenNr");
                    }
                }
            }
            catch (System.Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: isVersNrKassenIKExists():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (reader != null)
                {
                    reader.Close();
                }
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Überprüft ob die Kombnination aus KundenNr und PflegeKassenVersichertennr in der DB Existert
        /// </summary>
        /// <param name="pflVersNr"></param>
        /// <param name="kundenNr"></param>
        /// <returns></returns>
        public static bool isPflVersNrKundenNrExists(string pflVersNr, int kundenNr)
        {
            // Checks only whether the customer has this number, under any KassenIK.
            SqlConnection db_conn = null;
            SqlDataReader reader = null;
            bool result = false;

            try
            {
                db_conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = db_conn.CreateCommand();

                db_conn.Open();
                cmd.CommandText = "SELECT * FROM " + TableVersNr + " WHERE KundenNr=@kundenNr AND " + FieldVersNr + " = @PflVersNr";
                cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@PflVersNr", System.Data.SqlDbType.NVarChar, 12);
                cmd.Parameters["@kundenNr"].Value = kundenNr;
                cmd.Parameters["@PflVersNr"].Value = pflVersNr;

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                // Only the existence of rows is needed, so no row is read and no object is built.
                result = reader.HasRows;
            }
            catch (System.Exception oEx)
            {
                Log.getInstance().error("PflVersichertenNr", "Exception bei Methode: isPflVersNrKundenNrExists():\n\n" + oEx.ToString());
                throw;
            }
            finally
            {
                // ADO-Objekte räumen auf.
                if (reader != null)
                {
                    reader.Close();
                }
                if (db_conn != null)
                {
                    db_conn.Close();
                    db_conn.Dispose();
                }
            }
            return result;
        }
    }
}
