/*
 * Models one archived document both as an XML-serialisable transfer object and as a row of
 * stamm..AkteDocs, with methods that count, load, insert, update, mark and delete such rows. New
 * documents are built from raw bytes, which the constructor also keeps as Base64 for XML; rows
 * loaded from the table return metadata only. Timestamps are held as strings from Tools and parsed
 * to DateTime only when written. Each database method opens its own STAMM connection, runs one
 * prepared parameterised command, logs and rethrows failures, and closes the connection in
 * finally. Removal is either a physical DELETE or the status 'D'.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

using System.Xml;
using System.Xml.Serialization;

using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib;


/// <summary>
/// Klasse kapselt die Apoarchiv-Einzeldokumente. Mit Zugriffsmethoden.
/// </summary>
namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    /// <summary>
    /// Root element name for XML serialisation. Only the public fields marked XmlElement take part;
    /// fields marked XmlIgnore, such as the schema name and the raw image bytes, are lost on a
    /// serialise and deserialise round trip.
    /// </summary>
    [XmlRoot("AkteDoc")]
    /// <summary>
    /// Klasse kapselt die Apoarchiv-Einzeldokumente. Mit Zugriffsmethoden.
    /// </summary>
    public class AkteDoc
    {
        #region AkteDocLastActionStati

        /// <summary>
        /// One-letter status codes kept in lastAction and written to the Char(1) LastAction column.
        /// isNew, isTransfered and isDeleted compare against them with exact, case-sensitive string
        /// equality. GetDocsForAktenId filters on the literal 'D', which equals DELETED.
        /// </summary>
        public const string NEW = "N";
        public const string TRANSFERED = "T";
        public const string DELETED = "D";
        public const string UPDATED_METADATA = "u";
        public const string ERROR = "E";
        public const string PURGED_BY_RZ = "P";

        #endregion // AkteDocLastActionStati

        #region ViewingModes

        /// <summary>
        /// Values kept in viewState and exposed through ViewingMode; the image constructor starts
        /// every new document in VIEWING_MODE_GANZE_SEITE.
        /// </summary>
        public const int VIEWING_MODE_GANZE_SEITE = 0;
        public const int VIEWING_MODE_ZOOM = 1;

        #endregion // ViewingModes

        #region Fields

        /// <summary>
        /// Primary key in AkteDocs. The image constructor leaves it at 0. insert sends this value
        /// unchanged as DocId and does nothing when a row with that id already exists.
        /// </summary>
        [XmlElement("docId")]
        public long docId;

        /// <summary>
        /// Key of the file the document belongs to. GetDocsForAktenId, GetAnzahlDocsForAktenId and
        /// the per-file delete and mark methods select rows by it.
        /// </summary>
        [XmlElement("akteId")]
        public long akteId; // Muss >= 10000 sein.

        [XmlElement("apoik")]
        public int apoik;

        [XmlElement("bezeichnung")]
        public string bezeichnung;

        /// <summary>
        /// Document content as Base64 text so it can travel inside XML. The image constructor fills
        /// it from imageDataJPG and the row constructor sets it to an empty string. insert and
        /// update never write it, so loaded rows carry no content.
        /// </summary>
        [XmlElement("docDataBase64")]
        public string docDataBase64;

        /// <summary>
        /// Size in bytes exactly as passed by the caller, not derived from the image array;
        /// getSizeMB converts it to megabytes.
        /// </summary>
        [XmlElement("dataSizeBytes")]
        public long dataSizeBytes;

        /// <summary>
        /// Written to a VarChar(56) column, which is wide enough for a SHA-224 digest in
        /// hexadecimal form (224 bits at 4 bits per digit = 56 characters).
        /// </summary>
        [XmlElement("sha224Hash")]
        public string sha224Hash;

        /// <summary>
        /// Import time as a string produced by Tools.getApoarchivDateTimeAsString; getAddingDate
        /// parses it back for the DateTime parameter in insert.
        /// </summary>
        [XmlElement("addingDate")]
        public string addingDate;

        /// <summary>
        /// Transfer time in the same string form. The image constructor does not set it, yet insert
        /// still passes it through getStoringDate.
        /// </summary>
        [XmlElement("storingDate")]
        public string storingDate;

        /// <summary>
        /// Holds one of the status constants above. It must be non-null before isNew, isTransfered
        /// or isDeleted is called, because they call Equals on it and throw NullReferenceException
        /// otherwise.
        /// </summary>
        [XmlElement("lastAction")]
        public string lastAction; // 'N' -> Noch nicht transferiert; 'T' -> Transferiert; 'D' -> Gelöscht. 'U' -> Metadaten aktualisiert seit letztem Transfer. 'E' -> Fehler beim Replizieren.

        /// <summary>
        /// Search tags, stored in a column of up to 512 characters. insert and update replace null
        /// or empty tags with a single space, and the loaders trim them again, so a blank value
        /// reads back as an empty string.
        /// </summary>
        [XmlElement("tags")]
        public string tags;

        /// <summary>
        /// Viewing mode number, matching the ViewingModes constants; also reachable through
        /// ViewingMode.
        /// </summary>
        [XmlElement("viewState")]
        public int viewState;

        /// <summary>
        /// Set to the current local time by insert and update just before writing, so any value
        /// placed here by the caller is overwritten on every save.
        /// </summary>
        [XmlElement("lastChangeDate")]
        public string lastChangeDate;

        /// <summary>
        /// File extension without a dot, written to a VarChar(16) column.
        /// </summary>
        [XmlElement("dateiendung")]
        public string dateiendung;

        /// <summary>
        /// Visibility flag kept as a byte, written to a TinyInt column and read back with GetByte.
        /// </summary>
        [XmlElement("isvisible")]
        public byte isvisible;

        // !Nicht XML-serialisierbar!

        [XmlIgnore]
        public String schemaName;

        /// <summary>
        /// Raw document bytes. Not serialised, so after an XML round trip only docDataBase64
        /// carries the content, which getImageDataAsJPG decodes on demand.
        /// </summary>
        [XmlIgnore]
        public byte[] imageDataJPG;

        /// <summary>
        /// Width and height held in memory only, through SizeXY; neither serialised nor stored in
        /// the database.
        /// </summary>
        private Size sizeXY;

        #endregion // Fields

        #region Propertys

        [XmlIgnore]
        public Size SizeXY
        {
            get { return sizeXY; }
            set { sizeXY = value; }
        }

        /// <summary>
        /// Alias for viewState. Marked XmlIgnore so the value appears only once in the XML, under
        /// viewState.
        /// </summary>
        [XmlIgnore]
        public int ViewingMode
        {
            get { return viewState; }
            set { viewState = value; }
        }

        #endregion // Propertys

        #region Methods

        /// <summary>
        /// Gibt true zurück, wenn das Dokument übertragen wurde.
        /// </summary>
        /// <returns>true, wenn Dokument bereits übertragen wurde.</returns>
        public bool isTransfered()
        {
            return lastAction.Equals(TRANSFERED);
        }

        /// <summary>
        /// True only when lastAction equals NEW ("N"); throws NullReferenceException if lastAction
        /// is null.
        /// </summary>
        public bool isNew()
        {
            return lastAction.Equals(NEW);
        }

        #endregion // Methods

        #region Constructors

        /// <summary>
        /// Default-Konstruktor fur die Serialisierung/Erstellung (!) zu neuen AkteDoc-Objekten.
        /// </summary>
        public AkteDoc()
        { }

        /// <summary>
        /// Konstruktor. Achtung: DocId wird auf 0 gesetzt (Primäschlüsselgenerierung erfolgt bei INSERT).  
        /// docDataBase64 wird automatisch durch imageDataJPG errechnet.
        /// </summary>
        /// <param name="akteId">Akten-Id.</param>
        /// <param name="apoIK">ApoIK des Dokumenteneigentümers.</param>
        /// <param name="schemaName">ApoIK-Schemaname des Dokumenteneigentümers.</param>
        /// <param name="bezeichnung">Bezeichnung des Dokumentes (Bezeichnung/Betreff).</param>
        /// <param name="imageDataJPG">Binärdaten des Dokumentes.</param>
        /// <param name="dataSize">Reale Datengröße des Dokumentes.</param>
        /// <param name="sha224Hash">Hash der Dokument-Datei.</param>
        /// <param name="lastAction">Enthält die String-Konstante 'AkteDocLastActionStati.NEW'</param>
        /// <param name="dateiendung">Dateiendung als String (ohne Punkt).</param>
        /// <param name="isvisible">'true'-> Dokument ist bei Anzeige der Akte sichtbar (default); 'false' -> Dokument ist bei Anzeige der Akte unsichtbar.</param>
        public AkteDoc(long akteId, int apoIK, String schemaName, String bezeichnung, byte[] imageDataJPG, long dataSize, String sha224Hash, String lastAction, String dateiendung, 

            byte isvisible)
        {
            this.akteId = akteId;
            this.apoik = apoIK;
            this.schemaName = schemaName;
            this.bezeichnung = bezeichnung;
            this.imageDataJPG = imageDataJPG;
            // The Base64 copy is made once here, so later changes to imageDataJPG do not update
            // it. Convert.ToBase64String throws ArgumentNullException when imageDataJPG is null.
            this.docDataBase64 = Convert.ToBase64String(imageDataJPG);
            this.dataSizeBytes = dataSize;
            this.sha224Hash = sha224Hash;
            this.lastAction = lastAction;
            this.dateiendung = dateiendung;
            this.isvisible = isvisible;

            // The import timestamp comes from the local clock at construction. docId, storingDate,
            // lastChangeDate and tags stay at their defaults.
            this.addingDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);
            this.viewState = VIEWING_MODE_GANZE_SEITE;
        }

        /// <summary>
        /// Konstuktor.
        /// </summary>
        /// <param name="docId">Dokument-Id.</param>
        /// <param name="akteId">Akten-Id.</param>
        /// <param name="apoik">ApoIK des Dokumenteneigentümers.</param>
        /// <param name="schemaName">Apo-IK-Schemaname.</param>
        /// <param name="bezeichnung">Bezeichnung des Dokumentes (Bezeichnung/Betreff).</param>
        /// <param name="dataSizeBytes">Real verbrauchter Speicherplatz des Dokumentes.</param>
        /// <param name="sha224Hash">Hash der Dokument-Datei.</param>
        /// <param name="addingDate">Zeitstempel des Dokumentimportes.</param>
        /// <param name="storingDate">Zeitstempel des Transfervorganges.</param>
        /// <param name="lastAction">Status: 'N' -> Noch nicht transferiert; 'T' -> Transferiert; 'D' -> Gelöscht; 'U' -> Metadaten aktualisiert seit letztem Transfer; 'E' -> Fehler beim Replizieren. 'P' -> Purged by Reisezentrum.</param>
        /// <param name="tags">eindeutige Datentags für die Datensucheoption zur Dokumentzuordnung.</param>
        /// <param name="viewState">Dokumentansichtsmodus: 0 -> Im Viewer Ganze Seite; 1 -> Im Viewer Zoom zu 100%.</param>
        /// <param name="lastChangeDate">Zeitstempel letzte Änderung.</param>
        /// <param name="dateiendung">Dateiendung als String (ohne Punkt).</param>
        /// <param name="isvisible">'false' -> Dokument ist bei Anzeige der Akte unsichtbar; 'true' -> Dokument ist bei Anzeige der Akte sichtbar (default).</param>
        public AkteDoc(long docId, long akteId, int apoik, String schemaName, String bezeichnung,
            long dataSizeBytes, String sha224Hash, String addingDate, String storingDate, String lastAction,
            String tags, int viewState, String lastChangeDate, String dateiendung, byte isvisible)
        {
            // Used for rows read by GetDoc and GetDocsForAktenId; the dates arrive already
            // formatted as strings, and imageDataJPG stays null.
            this.docId = docId;
            this.akteId = akteId;
            this.apoik = apoik;
            this.schemaName = schemaName;
            this.bezeichnung = bezeichnung;
            this.dataSizeBytes = dataSizeBytes;
            // Loaded rows carry no content, so getImageDataAsJPG returns null for such objects
            // unless imageDataJPG or docDataBase64 is set later.
            this.docDataBase64 = "";
            this.sha224Hash = sha224Hash;
            this.addingDate = addingDate;
            this.storingDate = storingDate;
            this.tags = tags;
            this.viewState = viewState;
            this.lastAction = lastAction;
            this.lastChangeDate = lastChangeDate;
            this.dateiendung = dateiendung;
            this.isvisible = isvisible;
        }

        #endregion // Constructors

        //---

        #region DB-Methods

        /// <summary>
        /// Liefert die aktuellen binären Daten, wenn sie als JPG geladen wurden, 
        /// oder rekonstruiert sie aus Base64.
        /// </summary>
        /// <returns>JPG-Bildinformation oder null.</returns>
        public byte[] getImageDataAsJPG()
        {
            // Raw bytes take precedence when present and non-empty. The field's own array is
            // returned, so changes made by the caller affect this object.
            if ( (imageDataJPG != null) && 
                (imageDataJPG.Length > 0))
            {
                return imageDataJPG;
            }
            else
            {
                // Otherwise the Base64 text is decoded into a new array on every call, and invalid
                // Base64 raises FormatException. With both sources null or empty the method
                // returns null.
                if ((docDataBase64 != null) &&
                    (docDataBase64.Length > 0))
                {
                    return Convert.FromBase64String(docDataBase64);
                }
            }
            return null;
        }

        /// <summary>
        /// Berechnet die real verbaucht Datengröße in Mbyte eines Apoarchivdokument-Objektes.
        /// </summary>
        /// <returns>Datengröße in MB, auf zwei Nachkommastellen gerundet.</returns>
        public double getSizeMB()
        {
            // Divides twice by 1024 in floating point. Example: 1,572,864 bytes gives 1.5;
            // 1,000,000 bytes gives 0.9536…, rounded to 0.95. Math.Round with two digits rounds
            // halves to the even neighbour.
            double result = ((dataSizeBytes / 1024d) / 1024d);
            return Math.Round(result, 2);
        }

        /// <summary>
        /// Gibt den Zeitstempel als DateTime-Objekt zurück.
        /// </summary>
        /// <returns>Importzeitstempel.</returns>
        public DateTime getAddingDate()
        {
            // Converts the addingDate string back to DateTime through Tools; insert uses the
            // result as a typed parameter.
            return Tools.getApoarchivDateTimeFromString(addingDate);
        }

        /// <summary>
        /// Gibt den Transferzeitstempel als DateTime-Objekt zurück.
        /// </summary>
        /// <returns>Transferzeitstempel.</returns>
        public DateTime getStoringDate() {
            // Same conversion for storingDate; insert calls it even when the image constructor
            // left storingDate unset.
            return Tools.getApoarchivDateTimeFromString(storingDate);
        }

        /// <summary>
        /// Gibt den letzten Änderungszeitstempel als DateTime-Objekt zurück.
        /// </summary>
        /// <returns>Änderungszeitstempel.</returns>
        public DateTime getLastChangeDate() {
            // Same conversion for lastChangeDate, which insert and update set just before they
            // call this.
            return Tools.getApoarchivDateTimeFromString(lastChangeDate);
        }

        /// <summary>
        /// Ermittelt die Anzahl aller vorhandenen Dokumente zu einer Akte.
        /// </summary>
        /// <param name="aktenId">apoarchiv-Akten-Id.</param>
        /// <returns>Anzahl der gefundenen Dokumente zu Akten-Id oder 0 wenn nichts gefunden wurde.</returns>
        public static int GetAnzahlDocsForAktenId(long aktenId)
        {
            SqlConnection con = null;
		    try
		    {
			    // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();
                con.Open();

                SqlCommand cmd = con.CreateCommand();
                // COUNT(*) always returns exactly one row, so ExecuteScalar yields a number, 0
                // when the file has no documents. Rows with status 'D' are counted too, since
                // there is no LastAction filter.
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..AkteDocs WHERE AkteId = @AkteId";

                cmd.Parameters.Add("@AkteId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@AkteId"].Value = aktenId;
                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar());
		    }
            catch (Exception e)
            {
                // Logs the file id together with the exception object, then rethrows so the caller
                // sees the failure.
                Log.getInstance().error("AkteDoc", "Fehler bei Methode GetAnzahlDocsForAktenId() für Akte-Id:  " + aktenId, e);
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
        /// Tells whether any row already has this DocId. insert calls it first and returns without
        /// writing when it is true. It runs on its own connection, separate from the one insert
        /// opens afterwards.
        /// </summary>
        public static bool IsExistingDocId(long docId)
        {
            SqlConnection con = null;
		    try
		    {
			    // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();
                con.Open();

                SqlCommand cmd = con.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..AkteDocs WHERE DocId = @DocId";

                cmd.Parameters.Add("@DocId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@DocId"].Value = docId;
                cmd.Prepare();

                // The comparison with 0 turns the count into a flag, so duplicate DocIds still
                // just give true.
                return (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
		    }
            catch (Exception e)
            {
                Log.getInstance().error("AkteDoc", "Fehler bei Methode IsExistingDocId() für File-Id:  " + docId, e);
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
        /// Löscht alle Dokument-Datensätze zur Akten-Id.
        /// </summary>
        /// <param name="aktenId">Akten-Id.</param>
        public static void DeleteAllForAktenId(long aktenId)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Physically removes every document row of the file, whatever its LastAction,
                // using the same statement as DeleteByAkteId. UpdateSetDeletedForAktenId is the
                // variant that keeps the rows and only marks them 'D'.
                cmd.CommandText = "DELETE FROM stamm..AkteDocs WHERE AkteId = @AkteId";

                cmd.Parameters.Add("@AkteId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@AkteId"].Value = aktenId;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                // Only the exception text is logged, built into the message string; the exception
                // is then rethrown.
                Log.getInstance().error("AkteDoc", "Exception bei Methode: DeleteAllForAktenId():\n\n" + e.ToString());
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
        /// Löscht die Daten aus den DB-Tabellen.
        /// </summary>
        public void delete()
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Removes the row for this instance's docId outright instead of setting lastAction
                // to DELETED; the object itself is left unchanged.
                cmd.CommandText = "DELETE FROM stamm..AkteDocs WHERE DocId = @DocId";

                cmd.Parameters.Add("@DocId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@DocId"].Value = docId;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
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
        /// Ermittelt anhand des Dokument-Id ein Einzeldokument aus stamm..AkteDocs
        /// </summary>
        /// <param name="docId">Dokument-Id.</param>
        /// <returns>Objektinstanz AkteDoc.</returns>
        public static AkteDoc GetDoc(long docId)
        {
            AkteDoc result = null;
            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // DocId is the key, so at most one row is expected. Only the first row is read,
                // and null is returned when none matches.
                cmd.CommandText = "SELECT * FROM stamm..AkteDocs WHERE DocId = @DocId";

                cmd.Parameters.Add("@DocId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@DocId"].Value = docId;

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                // GetOrdinal works before Read because the column layout is known once
                // ExecuteReader returns, even for an empty result. A renamed column makes it throw
                // IndexOutOfRangeException.
                int colDocId = reader.GetOrdinal("DocId");
                int colAkteId = reader.GetOrdinal("AkteId");
                int colApoIK = reader.GetOrdinal("ApoIK");
                int colSchemaName = reader.GetOrdinal("SchemaName");
                int colBezeichnung = reader.GetOrdinal("Bezeichnung");
                int colDataSizeBytes = reader.GetOrdinal("DataSizeBytes");
                int colSHA224Hash = reader.GetOrdinal("SHA224Hash");
                int colAddingDate = reader.GetOrdinal("AddingDate");
                int colStoringDate = reader.GetOrdinal("StoringDate");
                int colLastAction = reader.GetOrdinal("LastAction");
                int colTags = reader.GetOrdinal("Tags");
                int colViewState = reader.GetOrdinal("ViewState");
                int colLastChangeDate = reader.GetOrdinal("LastChangeDate");
                int colDateiendung = reader.GetOrdinal("Dateiendung");
                int colIsVisible = reader.GetOrdinal("IsVisible");

                if (reader.Read())
                {
                    // The DATETIME columns are turned into strings with Tools to match the string
                    // fields. Tags is trimmed to undo the single space that insert stores for
                    // empty tags. GetString and GetDateTime throw on NULL cells, which ends the
                    // call through the catch block.
                    result = new AkteDoc(reader.GetInt64(colDocId), reader.GetInt64(colAkteId),reader.GetInt32(colApoIK), reader.GetString(colSchemaName),
                                       reader.GetString(colBezeichnung), reader.GetInt64(colDataSizeBytes), reader.GetString(colSHA224Hash),
                                       Tools.getApoarchivDateTimeAsString(reader.GetDateTime(colAddingDate)), Tools.getApoarchivDateTimeAsString(reader.GetDateTime(colStoringDate)), reader.GetString(colLastAction), reader.GetString(colTags).Trim(),
                                       reader.GetInt32(colViewState), Tools.getApoarchivDateTimeAsString(reader.GetDateTime(colLastChangeDate)), reader.GetString(colDateiendung), reader.GetByte(colIsVisible));
                }

                return result;
            }
            catch (Exception e)
            {
                // Logged with the class name as source because there is no instance in this static
                // method.
                Log.getInstance().error("AkteDoc", "Exception bei Methode: GetDoc():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // The reader is closed before its connection, and the return inside try still runs
                // this block.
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

        /// <summary>
        /// Ermittelt alle Dokumente Akten-Id.
        /// </summary>
        /// <param name="akteId">Akten-Id.</param>
        /// <param name="isWithDeleted">TRUE, wenn auch gelöschte Dokumente abgefragt werden sollen.</param>
        /// <returns>List<AkteDoc> mit Dokumenteninformationen.</returns>
        public static List<AkteDoc> GetDocsForAktenId(long akteId, bool isWithDeleted)
        {
            List<AkteDoc> ret = new List<AkteDoc>();
            // Example: isWithDeleted false produces "... WHERE AkteId = @AkteId AND LastAction !=
            // 'D'", while true leaves the filter off. Only this fixed literal is appended to the
            // statement.
            String whereCond = isWithDeleted ? "" : " AND LastAction != 'D'";

            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // There is no ORDER BY, so rows come back in whatever order the server returns
                // them.
                cmd.CommandText = "SELECT * FROM stamm..AkteDocs WHERE AkteId = @AkteId" + whereCond;

                cmd.Parameters.Add("@AkteId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@AkteId"].Value = akteId;

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                int colDocId = reader.GetOrdinal("DocId");
                int colAkteId = reader.GetOrdinal("AkteId");
                int colApoIK = reader.GetOrdinal("ApoIK");
                int colSchemaName = reader.GetOrdinal("SchemaName");
                int colBezeichnung = reader.GetOrdinal("Bezeichnung");
                int colDataSizeBytes = reader.GetOrdinal("DataSizeBytes");
                int colSHA224Hash = reader.GetOrdinal("SHA224Hash");
                int colAddingDate = reader.GetOrdinal("AddingDate");
                int colStoringDate = reader.GetOrdinal("StoringDate");
                int colLastAction = reader.GetOrdinal("LastAction");
                int colTags = reader.GetOrdinal("Tags");
                int colViewState = reader.GetOrdinal("ViewState");
                int colLastChangeDate = reader.GetOrdinal("LastChangeDate");
                int colDateiendung = reader.GetOrdinal("Dateiendung");
                int colIsVisible = reader.GetOrdinal("IsVisible");

                while (reader.Read())
                {
                    // Each row is built with the same column mapping as GetDoc, including the
                    // trimmed tags and formatted dates. A NULL in any read column aborts the whole
                    // list.
                    AkteDoc aktedoc = new AkteDoc(reader.GetInt64(colDocId), reader.GetInt64(colAkteId), reader.GetInt32(colApoIK), reader.GetString(colSchemaName),
                                        reader.GetString(colBezeichnung), reader.GetInt64(colDataSizeBytes), reader.GetString(colSHA224Hash), Tools.getApoarchivDateTimeAsString(reader.GetDateTime(colAddingDate)),
                                        Tools.getApoarchivDateTimeAsString(reader.GetDateTime(colStoringDate)), reader.GetString(colLastAction), reader.GetString(colTags).Trim(),reader.GetInt32(colViewState),
                                        Tools.getApoarchivDateTimeAsString(reader.GetDateTime(colLastChangeDate)), reader.GetString(colDateiendung), reader.GetByte(colIsVisible));
                    ret.Add(aktedoc);
                }
                // A file without documents gives an empty list, not null.
                return ret;
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteDoc", "Exception bei Methode: GetDocsForAktenId():\n\n" + e.ToString());
                throw;
            }
            finally
            {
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

        /// <summary>
        /// Fügt einen neuen Eintrag in die Tabelle 'stamm..AkteDocs' ein, falls die Dokument-Id noch nicht existiert.
        /// </summary>
        public void insert()
        {            
            // When the DocId already exists the method simply returns, with no update, no log
            // entry and no exception.
            if (IsExistingDocId(docId)) {
                return;
            }

			// Null or empty tags are stored as a single space; GetDoc and GetDocsForAktenId trim
			// it away again.
			if((tags == null) || (tags.Equals(""))) {
				tags = " ";
			}

            // The object's lastChangeDate is overwritten with the current local time before
            // writing, so after the call it matches the stored value.
            lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);

            // Logs the full ToString output, which reports only the Base64 length, not the
            // content.
            Log.getInstance().info(this, "stamm..AkteDocs - Insert Into DB ...\n" + ToString());

            SqlConnection con = null;

            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                con.Open();

                SqlCommand cmd = con.CreateCommand();
                cmd.CommandTimeout = 240;

                // The statement has no column list, so the fifteen values are matched to the
                // table's columns by position. Their order here must follow the column order of
                // stamm..AkteDocs.
                cmd.CommandText = "INSERT INTO stamm..AkteDocs " +
                                "VALUES (@DocId, @AkteId, @ApoIK, @SchemaName, @Bezeichnung, @DataSizeBytes, @SHA224Hash, @AddingDate, @StoringDate, @LastAction, @Tags, @ViewState, @LastChangeDate, @Dateiendung, @IsVisible)";

                // Sizes follow the column widths: SchemaName 7, Bezeichnung 32, hash 56, Tags 512
                // and extension 16 characters. Prepare needs an explicit size for every
                // variable-length parameter.
                cmd.Parameters.Add("@DocId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@AkteId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@SchemaName", System.Data.SqlDbType.VarChar, 7);
                cmd.Parameters.Add("@Bezeichnung", System.Data.SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@DataSizeBytes", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@SHA224Hash", System.Data.SqlDbType.VarChar, 56);
                cmd.Parameters.Add("@AddingDate", System.Data.SqlDbType.DateTime);
                cmd.Parameters.Add("@StoringDate", System.Data.SqlDbType.DateTime);
                cmd.Parameters.Add("@LastAction", System.Data.SqlDbType.Char, 1);
                cmd.Parameters.Add("@Tags", System.Data.SqlDbType.VarChar, 512);
                cmd.Parameters.Add("@ViewState", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@LastChangeDate", System.Data.SqlDbType.DateTime);
                cmd.Parameters.Add("@Dateiendung", System.Data.SqlDbType.VarChar, 16);
                cmd.Parameters.Add("@IsVisible", System.Data.SqlDbType.TinyInt);

                cmd.Parameters["@DocId"].Value = docId;
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Parameters["@ApoIK"].Value = apoik;
                cmd.Parameters["@SchemaName"].Value = schemaName;
                cmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                cmd.Parameters["@DataSizeBytes"].Value = dataSizeBytes;
                cmd.Parameters["@SHA224Hash"].Value = sha224Hash;
                // The date strings are parsed back to DateTime, so the DATETIME columns receive
                // typed values rather than text.
                cmd.Parameters["@AddingDate"].Value = getAddingDate();
                cmd.Parameters["@StoringDate"].Value = getStoringDate();
                cmd.Parameters["@LastAction"].Value = lastAction;
                cmd.Parameters["@Tags"].Value = tags;
                cmd.Parameters["@ViewState"].Value = viewState;
                cmd.Parameters["@LastChangeDate"].Value = getLastChangeDate();
                cmd.Parameters["@Dateiendung"].Value = dateiendung;
                cmd.Parameters["@IsVisible"].Value = isvisible;

                cmd.Prepare();
                cmd.ExecuteNonQuery();

                Log.getInstance().info(this, "Insert erfolgreich!");
            } 
            catch (Exception e) 
            {
                // Passes the exception object to the logger, then rethrows.
                Log.getInstance().error(this, "Fehler beim INSERT stamm..AkteDocs", e);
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
        /// Aktualisiert alle Daten, die nicht Primärschlüssel sind.
        /// </summary>
        public void update()
        {
			// Applies the same blank-tags rule as insert, so both paths store a single space for
			// empty tags.
			if((tags == null) || (tags.Equals(""))) {
				tags = " ";
			}

            // Refreshes the timestamp both on the object and, through the statement below, in the
            // row.
            lastChangeDate = Tools.getApoarchivDateTimeAsString(DateTime.Now);

            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Only these six columns change. AkteId, ApoIK, SchemaName, DataSizeBytes,
                // SHA224Hash, AddingDate, StoringDate and Dateiendung keep their stored values.
                // lastAction is written as the caller set it, and a docId without a matching row
                // updates nothing and raises no error.
                cmd.CommandText = "UPDATE stamm..AkteDocs " +
                                  "SET          Bezeichnung    = @Bezeichnung " +
                                  "      , LastAction     = @LastAction " +
                                  "      , Tags           = @Tags " +
                                  "      , ViewState      = @ViewState " +
                                  "      , IsVisible      = @IsVisible " +
                                  "      , LastChangeDate = @LastChangeDate " +
                                  "WHERE DocId = @DocId";

                cmd.Parameters.Add("@DocId", System.Data.SqlDbType.BigInt);

                cmd.Parameters.Add("@Bezeichnung", System.Data.SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@LastAction", System.Data.SqlDbType.Char, 1);
                cmd.Parameters.Add("@Tags", System.Data.SqlDbType.VarChar, 512);
                cmd.Parameters.Add("@ViewState", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@IsVisible", System.Data.SqlDbType.TinyInt);
                cmd.Parameters.Add("@LastChangeDate", System.Data.SqlDbType.DateTime);

                cmd.Parameters["@DocId"].Value = docId;

                cmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                cmd.Parameters["@LastAction"].Value = lastAction;
                cmd.Parameters["@Tags"].Value = tags;
                cmd.Parameters["@ViewState"].Value = viewState;
                cmd.Parameters["@IsVisible"].Value = isvisible;
                cmd.Parameters["@LastChangeDate"].Value = getLastChangeDate();

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: update() stamm..AkteDocs():\n\n" + e.ToString());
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
        /// Setzt alle Dokumente der Akte auf gelöscht ('D').
        /// </summary>
        /// <param name="akteId">Akten-Id.</param>
        public static void UpdateSetDeletedForAktenId(long akteId)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Marks every document of the file as deleted in one statement and keeps the rows.
                // LastChangeDate comes from the server's getDate(), not from the local clock that
                // update() uses.
                cmd.CommandText = "UPDATE stamm..AkteDocs " +
                                  "SET          LastAction     = @LastAction " +
                                  "      , LastChangeDate = getDate() " +
                                  "WHERE AkteId = @AkteId";

                cmd.Parameters.Add("@AkteId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@LastAction", System.Data.SqlDbType.Char, 1);

                cmd.Parameters["@AkteId"].Value = akteId;
                // The status comes from the DELETED constant, the same value GetDocsForAktenId
                // filters out and isDeleted checks.
                cmd.Parameters["@LastAction"].Value = AkteDoc.DELETED;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteDoc", "Exception bei Methode: update() stamm..UpdateSetDeletedForAktenId():\n\n" + e.ToString());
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
        #endregion // DB-Methods

        //---

        #region To-String-Methods

        /// <summary>
        /// Nur für Debugging-Zwecke!
        /// </summary>
        /// <returns>Informationsstring über die gekapselten Datenstrukturen.</returns>
        public override String ToString()
        {
            String result = "";

            try
            {
                // Null strings are concatenated as empty text and a null docDataBase64 is shown as
                // length 0, so the method works on half-filled objects.
                result = "AkteDoc [docId=" + docId +
                        ", akteId=" + akteId +
                        ", apoik=" + apoik +
                        ", bezeichnung=" + bezeichnung +
                        ", docDataBase64.Length=" + (docDataBase64 == null ? 0 : docDataBase64.Length) +
                        ", dataSizeBytes=" + dataSizeBytes +
                        ", sha224Hash=" + sha224Hash +
                        ", addingDate=" + addingDate +
                        ", storingDate=" + storingDate +
                        ", lastAction=" + lastAction +
                        ", tags=" + tags +
                        ", viewState=" + viewState +
                        ", lastChangeDate=" + lastChangeDate +
                        ", dateiendung=" + dateiendung +
                        ", isvisible=" + isvisible + "]";
            }
            catch (Exception e)
            {
                // Any exception is turned into the returned text, so this method never throws to
                // its caller, including the log call in insert.
                result = "Exception bei AkteDoc ToString(): " + e.ToString();
            }

            return result;
        }

        #endregion // To-String-Methods

        //---

        #region Delete-DB-Methods

        /// <summary>
        /// Überprüft, ob das Dokument als gelöscht markiert ist.
        /// </summary>
        /// <returns>true, wenn das Dokument gelöscht wurde.</returns>
        public bool isDeleted()
        {
            // Reflects only the in-memory lastAction; rows removed by delete, DeleteByDocId or
            // DeleteByAkteId are gone from the table rather than marked.
            return lastAction.Equals(AkteDoc.DELETED);
        }

        /// <summary>
        /// Löscht den Eintrag zur Dokument-Id aus der Doc-Tabelle.
        /// </summary>
        /// <param name="docId">Dokument-Id.</param>
        public static void DeleteByDocId(long docId)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Static counterpart of delete() for callers holding only the id; removes the row
                // outright.
                cmd.CommandText = "DELETE FROM stamm..AkteDocs WHERE DocId = @DocId";

                cmd.Parameters.Add("@DocId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@DocId"].Value = docId;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteDoc", "Exception bei Methode: DeleteByDocId():\n\n" + e.ToString());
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
        /// Löscht alle Einträge der Akte aus der Doc-Tabelle.
        /// </summary>
        /// <param name="akteId">Akten-Id.</param>
        public static void DeleteByAkteId(long akteId)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;

            try
            {
                // Abrufen der Verbindung für Catalog STAMM.
                con = DBWork.getConnectionForCatalogSTAMM();

                // Erzeugt ein CommandObjekt.
                cmd = con.CreateCommand();
                con.Open();

                // Same statement as DeleteAllForAktenId: removes all rows of the file regardless
                // of their status.
                cmd.CommandText = "DELETE FROM stamm..AkteDocs WHERE AkteId = @AkteId";

                cmd.Parameters.Add("@AkteId", System.Data.SqlDbType.BigInt);

                cmd.Parameters["@AkteId"].Value = akteId;

                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteDoc", "Exception bei Methode: DeleteByAkteId():\n\n" + e.ToString());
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
        #endregion // Delete-DB-Methods

    } // class AkteDoc
}
