/*
 * Holds one row of the Stamm..FormularTexte table: the RTF header and footer texts, the
 * letter-window text, logos with their positions, page margins and a printer name. It also moves
 * such rows to and from SQL Server. Each method that opens a connection gets a fresh one from
 * DBCoreLib.DBWork and runs one statement. It logs any exception and rethrows it, and closes the
 * connection in finally. Reading and writing share one code-page 1252 conversion of the three RTF
 * texts to image columns, so getFormularTexteFromSdr and doInsertUpdateFormularTexte must change
 * together. Instances are read-only after construction, and getFormularTextStandard builds unsaved
 * default records with TextNr 0 from pharmacy data.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Referenz:
    /// Eine Datensatzzeile aus der Tabelle FormularTexte.
    /// </summary>
    public class FormularTexte
    {
        private const string NL = "\n";
        /// <summary>
        /// Line break written after each \par in the generated RTF headers; RTF readers ignore it,
        /// so it only splits the RTF source into lines.
        /// </summary>
        private const string CRLF = "\r\n";
        /// <summary>
        /// Mode selectors for doInsertUpdateFormularTexte; they are int constants passed into a
        /// byte parameter, which compiles because the constant values 1 and 2 fit in a byte.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;

        /// <summary>
        /// Key used in every WHERE clause of this class; records built by getFormularTextStandard
        /// carry 0 here until a real number is assigned.
        /// </summary>
        private int textNr;
        private string bezeichnung = "";
        private string kopftext = "";
        private string fusstext = "";
        private string brieffenstertext = "";
        private string zusatztextQuittungen = "";
        /// <summary>
        /// Written as NVarChar(100); the generated default records use "Standarddrucker".
        /// </summary>
        private string printerName;
        /// <summary>
        /// Logo images as raw bytes; null means no logo, is written as a database NULL and comes
        /// back as null when loaded.
        /// </summary>
        private byte[] kopflogo;
        private byte[] fusslogo;
        /// <summary>
        /// Position and size of the header text box; like every geometry and margin field here they
        /// are written as SmallInt and read back as 16-bit values, so they must lie within
        /// -32768..32767.
        /// </summary>
        private int kopftextTop;
        private int kopftextLeft;
        private int kopftextHeight;
        private int kopftextWidth;
        private int fusstextTop;
        private int fusstextLeft;
        private int fusstextHeight;
        private int fusstextWidth;
        private int kopflogoTop;
        private int kopflogoLeft;
        private int kopflogoHeight;
        private int kopflogoWidth;
        private int fusslogoTop;
        private int fusslogoLeft;
        private int fusslogoHeight;
        private int fusslogoWidth;
        /// <summary>
        /// Stored as NVarChar(50); the generated default records leave it empty.
        /// </summary>
        private string ortsangabeStempel = "";
        /// <summary>
        /// Page margins, written as SmallInt; the default records use 10 top, 15 left, 10 right and
        /// 10 bottom.
        /// </summary>
        private int pageTopMargin;
        private int pageLeftMargin;
        private int pageRightMargin;
        private int pageBottomMargin;

        #region Properties

        /// <summary>
        /// Every property is a plain getter with no setter, so a record can only be changed by
        /// constructing a new instance with altered values and saving that.
        /// </summary>
        public int TextNr
        {
            get { return textNr; }
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
        }

        public string Kopftext
        {
            get { return kopftext; }
        }

        public int KopftextTop
        {
            get { return kopftextTop; }
        }

        public int KopftextLeft
        {
            get { return kopftextLeft; }
        }

        public int KopftextHeight
        {
            get { return kopftextHeight; }
        }

        public int KopftextWidth
        {
            get { return kopftextWidth; }
        }

        public string Fusstext
        {
            get { return fusstext; }
        }

        public int FusstextTop
        {
            get { return fusstextTop; }
        }

        public int FusstextLeft
        {
            get { return fusstextLeft; }
        }

        public int FusstextHeight
        {
            get { return fusstextHeight; }
        }

        public int FusstextWidth
        {
            get { return fusstextWidth; }
        }

        public string Brieffenstertext
        {
            get { return brieffenstertext; }
        }

        public string ZusatztextQuittungen
        {
            get { return zusatztextQuittungen; }
        }

        public byte[] Kopflogo
        {
            get { return kopflogo; }
        }

        public byte[] Fusslogo
        {
            get { return fusslogo; }
        }

        public int KopflogoTop
        {
            get { return kopflogoTop; }
        }

        public int KopflogoLeft
        {
            get { return kopflogoLeft; }
        }

        public int KopflogoHeight
        {
            get { return kopflogoHeight; }
        }

        public int KopflogoWidth
        {
            get { return kopflogoWidth; }
        }

        public int FusslogoTop
        {
            get { return fusslogoTop; }
        }

        public int FusslogoLeft
        {
            get { return fusslogoLeft; }
        }

        public int FusslogoHeight
        {
            get { return fusslogoHeight; }
        }

        public int FusslogoWidth
        {
            get { return fusslogoWidth; }
        }

        public string OrtsangabeStempel
        {
            get { return ortsangabeStempel; }
        }

        public int PageTopMargin
        {
            get { return pageTopMargin; }
        }
        public int PageLeftMargin
        {
            get { return pageLeftMargin; }
        }
        public int PageRightMargin
        {
            get { return pageRightMargin; }
        }
        public int PageBottomMargin
        {
            get { return pageBottomMargin; }
        }

        public string PrinterName
        {
            get { return printerName; }
        }
        
        #endregion

        #region Ctor

        /// <summary>
        /// Konstruktor dieser Klasse
        /// </summary>
        public FormularTexte(int textNr, string bezeichnung, string kopftext,
                             int kopftextTop, int kopftextLeft, int kopftextHeight,
                             int kopftextWidth, string fusstext, int fusstextTop,
                             int fusstextLeft, int fusstextHeight, int fusstextWidth,
                             string brieffenstertext, string zusatztextQuittungen, byte[] kopflogo,
                             int kopflogoTop, int kopflogoLeft, int kopflogoHeight, int kopflogoWidth,
                             byte[] fusslogo, int fusslogoTop, int fusslogoLeft, int fusslogoHeight,
                             int fusslogoWidth, string ortsangabeStempel, int pageTopMargin, int pageLeftMargin,
                             int pageRightMargin, int pageBottomMargin, string printerName)
        {
            // Values are stored as passed, with no checks; a null kopftext, fusstext or
            // zusatztextQuittungen replaces the empty-string field defaults and makes
            // doInsertUpdateFormularTexte throw when it encodes them.
            this.textNr = textNr;
            this.bezeichnung = bezeichnung;
            this.kopftext = kopftext;
            this.kopftextTop = kopftextTop;
            this.kopftextLeft = kopftextLeft;
            this.kopftextHeight = kopftextHeight;
            this.kopftextWidth = kopftextWidth;
            this.fusstext = fusstext;
            this.fusstextTop = fusstextTop;
            this.fusstextLeft = fusstextLeft;
            this.fusstextHeight = fusstextHeight;
            this.fusstextWidth = fusstextWidth;
            this.brieffenstertext = brieffenstertext;
            this.zusatztextQuittungen = zusatztextQuittungen;
            // Arrays are reference types and assignment does not copy them, so later changes the
            // caller makes to a logo array show up in this record.
            this.kopflogo = kopflogo;
            this.kopflogoTop = kopflogoTop;
            this.kopflogoLeft = kopflogoLeft;
            this.kopflogoHeight = kopflogoHeight;
            this.kopflogoWidth = kopflogoWidth;
            this.fusslogo = fusslogo;
            this.fusslogoTop = fusslogoTop;
            this.fusslogoLeft = fusslogoLeft;
            this.fusslogoHeight = fusslogoHeight;
            this.fusslogoWidth = fusslogoWidth;
            this.ortsangabeStempel = ortsangabeStempel;
            this.pageTopMargin = pageTopMargin;
            this.pageLeftMargin = pageLeftMargin;
            this.pageRightMargin = pageRightMargin;
            this.pageBottomMargin = pageBottomMargin;
            this.printerName = printerName;
        }

        #endregion

        /// <summary>
        /// Gibt bei ToString() bestimmte Felder statt des Klassennamens aus
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // List and combo controls that display items through ToString therefore show the
            // Bezeichnung; a null Bezeichnung makes this return null.
            return this.bezeichnung;
        }

        /// <summary>
        /// Deletes the row with the given TextNr and returns true if at least one row was removed,
        /// false if none matched; database errors are logged and rethrown rather than turned into
        /// false.
        /// </summary>
        public static bool doDeleteFormularTexte(int textNr)
        {
            SqlConnection connection = null;
            bool erg = false;
            try
            {
                // The finally block closes and disposes this connection whether the statement
                // succeeds or throws.
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = connection.CreateCommand();
                // Gives the statement up to 240 seconds before SqlClient cancels it with a timeout
                // exception.
                sqlCmd.CommandTimeout = 240;
                // Sql-Statement
                sqlCmd.CommandText = "DELETE Stamm..FormularTexte WHERE TextNr = @TextNr";
                // And the corresponding parameter(s)
                sqlCmd.Parameters.Add("@TextNr", System.Data.SqlDbType.Int);
                // Set its value.
                sqlCmd.Parameters["@TextNr"].Value = textNr;

                // Preparing works here because the only parameter has an explicit fixed-size Int
                // type.
                sqlCmd.Prepare();
                // ExecuteNonQuery returns the number of affected rows, so a TextNr that does not
                // exist gives 0 and the method returns false.
                erg = (sqlCmd.ExecuteNonQuery() > 0);
            }
            catch (Exception e)
            {
                // The class name is passed as log source because a static method has no instance
                // to pass.
                Log.getInstance().error("FormularTexte", "Exception bei Methode: doDeleteFormularTexte():" + "\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            return erg;
        }

        /// <summary>
        /// Writes this record as a new row with the TextNr held in the instance; the insert
        /// generates no number itself, so the caller must choose an unused one, which getNewTextNr
        /// can supply.
        /// </summary>
        public bool DoInsertFormularTexte()
        {
            return doInsertUpdateFormularTexte(MODE_INSERT);
        }

        /// <summary>
        /// Overwrites every column of the row whose TextNr equals this instance's TextNr; if no
        /// such row exists nothing is written, a warning box appears and false is returned.
        /// </summary>
        public bool DoUpdateFormularTexte()
        {
            return doInsertUpdateFormularTexte(MODE_UPDATE);
        }

        /// <summary>
        /// Builds either the INSERT or the UPDATE text, binds all thirty fields as parameters with
        /// matching names, executes it and returns true if a row was affected. A row count of zero
        /// shows a modal warning and yields false, while exceptions are logged and rethrown. Any
        /// other mode value leaves sql empty, and executing an empty command throws.
        /// </summary>
        private bool doInsertUpdateFormularTexte(byte insertUpdate)
        {
            string sql = "";
            SqlConnection connection = null;
            bool erg = false;
            // Sent as the value of an absent logo; because it is a Sql null type, SqlClient writes
            // the column as NULL.
            SqlMoney sqlMoneyNull = SqlMoney.Null;
            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO " + NL +
                          "Stamm..FormularTexte (" + NL +
                          "   TextNr" + NL +
                          " , Bezeichnung" + NL +
                          " , Kopftext" + NL +
                          " , KopftextTop" + NL +
                          " , KopftextLeft" + NL +
                          " , KopftextHeight" + NL +
                          " , KopftextWidth" + NL +
                          " , Fusstext" + NL +
                          " , FusstextTop" + NL +
                          " , FusstextLeft" + NL +
                          " , FusstextHeight" + NL +
                          " , FusstextWidth" + NL +
                          " , Brieffenstertext" + NL +
                          " , ZusatztextQuittungen" + NL +
                          " , Kopflogo" + NL +
                          " , KopflogoTop" + NL +
                          " , KopflogoLeft" + NL +
                          " , KopflogoHeight" + NL +
                          " , KopflogoWidth" + NL +
                          " , Fusslogo" + NL +
                          " , FusslogoTop" + NL +
                          " , FusslogoLeft" + NL +
                          " , FusslogoHeight" + NL +
                          " , FusslogoWidth" + NL +
                          " , OrtsangabeStempel" + NL +
                          " , PageTopMargin" + NL +
                          " , PageLeftMargin" + NL +
                          " , PageRightMargin" + NL +
                          " , PageBottomMargin" + NL +
                          " , PrinterName" + NL +
                          ") " + NL +
                          "Values (" + NL +
                          "   @TextNr" + NL +
                          " , @Bezeichnung" + NL +
                          " , @Kopftext" + NL +
                          " , @KopftextTop" + NL +
                          " , @KopftextLeft" + NL +
                          " , @KopftextHeight" + NL +
                          " , @KopftextWidth" + NL +
                          " , @Fusstext" + NL +
                          " , @FusstextTop" + NL +
                          " , @FusstextLeft" + NL +
                          " , @FusstextHeight" + NL +
                          " , @FusstextWidth" + NL +
                          " , @Brieffenstertext" + NL +
                          " , @ZusatztextQuittungen" + NL +
                          " , @Kopflogo" + NL +
                          " , @KopflogoTop" + NL +
                          " , @KopflogoLeft" + NL +
                          " , @KopflogoHeight" + NL +
                          " , @KopflogoWidth" + NL +
                          " , @Fusslogo" + NL +
                          " , @FusslogoTop" + NL +
                          " , @FusslogoLeft" + NL +
                          " , @FusslogoHeight" + NL +
                          " , @FusslogoWidth" + NL +
                          " , @OrtsangabeStempel" + NL +
                          " , @PageTopMargin" + NL +
                          " , @PageLeftMargin" + NL +
                          " , @PageRightMargin" + NL +
                          " , @PageBottomMargin" + NL +
                          " , @PrinterName" + NL +
                          ")";
                    break;
                case MODE_UPDATE:
                    // TextNr is set to the same @TextNr value used in WHERE, so the key never
                    // changes; to renumber a record it has to be deleted and inserted anew.
                    sql = "UPDATE Stamm..FormularTexte SET " + NL +
                          "   TextNr = @TextNr" + NL +
                          " , Bezeichnung = @Bezeichnung" + NL +
                          " , Kopftext = @Kopftext" + NL +
                          " , KopftextTop = @KopftextTop" + NL +
                          " , KopftextLeft = @KopftextLeft" + NL +
                          " , KopftextHeight = @KopftextHeight" + NL +
                          " , KopftextWidth = @KopftextWidth" + NL +
                          " , Fusstext = @Fusstext" + NL +
                          " , FusstextTop = @FusstextTop" + NL +
                          " , FusstextLeft = @FusstextLeft" + NL +
                          " , FusstextHeight = @FusstextHeight" + NL +
                          " , FusstextWidth = @FusstextWidth" + NL +
                          " , Brieffenstertext = @Brieffenstertext" + NL +
                          " , ZusatztextQuittungen = @ZusatztextQuittungen" + NL +
                          " , Kopflogo = @Kopflogo" + NL +
                          " , KopflogoTop = @KopflogoTop" + NL +
                          " , KopflogoLeft = @KopflogoLeft" + NL +
                          " , KopflogoHeight = @KopflogoHeight" + NL +
                          " , KopflogoWidth = @KopflogoWidth" + NL +
                          " , Fusslogo = @Fusslogo" + NL +
                          " , FusslogoTop = @FusslogoTop" + NL +
                          " , FusslogoLeft = @FusslogoLeft" + NL +
                          " , FusslogoHeight = @FusslogoHeight" + NL +
                          " , FusslogoWidth = @FusslogoWidth" + NL +
                          " , OrtsangabeStempel = @OrtsangabeStempel" + NL +
                          " , PageTopMargin = @PageTopMargin" + NL +
                          " , PageLeftMargin = @PageLeftMargin" + NL +
                          " , PageRightMargin = @PageRightMargin" + NL +
                          " , PageBottomMargin = @PageBottomMargin" + NL +
                          " , PrinterName = @PrinterName" + NL +
                          "WHERE" + NL +
                          "TextNr = @TextNr";
                    break;
            }
            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                // The statement text is built from constants only; every record value travels as a
                // parameter.
                SqlCommand sqlCmd = new SqlCommand(sql, connection);
                sqlCmd.CommandTimeout = 240;
                // And the corresponding parameter(s)
                // The RTF texts are converted with code page 1252, the \ansicpg1252 of the RTF
                // header, so a pharmacy name inserted verbatim such as "Löwen" is stored as is.
                System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(1252);
                // Each RTF string becomes a byte array because the three RTF columns are image
                // columns; a null string throws ArgumentNullException here, before any parameter
                // is added.
                byte[] kopftextRtfToSql = encoding.GetBytes(kopftext);
                byte[] fusstextRtfToSql = encoding.GetBytes(fusstext);
                byte[] zusatztextQuittungenRtfToSql = encoding.GetBytes(zusatztextQuittungen);

                // Parameter names must match the placeholders in both SQL texts;
                // getSqlCommandParameter declares the same set with the same types.
                sqlCmd.Parameters.Add(new SqlParameter("@TextNr", SqlDbType.Int));
                sqlCmd.Parameters.Add(new SqlParameter("@Bezeichnung", SqlDbType.NVarChar, 50));
                // The image size is the byte length of the encoded text; code page 1252 uses one
                // byte per character, so an RTF string of 180 characters gives 180 bytes.
                sqlCmd.Parameters.Add(new SqlParameter("@Kopftext", SqlDbType.Image, kopftextRtfToSql.Length));
                sqlCmd.Parameters.Add(new SqlParameter("@KopftextTop", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@KopftextLeft", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@KopftextHeight", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@KopftextWidth", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@Fusstext", SqlDbType.Image, fusstextRtfToSql.Length));
                sqlCmd.Parameters.Add(new SqlParameter("@FusstextTop", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@FusstextLeft", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@FusstextHeight", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@FusstextWidth", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@Brieffenstertext", SqlDbType.NVarChar, 100));
                sqlCmd.Parameters.Add(new SqlParameter("@ZusatztextQuittungen", SqlDbType.Image, zusatztextQuittungenRtfToSql.Length));
                // Folgende Parameter sind optional und könnten leer sein!!!
                if (kopflogo != null)
                {
                    // A present logo gets its byte length as size; a null logo has no length to
                    // read, so its parameter is declared without a size.
                    sqlCmd.Parameters.Add(new SqlParameter("@Kopflogo", SqlDbType.Image, kopflogo.Length));
                }
                else
                {
                    sqlCmd.Parameters.Add(new SqlParameter("@Kopflogo", SqlDbType.Image));
                }
                sqlCmd.Parameters.Add(new SqlParameter("@KopflogoTop", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@KopflogoLeft", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@KopflogoHeight", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@KopflogoWidth", SqlDbType.SmallInt));
                if (fusslogo != null)
                {
                    sqlCmd.Parameters.Add(new SqlParameter("@Fusslogo", SqlDbType.Image, fusslogo.Length));
                }
                else
                {
                    sqlCmd.Parameters.Add(new SqlParameter("@Fusslogo", SqlDbType.Image));
                }
                sqlCmd.Parameters.Add(new SqlParameter("@FusslogoTop", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@FusslogoLeft", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@FusslogoHeight", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@FusslogoWidth", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@OrtsangabeStempel", SqlDbType.NVarChar, 50));
                sqlCmd.Parameters.Add(new SqlParameter("@PageTopMargin", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@PageLeftMargin", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@PageRightMargin", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@PageBottomMargin", SqlDbType.SmallInt));
                sqlCmd.Parameters.Add(new SqlParameter("@PrinterName", SqlDbType.NVarChar, 100));

                // Set its value.
                sqlCmd.Parameters["@TextNr"].Value = textNr;
                // Values are looked up by parameter name, so they need not follow the declaration
                // order; each name must exist, or the indexer throws.
                sqlCmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                sqlCmd.Parameters["@Kopftext"].Value = kopftextRtfToSql;
                sqlCmd.Parameters["@KopftextTop"].Value = kopftextTop;
                sqlCmd.Parameters["@KopftextLeft"].Value = kopftextLeft;
                sqlCmd.Parameters["@KopftextHeight"].Value = kopftextHeight;
                sqlCmd.Parameters["@KopftextWidth"].Value = kopftextWidth;
                sqlCmd.Parameters["@Fusstext"].Value = fusstextRtfToSql;
                sqlCmd.Parameters["@FusstextTop"].Value = fusstextTop;
                sqlCmd.Parameters["@FusstextLeft"].Value = fusstextLeft;
                sqlCmd.Parameters["@FusstextHeight"].Value = fusstextHeight;
                sqlCmd.Parameters["@FusstextWidth"].Value = fusstextWidth;
                sqlCmd.Parameters["@Brieffenstertext"].Value = brieffenstertext;
                sqlCmd.Parameters["@ZusatztextQuittungen"].Value = zusatztextQuittungenRtfToSql;
                // Folgende Parameter sind optional und könnten leer sein!!!
                if (kopflogo != null)
                {
                    sqlCmd.Parameters["@Kopflogo"].Value = kopflogo;
                }
                else
                {
                    // No logo: the Sql null value makes the Kopflogo column NULL, which
                    // getFormularTexteFromSdr turns back into a null array.
                    sqlCmd.Parameters["@Kopflogo"].Value = sqlMoneyNull;
                }
                sqlCmd.Parameters["@KopflogoTop"].Value = kopflogoTop;
                sqlCmd.Parameters["@KopflogoLeft"].Value = kopflogoLeft;
                sqlCmd.Parameters["@KopflogoHeight"].Value = kopflogoHeight;
                sqlCmd.Parameters["@KopflogoWidth"].Value = kopflogoWidth;
                if (fusslogo != null)
                {
                    sqlCmd.Parameters["@Fusslogo"].Value = fusslogo;
                }
                else
                {
                    sqlCmd.Parameters["@Fusslogo"].Value = sqlMoneyNull;
                }
                sqlCmd.Parameters["@FusslogoTop"].Value = fusslogoTop;
                sqlCmd.Parameters["@FusslogoLeft"].Value = fusslogoLeft;
                sqlCmd.Parameters["@FusslogoHeight"].Value = fusslogoHeight;
                sqlCmd.Parameters["@FusslogoWidth"].Value = fusslogoWidth;
                sqlCmd.Parameters["@OrtsangabeStempel"].Value = ortsangabeStempel;
                sqlCmd.Parameters["@PageTopMargin"].Value = pageTopMargin;
                sqlCmd.Parameters["@PageLeftMargin"].Value = pageLeftMargin;
                sqlCmd.Parameters["@PageRightMargin"].Value = pageRightMargin;
                sqlCmd.Parameters["@PageBottomMargin"].Value = pageBottomMargin;
                sqlCmd.Parameters["@PrinterName"].Value = printerName;

                // Zero affected rows is not treated as an error: the user sees a modal warning
                // box, which blocks the calling thread until dismissed, and the caller gets false.
                if (sqlCmd.ExecuteNonQuery() > 0)
                    erg = true;
                else
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "FormularTexte", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            }
            catch (Exception e)
            {
                // The instance itself is passed as log source here, unlike the static methods,
                // which pass the class name.
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateFormularTexte():" + "\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return erg;
        }

        /// <summary>
        /// Loads the record with the given TextNr, or returns null if no row matches; errors are
        /// logged and rethrown.
        /// </summary>
        public static FormularTexte getFormularTexteForTextNr(int textNr)
        {
            SqlConnection connection = null;
            SqlCommand sqlCmd = null;
            FormularTexte ft = null;
            SqlDataReader sdr = null;
            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                sqlCmd = connection.CreateCommand();
                // The command may be created before the connection is opened, since nothing is
                // sent until ExecuteReader.
                connection.Open();
                // Sql-Statement
                sqlCmd.CommandText = "SELECT * FROM Stamm..FormularTexte WHERE TextNr = @TextNr";
                // And the corresponding parameter(s)
                sqlCmd.Parameters.Add("@TextNr", System.Data.SqlDbType.Int);
                // Set its value.
                sqlCmd.Parameters["@TextNr"].Value = textNr;

                sqlCmd.Prepare();
                sdr = sqlCmd.ExecuteReader();
                // HasRows tells whether the result has any row before Read is called; with none,
                // ft stays null.
                if (sdr.HasRows == true)
                {
                    // Only the first row is read; any further rows with the same TextNr would be
                    // ignored.
                    sdr.Read(); // nur eine Zeile gefunden ...
                    ft = getFormularTexteFromSdr(sdr);
                }
                // Returning inside try still runs the finally block, so reader and connection are
                // closed after the object is built; the object holds its own arrays and strings
                // and needs neither.
                return ft;
            }
            catch (Exception e)
            {
                Log.getInstance().error("FormularTexte", "Exception bei Methode: getFormularTexteForTextNr():" + "\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // The reader is closed first because it belongs to the connection closed next.
                if (sdr != null)
                    sdr.Close();
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds an instance from the reader's current row, which the caller must already have
        /// reached with Read. The three RTF columns and the two logo columns are image data read
        /// through GetBytes. All other columns go through the Tools helpers, with the position and
        /// margin columns read as 16-bit values.
        /// </summary>
        private static FormularTexte getFormularTexteFromSdr(SqlDataReader sdr)
        {
            string kopftext = "";
            string fusstext = "";
            string zusatztextQuittungen = "";

            // Message lesen
            long fieldOffset;
            System.Text.Encoding encoding;
            encoding = System.Text.Encoding.GetEncoding(1252);
            int iTemp;

            // Kopftext:
            iTemp = sdr.GetOrdinal("Kopftext");
            // A NULL column leaves kopftext as the empty string rather than null, so a loaded
            // record never has a null RTF text.
            if (!sdr.IsDBNull(iTemp))
            {
                // GetBytes with a null buffer returns the column's total length instead of
                // copying, so the array is sized exactly; a 2,000-byte header gives a
                // 2,000-element array.
                byte[] chunk = new byte[Convert.ToInt32(sdr.GetBytes(iTemp, 0, null, 0, System.Int32.MaxValue))];
                // The second call copies from offset 0 into the whole array and returns the number
                // of bytes copied, which bounds the decoded range below.
                fieldOffset = sdr.GetBytes(iTemp, 0, chunk, 0, chunk.Length);
                // The text is decoded with code page 1252 to match how it was written in
                // doInsertUpdateFormularTexte; texts stored as ASCII read the same. Changing the
                // encoding on only one side would garble stored texts.
                kopftext = encoding.GetString(chunk, 0, Convert.ToInt32(fieldOffset));
            }

            // Fusstext:
            iTemp = sdr.GetOrdinal("Fusstext");
            if (!sdr.IsDBNull(iTemp))
            {
                // Same two-step length query and copy as for Kopftext, applied to the footer text;
                // a NULL column leaves it empty.
                byte[] chunk = new byte[Convert.ToInt32(sdr.GetBytes(iTemp, 0, null, 0, System.Int32.MaxValue))];
                fieldOffset = sdr.GetBytes(iTemp, 0, chunk, 0, chunk.Length);
                fusstext = encoding.GetString(chunk, 0, Convert.ToInt32(fieldOffset));
            }

            // ZusatztextQuittungen:
            iTemp = sdr.GetOrdinal("ZusatztextQuittungen");
            if (!sdr.IsDBNull(iTemp))
            {
                // Same two-step read for the receipt text, decoded with the same code page.
                byte[] chunk = new byte[Convert.ToInt32(sdr.GetBytes(iTemp, 0, null, 0, System.Int32.MaxValue))];
                fieldOffset = sdr.GetBytes(iTemp, 0, chunk, 0, chunk.Length);
                zusatztextQuittungen = encoding.GetString(chunk, 0, Convert.ToInt32(fieldOffset));
            }

            // Kopflogo:
            byte[] kopflogo = null;
            // Logos stay null when the column is NULL, matching how doInsertUpdateFormularTexte
            // writes a missing logo.
            iTemp = sdr.GetOrdinal("Kopflogo");
            if (!sdr.IsDBNull(iTemp))
            {
                // Logo bytes are kept exactly as read, with no decoding, since they are image data
                // rather than text.
                kopflogo = new byte[Convert.ToInt32(sdr.GetBytes(iTemp, 0, null, 0, System.Int32.MaxValue))];
                fieldOffset = sdr.GetBytes(iTemp, 0, kopflogo, 0, kopflogo.Length);
            }
            // Fusslogo:
            byte[] fusslogo = null;
            iTemp = sdr.GetOrdinal("Fusslogo");
            if (!sdr.IsDBNull(iTemp))
            {
                fusslogo = new byte[Convert.ToInt32(sdr.GetBytes(iTemp, 0, null, 0, System.Int32.MaxValue))];
                fieldOffset = sdr.GetBytes(iTemp, 0, fusslogo, 0, fusslogo.Length);
            }

            // FormularTexte Objekt erstellen
            return new FormularTexte(
                Tools.getIntField(sdr, "TextNr"),
                Tools.getStringField(sdr, "Bezeichnung"),
                kopftext,
                Tools.getInt16Field(sdr, "KopftextTop"),
                Tools.getInt16Field(sdr, "KopftextLeft"),
                Tools.getInt16Field(sdr, "KopftextHeight"),
                Tools.getInt16Field(sdr, "KopftextWidth"),
                fusstext,
                Tools.getInt16Field(sdr, "FusstextTop"),
                Tools.getInt16Field(sdr, "FusstextLeft"),
                Tools.getInt16Field(sdr, "FusstextHeight"),
                Tools.getInt16Field(sdr, "FusstextWidth"),
                Tools.getStringField(sdr, "Brieffenstertext"),
                zusatztextQuittungen,
                kopflogo,
                Tools.getInt16Field(sdr, "KopflogoTop"),
                Tools.getInt16Field(sdr, "KopflogoLeft"),
                Tools.getInt16Field(sdr, "KopflogoHeight"),
                Tools.getInt16Field(sdr, "KopflogoWidth"),
                fusslogo,
                Tools.getInt16Field(sdr, "FusslogoTop"),
                Tools.getInt16Field(sdr, "FusslogoLeft"),
                Tools.getInt16Field(sdr, "FusslogoHeight"),
                Tools.getInt16Field(sdr, "FusslogoWidth"),
                Tools.getStringField(sdr, "OrtsangabeStempel"),
                Tools.getInt16Field(sdr, "PageTopMargin"),
                Tools.getInt16Field(sdr, "PageLeftMargin"),
                Tools.getInt16Field(sdr, "PageRightMargin"),
                Tools.getInt16Field(sdr, "PageBottomMargin"),
                Tools.getStringField(sdr, "PrinterName"));
        }

        /// <summary>
        /// Adds the thirty parameters of a FormularTexte row to the given command. Names, types and
        /// NVarChar sizes are the same as in doInsertUpdateFormularTexte, but the image parameters
        /// get no size and no parameter gets a value. The caller must set every value before
        /// executing.
        /// </summary>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            sqlCmd.Parameters.Add(new SqlParameter("@TextNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@Bezeichnung", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@Kopftext", SqlDbType.Image));
            sqlCmd.Parameters.Add(new SqlParameter("@KopftextTop", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@KopftextLeft", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@KopftextHeight", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@KopftextWidth", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@Fusstext", SqlDbType.Image));
            sqlCmd.Parameters.Add(new SqlParameter("@FusstextTop", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@FusstextLeft", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@FusstextHeight", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@FusstextWidth", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@Brieffenstertext", SqlDbType.NVarChar, 100));
            sqlCmd.Parameters.Add(new SqlParameter("@ZusatztextQuittungen", SqlDbType.Image));
            sqlCmd.Parameters.Add(new SqlParameter("@Kopflogo", SqlDbType.Image));
            sqlCmd.Parameters.Add(new SqlParameter("@KopflogoTop", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@KopflogoLeft", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@KopflogoHeight", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@KopflogoWidth", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@Fusslogo", SqlDbType.Image));
            sqlCmd.Parameters.Add(new SqlParameter("@FusslogoTop", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@FusslogoLeft", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@FusslogoHeight", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@FusslogoWidth", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@OrtsangabeStempel", SqlDbType.NVarChar, 50));
            sqlCmd.Parameters.Add(new SqlParameter("@PageTopMargin", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@PageLeftMargin", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@PageRightMargin", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@PageBottomMargin", SqlDbType.SmallInt));
            sqlCmd.Parameters.Add(new SqlParameter("@PrinterName", SqlDbType.NVarChar, 100));
        }

        /// <summary>
        /// Returns whether any row with this TextNr exists; errors are logged and rethrown.
        /// </summary>
        public static bool isTextNrExists(int textNr)
        {
            SqlConnection connection = null;
            SqlDataReader sdr = null;
            bool erg = false;
            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandTimeout = 240;
                // Sql-Statement
                sqlCmd.CommandText = "SELECT * FROM Stamm..FormularTexte WHERE TextNr = @textNr";

                // And the corresponding parameter(s)
                sqlCmd.Parameters.Add("@textNr", System.Data.SqlDbType.Int);
                // Set its value.
                sqlCmd.Parameters["@textNr"].Value = textNr;
                sqlCmd.Prepare();
                sdr = sqlCmd.ExecuteReader();

                // HasRows is true once the query yields at least one row, so no row has to be
                // read.
                erg = sdr.HasRows;
            }
            catch (Exception e)
            {
                Log.getInstance().error("FormularTexte", "Exception bei Methode: isTextNrExists():" + "\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return erg;
        }

        /// <summary>
        /// Returns one entry per table row, each a two-element ArrayList with the TextNr as int at
        /// index 0 and the Bezeichnung at index 1. An empty table gives an empty list. With no
        /// ORDER BY, the order is whatever SQL Server returns.
        /// </summary>
        public static ArrayList getAllFormularTexteAsArray()
        {
            SqlConnection connection = null;
            SqlDataReader sdr = null;
            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandTimeout = 240;
                sqlCmd.CommandText = "SELECT * FROM Stamm..FormularTexte";
                sqlCmd.Prepare();
                sdr = sqlCmd.ExecuteReader();
                // Outer list of the pairs built in the loop.
                ArrayList arrFTexte0 = new ArrayList();
                while (sdr.Read())
                {
                    int textNr = Tools.getIntField(sdr, "TextNr");
                    string bezeichnung = Tools.getStringField(sdr, "bezeichnung");
                    ArrayList ar = new ArrayList();
                    ar.Add(textNr);
                    ar.Add(bezeichnung);
                    arrFTexte0.Add(ar);
                }
                return arrFTexte0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("Formulartexte", "Fehler beim Ermitteln der Formulartexte", e);
                throw;
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads every row as a full FormularTexte, RTF texts and logos included, and returns them
        /// as an array; an empty table gives an empty array, not null.
        /// </summary>
        public static FormularTexte[] getAllFormularTexteAsObject()
        {
            SqlConnection connection = null;
            SqlDataReader sdr = null;
            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandTimeout = 240;
                sqlCmd.CommandText = "SELECT * FROM Stamm..FormularTexte";
                sqlCmd.Prepare();
                sdr = sqlCmd.ExecuteReader();
                ArrayList arrFTexte0 = new ArrayList();
                while (sdr.Read())
                {
                    // The reader already stands on the current row, so the helper reads it without
                    // calling Read itself.
                    FormularTexte ft = getFormularTexteFromSdr(sdr);
                    arrFTexte0.Add(ft);
                }
                // ToArray with the element type yields a typed FormularTexte[] instead of
                // object[].
                return (FormularTexte[])arrFTexte0.ToArray(typeof(FormularTexte));
            }
            catch (Exception e)
            {
                Log.getInstance().error("Formulartexte", "Fehler beim Ermitteln der Formulartexte", e);
                throw;
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Proposes the next TextNr as the current maximum plus one; a table whose highest TextNr
        /// is 17 gives 18.
        /// </summary>
        public static int getNewTextNr()
        {
            SqlConnection connection = null;
            // This start value is returned only if the query yields no row. MAX without GROUP BY
            // yields one row even for an empty table, so the empty-table result is whatever
            // Tools.getIntField returns for a NULL maximum, plus one.
            int textNr = 1;
            SqlDataReader sdr = null;
            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                connection.Open();
                SqlCommand sqlCmd = connection.CreateCommand();
                sqlCmd.CommandTimeout = 240;
                // Sql-Statement
                sqlCmd.CommandText = "SELECT Max(TextNr) AS TextNr FROM Stamm..FormularTexte";

                // Run without Prepare, since the statement has no parameters.
                sdr = sqlCmd.ExecuteReader();
                if (sdr.HasRows)
                {
                    sdr.Read(); // nur eine Zeile gefunden ...
                    // Reads the MAX value through its alias TextNr and adds one.
                    textNr = Tools.getIntField(sdr, "TextNr") + 1;
                }
                return textNr;
            }
            catch (Exception e)
            {
                Log.getInstance().error("FormularTexte", "Exception bei Methode: getNewTextNr():" + "\n\n" + e.ToString());
                throw;
            }
            finally
            {
                if (sdr != null)
                    sdr.Close();
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Diese Methode gibt ein Array mit Formulartexten für die eingesendeten Apos (bzw.
        /// Oberapos) zurück, damit in jeder Apo zumindest ein Standardtext zum Drucken vorhanden ist.
        /// </summary>
        /// <param name="apotheken">Wird dieser Parameter nicht mitgegeben, so 
        /// wird die Methode Apotheke.getDistincteApotheken() aufgerufen.</param>
        /// <returns></returns>
        public static FormularTexte[] getFormularTextStandard(Apotheke[] apotheken)
        {
            /* ========= Variable Declarations ====================== */
            string rtfkopftext = "";
            // All generated records share these start values: no logos, no receipt text, and
            // footer size 0 until a combined footer is built.
            string rtffusstext = "";
            string brieffenstertext = "";
            string zusatztextQuittungen = "";
            byte[] kopflogo = null;
            byte[] fusslogo = null;
            int fusstextHeight = 0;
            int fusstextWidth = 0;
            // Collects the generated records; none is saved and each carries TextNr 0.
            ArrayList arrFTexte = new ArrayList();
            string apoAdresse = "";
            // IK of the main pharmacy being processed; its filial pharmacies are found by matching
            // their HauptApoIK against it.
            int hauptIKFuerStandardTextToRemove = 0;

            ArrayList hauptApos = new ArrayList();

            if (apotheken == null)
            {
                if (GlobalKonfiguration.IsOnlineOnly)
                {
                    ArrayList arrObjApos = new ArrayList();
                    string[] onlineApoNamen = PrivatePublicOnlineKey.GetOnlineApothekenAsStringArray(false);
                    // An empty name list leaves apotheken null, so the getDistincteApotheken
                    // fallback below takes over.
                    if (onlineApoNamen.Length > 0)
                    {
                        for (int i = 0; i < onlineApoNamen.Length; i++)
                        {
                            // Each online name becomes an Apotheke built from that name with every
                            // other constructor argument zero, empty or false; its IK and flags
                            // are whatever the Apotheke constructor makes of these values.
                            Apotheke apo = new Apotheke(0, 0, "", "", "", onlineApoNamen[i], "", "", "", "", 0, false, 0, false, false, false, false, false, false, "");
                            arrObjApos.Add(apo);
                        }
                        apotheken = (Apotheke[])arrObjApos.ToArray(typeof(Apotheke));
                    }
                }
                // Also covers configurations that are not online-only.
                if (apotheken == null)
                    apotheken = Apotheke.getDistincteApotheken();
            }

            /* ========= Code ======================================= */
            foreach (Apotheke apo in apotheken)
            {
                // Only pharmacies flagged as main and not as filial get a combined record; one
                // with both flags or neither only appears in the per-pharmacy pass below.
                if (apo.IsFilialApo == false && apo.IsHauptApo == true)
                    hauptApos.Add(apo);
            }
            // For each main pharmacy, the header, letter-window text and record name come from the
            // first entry with the same ApoIK. The footer then lists that pharmacy and its
            // filials.
            foreach (Apotheke hauptApo in hauptApos)
            {
                // Reset so nothing carries over from the previous main pharmacy.
                rtfkopftext = "";
                brieffenstertext = "";
                hauptIKFuerStandardTextToRemove = 0;
                // Kopftext der gefundenden Hauptapotheke ermitteln:
                foreach (Apotheke apo in apotheken)
                {
                    // hauptApo itself comes from this list, so a match is always found; an earlier
                    // entry with the same IK would be taken instead.
                    if (hauptApo.ApoIK == apo.ApoIK)
                    {
                        // Formular-Text für RTF im Head: apoName, apoStrasse, plz Ort
                        rtfkopftext = "{" + "\\" + "rtf1\\ansi\\ansicpg1252\\deff0\\deflang1031{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}" + "\\" + "viewkind4" + "\\" + "uc1" + "\\" + "pard" + "\\" + "qr" + "\\" + "b" + "\\" + "f0" + "\\" + "fs32 " +
                                      apo.ApoName + "\\par" + CRLF + apo.Strasse + "\\par" + CRLF + apo.Plz + " " + apo.Ort + "\\" + "b0" + "\\" + "fs17" + "\\" + "par" + "}";
                        // Formular-Text für Brieffenstertext: apoName, apoStrasse, apoPLZ, apoOrt
                        brieffenstertext = apo.ApoName +
                                           (apo.Strasse == "" ? "" : " · " + apo.Strasse) +
                                           (apo.Plz == "" ? "" : " · " + apo.Plz) +
                                           (apo.Ort == "" ? "" : " · " + apo.Ort);
                        // The letter-window text above joins name, street, postcode and town with
                        // " · ", skipping empty parts; name A, empty street, postcode 12345 and
                        // town B give "A · 12345 · B". The name and town here give the record name
                        // "Hpt. Standard - A, B".
                        apoAdresse = apo.ApoName + ", " + apo.Ort;
                        // The RTF header above shows name, street and "postcode town" as three
                        // right-aligned bold lines in Tahoma at 16 point, because \fs32 counts
                        // half-points, then switches to non-bold \fs17; names are inserted into
                        // the RTF unescaped.
                        hauptIKFuerStandardTextToRemove = apo.ApoIK;

                        // The footer list starts with the main pharmacy's name followed by ", ";
                        // filials are appended in the same form and the final comma is cut later.
                        rtffusstext = apo.ApoName + ", ";

                        break;
                    }
                }
                // Holds after every match, since the RTF header built above is never empty.
                if (string.IsNullOrEmpty(rtfkopftext) == false)
                {
                    // jetzt alle FilialApos (auch Rezeptsammelstellen??) suchen
                    foreach (Apotheke filialApo in apotheken)
                    {
                        // Filials are matched by HauptApoIK and their IsFilialApo flag, in list
                        // order; main A with filials B and C gives "A, B, C, ".
                        if (filialApo.HauptApoIK == hauptIKFuerStandardTextToRemove && filialApo.IsFilialApo == true)
                        {
                            // Formular-Text für RTF im ListePreis-Footer (Alle Apos) zusammenführen: apoName, (apoName, ...),
                            // im "Kassette"-Stadium zwar nutzlos, aber beim Überprüfen der HTML kann man feststellen, ob alle 
                            // Einsendeapos im ListePreis-HTML enthalten sind:
                            rtffusstext = rtffusstext + filialApo.ApoName + ", ";
                        }
                    }
                    // The combined footer is built whenever more than one pharmacy was passed in,
                    // even if this main pharmacy has no filials; two unrelated main pharmacies
                    // each get a footer listing only their own name. With exactly one pharmacy the
                    // footer stays empty.
                    if (apotheken.Length > 1)
                    {
                        // Cuts from the last comma to the end, so "A, B, C, " becomes "A, B, C"
                        // and "A, " becomes "A".
                        rtffusstext = rtffusstext.ToString().Remove(rtffusstext.ToString().LastIndexOf(','));
                        // Wraps the list in RTF as a bold 8-point "Apotheken:" label, followed by
                        // the names in regular Tahoma, ending with a switch to Arial at 10 point.
                        rtffusstext = "{" + "\\" + "rtf1\\ansi\\ansicpg1252\\deff0\\deflang1031{\\fonttbl{\\f0\\fswiss\\fprq2\\fcharset0 Tahoma;}{\\f1\\fswiss\\fcharset0 Arial;}}" + "\\" + "viewkind4" + "\\" + "uc1" + "\\" + "pard" + "\\" + "b" + "\\" + "f0" + "\\" + "fs16" + " " +
                                      "Apotheken:" + "\\" + "b0" + "  " + rtffusstext + "\\" + "f1" + "\\" + "fs20" + "\\" + "par" + "}";
                        // These sizes are not reset per main pharmacy or before the per-pharmacy
                        // pass, so once set they also go to every later record.
                        fusstextHeight = 20;
                        fusstextWidth = 183;
                    }
                    else
                    {
                        rtffusstext = "";
                    }

                    // The combined record gets a fixed header box of 35 by 183, no logo positions
                    // and the default margins and printer.
                    arrFTexte.Add(new FormularTexte(
                        0, // textnr
                        "Hpt. Standard - " + apoAdresse, // Bezeichnung
                        rtfkopftext, // rtfkopftext
                        0, // kopftextTop
                        0, // kopftextLeft
                        35, // kopftextHeight
                        183, // kopftextWidth
                        rtffusstext, // rtffusstext
                        0, // fusstextTop
                        0, // fusstextLeft
                        fusstextHeight, // fusstextHeight (wird in der List und/oder HTML gar nicht genutzt.)
                        fusstextWidth, // fusstextWidth (wird in der List und/oder HTML gar nicht genutzt.)
                        brieffenstertext, // brieffenstertext
                        zusatztextQuittungen, // rtfzusatz
                        kopflogo, // kopflogo
                        0, // kopflogoTop
                        0, // kopflogoLeft
                        0, // kopflogoHeight
                        0, // kopflogoWidth
                        fusslogo, // fusslogo
                        0, // fusslogoTop
                        0, // fusslogoLeft
                        0, // fusslogoHeight
                        0, // fusslogoWidth
                        "", // ortsangabeStempel
                        10, // pageTopMargin
                        15, // pageLeftMargin
                        10, // pageRightMargin
                        10, // pageBottomMargin
                        "Standarddrucker" // printerName
                        ));
                }
            }
            // Falls mehrere Apos und Hpt-Apotheken vorhanden sind, müssen wir noch für jede (Filial)Apo einen Standardwert hinzufügen:
            // oder falls gar keine ermittelt wurden.
            if (apotheken.Length > 1 || arrFTexte.Count == 0)
            {
                // This pass runs when more than one pharmacy was given or no combined record was
                // made, and adds a record for every pharmacy, main ones included. One main
                // pharmacy alone gives just its combined record, a single non-main pharmacy gives
                // just its own record, and an empty list gives an empty array.
                foreach (Apotheke apo in apotheken)
                {
                    // The footer stays empty for these records, while fusstextHeight and
                    // fusstextWidth keep whatever the combined pass last set.
                    rtfkopftext = "";
                    rtffusstext = "";
                    // Formular-Text für RTF im Head: apoName, apoStrasse, plz Ort
                    rtfkopftext = "{" + "\\" + "rtf1\\ansi\\ansicpg1252\\deff0\\deflang1031{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}" + "\\" + "viewkind4" + "\\" + "uc1" + "\\" + "pard" + "\\" + "qr" + "\\" + "b" + "\\" + "f0" + "\\" + "fs32 " +
                                      apo.ApoName + "\\par" + CRLF + apo.Strasse + "\\par" + CRLF + apo.Plz + " " + apo.Ort + "\\" + "b0" + "\\" + "fs17" + "\\" + "par" + "}";
                    // Same header and letter-window format as in the combined pass, built from
                    // this pharmacy's own data.
                    brieffenstertext = apo.ApoName +
                                       (apo.Strasse == "" ? "" : " · " + apo.Strasse) +
                                       (apo.Plz == "" ? "" : " · " + apo.Plz) +
                                       (apo.Ort == "" ? "" : " · " + apo.Ort);

                    // Named "Standard - " plus name and town, for example "Standard - A, B", and
                    // otherwise filled with the same defaults as the combined records.
                    arrFTexte.Add(new FormularTexte(
                        0, // textnr
                        "Standard - " + apo.ApoName + ", " + apo.Ort, // Bezeichnung
                        rtfkopftext, // rtfkopftext
                        0, // kopftextTop
                        0, // kopftextLeft
                        35, // kopftextHeight
                        183, // kopftextWidth
                        rtffusstext, // rtffusstext
                        0, // fusstextTop
                        0, // fusstextLeft
                        fusstextHeight, // fusstextHeight (wird in der List und/oder HTML gar nicht genutzt.)
                        fusstextWidth, // fusstextWidth (wird in der List und/oder HTML gar nicht genutzt.)
                        brieffenstertext, // brieffenstertext
                        zusatztextQuittungen, // rtfzusatz
                        kopflogo, // kopflogo
                        0, // kopflogoTop
                        0, // kopflogoLeft
                        0, // kopflogoHeight
                        0, // kopflogoWidth
                        fusslogo, // fusslogo
                        0, // fusslogoTop
                        0, // fusslogoLeft
                        0, // fusslogoHeight
                        0, // fusslogoWidth
                        "", // ortsangabeStempel
                        10, // pageTopMargin
                        15, // pageLeftMargin
                        10, // pageRightMargin
                        10, // pageBottomMargin
                        "Standarddrucker" // printerName
                        ));
                }
            }
            // The array holds the combined records first, in main-pharmacy order, followed by any
            // per-pharmacy records in input order.
            return (FormularTexte[])arrFTexte.ToArray(typeof(FormularTexte));
        }
    }
}
