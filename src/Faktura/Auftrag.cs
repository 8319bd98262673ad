/*
 * Maps rows of the Auftraege table to Auftrag objects and back, and turns an Auftrag into the
 * reduced, XML-serializable AuftragDTO. Every database method opens its own connection, runs its
 * SQL, logs any failure and closes the connection in finally. All of them except
 * ExecuteHousekeeping then rethrow the error. The AES key of an order exists in two forms: Insert
 * RSA-encrypts the in-memory Base64 key with the key pair looked up for the ApoIK before storing
 * it, and GetAlleAuftraege decrypts it through the same lookup when it builds objects. Every list
 * and lookup method passes a WHERE/ORDER BY fragment to that one reader, which skips rows it
 * cannot build rather than failing the whole query.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System;
using System.Drawing.Imaging;

namespace De.BradeFen.CommonLib.Objects.Faktura
{
    public class Auftrag
    {
        /// <summary>
        /// The numeric values are the codes stored in the TypeOfAuftrag column, and the queries
        /// below hard-code 0 and 1 in SQL text. Renumbering GKV or PKV therefore breaks those
        /// filters. ALL (-1) is used only as a "no filter" argument value.
        /// </summary>
        public enum TYPE_OF_AUFTRAG { ALL = -1, GKV = 0, PKV = 1, Unbekannt = 99 }
        /// <summary>
        /// These values are the StatusId codes in the table.
        /// GetAlleNichtVollstaendigUebertragenenAuftraege filters on the literals 0 and 1, so they
        /// must stay in step with Gescannt and TeilweiseUebertragen.
        /// </summary>
        public enum Status { Gescannt = 0, TeilweiseUebertragen = 1, Uebertragen = 2, Unbekannt = 99 }

        private int vorgangsId;
        private DateTime sendDate;
        private TYPE_OF_AUFTRAG typeOfAuftrag;
        private int apoIK;
        private string apoName;
        private int anzahlBelege;
        private Status statusId;
        private string workstation;
        private string username;
        /// <summary>
        /// Holds the key in the form Insert encodes and RSA-encrypts, and in the form
        /// GetAlleAuftraege produces after decrypting the stored column. It is not the column value
        /// itself.
        /// </summary>
        private string aesKeyBase64;
        private DateTime createDate;
        private string bezeichnung;
        /// <summary>
        /// Persisted on its own by UpdateDeletedImage, independent of the other fields.
        /// </summary>
        private int cntDeletedImages;


        public int VorgangsId { get => vorgangsId; set => vorgangsId = value; }
        public DateTime SendDate { get => sendDate; set => sendDate = value; }
        public TYPE_OF_AUFTRAG TypeOfAuftrag { get => typeOfAuftrag; set => typeOfAuftrag = value; }
        public int ApoIK { get => apoIK; set => apoIK = value; }
        public string ApoName { get => apoName; set => apoName = value; }
        public int AnzahlBelege { get => anzahlBelege; set => anzahlBelege = value; }
        public Status StatusId { get => statusId; set => statusId = value; }
        public string Workstation { get => workstation; set => workstation = value; }
        public string Username { get => username; set => username = value; }
        public string AesKeyBase64 { get => aesKeyBase64; set => aesKeyBase64 = value; }
        public DateTime CreateDate { get => createDate; set => createDate = value; }
        public string Bezeichnung { get => bezeichnung; set => bezeichnung = value; }
        public int CntDeletedImages { get => cntDeletedImages; set => cntDeletedImages = value; }

        /**
        In der DB liegt für jeden Auftrag ein symetrischer 256Bit Bit Key (der auch für die Verschlüsselung der Dateien genutzt wird),
        dieser Key ist mit den PublicKey der APO per RSA aber verschlüsselt.
        Somit ist mit dem korespondierenden EnCryptedRSAData.decryptSymetricAESKey_base64WithRSAKey
        aus dem aesKeyBase64 wieder der 256Bit Bit Key für die Entschlüsselung abrufbar
        PublicKey der APO und EnCryptedRSAData können vom akutellen PPOK i.d.R. abgerufen werden
        */
        public Auftrag(int vorgangsId, DateTime sendDate, TYPE_OF_AUFTRAG typeOfAuftrag, int apoIK, string apoName,
                                         int anzahlBelege, Status statusId, string workstation,
                                         string username, string aesKeyBase64, DateTime createDate, string bezeichnung, int cntDeletedImages)
        {
            // Only stores the values and validates nothing. The Base64 key is decoded later, by
            // getAESKey256Bit or Insert.
            this.vorgangsId = vorgangsId;
            this.sendDate = sendDate;
            this.typeOfAuftrag = typeOfAuftrag;
            this.apoIK = apoIK;
            this.apoName = apoName;
            this.anzahlBelege = anzahlBelege;
            this.statusId = statusId;
            this.workstation = workstation;
            this.username = username;
            this.aesKeyBase64 = aesKeyBase64;
            this.createDate = createDate;
            this.bezeichnung = bezeichnung;
            this.cntDeletedImages = cntDeletedImages;
        }



        /// <summary>
        /// Liefert den AES-Key des Auftrags als Byte-Array
        /// </summary>
        public byte[] getAESKey256Bit()
        {
            // Decodes on every call, so a null key or malformed Base64 surfaces here as the usual
            // Convert.FromBase64String exception and not at construction.
            return Convert.FromBase64String(aesKeyBase64);

        }


        public string getAESKey256BitAsBase64()
        {
            // Returns the stored string unchanged, with no decoding or decryption.
            return aesKeyBase64;
        }

        /// <summary>
        /// wird z.B im Pharmos-Service verwendet, da dort der verschlüsselte AES-Key immer bereits vorhanden ist ...
        /// </summary>
        public void setAESKey256Bit(string aesKeyBase64)
        {
            // Has the same effect as the AesKeyBase64 setter. The value must be Base64 that Insert
            // can decode before encrypting.
            this.aesKeyBase64 = aesKeyBase64;

        }



        /// <summary>
        /// Prüft ob ein Auftrag mit dieser VorgangsId
        /// schon in der DB vorhanden ist
        /// </summary>
        public static bool IsAuftragExistingForVorgangsId(int vorgangsId)
        {
            // Declared outside try so that finally can close whatever connection was obtained,
            // even when Open fails.
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                conn.Open();
                SqlCommand sqlCmd = conn.CreateCommand();
                // COUNT(*) always returns one row, so ExecuteScalar never comes back empty here.
                sqlCmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM Auftraege WHERE VorgangsId = @vorgangsId";
                sqlCmd.Parameters.Add("@vorgangsId", SqlDbType.Int);
                sqlCmd.Parameters["@vorgangsId"].Value = vorgangsId;
                sqlCmd.Prepare();

                // Any count above zero means true, so duplicate rows for the same VorgangsId still
                // report a single existing order.
                return (Convert.ToInt32(sqlCmd.ExecuteScalar()) > 0) ? true : false;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Auftrag", "Fehler bei Methode IsAuftragExistingForVorgangsId() für VorgangsId:  " + vorgangsId, ex);
                // Logs and rethrows, so a database error is not mistaken for "not existing".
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
        }


        /// <summary>
        /// Prüft ob noch ein Auftrag mit dieser apoIK für easyfaktura vorhanden ist
        /// </summary>
        public static bool IsAuftragExistingForApoIK(int apoIK)
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                conn.Open();
                SqlCommand sqlCmd = conn.CreateCommand();
                // Counts every row for the ApoIK, whatever its type or status.
                sqlCmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM Auftraege WHERE ApoIK = @apoIK";
                sqlCmd.Parameters.Add("@apoIK", SqlDbType.Int);
                sqlCmd.Parameters["@apoIK"].Value = apoIK;
                sqlCmd.Prepare();

                // Evaluated the same way as the VorgangsId check: any count above zero means true.
                return (Convert.ToInt32(sqlCmd.ExecuteScalar()) > 0) ? true : false;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Auftrag", "Fehler bei Methode IsAuftragExistingForApoIK() für ApoIK:  " + apoIK, ex);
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
        }


        /// <summary>
        /// Writes this object as one new row, using its current field values, and opens its own
        /// connection for that.
        /// </summary>
        public void Insert()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                conn.Open();
                SqlCommand sqlCmd = conn.CreateCommand();
                // Allows up to 240 seconds here, which is longer than the default the other
                // commands keep.
                sqlCmd.CommandTimeout = 240;
                // VALUES has no column list, so these thirteen values must line up with the
                // table's column order. Both getDate() slots take the server clock, which means
                // the sendDate and createDate fields of this object are never written.
                sqlCmd.CommandText = "INSERT INTO Auftraege VALUES (@VorgangsId, @ApoIK, @Bezeichnung, getDate(), @TypeOfAuftrag, @ApoName, @AnzahlBelege, @StatusId, @Workstation, @UserName, @AesKey, getDate(), @CntDeletedImages)";
                sqlCmd.Parameters.Add("@VorgangsId", SqlDbType.Int);
                sqlCmd.Parameters.Add("@ApoIK", SqlDbType.Int);
                // The VarChar lengths given here (64, 32, 1024) set the parameter sizes used for
                // these strings.
                sqlCmd.Parameters.Add("@Bezeichnung", SqlDbType.VarChar, 64);
                sqlCmd.Parameters.Add("@TypeOfAuftrag", SqlDbType.TinyInt);
                sqlCmd.Parameters.Add("@ApoName", SqlDbType.VarChar, 32);
                sqlCmd.Parameters.Add("@AnzahlBelege", SqlDbType.Int);
                sqlCmd.Parameters.Add("@StatusId", SqlDbType.Int);
                sqlCmd.Parameters.Add("@Workstation", SqlDbType.VarChar, 32);
                sqlCmd.Parameters.Add("@UserName", SqlDbType.VarChar, 32);
                sqlCmd.Parameters.Add("@AesKey", SqlDbType.VarChar, 1024);
                sqlCmd.Parameters.Add("@CntDeletedImages", SqlDbType.Int);

                sqlCmd.Parameters["@VorgangsId"].Value = vorgangsId;
                sqlCmd.Parameters["@ApoIK"].Value = apoIK;
                sqlCmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                // The enum goes in as its underlying number, for example PKV becomes 1.
                // GetTypeOfAuftragForId maps that number back on read.
                sqlCmd.Parameters["@TypeOfAuftrag"].Value = (int)typeOfAuftrag;
                sqlCmd.Parameters["@ApoName"].Value = apoName;
                sqlCmd.Parameters["@AnzahlBelege"].Value = anzahlBelege;
                sqlCmd.Parameters["@StatusId"].Value = (int)statusId;
                sqlCmd.Parameters["@Workstation"].Value = workstation;
                sqlCmd.Parameters["@UserName"].Value = username;
                // A null key is stored as an empty string. Any other key is decoded to bytes,
                // RSA-encrypted with the key pair found for this ApoIK and stored as Base64. This
                // is the counterpart of the decryption in GetAlleAuftraege.
                sqlCmd.Parameters["@AesKey"].Value = (aesKeyBase64 == null ? "" : new EnCryptedRSAData(getAESKey256Bit(), PrivatePublicOnlineKey.getKeyPairFromDB(apoIK)).getEnCryptedDataAsBase64());
                sqlCmd.Parameters["@CntDeletedImages"].Value = cntDeletedImages;
                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();
                Log.getInstance().info(this, "Hinzufügen erfolgreich!");
            }
            catch (Exception ex)
            {
                // Any failure, including one from the key lookup or encryption above, is logged
                // and rethrown, and no row is written.
                Log.getInstance().error(this, "Fehler beim INSERT faktura..Auftraege.", ex);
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
        }


        /// <summary>
        /// Removes the images and the order row for one VorgangsId as a single unit of work.
        /// </summary>
        public static void DeleteInklImagesByVorgangsId(int vorgangsId)
        {
            SqlConnection conn = null;
            SqlCommand sqlCmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                sqlCmd = conn.CreateCommand();
                conn.Open();
                // Both DELETE statements run inside this transaction, so neither takes effect
                // unless Commit is reached. If an exception skips Commit, closing the connection
                // in finally rolls back the pending transaction.
                SqlTransaction tran = conn.BeginTransaction();
                sqlCmd.Transaction = tran;
                // Images are deleted before the order row within the same batch. Both statements
                // share the single @VorgangsId parameter.
                sqlCmd.CommandText = "DELETE FROM faktura..Images WHERE VorgangsId = @VorgangsId\n";
                sqlCmd.CommandText += "DELETE FROM faktura..Auftraege WHERE VorgangsId = @VorgangsId";
                sqlCmd.Parameters.Add("@VorgangsId", SqlDbType.Int);
                sqlCmd.Parameters["@VorgangsId"].Value = vorgangsId;
                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();
                tran.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: DeleteInklImagesByVorgangsId():\n\n" + ex.ToString());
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
        }


        /// <summary>
        /// Persists the current statusId and stamps SendDate with the server time. The in-memory
        /// sendDate field stays unchanged.
        /// </summary>
        public void UpdateStatusIdWithSendDate()
        {
            SqlConnection conn = null;
            SqlCommand sqlCmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                sqlCmd = conn.CreateCommand();
                conn.Open();
                sqlCmd.CommandText = "UPDATE faktura..Auftraege SET StatusId = @StatusId, SendDate = getDate() WHERE VorgangsId = @VorgangsId";
                // The status goes in as a SmallInt parameter, carrying the enum's number, for
                // example Uebertragen is 2.
                sqlCmd.Parameters.Add("@StatusId", SqlDbType.SmallInt);
                sqlCmd.Parameters.Add("@VorgangsId", SqlDbType.Int);
                sqlCmd.Parameters["@StatusId"].Value = (int)statusId;
                sqlCmd.Parameters["@VorgangsId"].Value = vorgangsId;
                sqlCmd.Prepare();
                // The affected row count is not checked, so an unknown VorgangsId completes
                // without error.
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: UpdateStatusIdWithSendDate()", ex);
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
        }

        /// <summary>
        /// Writes only cntDeletedImages for this VorgangsId. The caller sets the field first, then
        /// calls this method.
        /// </summary>
        public void UpdateDeletedImage()
        {
            SqlConnection conn = null;
            SqlCommand sqlCmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                sqlCmd = conn.CreateCommand();
                conn.Open();
                sqlCmd.CommandText = "UPDATE faktura..Auftraege SET CntDeletedImages = @CntDeletedImages WHERE VorgangsId = @VorgangsId";
                sqlCmd.Parameters.Add("@CntDeletedImages", SqlDbType.Int);
                sqlCmd.Parameters.Add("@VorgangsId", SqlDbType.Int);
                sqlCmd.Parameters["@CntDeletedImages"].Value = cntDeletedImages;
                sqlCmd.Parameters["@VorgangsId"].Value = vorgangsId;
                sqlCmd.Prepare();
                // An update that matches no row passes without notice, the same as in the other
                // Update methods.
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: UpdateDeletedImage()", ex);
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
        }


        /// <summary>
        /// Writes only bezeichnung. It uses the same 64-character VarChar parameter as Insert.
        /// </summary>
        public void UpdateBezeichnung()
        {
            SqlConnection conn = null;
            SqlCommand sqlCmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                sqlCmd = conn.CreateCommand();
                conn.Open();
                sqlCmd.CommandText = "UPDATE faktura..Auftraege SET Bezeichnung = @Bezeichnung WHERE VorgangsId = @VorgangsId";
                sqlCmd.Parameters.Add("@Bezeichnung", SqlDbType.VarChar, 64);
                sqlCmd.Parameters.Add("@VorgangsId", SqlDbType.Int);
                sqlCmd.Parameters["@Bezeichnung"].Value = bezeichnung;
                sqlCmd.Parameters["@VorgangsId"].Value = vorgangsId;
                sqlCmd.Prepare();
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: UpdateBezeichnung()", ex);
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
        }

        /// <summary>
        /// StatusID: 
        /// - Gescannt (0)
        /// - TeilweiseUebertragen (1)
        /// - Uebertragen (2)
        /// </summary>
        public static List<Auftrag> GetAlleNichtVollstaendigUebertragenenAuftraege()
        {
            // Codes 0 and 1 are Gescannt and TeilweiseUebertragen. Sorting oldest first hands back
            // the longest-waiting orders first.
            return GetAlleAuftraege(" WHERE StatusId IN (0, 1) Order By CreateDate ASC");
        }

        public static List<Auftrag> GetAlleGKVAuftraege(int apoIK)
        {
            // The int is concatenated into the SQL text. 0 is the GKV code, and the newest orders
            // come first.
            return GetAlleAuftraege(" WHERE ApoIK = " + apoIK + " AND TypeOfAuftrag = 0 Order By CreateDate DESC");
        }

        public static List<Auftrag> GetAllePKVAuftraege(int apoIK)
        {
            // Same as the GKV query, but with code 1 for PKV.
            return GetAlleAuftraege(" WHERE ApoIK = " + apoIK + " AND TypeOfAuftrag = 1 Order By CreateDate DESC");
        }


        /// <summary>
        /// All types and statuses for the ApoIK, newest first.
        /// </summary>
        public static List<Auftrag> GetAlleAuftraegeForApoIK(int apoIK)
        {
            return GetAlleAuftraege(" WHERE ApoIK = " + apoIK + " Order By CreateDate DESC");
        }


        public static Auftrag FromVorgangsId(int vorgangsId)
        {
            // There is no ORDER BY, because at most one row is expected.
            List<Auftrag> content = GetAlleAuftraege(" WHERE VorgangsId = " + vorgangsId);
            // Returns null when no row matches, when several rows match, or when the only row was
            // skipped during loading, for example because no key pair was found.
            if (content != null && content.Count == 1)
            {
                return content[0];
            }

            return null;
        }

        internal static List<Auftrag> GetAlleAuftraege()
        {
            // An empty fragment selects the whole table in no defined order.
            return GetAlleAuftraege("");
        }

        /// <param name="typeOfAuftrag">entspricht -1 = ALL / 0 = GKV / 1 = PKV</param>
        internal static List<Auftrag> GetAlleAuftraegeForApoIKandTypeOfAuftrag(int apoIK, int typeOfAuftrag)
        {
            // A negative value adds no type condition. For example, -1 yields all types, while 1
            // appends " AND TypeOfAuftrag = 1".
            string sqlTypeOfAuftrag = (typeOfAuftrag < 0 ? "" : " AND TypeOfAuftrag = " + typeOfAuftrag);

            return GetAlleAuftraege(" WHERE ApoIK = " + apoIK + sqlTypeOfAuftrag + " Order By CreateDate DESC");
        }
        
        internal static List<Auftrag> GetAlleAuftraegeInJJJJMM(int jjjjmm, int apoIK, int typeOfAuftrag)
        {
            // Follows the same rule as above: a negative type means no type filter.
            string sqlTypeOfAuftrag = (typeOfAuftrag < 0 ? "" : " AND TypeOfAuftrag = " + typeOfAuftrag);

            // CONVERT style 112 renders CreateDate as eight digits in year-month-day order.
            // LEFT(…, 6) keeps the year and month, and that text is compared with jjjjmm as a
            // quoted string, so jjjjmm must have exactly six digits in the same order to match.
            return GetAlleAuftraege(" WHERE ApoIK = " + apoIK + sqlTypeOfAuftrag + " AND LEFT(CONVERT(varchar, CreateDate, 112), 6) = '" + jjjjmm + "'  Order By CreateDate DESC");
        }

        public static List<Auftrag> GetAlleAuftraegeVonJJJJMMTTbisJJJJMMTT(int apoIK, int vonJJJJMMTT, int bisJJJJMMTT, int typeOfAuftrag)
        {
            string sqlTypeOfAuftrag = (typeOfAuftrag < 0 ? "" : " AND TypeOfAuftrag = " + typeOfAuftrag);

            // Cuts CreateDate to its eight-digit year-month-day number and compares it as an INT.
            // BETWEEN includes both bounds and the time of day is dropped, so a bisJJJJMMTT equal
            // to the last day still takes in orders from all of that day.
            return GetAlleAuftraege(" WHERE  ApoIK = " + apoIK + " AND Convert(INT, LEFT(CONVERT(varchar, CreateDate, 112), 8)) BETWEEN " + vonJJJJMMTT + " AND " + bisJJJJMMTT + sqlTypeOfAuftrag + " Order By CreateDate DESC");
        }


        /// <summary>
        /// The single reader behind every list method. The fragment is appended after "SELECT *
        /// FROM Auftraege ", so it must begin with WHERE or ORDER BY, or be empty.
        /// </summary>
        private static List<Auftrag> GetAlleAuftraege(string sqlWhereBedingung)
        {
            SqlConnection conn = null;
            SqlCommand sqlCmd = null;
            List<Auftrag> content = new List<Auftrag>();
            SqlDataReader dr = null;

            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                sqlCmd = conn.CreateCommand();
                conn.Open();
                sqlCmd.CommandText = "SELECT * FROM Auftraege " + sqlWhereBedingung;
                sqlCmd.Prepare();

                // The reader has to be closed before the connection, which the finally block does
                // in that order.
                dr = sqlCmd.ExecuteReader();

                // Ordinals are resolved once, before the loop. A missing column throws here,
                // reaches the outer catch, and is rethrown.
                int oVorgangsId = dr.GetOrdinal("VorgangsId");
                int oApoIK = dr.GetOrdinal("ApoIK");
                int oBezeichnung = dr.GetOrdinal("Bezeichnung");
                int oSendDate = dr.GetOrdinal("SendDate");
                int oTypeOfAuftrag = dr.GetOrdinal("TypeOfAuftrag");
                int oApoName = dr.GetOrdinal("ApoName");
                int oAnzahlBelege = dr.GetOrdinal("AnzahlBelege");
                int oStatusId = dr.GetOrdinal("StatusId");
                int oWorkstation = dr.GetOrdinal("Workstation");
                int oUserName = dr.GetOrdinal("UserName");
                int oAESKey = dr.GetOrdinal("AESKey");
                int oCreateDate = dr.GetOrdinal("CreateDate");
                int oCntDeletedImages = dr.GetOrdinal("CntDeletedImages");

                while (dr.Read())
                {
                    // Read before the inner try so that the catch blocks can name the ApoIK of the
                    // failing row.
                    int pApoIK = dr.GetInt32(oApoIK);
                    try
                    {
                        // The key pair is fetched per row, so a call repeats for every order of
                        // the same ApoIK. A PrivatePublicOnlineKeyNotFoundException from here
                        // lands in the first catch below.
                        PrivatePublicOnlineKey privatePublicOnlineKey = PrivatePublicOnlineKey.getKeyPairFromDB(pApoIK);

                        int pVorgangsId = dr.GetInt32(oVorgangsId);
                        DateTime pSendDate = dr.GetDateTime(oSendDate);
                        // The column is read as a byte, matching the TinyInt used by Insert, and
                        // unknown codes become Unbekannt.
                        TYPE_OF_AUFTRAG pTypeOfAuftrag = GetTypeOfAuftragForId(dr.GetByte(oTypeOfAuftrag));
                        int pApoIK2 = dr.GetInt32(oApoIK);
                        string pApoName = dr.GetString(oApoName);
                        int pAnzahlBelege = dr.GetInt32(oAnzahlBelege);
                        Status pStatus = GetStatusForId(dr.GetInt32(oStatusId));
                        string pWorkstation = dr.GetString(oWorkstation);
                        string pUserName = dr.GetString(oUserName);
                        #region PPOK
                        // Die Passwort mit diesem PPOK verschlüsselt worden.  
                        string pAESKEY = new DeCryptedRSAData(Convert.FromBase64String(dr.GetString(oAESKey)), privatePublicOnlineKey).getDeCryptedDataAsBase64();
                        #endregion

                        DateTime pCreateDate = dr.GetDateTime(oCreateDate);
                        string pBezeichnung = dr.GetString(oBezeichnung);
                        int pCntDeletedImages = dr.GetInt32(oCntDeletedImages);

                        // The object is added only if every column read and the decryption
                        // succeeded.
                        Auftrag pAuftrag = new Auftrag(pVorgangsId, pSendDate, pTypeOfAuftrag, pApoIK2, pApoName, pAnzahlBelege, pStatus, pWorkstation, pUserName, pAESKEY, pCreateDate, pBezeichnung, pCntDeletedImages);
                        content.Add(pAuftrag);
                    }
                    catch (PrivatePublicOnlineKeyNotFoundException)
                    {
                        // A missing key pair only drops this row, logged at info level, and the
                        // loop continues.
                        Log.getInstance().info("Auftrag", "Fuer das ApoIK " + pApoIK + " konnte KEIN PPOK ermittelt werden!");
                    }
                    catch (Exception ex)
                    {
                        // Any other per-row error, such as a NULL in a column read with a typed
                        // getter, is logged and the row is left out. The returned list can
                        // therefore hold fewer orders than the query matched.
                        Log.getInstance().error("Auftrag", "Fehler beim Instanziieren eines Auftrags - GetAlleAuftraege().", ex);
                    }

                }
                // The list is never null. It can be empty.
                return content;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("Auftrag", "Exception bei Methode: getAlleAuftraege():\n\n" + ex.ToString());
                // Only failures outside the per-row handling reach this catch and are rethrown.
                throw;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Löscht zyklisch alle unnötigern Aufträge (u. die dazugehöhrenden Images) in easyfaktura
        /// </summary>
        public static void ExecuteHousekeeping()
        {
            // Deletes orders and images whose CreateDate is older than the configured retention
            // period in days.
            SqlConnection conn = null;
            SqlCommand sqlCmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogFAKTURA();
                sqlCmd = conn.CreateCommand();
                conn.Open();
                Log.getInstance().info("Auftrag", "Housekeeping easyfaktura - loeschen aller Auftraege u. Images die aelter als " + GlobalKonfiguration.easyfakturaVorhaltezeitInTagen + " Tage sind ...");

                // A timeout of 0 lets the batch run without a time limit, because the deletes can
                // touch many rows.
                sqlCmd.CommandTimeout = 0;
                // In SQL Server, getDate() minus a number subtracts that many days. With a
                // retention of 30, for example, every row created more than 30 days before the
                // current server time is removed.
                sqlCmd.CommandText = "DELETE FROM faktura..Auftraege WHERE CreateDate < (getDate() -" + GlobalKonfiguration.easyfakturaVorhaltezeitInTagen + ")\n";
                // The two DELETEs run as one batch without a transaction. If the second fails, the
                // first stays done.
                sqlCmd.CommandText += "DELETE FROM faktura..Images WHERE CreateDate < (getDate() -" + GlobalKonfiguration.easyfakturaVorhaltezeitInTagen + ")";
                sqlCmd.Prepare();
                // The logged count is the affected-row total that ExecuteNonQuery returns for the
                // whole batch.
                int ausgabe = sqlCmd.ExecuteNonQuery();
                Log.getInstance().info("Auftrag", "Housekeeping easyfaktura erfolgreich! Systemdatum: " + Convert.ToString(DateTime.Now) + " - Deleted Rows: " + ausgabe);

            }
            catch (Exception e)
            {
                // Unlike every other method here, the error is only logged and not rethrown, so
                // the caller sees no failure.
                Log.getInstance().error("Auftrag", "Exception bei Methode: ExecuteHousekeeping()", e);
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }

            }
        }



        /// <summary>
        /// Codes outside -1, 0 and 1 map to Unbekannt instead of throwing. For example, 5 becomes
        /// Unbekannt.
        /// </summary>
        static TYPE_OF_AUFTRAG GetTypeOfAuftragForId(int id)
        {
            switch (id)
            {
                case -1: return TYPE_OF_AUFTRAG.ALL;
                case 0: return TYPE_OF_AUFTRAG.GKV;
                case 1: return TYPE_OF_AUFTRAG.PKV;
                default: return TYPE_OF_AUFTRAG.Unbekannt;
            }
        }

        /// <summary>
        /// Codes 0 to 2 map to their status, and any other code, such as 7, becomes Unbekannt.
        /// </summary>
        static Status GetStatusForId(int id)
        {
            switch (id)
            {
                case 0: return Status.Gescannt;
                case 1: return Status.TeilweiseUebertragen;
                case 2: return Status.Uebertragen;
                default: return Status.Unbekannt;
            }
        }


        /// <summary>
        /// Copies eight fields into a new DTO. The key, status, dates and cntDeletedImages stay out
        /// of it.
        /// </summary>
        public AuftragDTO GetAuftragDTO()
        {
            AuftragDTO pAuftragDTO = new AuftragDTO();
            pAuftragDTO.vorgangsId = this.vorgangsId;
            pAuftragDTO.apoIK = this.apoIK;
            pAuftragDTO.apoName = this.apoName;
            // The enum goes out as its number, for example GKV becomes 0.
            pAuftragDTO.typeOfAuftrag = ((int)this.typeOfAuftrag);
            pAuftragDTO.workstation = this.workstation;
            pAuftragDTO.username = this.username;
            pAuftragDTO.anzahlBelege = this.anzahlBelege;
            pAuftragDTO.bezeichnung = this.bezeichnung;

            //pAuftragDTO.aesKeyBase64 wird nicht in per XML-Export übertragen!

            return pAuftragDTO;
        }
    }


    /// <summary>
    /// Wird per easyFaktura/eMediconsAPIService übergeben
    /// </summary>
    [XmlRoot("AuftragDTO")]
    public class AuftragDTO
    {
        /// <summary>
        /// The XML element names come from these attribute strings, not from the field names.
        /// Changing a string changes the serialized format.
        /// </summary>
        [XmlElement("vorgangsId")]
        public int vorgangsId;

        [XmlElement("typeOfAuftrag")]
        public int typeOfAuftrag;

        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("apoName")]
        public string apoName;

        [XmlElement("anzahlBelege")]
        public int anzahlBelege;

        [XmlElement("workstation")]
        public string workstation;

        [XmlElement("username")]
        public string username;

        [XmlElement("bezeichnung")]
        public string bezeichnung;

    }
}
