/*
 * Maps rows of the PFLHIMI..HIMIArtikel table to immutable HIMIArtikel objects and back, and
 * offers static lookups, an existence check and a delete by article number. Objects are loaded
 * through getHIMIArtikelForArtikelNr or getHIMIArtikelAsObject, which build instances column by
 * column from a SqlDataReader. They are saved through DoInsertArtikel or DoUpdateArtikel, which
 * both run one private routine: it picks the SQL by mode and fills the parameter set declared in
 * getSqlCommandParameter. Every database method opens its own DBWork connection, logs any
 * exception before rethrowing it, and closes the connection in a finally block. A further helper
 * reads the customer groups from Stamm..KundenGrp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Forms;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Instances cannot be changed after construction: the constructor sets every field once and
    /// the properties have getters only. To change a stored article, build a new instance with the
    /// new values and call DoUpdateArtikel on it.
    /// </summary>
    public class HIMIArtikel
    {

        #region Datenbankfunktionen

        /// <summary>
        /// Selects the statement that doInsertUpdateArtikel builds. Only these two values are
        /// passed in, by DoInsertArtikel and DoUpdateArtikel.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;

        #endregion

        #region Datenelemente
        /// <summary>
        /// Key of the table. It is sent as NVarChar(18) by every command in this class.
        /// </summary>
        private String artikelNr;
        private String kurzBez;
        private String langText;
        /// <summary>
        /// Two parallel blocks follow, prefixed Vor and Apo. Each holds a date, a net and a gross
        /// price, a price unit and a quantity unit, and each field maps to the table column of the
        /// same name.
        /// </summary>
        private DateTime vorAktDatum;
        private double vorPreisNetto;
        private double vorPreisBrutto;
        private int vorPreiseinheit;
        private String vorMengeneinheit;
        /// <summary>
        /// Like vorAktDatum, a value at or before SqlDateTime.MinValue is written as NULL rather
        /// than as a date.
        /// </summary>
        private DateTime apoAktDatum;
        private double apoPreisNetto;
        private double apoPreisBrutto;
        private int apoPreiseinheit;
        private String apoMengeneinheit;
        /// <summary>
        /// Stored in a bit column.
        /// </summary>
        private Boolean isPG51;
        #endregion

        /// <summary>
        /// The two reader-based factories pass the columns in exactly this parameter order. Because
        /// many neighbouring parameters share a type (three doubles, several strings), swapping two
        /// arguments compiles without error and silently stores the values in the wrong fields.
        /// </summary>
        public HIMIArtikel(String artikelNr, String kurzBez, String langText,
                            DateTime vorAktDatum, double vorPreisNetto, double vorPreisBrutto, int vorPreiseinheit, String vorMengeneinheit,
                            DateTime apoAktDatum, double apoPreisNetto, double apoPreisBrutto, int apoPreiseinheit, String apoMengeneinheit,
                            Boolean isPG51)
        {
            this.artikelNr = artikelNr;
            this.kurzBez = kurzBez;
            this.langText = langText;
            this.vorAktDatum = vorAktDatum;
            this.vorPreisNetto = vorPreisNetto;
            this.vorPreisBrutto = vorPreisBrutto;
            this.vorPreiseinheit = vorPreiseinheit;
            this.vorMengeneinheit = vorMengeneinheit;
            this.apoAktDatum = apoAktDatum;
            this.apoPreisNetto = apoPreisNetto;
            this.apoPreisBrutto = apoPreisBrutto;
            this.apoPreiseinheit = apoPreiseinheit;
            this.apoMengeneinheit = apoMengeneinheit;
            this.isPG51 = isPG51;
        }

        #region Properties
        public String ArtikelNr
        {
            get { return artikelNr; }
        }

        public String KurzBez
        {
            get { return kurzBez; }
        }

        public String LangText
        {
            get { return langText; }
        }

        public DateTime VorAktDatum
        {
            get { return vorAktDatum; }
        }

        public double VorPreisNetto
        {
            get { return vorPreisNetto; }
        }

        public double VorPreisBrutto
        {
            get { return vorPreisBrutto; }
        }

        public int VorPreiseinheit
        {
            get { return vorPreiseinheit; }
        }

        public String VorMengeneinheit
        {
            get { return vorMengeneinheit; }
        }

        public DateTime ApoAktDatum
        {
            get { return apoAktDatum; }
        }

        public double ApoPreisNetto
        {
            get { return apoPreisNetto; }
        }

        public double ApoPreisBrutto
        {
            get { return apoPreisBrutto; }
        }

        public int ApoPreiseinheit
        {
            get { return apoPreiseinheit; }
        }

        public String ApoMengeneinheit
        {
            get { return apoMengeneinheit; }
        }

        public Boolean IsPG51
        {
            get { return isPG51; }
        }
        #endregion


        /////<param name="artikelNr">ArtikelNr der gelöscht werden soll</param>
        public static bool doDeleteArtikel(String artikelNr)
        {

            // Removes every row carrying this article number. The result is true when at least one
            // row was deleted and false when none matched. An exception is logged and rethrown, so
            // false never means failure.
            SqlConnection conn = null;
            bool retVal = false;

            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = conn.CreateCommand();

                conn.Open();

                // The catalog-qualified name addresses the table whatever default database the
                // connection uses. DELETE without FROM is valid T-SQL.
                cmd.CommandText = "DELETE PFLHIMI..HIMIArtikel WHERE ArtikelNr = @ArtikelNr";
                // SqlCommand.Prepare requires an explicit size for variable-length parameters.
                // Without the 18 the Prepare call below would throw.
                cmd.Parameters.Add("@ArtikelNr", System.Data.SqlDbType.NVarChar, 18);
                cmd.Parameters["@ArtikelNr"].Value = artikelNr;
                cmd.Prepare();

                // ExecuteNonQuery returns the number of deleted rows, so 0 means no row had this
                // number.
                retVal = (cmd.ExecuteNonQuery() > 0);
            }
            catch (Exception e)
            {
                Log.getInstance().error("HIMIArtikel", "Exception bei Methode: doDeleteArtikel():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // Runs on success and on a rethrown exception alike, so the connection is released
                // in both cases.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return retVal;
        }

        public Boolean DoInsertArtikel()
        {
            // Returns true when the row was written. When no row was affected, the user sees a
            // warning dialog and the result is false.
            return doInsertUpdateArtikel(MODE_INSERT);
        }

        public Boolean DoUpdateArtikel()
        {
            // The row is matched by this object's own artikelNr. If no such row exists, zero rows
            // are affected, which leads to the warning dialog and false.
            return doInsertUpdateArtikel(MODE_UPDATE);
        }


        ///<param name="insertUpdate">MODE_INSERT oder MODE_UPDATE</param>
        private Boolean doInsertUpdateArtikel(byte insertUpdate)
        {

            // Shared body of insert and update. It builds the SQL for the mode, opens a
            // connection, declares all fourteen parameters, fills them from the fields, and
            // executes once.
            String sql = "";
            SqlConnection conn = null;
            SqlDateTime sqlDateTimeNull;

            Boolean isOK = false;

            // Any other mode would leave sql empty, and the command would then fail when executed.
            switch (insertUpdate)
            {
                case MODE_INSERT:
                    {
                        sql = "INSERT INTO PFLHIMI..HIMIArtikel " +
                              "(ArtikelNr,KurzBez,LangText,VorAktDatum,VorPreisNetto,VorPreisBrutto,VorPreiseinheit,VorMengeneinheit,ApoAktDatum,ApoPreisNetto,ApoPreisBrutto,ApoPreiseinheit,ApoMengeneinheit,IsPG51) " +
                              "VALUES (@ArtikelNr,@KurzBez,@LangText,@VorAktDatum,@VorPreisNetto,@VorPreisBrutto,@VorPreiseinheit,@VorMengeneinheit,@ApoAktDatum,@ApoPreisNetto,@ApoPreisBrutto,@ApoPreiseinheit,@ApoMengeneinheit,@IsPG51)";
                        break;
                    }
                case MODE_UPDATE:
                    {
                        // ArtikelNr appears in both SET and WHERE with the same parameter, so an
                        // update can never change an article's number. Changing the number needs a
                        // delete and an insert.
                        sql = "UPDATE PFLHIMI..HIMIArtikel SET " +
                              "ArtikelNr = @ArtikelNr,KurzBez = @KurzBez,LangText = @LangText,VorAktDatum = @VorAktDatum,VorPreisNetto = @VorPreisNetto,VorPreisBrutto = @VorPreisBrutto,VorPreiseinheit = @VorPreiseinheit,VorMengeneinheit = @VorMengeneinheit,ApoAktDatum = @ApoAktDatum,ApoPreisNetto = @ApoPreisNetto,ApoPreisBrutto = @ApoPreisBrutto,ApoPreiseinheit = @ApoPreiseinheit,ApoMengeneinheit = @ApoMengeneinheit,IsPG51 = @IsPG51 WHERE ArtikelNr = @ArtikelNr";
                        break;
                    }
            }

            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                conn.Open();

                SqlCommand cmd = new SqlCommand(sql, conn);

                // The by-name assignments below only work after this call has added every
                // parameter. Assigning to a name that was never added throws.
                getSqlCommandParameter(ref cmd);
                sqlDateTimeNull = SqlDateTime.Null;

                cmd.Parameters["@ArtikelNr"].Value = artikelNr;
                cmd.Parameters["@KurzBez"].Value = kurzBez;
                cmd.Parameters["@LangText"].Value = langText;
                // A default DateTime (year 1) lies below SqlDateTime.MinValue (1753-01-01), which
                // SQL Server could not store. It is therefore sent as SQL NULL.
                if (vorAktDatum <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@VorAktDatum"].Value = sqlDateTimeNull;
                }
                else
                {
                    cmd.Parameters["@VorAktDatum"].Value = vorAktDatum;
                }
                cmd.Parameters["@VorPreisNetto"].Value = vorPreisNetto;
                cmd.Parameters["@VorPreisBrutto"].Value = vorPreisBrutto;
                cmd.Parameters["@VorPreiseinheit"].Value = vorPreiseinheit;
                cmd.Parameters["@VorMengeneinheit"].Value = vorMengeneinheit;
                // Same NULL mapping as for the Vor date, applied independently, so one date can be
                // NULL while the other is set.
                if (apoAktDatum <= SqlDateTime.MinValue.Value)
                {
                    cmd.Parameters["@ApoAktDatum"].Value = sqlDateTimeNull;
                }
                else
                {
                    cmd.Parameters["@ApoAktDatum"].Value = apoAktDatum;
                }
                cmd.Parameters["@ApoPreisNetto"].Value = apoPreisNetto;
                cmd.Parameters["@ApoPreisBrutto"].Value = apoPreisBrutto;
                cmd.Parameters["@ApoPreiseinheit"].Value = apoPreiseinheit;
                cmd.Parameters["@ApoMengeneinheit"].Value = apoMengeneinheit;
                cmd.Parameters["@IsPG51"].Value = isPG51;

                // ExecuteNonQuery returns the affected row count. Zero means the update matched no
                // row, or the insert wrote nothing.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    isOK = true;
                }
                else
                {
                    // The dialog appears on whatever thread called the method, and the method
                    // still returns false afterwards.
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "HIMIArtikel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                
            }
            catch (Exception e)
            {
                // Logged with this instance as the source, then rethrown unchanged to the caller.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateArtikel():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return isOK;
        }

        /// <summary>
        /// Declares the full parameter set with the column types and string lengths. It is public
        /// so other code can build commands with the same definitions. Dates are SmallDateTime,
        /// prices Float, units Int, IsPG51 Bit, and the text lengths are 18, 50, 50, 10 and 10.
        /// </summary>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {

            sqlCmd.Parameters.Add(new SqlParameter("@ArtikelNr", System.Data.SqlDbType.NVarChar, 18));
            sqlCmd.Parameters.Add(new SqlParameter("@KurzBez", System.Data.SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@LangText", System.Data.SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@VorAktDatum", System.Data.SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@VorPreisNetto", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@VorPreisBrutto", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@VorPreiseinheit", System.Data.SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@VorMengeneinheit", System.Data.SqlDbType.NVarChar, 10));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoAktDatum", System.Data.SqlDbType.SmallDateTime));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoPreisNetto", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoPreisBrutto", System.Data.SqlDbType.Float));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoPreiseinheit", System.Data.SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@ApoMengeneinheit", System.Data.SqlDbType.NVarChar, 10));
            sqlCmd.Parameters.Add(new SqlParameter("@IsPG51", System.Data.SqlDbType.Bit));

        }

        public static HIMIArtikel getHIMIArtikelForArtikelNr(String artikelNr)
        {

            // Returns the matching article or null when no row has this number.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            HIMIArtikel retVal = null;

            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                cmd = conn.CreateCommand();

                conn.Open();

                cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIArtikel WHERE ArtikelNr = @ArtikelNr";
                cmd.Parameters.Add("@ArtikelNr", System.Data.SqlDbType.NVarChar, 18);
                cmd.Parameters["@ArtikelNr"].Value = artikelNr;
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                // HasRows is checked first, so a missing article gives null instead of reading an
                // empty result.
                if (reader.HasRows)
                {

                    // Only the first row is read. Any further rows with the same number are
                    // ignored.
                    reader.Read();

                    // The price columns are fetched through the decimal accessor and then
                    // converted to double to fit the constructor.
                    retVal = new HIMIArtikel(Tools.getStringField(reader, "ArtikelNr"),
                                                   Tools.getStringField(reader, "KurzBez"),
                                                   Tools.getStringField(reader, "LangText"),
                                                   Tools.getDateTimeField(reader, "VorAktDatum"),
                                                   (double)Tools.getDecimalField(reader, "VorPreisNetto"),
                                                   (double)Tools.getDecimalField(reader, "VorPreisBrutto"),
                                                   Tools.getIntField(reader, "VorPreiseinheit"),
                                                   Tools.getStringField(reader, "VorMengeneinheit"),
                                                   Tools.getDateTimeField(reader, "ApoAktDatum"),
                                                   (double)Tools.getDecimalField(reader, "ApoPreisNetto"),
                                                   (double)Tools.getDecimalField(reader, "ApoPreisBrutto"),
                                                   Tools.getIntField(reader, "ApoPreiseinheit"),
                                                   Tools.getStringField(reader, "ApoMengeneinheit"),
                                                   Tools.getBooleanField(reader, "IsPG51")
                                                   );

                }
                
            }
            catch (Exception e)
            {
                Log.getInstance().error("HIMIArtikel", "Exception bei Methode: getKundenGrpForGrNr():\n\n" + e.ToString());
                throw;
            }
            finally
            {

                // The reader is closed before its connection. Each null check covers a failure
                // that happened before that object was created.
                if (reader != null)
                {
                    reader.Close();
                }


                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return retVal;
        }


        public static bool isArtikelExists(String artikelNr)
        {
            // True when at least one row has this article number. All columns are selected, but
            // only HasRows is checked and no row is read.
            SqlConnection conn = null;
            SqlDataReader reader = null;
            Boolean isExisting = false;

            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = conn.CreateCommand();

                conn.Open();

                cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIArtikel WHERE ArtikelNr = @ArtikelNr";
                cmd.Parameters.Add("@ArtikelNr", System.Data.SqlDbType.NVarChar, 18);
                cmd.Parameters["@ArtikelNr"].Value = artikelNr;
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                // HasRows is known as soon as ExecuteReader returns, so no Read call is needed.
                isExisting = reader.HasRows;
                
            }
            catch (Exception e)
            {
                Log.getInstance().error("HIMIArtikel", "Exception bei Methode: isArtikelExists():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }


                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return isExisting;
        }

        /// <summary>
        /// The customer groups of Stamm..KundenGrp. Each entry of the returned list is a
        /// two-element ArrayList holding GrNr then GruppenName.
        /// </summary>
        public static ArrayList getAllKundenGrpAsArray()
        {
            // The PFLHIMI connection can reach the other catalog because the query names it
            // explicitly as Stamm..KundenGrp.
            SqlConnection conn = null;

            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogPFLHIMI();
                SqlCommand cmd = conn.CreateCommand();

                conn.Open();

                cmd.CommandText = "SELECT * FROM Stamm..KundenGrp";
                // There are no parameters, so Prepare needs no size declarations here.
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();

                // Each row becomes a two-element list holding the GrNr and the GruppenName. An
                // empty table yields an empty list, not null.
                while (reader.Read())
                {

                    int grNr = Tools.getIntField(reader, "GrNr");
                    String grName = Tools.getStringField(reader, "GruppenName");

                    ArrayList eintrag = new ArrayList();

                    eintrag.Add(grNr);
                    eintrag.Add(grName);

                    list.Add(eintrag);

                }

                // Returning from inside the try still runs the finally block, so reader and
                // connection are closed before the caller gets the list.
                return list;
            }
            catch (Exception e)
            {
                Log.getInstance().error("HIMIArtikel", "Fehler beim Ermitteln der Kundengruppen", e);
                throw;
            }
            finally
            {

                if (reader != null)
                {
                    reader.Close();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public static List<HIMIArtikel> getHIMIArtikelAsObject()
        {
            // Stays empty when the table has no rows. It is never null on success.
            List<HIMIArtikel> list = new List<HIMIArtikel>();

            SqlConnection conn = null;

            SqlDataReader reader = null;

            try
            {
                // Opened on the STAMM catalog, but the query names PFLHIMI..HIMIArtikel
                // explicitly, so it still reads the article table.
                conn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = conn.CreateCommand();

                conn.Open();

                cmd.CommandText = "SELECT * FROM PFLHIMI..HIMIArtikel";
                cmd.Prepare();

                reader = cmd.ExecuteReader();

                while (reader.Read())
                {

                    // Same column order and conversions as the single-article lookup. Each row
                    // becomes one object, appended in the order the reader returns the rows.
                    HIMIArtikel artikel = new HIMIArtikel(Tools.getStringField(reader, "ArtikelNr"),
                                                   Tools.getStringField(reader, "KurzBez"),
                                                   Tools.getStringField(reader, "LangText"),
                                                   Tools.getDateTimeField(reader, "VorAktDatum"),
                                                   (double)Tools.getDecimalField(reader, "VorPreisNetto"),
                                                   (double)Tools.getDecimalField(reader, "VorPreisBrutto"),
                                                   Tools.getIntField(reader, "VorPreiseinheit"),
                                                   Tools.getStringField(reader, "VorMengeneinheit"),
                                                   Tools.getDateTimeField(reader, "ApoAktDatum"),
                                                   (double)Tools.getDecimalField(reader, "ApoPreisNetto"),
                                                   (double)Tools.getDecimalField(reader, "ApoPreisBrutto"),
                                                   Tools.getIntField(reader, "ApoPreiseinheit"),
                                                   Tools.getStringField(reader, "ApoMengeneinheit"),
                                                   Tools.getBooleanField(reader, "IsPG51")
                                                   );
                    list.Add(artikel);

                }

                return list;
            }
            catch (Exception e)
            {
                Log.getInstance().error("HIMIArtikel", "Fehler beim Ermitteln der Artikel", e);
                throw;
            }
            finally
            {

                if (reader != null)
                {
                    reader.Close();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

    }
}
