/*
 * Holds one personal address record keyed by akteId, which can be serialized to XML and stored in
 * the AkteAdressen table of the stamm catalog. The constructor that takes values fills every field
 * and then derives sha224Hash from them, so the hash matches the fields only until a field changes
 * without a new call to generateSHA224Hash. save asks IsExisting and then runs update or insert.
 * Each database method opens, uses and closes its own connection, so one save makes at least two
 * round trips. GetAkteAdressen rebuilds an instance from a row through the same constructor, which
 * computes the hash again from the values read.
 */
using System;
using System.Xml.Serialization;
using System.Text;

using De.BradeFen.CryptoLib;

using System.Data.SqlClient;

using De.BradeFen.DBCoreLib;
using System.Data;


namespace De.BradeFen.CommonLib.Objects.apoarchiv
{

    /// <summary>
    /// The public fields and their XmlElement names define the XML shape. An instance built by the
    /// parameterless constructor has a sha224Hash only if the XML gives one.
    /// </summary>
    [XmlRoot("AkteAdresse")]
    public class AkteAdresse
    {
        [XmlElement("akteId")]
        public long akteId;

        [XmlElement("egk")]
        public string eGK;

        [XmlElement("vorname")]
        public string vorname;

        [XmlElement("nachname")]
        public string nachname;

        [XmlElement("strasse")]
        public string strasse;

        [XmlElement("plz")]
        public string plz;

        [XmlElement("ort")]
        public string ort;

        [XmlElement("geburtstag")]
        public string geburtstag; // dd.MM.yyyy

        [XmlElement("telefon")]
        public string telefon;

        [XmlElement("email")]
        public string eMail;
        
        /// <summary>
        /// Goes into the hash as its decimal digits and into the database as TinyInt.
        /// </summary>
        [XmlElement("sex")]
        public byte sex;

        /// <summary>
        /// When set by generateSHA224Hash this is 56 hex characters, because SHA-224 yields 28
        /// bytes. That length matches the VarChar(56) parameter in insert and update.
        /// </summary>
        [XmlElement("sha224Hash")]
        public string sha224Hash;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and it leaves every field at
        /// its default.
        /// </summary>
        public AkteAdresse() { }

        public AkteAdresse(long akteId, string eGK, string vorname, string nachname, string strasse, string plz, string ort, string geburtstag, string telefon, string eMail, byte sex)
        {
            this.akteId = akteId;
            this.eGK = eGK;
            this.vorname = vorname;
            this.nachname = nachname;
            this.strasse = strasse;
            this.plz = plz;
            this.ort = ort;
            this.geburtstag = geburtstag;
            this.telefon = telefon;
            this.eMail = eMail;
            this.sex = sex;
            // This must stay after all the assignments, because the hash reads every field set
            // above except akteId.
            sha224Hash = generateSHA224Hash();
        }

        /// <summary>
        /// Parses geburtstag with Tools.getDateTimeForDDpMMpJJJJ and raises any result before
        /// 1900-01-01 to that date. For example, a parsed 1890-03-05 comes back as 1900-01-01, and
        /// 1950-06-01 passes unchanged.
        /// </summary>
        public DateTime getGeburtstag()
        {
            DateTime date = Tools.getDateTimeForDDpMMpJJJJ(geburtstag);
            DateTime minDate = new DateTime(1900, 1, 1);
            if (date.CompareTo(minDate) < 0)
            {
                date = minDate;
            }
            return date;

        }

        public string generateSHA224Hash()
        {
            Hasher hasher = new Hasher();
            StringBuilder sb = new StringBuilder();
            // The fields are joined in this fixed order with no separators. A null string adds
            // nothing, and sex adds its digits, so sex 2 appends "2". akteId is not part of the
            // input, so the same personal data under two akteIds gives the same hash.
            sb.Append(eGK).Append(vorname).Append(nachname).Append(strasse).Append(plz).Append(ort).Append(geburtstag).Append(telefon).Append(eMail).Append(sex);
            // Tools.GetBytes turns the joined text into bytes before hashing. The result is also
            // written to the field, so calling this method refreshes sha224Hash after edits.
            sha224Hash = hasher.getSHA224HexHashForByteArray(Tools.GetBytes(sb.ToString()));
            return sha224Hash;
        }

        /// <summary>
        /// Picks update or insert through a separate IsExisting query. It does not compute the hash
        /// again, so field edits made after construction are stored with the old hash unless
        /// generateSHA224Hash is called first.
        /// </summary>
        public void save()
        {
            if (IsExisting(akteId)) //Prüfung ob der Datensatz in der Tabelle AkteAdressen existiert
            {
                update(); //wenn der Datensatz schon vorhanden ist muss ein update ausgeführt werden
            }
            else
            {
                insert();
            }
        }

        // INSERT INTO AkteAdressen VALUES (@AkteId, @eGK, @Vorname, @Nachname, @Strasse, @Plz, @Ort, @Geburtstag, @Telefon, @EMail, @Sex, @SHA224Hash)
        private void insert()
        {
            // The existence check runs again here, so a row that is present by now makes insert
            // return without writing or logging, and the caller gets no sign that it was skipped.
            if (IsExisting(akteId))
            {
                return;
            }
            Log.getInstance().info(this, "stamm..AkteAdressen - Insert Into DB ...");
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // VALUES has no column list, so the table's column order must match these twelve
                // parameters.
                cmd.CommandText = "INSERT INTO stamm..AkteAdressen VALUES (@AkteId, @eGK, @Vorname, @Nachname, @Strasse, @Plz, @Ort, @Geburtstag, @Telefon, @EMail, @Sex, @SHA224Hash)";
                // The declared VarChar sizes limit how much of each string goes to the server,
                // while the hash is computed on the full strings.
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@eGK", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@Vorname", SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@Nachname", SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@Strasse", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@Plz", SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@Ort", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@Geburtstag", SqlDbType.DateTime);
                cmd.Parameters.Add("@Telefon", System.Data.SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@EMail", SqlDbType.VarChar, 50);
                cmd.Parameters.Add("@Sex", System.Data.SqlDbType.TinyInt);
                cmd.Parameters.Add("@SHA224Hash", SqlDbType.VarChar, 56);
                cmd.Parameters["@AkteId"].Value = akteId;
                // eGK is replaced with an empty string when null, as the other text fields are.
                cmd.Parameters["@eGK"].Value = eGK == null ? "" : eGK;
                cmd.Parameters["@Vorname"].Value = vorname == null ? "" : vorname;
                cmd.Parameters["@Nachname"].Value = nachname == null ? "" : nachname;
                cmd.Parameters["@Strasse"].Value = strasse == null ? "" : strasse;
                cmd.Parameters["@Plz"].Value = plz == null ? "" : plz; ;
                cmd.Parameters["@Ort"].Value = ort == null ? "" : ort;
                // Sends the clamped DateTime from getGeburtstag, not the geburtstag text.
                cmd.Parameters["@Geburtstag"].Value = getGeburtstag();
                cmd.Parameters["@Telefon"].Value = telefon == null ? "" : telefon;
                cmd.Parameters["@EMail"].Value = eMail == null ? "" : eMail;
                cmd.Parameters["@Sex"].Value = sex;
                // Sent as the field holds it; nothing in insert computes it again.
                cmd.Parameters["@SHA224Hash"].Value = sha224Hash;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..AkteAdressen.", e);
                // Rethrows after logging, so the caller gets the original exception.
                throw;
            }
            finally
            {
                // The connection is closed and disposed whether the command succeeded or threw.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        // UPDATE stamm..AkteAdressen SET ... WHERE AkteId = @AkteId
        private void update()
        {
            SqlConnection conn = null; //Verbindung zur Datenbank
            SqlCommand cmd = null; //SQL-Kommando das an die Datenbank geschickt werden soll
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM(); ; //Erzeugen der Datenbankverbindung
                cmd = conn.CreateCommand(); //Das Command soll das SQL Statement ausführen
                conn.Open(); // Öffnen der Verbindung
                // Matches on AkteId alone. If no row has that id, nothing changes and no error is
                // raised, because the affected row count is ignored.
                cmd.CommandText = "UPDATE stamm..AkteAdressen SET " +
                                  "         eGK         = @eGK    " +
                                  "       , Vorname     = @Vorname  " +
                                  "       , Nachname    = @Nachname  " +
                                  "       , Strasse     = @Strasse  " +
                                  "       , Plz         = @Plz  " +
                                  "       , Ort         = @Ort  " +
                                  "       , Geburtstag  = @Geburtstag  " +
                                  "       , Telefon     = @Telefon  " +
                                  "       , EMail       = @EMail  " +
                                  "       , Sex         = @Sex  " +
                                  "       , SHA224Hash  = @SHA224Hash  " +
                                  "WHERE AkteId = @AkteId";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters.Add("@eGK", SqlDbType.VarChar, 22);
                cmd.Parameters.Add("@Vorname", SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@Nachname", SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@Strasse", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@Plz", SqlDbType.VarChar, 10);
                cmd.Parameters.Add("@Ort", SqlDbType.VarChar, 40);
                cmd.Parameters.Add("@Geburtstag", SqlDbType.DateTime);
                cmd.Parameters.Add("@Telefon", System.Data.SqlDbType.VarChar, 30);
                cmd.Parameters.Add("@EMail", SqlDbType.VarChar, 50);
                cmd.Parameters.Add("@Sex", System.Data.SqlDbType.TinyInt);
                cmd.Parameters.Add("@SHA224Hash", SqlDbType.VarChar, 56);
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Parameters["@eGK"].Value = eGK == null ? "" : eGK;
                cmd.Parameters["@Vorname"].Value = vorname == null ? "" : vorname;
                cmd.Parameters["@Nachname"].Value = nachname == null ? "" : nachname;
                cmd.Parameters["@Strasse"].Value = strasse == null ? "" : strasse;
                cmd.Parameters["@Plz"].Value = plz == null ? "" : plz; ;
                cmd.Parameters["@Ort"].Value = ort == null ? "" : ort;
                cmd.Parameters["@Geburtstag"].Value = getGeburtstag();
                cmd.Parameters["@Telefon"].Value = telefon == null ? "" : telefon;
                cmd.Parameters["@EMail"].Value = eMail == null ? "" : eMail;
                cmd.Parameters["@Sex"].Value = sex;
                cmd.Parameters["@SHA224Hash"].Value = sha224Hash;
                cmd.Prepare();
                cmd.ExecuteNonQuery(); //Ausführung des SQL Commands  im SQl Server

            }
            catch (Exception ex)
            {
                // Logs the full exception text, then rethrows it unchanged.
                Log.getInstance().error(this, "Exception bei Methode: UPDATE stamm..AkteAdressen():\n\n" + ex.ToString());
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

        // SELECT COUNT(*) AS Anzahl FROM stamm..AkteAdressen WHERE AkteId = @AkteId
        public static bool IsExisting(long aktenId)
        {
            // Static, so it can run before an instance exists. Any database error is logged under
            // a text source and rethrown, so it is never taken as "not existing".
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..AkteAdressen WHERE AkteId = @AkteId";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters["@AkteId"].Value = aktenId;
                cmd.Prepare();
                // ExecuteScalar yields the single COUNT(*) value: a count of 0 gives false, and 1
                // or more gives true.
                int count = Convert.ToInt32(cmd.ExecuteScalar());
                return count > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error("AkteAdresse", "Fehler bei Methode IsExisting() für Akte-Id:  " + aktenId, e);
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

        // DELETE AkteAdressen WHERE AkteId = @AkteId
        public void delete()
        {
            // Deletes by this instance's akteId only and leaves the fields and the hash as they
            // are. No matching row is not an error.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM stamm..AkteAdressen WHERE AkteId = @akteId";
                cmd.Parameters.Add("@akteId", SqlDbType.BigInt);
                cmd.Parameters["@akteId"].Value = akteId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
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

        // DELETE FROM stamm..AkteAdressen WHERE AkteId = @akteId
        public static void DeleteForAktenId(long akteId)
        {
            // Runs the same statement as delete, but for a caller that holds only the id and no
            // instance.
            SqlConnection conn = null;
            SqlCommand cmd = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();
                conn.Open();
                cmd.CommandText = "DELETE FROM stamm..AkteAdressen WHERE AkteId = @akteId";
                cmd.Parameters.Add("@akteId", SqlDbType.BigInt);
                cmd.Parameters["@akteId"].Value = akteId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AkteAdressen", "Exception bei Methode: DeleteForAktenId():\n\n" + ex.ToString());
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

        // SELECT * FROM stamm..AkteAdressen WHERE AkteId = @AkteId
        public static AkteAdresse GetAkteAdressen(long akteId)
        {
            // Stays null when no row matches, and the caller then receives null.
            var akteAdresse = (AkteAdresse)null;
            SqlConnection conn = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmd = conn.CreateCommand();

                conn.Open();
                cmd.CommandText = "SELECT * FROM stamm..AkteAdressen WHERE AkteId = @AkteId";
                cmd.Parameters.Add("@AkteId", SqlDbType.BigInt);
                cmd.Parameters["@AkteId"].Value = akteId;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                // The column positions are looked up from the result schema before Read, so a
                // missing column fails here even when no row matches.
                int akteIdIdx = reader.GetOrdinal("AkteId");
                int eGKIdx = reader.GetOrdinal("eGK");
                int vornameIdx = reader.GetOrdinal("Vorname");
                int nachnameIdx = reader.GetOrdinal("Nachname");
                int strasseIdx = reader.GetOrdinal("Strasse");
                int plzIdx = reader.GetOrdinal("Plz");
                int ortIdx = reader.GetOrdinal("Ort");
                int geburtstagIdx = reader.GetOrdinal("Geburtstag");
                int telefonIdx = reader.GetOrdinal("Telefon");
                int eMailIdx = reader.GetOrdinal("EMail");
                int sexIdx = reader.GetOrdinal("Sex");

                // Only the first row is read. GetString and GetDateTime throw on a database NULL,
                // which insert and update avoid for text by storing empty strings.
                if (reader.Read())
                {
                    // The birth date is turned back into text by
                    // Tools.getApoarchivBirthDateTimeAsString, and the constructor computes
                    // sha224Hash from the values read. The stored SHA224Hash column is not read.
                    akteAdresse = new AkteAdresse(reader.GetInt64(akteIdIdx), reader.GetString(eGKIdx), 
                                                    reader.GetString(vornameIdx), reader.GetString(nachnameIdx), 
                                                    reader.GetString(strasseIdx), reader.GetString(plzIdx), reader.GetString(ortIdx), 
                                                    Tools.getApoarchivBirthDateTimeAsString(reader.GetDateTime(geburtstagIdx)), 
                                                    reader.GetString(telefonIdx), reader.GetString(eMailIdx), reader.GetByte(sexIdx));
                }
                return akteAdresse;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("AkteAdressen", "Exception bei Methode: AkteAdressen():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                //Sicherstellen der Schließens BEIDER Objekte
                if (reader != null)
                {
                    // The reader is closed before its connection.
                    reader.Close();
                    reader.Dispose();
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
