/*
 * Represents one row of the faktura..Images table and keeps the front and back image bytes
 * unencrypted in memory. Insert encrypts both sides with the given AES key and stores the
 * ciphertext together with its length. ForVorgangsId uses those stored lengths to size its read
 * buffers, then decrypts with the same key. The remaining database methods set the transfer or
 * delete status, remove a row, or count untransferred images per VorgangsId. Each database method
 * opens its own connection from DBWork and closes it in finally; on error it logs the exception
 * and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Faktura {

	public class Image {

		private long imageId;
		private int vorgangsId;
		private int apoIK;
		private byte [] front;
		private byte [] back;
		private bool isUebertragen;
		private DateTime uebertragenAm;
		private DateTime createDate;
		private DateTime deleteDate;
		private bool isDeleted;
		private String deletedByBenutzer;

		/// <summary>
		/// Stores the front and back array references as given, with no copy. They are expected to
		/// hold decrypted image bytes.
		/// </summary>
		public Image(long imageId, int vorgangsId, int apoIK, byte [] front, byte [] back, bool isUebertragen, DateTime uebertragenAm, DateTime createDate, DateTime deleteDate, bool isDeleted, String deletedByBenutzer) {
			this.imageId = imageId;
			this.vorgangsId = vorgangsId;
			this.apoIK = apoIK;
			this.front = front;
			this.back = back;
			this.isUebertragen = isUebertragen;
			this.uebertragenAm = uebertragenAm;
			this.createDate = createDate;
			this.deleteDate = deleteDate;
			this.isDeleted = isDeleted;
			this.deletedByBenutzer = deletedByBenutzer;
		}

		public long ImageId {
			get { return imageId; }
			set { imageId = value; }
		}

		public int VorgangsId {
			get { return vorgangsId; }
			set { vorgangsId = value; }
		}

		public byte [] Front {
			get { return front; }
			set { front = value; }
		}

		public byte [] Back {
			get { return back; }
			set { back = value; }
		}

		public DateTime CreateDate {
			get { return createDate; }
			set { createDate = value; }
		}

		public int ApoIK {
			get { return apoIK; }
			set { apoIK = value; }
		}

		public bool IsUebertragen {
			get { return isUebertragen; }
			set { isUebertragen = value; }
		}

		public DateTime UebertragenAm {
			get { return uebertragenAm; }
			set { uebertragenAm = value; }
		}

		public DateTime DeleteDate {
			get { return deleteDate; }
			set { deleteDate = value; }
		}

		public bool IsDeleted {
			get { return isDeleted; }
			set { isDeleted = value; }
		}

		public String DeletedByBenutzer {
			get { return deletedByBenutzer; }
			set { deletedByBenutzer = value; }
		}

		/// <summary>
		/// Update in der Datenbank, falls die Datei erfolgreich an FAKTURA übertragen wurde!
		/// </summary>
		public void UpdateErfolgreichUebertragen() {
			SqlConnection connection = null;
			SqlCommand command = null;
			try {
				connection = DBWork.getConnectionForCatalogFAKTURA();
				command = connection.CreateCommand();
				connection.Open();
				// getDate() stamps the database server's time, not the client's.
				command.CommandText = "UPDATE faktura..Images SET IsUebertragen = 1, UebertragenAm = getDate() WHERE ImageId = @ImageId";
				command.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
				command.Parameters ["@ImageId"].Value = imageId;
				command.Prepare();
				command.ExecuteNonQuery();
			} catch (Exception ex) {
				Log.getInstance().error(this, "Exception bei Methode: UpdateErfolgreichUebertragen faktura..Images():\n\n" + ex.ToString());
				throw;
			} finally {
				// Runs on success and on failure, so the connection is always closed. The
				// exception from catch still reaches the caller.
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Both sides are encrypted before the try block, so an exception thrown during encryption
		/// is neither logged here nor leads to a connection being opened.
		/// </summary>
		public void Insert(byte [] aesKey256Bit) {
			// Encryption
			EnCryptedAESData enCryptedAESDataFront = new EnCryptedAESData(front, aesKey256Bit);
			EnCryptedAESData enCryptedAESDataBack = new EnCryptedAESData(back, aesKey256Bit);
			SqlConnection connection = null;
			try {
				connection = DBWork.getConnectionForCatalogFAKTURA();
				connection.Open();
				SqlCommand command = connection.CreateCommand();
				command.CommandTimeout = 90;
				// VALUES has no column list, so the thirteen values must match the table's column
				// order exactly. Adding or reordering a column breaks this statement. The
				// statement fills three values itself: the server time via getDate(), 0 for the
				// deleted flag and an empty deleted-by name.
				command.CommandText = "INSERT INTO faktura..Images VALUES (@ImageId, @VorgangsId, @ApoIK, @Front, @FrontSize, @Back, @BackSize, @IsUebertragen, @UebertragenAm, getDate(), @DeleteDate, 0, '')";
				command.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
				command.Parameters.Add("@VorgangsId", System.Data.SqlDbType.Int);
				command.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
				// The parameter size is set to the exact length of the ciphertext.
				command.Parameters.Add("@Front", System.Data.SqlDbType.VarBinary, enCryptedAESDataFront.length());
				command.Parameters.Add("@FrontSize", System.Data.SqlDbType.Int);
				command.Parameters.Add("@Back", System.Data.SqlDbType.VarBinary, enCryptedAESDataBack.length());
				command.Parameters.Add("@BackSize", System.Data.SqlDbType.Int);
				command.Parameters.Add("@IsUebertragen", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@UebertragenAm", System.Data.SqlDbType.DateTime);
				command.Parameters.Add("@DeleteDate", System.Data.SqlDbType.DateTime);
				command.Parameters ["@ImageId"].Value = imageId;
				command.Parameters ["@VorgangsId"].Value = vorgangsId;
				command.Parameters ["@ApoIK"].Value = apoIK;
				command.Parameters ["@Front"].Value = enCryptedAESDataFront.getEnCryptedData();
				// The stored size is the ciphertext length, not the image length. For example, if
				// encryption yields 1,000 bytes, FrontSize is 1,000, and ForVorgangsId later reads
				// exactly 1,000 bytes back before it decrypts them.
				command.Parameters ["@FrontSize"].Value = enCryptedAESDataFront.length();
				command.Parameters ["@Back"].Value = enCryptedAESDataBack.getEnCryptedData();
				command.Parameters ["@BackSize"].Value = enCryptedAESDataBack.length();
				command.Parameters ["@IsUebertragen"].Value = IsUebertragen;
				// The uebertragenAm and deleteDate fields are not written here. Both columns
				// always get the constant date instead.
				command.Parameters ["@UebertragenAm"].Value = Constants.DEFAULT_DATUM_01_01_1800;
				command.Parameters ["@DeleteDate"].Value = Constants.DEFAULT_DATUM_01_01_1800;
				command.Prepare();
				command.ExecuteNonQuery();
			} catch (Exception ex) {
				Log.getInstance().error(this, "Fehler beim INSERT faktura..Images.", ex);
				throw;
			}
			finally {
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns an empty list when no row matches. The key must be the same one that was used in
		/// Insert, or decryption of the stored bytes cannot succeed.
		/// </summary>
		public static List<Image> ForVorgangsId(int vorgangsId, byte [] aesKey, bool isOnlyNichtUebertragen) {
			List<Image> image_list = new List<Image>();
			SqlConnection connection = null;
			SqlDataReader reader = null;
			try {
				connection = DBWork.getConnectionForCatalogFAKTURA();
				SqlCommand command = connection.CreateCommand();
				command.CommandTimeout = 240;
				connection.Open();
				// With true the query becomes "… WHERE VorgangsId = @VorgangsId AND IsUebertragen
				// = 0". With false every image of the Vorgang is returned.
				string sql_plus = isOnlyNichtUebertragen ? " AND IsUebertragen = 0" : "";
				command.CommandText = "SELECT * FROM faktura..Images WHERE VorgangsId = @VorgangsId" + sql_plus;
				command.Prepare();
				command.Parameters.Add("@VorgangsId", System.Data.SqlDbType.Int);
				command.Parameters ["@VorgangsId"].Value = vorgangsId;
				reader = command.ExecuteReader();
				// Column positions are looked up once before the loop. GetOrdinal throws
				// IndexOutOfRangeException if the table has no column of that name.
				int ordinalImageId = reader.GetOrdinal("ImageId");
				int ordinalApoIK = reader.GetOrdinal("ApoIK");
				int ordinalFront = reader.GetOrdinal("Front");
				int ordinalFrontSize = reader.GetOrdinal("FrontSize");
				int ordinalBack = reader.GetOrdinal("Back");
				int ordinalBackSize = reader.GetOrdinal("BackSize");
				int ordinalIsUebertragen = reader.GetOrdinal("IsUebertragen");
				int ordinalUebertragenAm = reader.GetOrdinal("UebertragenAm");
				int ordinalCreateDate = reader.GetOrdinal("CreateDate");
				int ordinalDeleteDate = reader.GetOrdinal("DeleteDate");
				int ordinalIsDeleted = reader.GetOrdinal("IsDeleted");
				int ordinalDeletedByBenutzer = reader.GetOrdinal("DeletedByBenutzer");
				while (reader.Read()) {
					// Decryption
					int imageFrontSize = reader.GetInt32(ordinalFrontSize);
					byte [] verschluesseltesBildFront = new byte [imageFrontSize];
					reader.GetBytes(ordinalFront, 0, verschluesseltesBildFront, 0, imageFrontSize);
					DeCryptedAESData deCryptedDataFront = new DeCryptedAESData(verschluesseltesBildFront, aesKey);
					int imageBackSize = reader.GetInt32(ordinalBackSize);
					byte [] verschluesseltesBildBack = new byte [imageBackSize];
					reader.GetBytes(ordinalBack, 0, verschluesseltesBildBack, 0, imageBackSize);
					DeCryptedAESData deCryptedDataBack = new DeCryptedAESData(verschluesseltesBildBack, aesKey);
					// vorgangsId comes from the argument, which equals the row's value because of
					// the WHERE clause. A NULL DeletedByBenutzer becomes "". The GetDateTime and
					// GetBoolean calls throw if their column is NULL.
					Image image = new Image(reader.GetInt64(ordinalImageId), vorgangsId, reader.GetInt32(ordinalApoIK), deCryptedDataFront.getDeCryptedData(), deCryptedDataBack.getDeCryptedData(), reader.GetBoolean(ordinalIsUebertragen), reader.GetDateTime(ordinalUebertragenAm),
						reader.GetDateTime(ordinalCreateDate), reader.GetDateTime(ordinalDeleteDate), reader.GetBoolean(ordinalIsDeleted), reader.IsDBNull(ordinalDeletedByBenutzer) ? "" : reader.GetString(ordinalDeletedByBenutzer));
					image_list.Add(image);
				}
				return image_list;
			} catch (Exception ex) {
				Log.getInstance().error("Image", "Exception bei Methode: ForVorgangsId():\n\n" + ex.ToString());
				throw;
			} finally {
				// The reader is closed before its connection, because a reader cannot be used once
				// its connection is closed.
				if (reader != null) {
					reader.Close();
					reader.Dispose();
				}
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Removes the row for good, unlike SetImageToDeleted, which only flags it. If no row
		/// matches, nothing happens and no error is raised.
		/// </summary>
		public static void Delete(long imageId) {
			SqlConnection connection = null;
			SqlCommand command = null;
			try {
				connection = DBWork.getConnectionForCatalogFAKTURA();
				command = connection.CreateCommand();
				connection.Open();
				command.CommandText = "DELETE FROM faktura..Images WHERE ImageId = @imageId";
				command.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
				command.Parameters ["@imageId"].Value = imageId;
				command.Prepare();
				command.ExecuteNonQuery();
			} catch (Exception ex) {
				Log.getInstance().error("Image", "Exception bei Methode: Delete():\n\n" + ex.ToString());
				throw;
			} finally {
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Update in der Datenbank, falls YellowInstanz die Datei erfolgreich erhalten hat!
		/// </summary>
		public static void UpdateAufUebertragen(long imageId) {
			SqlConnection connection = null;
			SqlCommand command = null;
			try {
				connection = DBWork.getConnectionForCatalogFAKTURA();
				command = connection.CreateCommand();
				connection.Open();
				command.CommandText = "UPDATE faktura..Images SET IsUebertragen = 1, UebertragenAm = getDate() WHERE ImageId = @ImageId";
				command.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
				command.Parameters ["@ImageId"].Value = imageId;
				command.Prepare();
				command.ExecuteNonQuery();
			} catch (Exception ex) {
				Log.getInstance().error("Image", "Exception bei Methode: UpdateAufUebertragen()", ex);
				throw;
			} finally {
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}
		/// <summary>
		/// Returns one entry per VorgangsId with its number of untransferred images, in ascending
		/// id order. For example, three open rows for Vorgang 7 and one for Vorgang 9 give (7,3)
		/// and (9,1).
		/// </summary>
		public static List<IdAnzahl> GetAlleVorgangsIdsMitAnzahlVonZuTransferierendenImages(List<PrivatePublicOnlineKey> listOfPPOKs) {
			List<IdAnzahl> listOfIdAnzahl = new List<IdAnzahl>();
			// Returning early for an empty key list avoids building "IN ()", which is not valid
			// SQL.
			if (listOfPPOKs.Count == 0) {
				return listOfIdAnzahl;
			}
			SqlConnection connection = null;
			SqlDataReader reader = null;
			try {
				// The returned text is placed straight into the IN clause, so it must be a valid
				// comma-separated SQL value list.
				String liste = PrivatePublicOnlineKey.GetKommaSepariertenStringOfApoIKs(listOfPPOKs);
				connection = DBWork.getConnectionForCatalogFAKTURA();
				SqlCommand command = connection.CreateCommand();
				command.CommandTimeout = 240;
				connection.Open();
				command.CommandText = "SELECT Distinct VorgangsId AS VorgangsId, count(*) As Anzahl FROM faktura..Images WHERE ApoIK IN (" + liste + ") AND IsUebertragen = 0 Group By VorgangsId Order by VorgangsId ASC";
				command.Prepare();
				reader = command.ExecuteReader();
				int ordinalVorgangsId = reader.GetOrdinal("VorgangsId");
				int ordinalAnzahl = reader.GetOrdinal("Anzahl");
				while (reader.Read()) {
					int vorgangsId = reader.GetInt32(ordinalVorgangsId);
					int anzahl = reader.GetInt32(ordinalAnzahl);
					IdAnzahl idAnzahl = new IdAnzahl(vorgangsId, anzahl);
					listOfIdAnzahl.Add(idAnzahl);
				}
				return listOfIdAnzahl;
			} catch (Exception ex) {
				Log.getInstance().error("Image", "Exception bei Methode: GetAlleVorgangsIdsMitAnzahlVonZuTransferierendenImages()", ex);
				throw;
			} finally {
				if (reader != null) {
					reader.Close();
					reader.Dispose();
				}
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Das Image im Auftrag löschen
		/// </summary>
		public void SetImageToDeleted(Auftrag auftrag) {
			Log.getInstance().info(this, "Setzte Image-Id auf geloescht: " + imageId);
			SqlConnection connection = null;
			SqlCommand command = null;
			try {
				connection = DBWork.getConnectionForCatalogFAKTURA();
				command = connection.CreateCommand();
				connection.Open();
				command.CommandText = "UPDATE faktura..Images SET IsDeleted = 1, DeleteDate = getDate(), deletedByBenutzer = @DeletedByBenutzer " +
				  "  WHERE ImageId = @ImageId\n";
				// The two statements are joined by the newline that ends the first one, and both
				// run in one ExecuteNonQuery call.
				command.CommandText += "UPDATE faktura..Auftraege SET CntDeletedImages = (CntDeletedImages + 1) WHERE VorgangsId = @VorgangsId";
				command.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
				// The name parameter is declared as VarChar with a size of 40 characters.
				command.Parameters.Add("@DeletedByBenutzer", System.Data.SqlDbType.VarChar, 40);
				command.Parameters.Add("@VorgangsId", System.Data.SqlDbType.Int);
				command.Parameters ["@ImageId"].Value = ImageId;
				command.Parameters ["@DeletedByBenutzer"].Value = Konfiguration.getBenutzer().BenutzerName;
				command.Parameters ["@VorgangsId"].Value = auftrag.VorgangsId;
				command.Prepare();
				command.ExecuteNonQuery();

				//Eigenschaften im Objekt setzen
				deletedByBenutzer = Konfiguration.getBenutzer().BenutzerName;
				IsDeleted = true;
				// The client's local time is set here, while the row gets the server's getDate(),
				// so the two values can differ slightly.
				DeleteDate = DateTime.Now;
				// Keeps the in-memory counter equal to the value the second UPDATE has just
				// written.
				auftrag.CntDeletedImages = (auftrag.CntDeletedImages + 1);
			} catch (Exception ex) {
				Log.getInstance().error(this, "Exception bei Methode: SetImageToDeleted() faktura..Images():\n\n" + ex.ToString());
				throw;
			} finally {
				if (connection != null) {
					connection.Close();
					connection.Dispose();
				}
			}
		}

		/// <summary>
		/// Front must hold decrypted image bytes that GDI+ can decode, or the Bitmap constructor
		/// throws. The MemoryStream is left open because a Bitmap needs its stream for its whole
		/// lifetime. The caller owns the returned Bitmap and should dispose of it.
		/// </summary>
		public Bitmap GetFrontJPGImageAsBitmap() {
			return new Bitmap(new MemoryStream(Front), false);
		}

		/// <summary>
		/// Works the same way as GetFrontJPGImageAsBitmap, but uses the Back bytes.
		/// </summary>
		public Bitmap GetBackJPGImageAsBitmap() {
			return new Bitmap(new MemoryStream(Back), false);
		}
	}
}
