using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CryptoLib;
using de.bradefen.commonlib.Properties;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// This is an immutable value object for one key pair of a pharmacy, with static helpers for
	/// reading and maintaining the STAMM table PrivatePublicKeys. In memory the keys are held
	/// decrypted as Base64. In the table they are AES-encrypted under a data key that is wrapped
	/// with CKD.
	/// </summary>
	public class PrivatePublicKey
	{
		/// <summary>
		/// Log and exception texts use a bare line feed regardless of platform.
		/// </summary>
		private const string NEWLINE = "\n";

		/// <summary>
		/// Verschlüsselungs Key für die zu verschlüsselnden PublicKeys in der Datenbank. 
		/// Bei der Entschlüsselung wird der Key mittels des privaten Keys des RSA Schlüsselpaar für die 'MetaLeistung'
		/// entschlüsselt. Damit können die PublicKey der KrankenHäuser in der Datenbank entschlüsselt werden.
		/// </summary>
		private const string CKD = "REPLACE_WITH_BASE64_AES256_KEY";

		private readonly int apoIK;
		private readonly int gueltigJJJJMMTT;
		private readonly int unGueltigJJJJMMTT;
		private readonly string publicKeyBase64;
		private readonly string privateKeyBase64;
		/// <summary>
		/// KeyInfo is part of every lookup key together with ApoIK and the date. The value 4 marks
		/// 4K keys.
		/// </summary>
		private readonly int keyInfo;

		/// <summary>
		/// Konstruiert einen neuen PrivatePublicKey aus den Daten, welcher alle für die KBV-Anwendungen benötigten Schlüssel und Datum-Grenzen zusammenfasst.
		/// </summary>
		public PrivatePublicKey(int apoIK, int gueltigJJJJMMTT, int unGueltigJJJJMMTT, string publicKeyBase64,
														string privateKeyBase64, int keyInfo)
		{
			this.apoIK = apoIK;
			this.gueltigJJJJMMTT = gueltigJJJJMMTT;
			this.unGueltigJJJJMMTT = unGueltigJJJJMMTT;
			this.publicKeyBase64 = publicKeyBase64;
			this.privateKeyBase64 = privateKeyBase64;
			this.keyInfo = keyInfo;
		}

		public PrivatePublicKey(int apoIK, int gueltigJJJJMMTT, int unGueltigJJJJMMTT, byte[] publicKeyByteData,
														byte[] privateKeyByteData, int keyInfo)
		{
			this.apoIK = apoIK;
			this.gueltigJJJJMMTT = gueltigJJJJMMTT;
			this.unGueltigJJJJMMTT = unGueltigJJJJMMTT;
			// Null byte arrays throw here. Empty arrays give empty Base64 strings.
			this.publicKeyBase64 = Convert.ToBase64String(publicKeyByteData, 0, publicKeyByteData.Length);
			this.privateKeyBase64 = Convert.ToBase64String(privateKeyByteData, 0, privateKeyByteData.Length);
			this.keyInfo = keyInfo;
		}

		#region public properties
		/// <summary>
		/// Die Apotheken-IK für welche die Elemente gelten.
		/// </summary>
		public int ApoIK { get { return apoIK; } }

		/// <summary>
		/// Die aktuell für die Elemente gültige Datum
		/// </summary>
		public int GueltigJJJJMMTT { get { return gueltigJJJJMMTT; } }

		/// <summary>
		/// Bis zu welchen Datum die aktuelle Elemente gültig sind, danach sind Sie ungültig. Dann muss ein neuer SchlüsselPaar generiert und gespeichert werden.
		/// </summary>
		public int UnGueltigJJJJMMTT { get { return unGueltigJJJJMMTT; } }

		/// <summary>
		/// Der öffentlich Schlüssel welcher zum Krankenhaus übermittelt wird.
		/// </summary>
		public string PublicKeyBase64 { get { return publicKeyBase64; } }

		/// <summary>
		/// Der Private Schlüssel welcher zum Entschlüsseln der Daten von den Krankenhäusern verwendet wird.
		/// </summary>
		public string PrivateKeyBase64 { get { return privateKeyBase64; } }

		/// <summary>
		/// Um zu sehen mit welcher Schlüsselgröße kodiert ist. 1K = 8192 Bit = 1024 Byte; 4K = 32k Bit = 4096 Bytes;
		/// </summary>
		public int KeyInfo { get { return keyInfo; } }
		#endregion

		/// <summary>
		/// Prüft, ob in der Datenbank ein KeyPair für die angegebenen Parameter vorhanden ist.
		/// </summary>
		/// <param name="apoIK">Die Apotheken-IK für das KeyPair verwendet wird</param>
		/// <param name="gueltigZumJJJJMMTT">Das Datum welches in der Datenbank mit dem Von-Und Bis Datum verglichen wird,
		/// Zugriffe über Ermittlung mit einem Datum vor dem Von-Datum ergebne kein Treffer.</param>
		/// <returns>true wenn ein Datensatz in der Datenbank gefunden wurde.</returns>
		public static bool isKeyPairAvaiableInDB(int apoIK, int gueltigZumJJJJMMTT, int keyInfo)
		{
			// Only the not-found exception maps to false. Database or decryption errors still
			// propagate as PrivatePublicKeyException.
			try
			{
				GetKeyPairFromDB(apoIK, gueltigZumJJJJMMTT, keyInfo);
				return true;
			}
			catch (PrivatePublicKeyNotFoundException)
			{
				return false;
			}
		}

		public static bool isKeyPairAvaiableInDB(int apoIK, int gueltigZumJJJJMMTT, int keyInfo, SqlConnection con, SqlTransaction transaction)
		{
			try
			{
				GetKeyPairFromDB(apoIK, gueltigZumJJJJMMTT, keyInfo, con, transaction);
				return true;
			}
			catch (PrivatePublicKeyNotFoundException)
			{
				return false;
			}
		}

		public bool isEqual(PrivatePublicKey privatePublicKey)
		{
			// A null argument throws NullReferenceException, as do null key strings on this
			// instance.
			return this.apoIK == privatePublicKey.apoIK &&
						 this.gueltigJJJJMMTT == privatePublicKey.gueltigJJJJMMTT &&
						 this.unGueltigJJJJMMTT == privatePublicKey.unGueltigJJJJMMTT &&
						 this.privateKeyBase64.Equals(privatePublicKey.privateKeyBase64) &&
						 this.publicKeyBase64.Equals(privatePublicKey.publicKeyBase64) &&
						 this.keyInfo == privatePublicKey.keyInfo;
		}

		/// <summary>
		///      Gibt das PrivatePublicKey-Exemplar für das data.dll entsprechende Apotheken IK zurück.
		/// </summary>
		///      <param name="apoIK">Die Apotheken-IK nach der in der Datenbank gesucht wird. </param>
		public static PrivatePublicKey GetKeyPairFromDB(int apoIK, int gueltigZumJJJJMMTT, int keyInfo)
		{
			SqlConnection con = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				con.Open();

				return GetKeyPairFromDB(apoIK, gueltigZumJJJJMMTT, keyInfo, con, null);
			}
			catch (PrivatePublicKeyNotFoundException)
			{
				// This keeps the not-found type intact for callers. Without it, the general catch
				// below would turn it into PrivatePublicKeyException.
				throw;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception beim Ermitteln des KeyPaars für Apo-IK: '" +
														 apoIK.ToString() + "'  zum Zeitpunkt: " + Tools.getTagMonatJahrTextForJJJJMMTT(gueltigZumJJJJMMTT) + NEWLINE + ex.ToString());
				throw new PrivatePublicKeyException("Exception beim Ermitteln des KeyPaars für Apo-IK: '" +
														 apoIK.ToString() + "'  zum Zeitpunkt: " + Tools.getTagMonatJahrTextForJJJJMMTT(gueltigZumJJJJMMTT) + NEWLINE + ex.ToString());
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
		///      Gibt das PrivatePublicKey-Exemplar für das data.dll entsprechende Apotheken IK zurück.
		/// </summary>
		///      <param name="apoIK">Die Apotheken-IK nach der in der Datenbank gesucht wird. </param>
		public static PrivatePublicKey GetKeyPairFromDB(int apoIK, int gueltigZumJJJJMMTT, int keyInfo, SqlConnection con, SqlTransaction transaction)
		{
			SqlCommand cmd = null;
			SqlDataReader userDataReader = null;
			try
			{
				cmd = con.CreateCommand();

				if (transaction != null)
				{
					cmd.Transaction = transaction;
				}

				cmd.CommandText = "SELECT \n          PuK AS PublicKeyBase64  \n" +
						"        , PrK AS PrivateKeyBase64 \n" +
						"        , Gueltig                 \n" +
						"        , UnGueltig               \n" +
						"  FROM \n        stamm..PrivatePublicKeys \n" +
						" WHERE \n            ApoIK = @apoIK \n" +
						"        AND @gueltigZumJJJJMMTT BETWEEN GUELTIG AND UNGUELTIG\n" +
						"        AND KeyInfo = @keyInfo";

				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@gueltigZumJJJJMMTT", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@keyInfo", System.Data.SqlDbType.Int);

				cmd.Parameters["@apoIK"].Value = apoIK;
				cmd.Parameters["@gueltigZumJJJJMMTT"].Value = gueltigZumJJJJMMTT;
				cmd.Parameters["@keyInfo"].Value = keyInfo;
				cmd.Prepare();
				userDataReader = cmd.ExecuteReader();

				int publicKeyBase64Ordinal = userDataReader.GetOrdinal("PublicKeyBase64");
				int privateKeyBase64Ordinal = userDataReader.GetOrdinal("PrivateKeyBase64");
				int gueltigOrdinal = userDataReader.GetOrdinal("Gueltig");
				int unGueltigOrdinal = userDataReader.GetOrdinal("UnGueltig");

				PrivatePublicKey privatePublicKey = null;
				// Only the first row is read. If validity ranges overlap, the row returned depends
				// on the order the server delivers.
				if (userDataReader.HasRows)
				{
					userDataReader.Read();
					privatePublicKey = new PrivatePublicKey(apoIK,
						userDataReader.GetInt32(gueltigOrdinal),
						userDataReader.GetInt32(unGueltigOrdinal),
						GetDecryptedKeyAsBase64From(userDataReader.GetString(publicKeyBase64Ordinal)),
						GetDecryptedKeyAsBase64From(userDataReader.GetString(privateKeyBase64Ordinal)), keyInfo);
				}

				if (privatePublicKey == null)
				{
					// A missing row is reported as PrivatePublicKeyNotFoundException, which
					// callers such as isKeyPairAvaiableInDB treat as "absent". Every other error
					// is wrapped as PrivatePublicKeyException.
					throw new PrivatePublicKeyNotFoundException("KEIN Key zum Entschlüsseln vorhanden für Apotheken-IK: '" +
													 apoIK.ToString() + "'\nDaten wurden erstellt am: " +
													 Tools.getTagMonatJahrTextForJJJJMMTT(gueltigZumJJJJMMTT));
				}

				return privatePublicKey;
			}
			catch (PrivatePublicKeyNotFoundException)
			{
				// This is rethrown as is so that the not-found case is not logged or wrapped as a
				// general error.
				throw;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception beim Ermitteln des KeyPaars für Apo-IK: '" +
														 apoIK.ToString() + "'  zum Zeitpunkt: " + Tools.getTagMonatJahrTextForJJJJMMTT(gueltigZumJJJJMMTT) + NEWLINE + ex.ToString());
				throw new PrivatePublicKeyException("Exception beim Ermitteln des KeyPaars für Apo-IK: '" +
														 apoIK.ToString() + "'  zum Zeitpunkt: " + Tools.getTagMonatJahrTextForJJJJMMTT(gueltigZumJJJJMMTT) + NEWLINE + ex.ToString());
			}
			finally
			{
				if (userDataReader != null)
				{
					userDataReader.Close();
				}
			}
		}

		public static int[] getAlleApothekenIKs()
		{
			List<PrivatePublicKey> privatePublicKeys = PrivatePublicKey.getAllePPKs();
			int[] apoIKs = new int[privatePublicKeys.Count];
			int i = 0;
			foreach (PrivatePublicKey item in privatePublicKeys)
			{
				// One entry is made per stored key pair, so a pharmacy with several pairs appears
				// several times.
				apoIKs[i++] = item.apoIK;
			}
			return apoIKs;
		}

		public static List<PrivatePublicKey> getAllePPKs()
		{
			List<PrivatePublicKey> privatePublicKeys = new List<PrivatePublicKey>();

			SqlConnection con = null;
			SqlCommand cmd = null;
			SqlDataReader userDataReader = null;

			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();

				cmd.CommandText = "SELECT    ApoIK \n" +
						"        , PuK AS PublicKeyBase64  \n" +
						"        , PrK AS PrivateKeyBase64 \n" +
						"        , Gueltig                 \n" +
						"        , UnGueltig               \n" +
						"        , KeyInfo                 \n" +
						"  FROM \n        stamm..PrivatePublicKeys ";

				userDataReader = cmd.ExecuteReader();

				int apoIKOrdinal = userDataReader.GetOrdinal("ApoIK");
				int publicKeyBase64Ordinal = userDataReader.GetOrdinal("PublicKeyBase64");
				int privateKeyBase64Ordinal = userDataReader.GetOrdinal("PrivateKeyBase64");
				int gueltigOrdinal = userDataReader.GetOrdinal("Gueltig");
				int unGueltigOrdinal = userDataReader.GetOrdinal("UnGueltig");
				int keyInfoOrdinal = userDataReader.GetOrdinal("KeyInfo");

				while (userDataReader.Read())
				{
					// Each row is decrypted as it is read. One row that cannot be decrypted makes
					// the whole call fail with PrivatePublicKeyException.
					PrivatePublicKey privatePublicKey = new PrivatePublicKey(userDataReader.GetInt32(apoIKOrdinal),
						userDataReader.GetInt32(gueltigOrdinal),
						userDataReader.GetInt32(unGueltigOrdinal),
						GetDecryptedKeyAsBase64From( userDataReader.GetString(publicKeyBase64Ordinal)),
						GetDecryptedKeyAsBase64From( userDataReader.GetString(privateKeyBase64Ordinal)), userDataReader.GetInt32(keyInfoOrdinal));

					privatePublicKeys.Add(privatePublicKey);
				}

				return privatePublicKeys;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception bei Methode getAllePPKs():" + NEWLINE + ex.ToString());
				throw new PrivatePublicKeyException("Exception bei Methode getAllePPKs()" + NEWLINE + ex.ToString());
			}
			finally
			{
				if (userDataReader != null)
				{
					userDataReader.Close();
				}
				if (con != null)
				{
					con.Close();
					con.Dispose();
				}
			}
		}

		/// <summary>
		/// Holt alle PrPuKs aus der DB im RawState. So sind sie für einen AES Keywechsel geeignet
		/// </summary>
		/// <exception cref="PrivatePublicKeyException"></exception>
		private static List<PrivatePublicKey> getAllePPKsAsRawData()
		{
			List<PrivatePublicKey> privatePublicKeys = new List<PrivatePublicKey>();

			SqlConnection con = null;
			SqlCommand cmd = null;
			SqlDataReader userDataReader = null;

			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();

				cmd.CommandText = "SELECT    ApoIK \n" +
						"        , PuK AS PublicKeyBase64  \n" +
						"        , PrK AS PrivateKeyBase64 \n" +
						"        , Gueltig                 \n" +
						"        , UnGueltig               \n" +
						"        , KeyInfo                 \n" +
						"  FROM \n        stamm..PrivatePublicKeys ";

				userDataReader = cmd.ExecuteReader();

				int apoIKOrdinal = userDataReader.GetOrdinal("ApoIK");
				int publicKeyBase64Ordinal = userDataReader.GetOrdinal("PublicKeyBase64");
				int privateKeyBase64Ordinal = userDataReader.GetOrdinal("PrivateKeyBase64");
				int gueltigOrdinal = userDataReader.GetOrdinal("Gueltig");
				int unGueltigOrdinal = userDataReader.GetOrdinal("UnGueltig");
				int keyInfoOrdinal = userDataReader.GetOrdinal("KeyInfo");

				while (userDataReader.Read())
				{
					// The stored text is passed through unchanged, so these objects hold the
					// encrypted or not-yet-encrypted column contents, not usable keys.
					PrivatePublicKey privatePublicKey = new PrivatePublicKey(userDataReader.GetInt32(apoIKOrdinal),
						userDataReader.GetInt32(gueltigOrdinal),
						userDataReader.GetInt32(unGueltigOrdinal),
						userDataReader.GetString(publicKeyBase64Ordinal),
						userDataReader.GetString(privateKeyBase64Ordinal), userDataReader.GetInt32(keyInfoOrdinal));

					privatePublicKeys.Add(privatePublicKey);
				}

				return privatePublicKeys;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception bei Methode getAllePPKs():" + NEWLINE + ex.ToString());
				throw new PrivatePublicKeyException("Exception bei Methode getAllePPKs()" + NEWLINE + ex.ToString());
			}
			finally
			{
				if (userDataReader != null)
				{
					userDataReader.Close();
				}
				if (con != null)
				{
					con.Close();
					con.Dispose();
				}
			}
		}


		/// <summary>
		///      Gibt das PrivatePublicKey-Exemplar für das data.dll entsprechende Apotheken IK zurück.
		/// </summary>
		///      <param name="apoIK">Die Apotheken-IK nach der in der Datenbank gesucht wird. </param>
		public static PrivatePublicKey getAktuellesKeyPairFromDB(int apoIK, int keyInfo)
		{
			SqlConnection con = null;
			SqlCommand cmd = null;
			SqlDataReader userDataReader = null;

			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();

				cmd.CommandText = "SELECT \n          PuK AS PublicKeyBase64  \n" +
						"        , PrK AS PrivateKeyBase64 \n" +
						"        , Gueltig                 \n" +
						"        , UnGueltig               \n" +
						"        , KeyInfo                 \n" +
						"  FROM \n        stamm..PrivatePublicKeys \n" +
						" WHERE \n            ApoIK   = @apoIK   \n" +
						"        AND KeyInfo = @keyInfo \n" +
						"        AND UNGUELTIG = (SELECT max(UNGUELTIG) FROM stamm..PrivatePublicKeys WHERE ApoIK = @apoIK AND KeyInfo = @keyInfo)";

				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@keyInfo", System.Data.SqlDbType.Int);

				cmd.Parameters["@apoIK"].Value = apoIK;
				cmd.Parameters["@keyInfo"].Value = keyInfo;
				cmd.Prepare();

				userDataReader = cmd.ExecuteReader();
				int publicKeyBase64Ordinal = userDataReader.GetOrdinal("PublicKeyBase64");
				int privateKeyBase64Ordinal = userDataReader.GetOrdinal("PrivateKeyBase64");
				int gueltigOrdinal = userDataReader.GetOrdinal("Gueltig");
				int unGueltigOrdinal = userDataReader.GetOrdinal("UnGueltig");

				PrivatePublicKey privatePublicKey = null;
				if (userDataReader.HasRows)
				{
					userDataReader.Read();
					privatePublicKey = new PrivatePublicKey(apoIK,
						userDataReader.GetInt32(gueltigOrdinal),
						userDataReader.GetInt32(unGueltigOrdinal),
						GetDecryptedKeyAsBase64From(userDataReader.GetString(publicKeyBase64Ordinal)),
						GetDecryptedKeyAsBase64From(userDataReader.GetString(privateKeyBase64Ordinal)), keyInfo);
				}

				if (privatePublicKey == null)
				{
					// This is thrown both when the pharmacy has no rows for this KeyInfo and when
					// none match.
					throw new PrivatePublicKeyNotFoundException("KEIN KeyPaar vorhanden für Apotheken-IK: '" + apoIK.ToString() + "'");
				}

				return privatePublicKey;
			}
			catch (PrivatePublicKeyNotFoundException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception beim Ermitteln des KeyPaars für Apo-IK: '" +
														 apoIK.ToString() + "'" + NEWLINE + ex.ToString());
				throw new PrivatePublicKeyException("Exception beim Ermitteln des KeyPaars für Apo-IK: '" +
														 apoIK.ToString() + "'" + NEWLINE + ex.ToString());
			}
			finally
			{
				if (userDataReader != null)
				{
					userDataReader.Close();
				}

				if (con != null)
				{
					con.Close();
					con.Dispose();
				}
			}
		}

		private void setExpiredForCurrentKeyPair(SqlConnection con, SqlTransaction transaction)
		{
			SqlCommand cmd = null;
			try
			{

				cmd = con.CreateCommand();
				cmd.Transaction = transaction;

				cmd.CommandText = "UPDATE stamm..PrivatePublicKeys " +
						"SET UnGueltig = (@gueltigJJJJMMTT - 1) " +
						"WHERE ApoIK = @apoIK " +
						"AND @gueltigJJJJMMTT BETWEEN Gueltig AND UnGueltig " +
						"AND KeyInfo = @keyInfo";

				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@gueltigJJJJMMTT", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@keyInfo", System.Data.SqlDbType.Int);
				cmd.Parameters["@apoIK"].Value = apoIK;
				cmd.Parameters["@gueltigJJJJMMTT"].Value = gueltigJJJJMMTT;
				cmd.Parameters["@keyInfo"].Value = keyInfo;

				cmd.Prepare();
				cmd.ExecuteNonQuery();

			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: setExpired():" + NEWLINE + NEWLINE + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Speichert das PrivatePublicKey-Exemplar in der Datenbank.
		/// </summary>
		public void SaveToDB()
		{
			SqlConnection con = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				con.Open();
				// If SaveToDB throws, Commit is skipped and closing the connection discards the
				// open transaction, so nothing from this call is kept.
				SqlTransaction transaction = con.BeginTransaction();

				SaveToDB(con, transaction);

				transaction.Commit();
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
		/// Speichert das PrivatePublicKey-Exemplar in der Datenbank.
		/// </summary>
		public void SaveToDB(SqlConnection con, SqlTransaction transaction)
		{
			// Prüfe ob ein KeyPaar für das ApothekenIK und das Datum in der Datenbank
			// vorhanden ist. Wenn ja dann prüfe ob das KeyPaar das selbe ist, dann Fehler.
			// Wenn in der Datenbank ein Datensatz vorhanden ist, aber nicht mit dem Exemplar dieser Klasse übereinstimmt, dann
			// den UnGueltigJJJJMMTT-Wert direkt auf GueltigJJJJMMTT-1 setzen - Datensatz ist dann ungültig. Danach speichern.
			// Wenn in der Datenbank kein Datensatz vorhanden ist, dann speichere das einfach.

			if (isKeyPairAvaiableInDB(apoIK, gueltigJJJJMMTT, keyInfo, con, transaction))
			{
				// A row that already covers the start date and matches in every field, including
				// the decrypted keys, counts as a duplicate. A row that differs is cut off so the
				// new pair takes over from its start date.
				if (GetKeyPairFromDB(apoIK, gueltigJJJJMMTT, keyInfo, con, transaction).isEqual(this))
				{
					throw new KeyPaarSchonVorhandenException("Der Key für das Apotheken-IK: '" +
																		apoIK.ToString() + "' gültig ab: " + Tools.getTagMonatJahrTextForJJJJMMTT(gueltigJJJJMMTT) + " wurde bereits gespeichert!");
				}
				else
				{
					setExpiredForCurrentKeyPair(con, transaction);
				}
			}

			// Ansonsten speicher-Vorgang
			try
			{
				SqlCommand cmd = con.CreateCommand();
				cmd.Transaction = transaction;

				cmd.CommandText = "INSERT INTO stamm..PrivatePublicKeys " +
					"VALUES (@apoIK, @gueltigJJJJMMTT, @unGueltigJJJJMMTT, @publicKeyBase64, @privateKeyBase64, @keyInfo)";

				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@gueltigJJJJMMTT", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@unGueltigJJJJMMTT", System.Data.SqlDbType.Int);
				// The sizes limit the encrypted Base64 text, not the raw key. An encrypted public
				// key must fit in 2000 characters and an encrypted private key in 8000.
				cmd.Parameters.Add("@publicKeyBase64", System.Data.SqlDbType.VarChar, 2000);
				cmd.Parameters.Add("@privateKeyBase64", System.Data.SqlDbType.VarChar, 8000);
				cmd.Parameters.Add("@keyInfo", System.Data.SqlDbType.Int);

				cmd.Parameters["@apoIK"].Value = apoIK;
				cmd.Parameters["@gueltigJJJJMMTT"].Value = gueltigJJJJMMTT;
				cmd.Parameters["@unGueltigJJJJMMTT"].Value = unGueltigJJJJMMTT;
				cmd.Parameters["@publicKeyBase64"].Value = GetEncryptedKeyAsBase64From(publicKeyBase64);
				cmd.Parameters["@privateKeyBase64"].Value = GetEncryptedKeyAsBase64From(privateKeyBase64);
				cmd.Parameters["@keyInfo"].Value = keyInfo;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: SaveToDB():" + NEWLINE + NEWLINE + ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Löscht das PrivatePublicKey-Exemplar aus der Datenbank.
		/// </summary>
		public void DeleteFromDB()
		{
			SqlConnection con = null;
			SqlCommand cmd = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();

				// This removes every validity period for this pharmacy and KeyInfo, not only the
				// period held by this instance.
				cmd.CommandText = "DELETE FROM stamm..PrivatePublicKeys WHERE ApoIK = @apoIK AND KeyInfo = @keyInfo";
				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@keyInfo", System.Data.SqlDbType.Int);
				cmd.Parameters["@apoIK"].Value = apoIK;
				cmd.Parameters["@keyInfo"].Value = keyInfo;

				cmd.Prepare();
				cmd.ExecuteNonQuery();

			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: DeleteFromDB():" + NEWLINE + NEWLINE + ex.ToString());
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
		/// Löscht alle PrivatePublicKey-Exemplare der Apotheken-IK aus der Datenbank.
		/// </summary>
		public static void DeleteAllKeysFromDBFor(int apothekenIK)
		{
			SqlConnection con = null;
			SqlCommand cmd = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();

				// This removes all pairs of the pharmacy regardless of KeyInfo or date.
				cmd.CommandText = "DELETE FROM stamm..PrivatePublicKeys WHERE ApoIK = @apoIK";
				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				cmd.Parameters["@apoIK"].Value = apothekenIK;

				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception bei Methode: DeleteAllKeysForApothekenIKFromDB():" + NEWLINE + NEWLINE + ex.ToString());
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

		public byte[] getPublicKeyByteData()
		{
			// This throws FormatException if the stored text is not valid Base64.
			return Convert.FromBase64String(this.publicKeyBase64);
		}

		public byte[] getPrivateKeyByteData()
		{
			return Convert.FromBase64String(this.privateKeyBase64);
		}

		/// <summary>
		/// Gibt die Apotheken-IK zurück
		/// </summary>
		public override string ToString()
		{
			return ApoIK.ToString();
		}


		public static string getAllApoIKsAsConcatString()
		{
			StringBuilder builder = new StringBuilder();
			try
			{
				foreach (PrivatePublicKey ppk in PrivatePublicKey.getAllePPKs())
				{
					// The IKs are appended without a separator and with repeats for pharmacies
					// with several pairs.
					builder.Append(ppk.ApoIK.ToString());
				}
			}
			catch
			{
				// Any failure, including decryption or a database error, yields an empty string
				// instead of an exception.
				return "";
			}
			return builder.ToString();
		}


		#region helper
		/// <summary>
		/// Muss auf der MetaLeistungsKonsole einmalig aufgerufen werden, wenn der CKD-Key noch nicht in der XML-Konfigurationsdatei zu finden ist.
		/// Dann wird die XML automatisch ergänzt.
		/// </summary>
		public static void InitialisiereKeys()
		{
			// Is4KRSAKeysAvaiable also returns false on any database error, so the alter script
			// may run even when rows with KeyInfo 4 exist. If altering fails, the method returns
			// without re-encrypting.
			if (!Is4KRSAKeysAvaiable())
			{
				try
				{
					AlterTablePPKTo4KRSAKeys();
				}
				catch (Exception)
				{
					return;
				}
			}

			// An empty or null yekData is the only signal that the rows are not yet encrypted
			// under a data key. Once it is set, this block never runs again.
			if (string.IsNullOrEmpty(GlobalKonfiguration.yekData))
			{
				Log.getInstance().info("PPK", "now updates ...");

				SqlConnection con = null;
				SqlCommand cmd = null;
				SqlTransaction transaction = null;

				try
				{
					Cipher cipher = new Cipher();
					con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
					cmd = con.CreateCommand();
					con.Open();
					transaction = con.BeginTransaction();
					cmd.Transaction = transaction;

					// A fresh 256-bit data key is created for each run. All rows are encrypted
					// with it, and it is then kept only in wrapped form in yekData.
					byte[] aeskey = Cipher.createAESKey256Bit();

					// Rows are matched by ApoIK, Gueltig and KeyInfo. Two rows sharing all three
					// would both receive the values of whichever row is processed last.
					cmd.CommandText = "UPDATE PrivatePublicKeys SET PrK = @PrK, PuK = @PuK WHERE ApoIK = @ApoIK AND Gueltig = @Gueltig AND KeyInfo = @KeyInfo";
					cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
					cmd.Parameters.Add("@Gueltig", System.Data.SqlDbType.Int);
					cmd.Parameters.Add("@KeyInfo", System.Data.SqlDbType.Int);
					cmd.Parameters.Add("@PuK", System.Data.SqlDbType.VarChar, 2000);
					cmd.Parameters.Add("@PrK", System.Data.SqlDbType.VarChar, 8000);

					// The raw read returns the column contents without decrypting them. This
					// branch runs only while yekData is empty, so those contents are taken as the
					// keys themselves and encrypted here for the first time under the new AES key.
					foreach (PrivatePublicKey pubPrivate in getAllePPKsAsRawData())
					{
						string puK = Convert.ToBase64String(cipher.verschluesselByteDataMitAES256(pubPrivate.getPublicKeyByteData(), aeskey));
						string prK = Convert.ToBase64String(cipher.verschluesselByteDataMitAES256(pubPrivate.getPrivateKeyByteData(), aeskey));

						cmd.Parameters["@ApoIK"].Value = pubPrivate.apoIK;
						cmd.Parameters["@Gueltig"].Value = pubPrivate.gueltigJJJJMMTT;
						cmd.Parameters["@KeyInfo"].Value = pubPrivate.keyInfo;
						cmd.Parameters["@PuK"].Value = puK;
						cmd.Parameters["@PrK"].Value = prK;

						// Parameters are typed and sized once before the loop. Only their values
						// change per row, so re-preparing keeps the same statement shape.
						cmd.Prepare();
						cmd.ExecuteNonQuery();
						Log.getInstance().info("PPK", "Done.");
					}

					// The wrapped key is written to the configuration before the commit, and is
					// reset on failure, so a rolled-back update never leaves a configured key that
					// does not match the rows.

					// The new data key is encrypted with CKD, the reverse of what
					// GetDecryptedKeyAsBase64From and GetEncryptedKeyAsBase64From do before every
					// key access.
					GlobalKonfiguration.yekData = Convert.ToBase64String(
						cipher.verschluesselByteDataMitAES256(aeskey, Convert.FromBase64String(CKD)));

					GlobalKonfiguration.saveFieldname("yekData");

					transaction.Commit();
				}
				catch (Exception ex)
				{
					// On any failure the row updates are undone and yekData is reset to empty, so
					// the next call tries the whole re-encryption again.
					if (transaction != null)
					{
						Log.getInstance().info("PPK", "Rollback.");
						try
						{
							transaction.Rollback();
						}
						catch { }
					}
					GlobalKonfiguration.yekData = "";
					try
					{
						GlobalKonfiguration.saveFieldname("yekData");
					}
					catch { }
					Log.getInstance().error("PPK", "Exception bei Methode: InitialisiereKeys().", ex);
				}
				finally
				{
					if (con != null)
					{
						con.Close();
					}
				}
			}
		}

		/// <summary>
		/// Adaptiert die PrivatePublicKey Tabelle auf 4K RSA Keys. Diese Tabelle muss zuerst befüllt werden
		/// </summary>
		public static void AlterTablePPKTo4KRSAKeys()
		{
			try
			{
				Log.getInstance().info("PPK", "PPK Alter ...");

				// Führe Alter Script aus
				DBCoreLib.DBWork.executeSQLScript(Resources.AlterPPK, "STAMM");
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPK", "Exception bei AlterTablePPKTo4KRSAKeys()!", ex);
				throw ex;
			}
		}

		/// <summary>
		/// Entschlüsselt den Key mit dem Schlüssel, welcher dem DLL hartkodiert hinterlegt ist.
		/// </summary>
		internal static string GetDecryptedKeyAsBase64From(string cryptedBase64Key)
		{
			Cipher cipher = new Cipher();
			// The data key is recovered on every call by decrypting the wrapped key in
			// GlobalKonfiguration.yekData with CKD. Stored keys can only be read after
			// InitialisiereKeys has set yekData; otherwise this step fails.
			byte[] datenKey = cipher.entschluesselByteDataMitAES256(
				Convert.FromBase64String(GlobalKonfiguration.yekData),
				Convert.FromBase64String(CKD));

			// The result is the decrypted key bytes as Base64, the same form the constructors keep
			// in memory.
			return Convert.ToBase64String(cipher.entschluesselByteDataMitAES256(Convert.FromBase64String(cryptedBase64Key), datenKey));
		}

		internal static string GetEncryptedKeyAsBase64From(string decryptedBase64Key)
		{
			Cipher cipher = new Cipher();
			// The key is derived the same way as for decryption, so a value written here can only
			// be read back while yekData and CKD stay unchanged.
			byte[] datenKey = cipher.entschluesselByteDataMitAES256(
				Convert.FromBase64String(GlobalKonfiguration.yekData),
				Convert.FromBase64String(CKD));

			// The input must be valid Base64. The stored column then holds Base64 of the AES
			// ciphertext, which is longer than the plain key.
			return Convert.ToBase64String(cipher.verschluesselByteDataMitAES256(Convert.FromBase64String(decryptedBase64Key), datenKey));
		}

		public static bool Is4KRSAKeysAvaiable()
		{
			SqlConnection con = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = con.CreateCommand();
				con.Open();

				// The query counts rows whose KeyInfo is 4. Any row with that value counts as
				// proof that the table already holds 4K keys.
				cmd.CommandText = "SELECT count(*) AS Anzahl FROM PrivatePublicKeys WHERE KeyInfo = 4";
				cmd.Prepare();

				// ExecuteScalar returns the count as an object, so it is converted before the
				// comparison.
				return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
			}
			catch
			{
				// Any error counts as "not available", which leads InitialisiereKeys to try the
				// alter script.
				return false;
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

		#endregion
	}
}
