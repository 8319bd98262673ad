/*
 * Stores and reads named text blobs in the table RTFTexte of the STAMM catalog, with the column
 * Bezeichnung as the lookup key. An instance holds a name and a text, and doInsertUpdateRTFTexte
 * writes them by encoding the text as UTF-8 bytes into an Image parameter. The static readers
 * decode that column with UTF-8 again, so a saved string comes back unchanged. SaveRTFTextString
 * and SaveRTFTextFile first ask isBezeichnungExists and then choose update or insert, so one save
 * uses two separate connections. Every database method opens its own connection from DBWork, logs
 * any exception and rethrows it, and closes the reader, where there is one, and the connection in
 * finally.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Text;
using System.IO;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Die Klasse stellt Rich-Text-Format (RTF)-Texte zur Verfuegung.
    /// Plugin-Entwickler kann ueber die Klasse RTFTexte Informationen speichern und abfragen.
    /// Die Informationen koennen in RTF sein und beliebig gross sein, es wird lediglich nach dem Namen der Information gesucht.
    ///
    /// </summary>
    public class RTFTexte
    {
        private const string NL = "\n";
        /// <summary>
        /// These two values pick the SQL text in doInsertUpdateRTFTexte; any other value would
        /// leave the command text empty.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;

        /// <summary>
        /// The name is the key in every WHERE clause of this class; the text stays a .NET string
        /// until a write turns it into bytes.
        /// </summary>
        private string bezeichnung = "";
        private string rTFText = "";

        public RTFTexte(string bezeichnung, string rTFText)
        {
            this.bezeichnung = bezeichnung;
            this.rTFText = rTFText;
        }

        public string Bezeichnung
        {
            get { return bezeichnung; }
        }

        public string RTFText
        {
            get { return rTFText; }
        }
        //-------------------------------------------------------------------------
        // Löschen der RTFTexte
        //-------------------------------------------------------------------------
        public static bool doDeleteRTFTexte(string bezeichnung)
        {
            // A name that matches no row is not an error: ExecuteNonQuery then returns 0 and the
            // method returns false.
            SqlConnection conn = null;
            bool deleted = false;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE Stamm..RTFTexte WHERE Bezeichnung = @Bezeichnung";
                cmd.Parameters.Add("@Bezeichnung", System.Data.SqlDbType.NVarChar, 50);
                cmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                cmd.Prepare();
                deleted = cmd.ExecuteNonQuery() > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RTFTexte", "Exception bei Methode: doDeleteRTFTexte():\n\n" + e.ToString());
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
            return deleted;
        }

        /**
         * Ein neuer Datensatz wird in die Tabelle eingefuegt.
         */
        public bool DoInsertRTFTexte()
        {
            return doInsertUpdateRTFTexte(MODE_INSERT);
        }

        /**
         * Der entsprechende Datensatz wird geaendert.
         * Der zu aendernde Datensatz wird ueber die Bezeichnung gefunden.
         */
        public bool DoUpdateRTFTexte()
        {
            return doInsertUpdateRTFTexte(MODE_UPDATE);
        }

        /// <summary>
        /// Both public write methods pass through here; the mode only changes the SQL, and
        /// parameters, error handling and cleanup are shared.
        /// </summary>
        private bool doInsertUpdateRTFTexte(byte insertUpdate)
        {
            string sqlCmd = "";

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sqlCmd =
                    "INSERT INTO \n" +
                    "Stamm..RTFTexte (\n" +
                    " Bezeichnung\n" +
                    " , RTFText\n" +
                    ") \n" +
                    "Values (\n" +
                    " @Bezeichnung\n" +
                    " , @RTFText\n" +
                    ")";
                    break;

                case MODE_UPDATE:
                    // The update rewrites only RTFText and finds the row by name; for an unknown
                    // name it affects 0 rows and ends in the warning branch below.
                    sqlCmd =
                    "UPDATE Stamm..RTFTexte SET \n" +
                    " RTFText = @RTFText\n" +
                    "WHERE\n" +
                    "Bezeichnung = @Bezeichnung";
                    break;
            }

            SqlConnection conn = null;
            bool inORupdated = false;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = new SqlCommand(sqlCmd, conn);

                // UTF-8 is the encoding the readers use as well; for example a text holding one
                // "ä" becomes two bytes here and two bytes are decoded back into the same single
                // character.
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                byte[] buffer = encoding.GetBytes(this.rTFText);

                cmd.Parameters.Add(new SqlParameter("@Bezeichnung", SqlDbType.NVarChar, 50));
                // The parameter size is the exact byte count, so an empty text is stored as a
                // zero-length value.
                cmd.Parameters.Add(new SqlParameter("@RTFText", SqlDbType.Image, buffer.Length));

                cmd.Parameters["@Bezeichnung"].Value = this.bezeichnung;
                cmd.Parameters["@RTFText"].Value = buffer;
                // A zero-row result does not throw; it shows a modal warning and the method
                // returns false, which callers get as their result.
                if (cmd.ExecuteNonQuery() > 0)
                {
                    inORupdated = true;
                } else {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "RTFTexte", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateRTFTexte():\n\n" + e.ToString());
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
            return inORupdated;
        }

        /// <summary>
        /// Diese Methode Inserted oder Updatet anhand der Bezeichnung einen RTF-Text mit übergebenen String.
        /// </summary>
        /// <param name="bezeichnung">Name bzw. Bezeichnung für RTFText</param>
        /// <param name="rTFText">RTFString</param>
        /// <returns>Wahr, wenn das Einfügen/Aktualisieren erfolgreich war, sonst Falsch</returns>
        public static bool SaveRTFTextString(string bezeichnung, string rTFText)
        {
            RTFTexte rTFTexte = new RTFTexte(bezeichnung, rTFText);
            // The existence check and the following write run on separate connections, so the
            // choice rests on the table state at the time of the check.
            if (isBezeichnungExists(bezeichnung))
            {
                return rTFTexte.DoUpdateRTFTexte();
            } else {
                return rTFTexte.DoInsertRTFTexte();
            }
        }//speichereRTF

        /// <summary>
        /// Diese Methode Inserted oder Updatet anhand der Bezeichnung einen RTF-Text mit übergebener Datei.
        /// </summary>
        /// <param name="bezeichnung">Name bzw. Bezeichnung für RTFText</param>
        /// <param name="rTFFile">rtf-Datei als vollständiger Pfad, z.Bsp.: c:/Temp/test.rtf</param>
        /// <returns>Wahr, wenn das Einfügen/Aktualisieren erfolgreich war, sonst Falsch</returns>
        public static bool SaveRTFTextFile(string bezeichnung, string rTFFile)
        {
            bool addOrUpdate = false;
            // A missing file gives a message box and false rather than an exception.
            if (!File.Exists(rTFFile))
            {
                MessageBox.Show("RTFdatei <" + rTFFile + "> ist nicht angelegt.", "SaveRTFTextFile", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return addOrUpdate;
            }

            string rTFText = "";
            try
            {
                // ReadAllText detects the encoding from a byte order mark and otherwise reads
                // UTF-8; a read error is logged and rethrown, so execution reaches the block below
                // only with addOrUpdate set to true.
                rTFText = File.ReadAllText(rTFFile);
                addOrUpdate = true;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RTFTexte", "Exception bei Methode: SaveRTFTextFile():\n\n" + e.ToString());
                throw;
            }

            if (addOrUpdate)
            {
                RTFTexte rTFTexte = new RTFTexte(bezeichnung, rTFText);
                if (isBezeichnungExists(bezeichnung))
                {
                    return rTFTexte.DoUpdateRTFTexte();
                }
                else {
                    return rTFTexte.DoInsertRTFTexte();
                }
            }
            return addOrUpdate;
        }

        //-------------------------------------------------------------------------
        // Findet RTFTexte anhand von Bezeichnung
        //-------------------------------------------------------------------------
        /// <summary>
        /// Diese Funktion gibt einen RTF-Text anhand seiner Bezeichnung als RTFTexte-Objekt zurück.
        /// Bsp.:
        /// rTFTexte = RTFTexte.getRTFTexteForBezeichnung("ApothekenAdressen");
        /// </summary>
        /// <param name="bezeichnung">Name bzw. Bezeichnung für RTF-Text</param>
        /// <returns>RTF-Text zur Bezeichnung als RTFTexte-Objekt oder null</returns>
        public static RTFTexte getRTFTexteForBezeichnung(string bezeichnung)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            RTFTexte rTFTexte = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT * FROM Stamm..RTFTexte WHERE Bezeichnung = @Bezeichnung";
                cmd.Parameters.Add("@Bezeichnung", System.Data.SqlDbType.NVarChar, 50);
                cmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                // Only the first matching row is used; with no row the method returns null.
                if (reader.HasRows)
                {
                    reader.Read();
                    // The first GetBytes call passes a null buffer and so returns the total length
                    // of the field, which sizes the array; the second call fills it. For a
                    // 1200-byte value the array has 1200 entries and readCount is 1200.
                    int rTFTextAttributPosition = reader.GetOrdinal("RTFText");
                    //Für die RTFText-Bildspalte ist der PushStream Modus nötig.
                    byte[] rtfTextByteArray = new byte[(System.Convert.ToInt32(reader.GetBytes(rTFTextAttributPosition, 0, null, 0, Int32.MaxValue)))];
                    long readCount = reader.GetBytes(rTFTextAttributPosition, 0, rtfTextByteArray, 0, rtfTextByteArray.Length);
                    // Only readCount bytes are decoded, the same UTF-8 that the write used.
                    string textString = new System.Text.UTF8Encoding().GetString(rtfTextByteArray, 0, System.Convert.ToInt32(readCount));
                    // The name is taken from the row, not from the argument.
                    rTFTexte = new RTFTexte(Tools.getStringField(reader, "Bezeichnung"),
                    textString
                    );
                }
                return rTFTexte;

            }
            catch (Exception e)
            {
                Log.getInstance().error("RTFTexte", "Exception bei Methode: getRTFTexteForBezeichnung():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection so the connection is not left with an
                // open reader.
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

        //-------------------------------------------------------------------------
        // Abfragen ob Bezeichnung vorhanden ist
        //-------------------------------------------------------------------------
        public static bool isBezeichnungExists(string bezeichnung)
        {
            SqlConnection conn = null;
            SqlDataReader reader = null;
            bool hasRows = false;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "SELECT * FROM Stamm..RTFTexte WHERE Bezeichnung = @Bezeichnung";
                cmd.Parameters.Add("@Bezeichnung", System.Data.SqlDbType.NVarChar, 50);
                cmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                // Only HasRows is read; the row data itself is never fetched.
                hasRows = reader.HasRows;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RTFTexte", "Exception bei Methode: isBezeichnungExists():\n\n" + e.ToString());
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
            return hasRows;
        }

        /// <summary>
        /// Liefert alle RTFTexten als ArrayList...
        /// </summary>
        /// <returns>ArrayList mit Bezeichnungen und Texten der RTFTexte</returns>
        public static ArrayList getAllRTFTexteAsArray()
        {
            SqlConnection conn = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = conn.CreateCommand();
                conn.Open();
                // There is no filter and no ORDER BY, so the list order is the order in which the
                // server returns the rows.
                cmd.CommandText = "SELECT * FROM Stamm..RTFTexte";
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                ArrayList rtfTexteAL = new ArrayList();
                while (reader.Read())
                {
                    string bezeichnung = Tools.getStringField(reader, "bezeichnung");
                    int rTFTextAttributPosition = reader.GetOrdinal("RTFText");
                    //Für die RTFText-Bildspalte ist der PushStream Modus nötig.
                    byte[] rtfTextByteArray = new byte[(System.Convert.ToInt32(reader.GetBytes(rTFTextAttributPosition, 0, null, 0, int.MaxValue)))];
                    // Same two-step read as in getRTFTexteForBezeichnung: length first, then the
                    // bytes, then UTF-8 decoding.
                    long readCount = reader.GetBytes(rTFTextAttributPosition, 0, rtfTextByteArray, 0, rtfTextByteArray.Length);
                    string textString = new System.Text.UTF8Encoding().GetString(rtfTextByteArray, 0, System.Convert.ToInt32(readCount));
                    // Each list element is itself an ArrayList with two entries: index 0 the name,
                    // index 1 the decoded text.
                    ArrayList elementAL = new ArrayList();
                    elementAL.Add(bezeichnung);
                    elementAL.Add(textString);
                    rtfTexteAL.Add(elementAL);
                }
                return rtfTexteAL;
            }
            catch (Exception e)
            {
                Log.getInstance().error("RTFTexte", "Fehler beim Ermitteln der RTFTexte", e);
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
        }//getAllRTFTexteAsArray

    }//end class
}//end namespace
