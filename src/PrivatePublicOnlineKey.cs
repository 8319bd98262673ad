using De.BradeFen.CommonLib.Exceptions;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// This is an immutable value object for the online key pair of a pharmacy, with its name and
	/// PIN, and static helpers for the STAMM table PrivatePublicOnlineKeys. In memory the keys are
	/// held decrypted as Base64. In the table they are encrypted like those of PrivatePublicKey.
	/// </summary>
	public class PrivatePublicOnlineKey
	{
		/// <summary>
		/// Log and exception texts use a bare line feed regardless of platform.
		/// </summary>
		private const string NEWLINE = "\n";

		/// <summary>
		/// Die Online-Apotheken mit ihrem aktuellen KeyPaar, einmal gelesen und dann für alle Abfragen verwendet.
		/// Neu eingelesen wird nur mit GetOnlineApothekenAsStringArray(true), z.B. nach dem Speichern eines neuen Keys.
		/// </summary>
		private static List<PrivatePublicOnlineKey> listOfOnlinePPOKs = null;

		private readonly int apoIK;
		private readonly int gueltigAbJJJJMMTT;
		private readonly string publicKeyBase64;
		private readonly string privateKeyBase64;
		private readonly string apoName;
		private readonly string pin;
		/// <summary>
		/// Um zu sehen mit welcher Schlüsselgröße kodiert ist. 4 = 4K RSA-Keys.
		/// </summary>
		private readonly int keyInfo;

		/// <summary>
		/// Konstruiert einen neuen PrivatePublicOnlineKey, welcher das Online-KeyPaar einer Apotheke mit Namen und PIN zusammenfasst.
		/// </summary>
		public PrivatePublicOnlineKey(int apoIK, int gueltigAbJJJJMMTT, string publicKeyBase64, string privateKeyBase64,
																	string apoName, string pin, int keyInfo)
		{
			this.apoIK = apoIK;
			this.gueltigAbJJJJMMTT = gueltigAbJJJJMMTT;
			this.publicKeyBase64 = publicKeyBase64;
			this.privateKeyBase64 = privateKeyBase64;
			this.apoName = apoName;
			this.pin = pin;
			this.keyInfo = keyInfo;
		}

		#region public properties
		/// <summary>
		/// Die Apotheken-IK für welche das KeyPaar gilt.
		/// </summary>
		public int ApoIK { get { return apoIK; } }

		/// <summary>
		/// Der Name der Apotheke, wie er mit dem Online-Key abgerufen wurde.
		/// </summary>
		public string ApoName { get { return apoName; } }

		/// <summary>
		/// Um zu sehen mit welcher Schlüsselgröße kodiert ist. 1K = 8192 Bit = 1024 Byte; 4K = 32k Bit = 4096 Bytes;
		/// </summary>
		public int KeyInfo { get { return keyInfo; } }
		#endregion

		public byte[] getPublicKeyByteData()
		{
			// This throws FormatException if the held text is not valid Base64.
			return Convert.FromBase64String(this.publicKeyBase64);
		}

		public byte[] getPrivateKeyByteData()
		{
			return Convert.FromBase64String(this.privateKeyBase64);
		}

		/// <summary>
		/// Speichert das PrivatePublicOnlineKey-Exemplar in der Datenbank. Ein Key der Apotheke mit
		/// dem selben Gültig-Ab-Datum wird dabei ersetzt.
		/// </summary>
		public void SaveToDB()
		{
			SqlConnection con = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				con.Open();
				// Both statements run in one transaction, so a failed INSERT keeps the old row.
				SqlTransaction transaction = con.BeginTransaction();
				SqlCommand cmd = con.CreateCommand();
				cmd.Transaction = transaction;

				cmd.CommandText = "DELETE FROM stamm..PrivatePublicOnlineKeys WHERE ApoIK = @apoIK AND GueltigAb = @gueltigAb; " +
					"INSERT INTO stamm..PrivatePublicOnlineKeys (ApoIK, GueltigAb, PuK, PrK, ApoName, Pin, KeyInfo) " +
					"VALUES (@apoIK, @gueltigAb, @publicKeyBase64, @privateKeyBase64, @apoName, @pin, @keyInfo)";

				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int).Value = apoIK;
				cmd.Parameters.Add("@gueltigAb", System.Data.SqlDbType.Int).Value = gueltigAbJJJJMMTT;
				// As in PrivatePublicKey the sizes limit the encrypted Base64 text, not the raw key.
				cmd.Parameters.Add("@publicKeyBase64", System.Data.SqlDbType.VarChar, 2000).Value = PrivatePublicKey.GetEncryptedKeyAsBase64From(publicKeyBase64);
				cmd.Parameters.Add("@privateKeyBase64", System.Data.SqlDbType.VarChar, 8000).Value = PrivatePublicKey.GetEncryptedKeyAsBase64From(privateKeyBase64);
				cmd.Parameters.Add("@apoName", System.Data.SqlDbType.VarChar, 255).Value = apoName;
				cmd.Parameters.Add("@pin", System.Data.SqlDbType.VarChar, 50).Value = pin;
				cmd.Parameters.Add("@keyInfo", System.Data.SqlDbType.Int).Value = keyInfo;
				cmd.Prepare();
				cmd.ExecuteNonQuery();

				transaction.Commit();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: SaveToDB():" + NEWLINE + NEWLINE + ex.ToString());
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
		/// Gibt das aktuelle (jüngstes Gültig-Ab-Datum) PrivatePublicOnlineKey-Exemplar der Apotheken-IK direkt aus der Datenbank zurück.
		/// </summary>
		/// <exception cref="PrivatePublicOnlineKeyNotFoundException">Wenn für die Apotheken-IK kein Key vorhanden ist.</exception>
		public static PrivatePublicOnlineKey getKeyPairFromDB(int apoIK)
		{
			List<PrivatePublicOnlineKey> ppoks = getAktuellePPOKsFromDB(apoIK);
			if (ppoks.Count == 0)
			{
				throw new PrivatePublicOnlineKeyNotFoundException("KEIN Online-KeyPaar vorhanden für Apotheken-IK: '" + apoIK.ToString() + "'");
			}
			return ppoks[0];
		}

		/// <summary>
		/// Gibt den Key der Online-Apotheke aus der eingelesenen Liste zurück, null wenn die Apotheke nicht online ist.
		/// </summary>
		public static PrivatePublicOnlineKey GetPPOKforApoIK(int apoIK)
		{
			return getListOfOnlinePPOKs(false).Find(ppok => ppok.apoIK == apoIK);
		}

		/// <summary>
		/// Der Name der Online-Apotheke; ein leerer String, wenn für die Apotheken-IK kein Online-Key vorhanden ist.
		/// </summary>
		public static string GetApothekenName(int apoIK)
		{
			PrivatePublicOnlineKey ppok = GetPPOKforApoIK(apoIK);
			return ppok == null ? "" : ppok.apoName;
		}

		public static bool IsApothekeOnline(int apoIK)
		{
			return GetPPOKforApoIK(apoIK) != null;
		}

		/// <summary>
		/// True, wenn für jede der Apotheken ein Online-Key vorhanden ist (auch bei einer leeren Liste).
		/// </summary>
		public static bool AreAllApothekenOnline(Apotheke[] apotheken)
		{
			foreach (Apotheke apotheke in apotheken)
			{
				if (!IsApothekeOnline(apotheke.ApoIK))
				{
					return false;
				}
			}
			return true;
		}

		public static bool IsOnlineKeyForApothekenIK301234569Existing()
		{
			return IsApothekeOnline(Demo.DEMO_HAUS_INTERNES_APOIK_301234569);
		}

		/// <summary>
		/// Die Namen aller Online-Apotheken, nach Namen sortiert.
		/// </summary>
		/// <param name="isNeuEinlesen">true: die Liste wird neu aus der Datenbank gelesen, z.B. nach dem Speichern eines neuen Keys.
		/// false: die bereits eingelesene Liste wird verwendet.</param>
		public static string[] GetOnlineApothekenAsStringArray(bool isNeuEinlesen)
		{
			return getListOfOnlinePPOKs(isNeuEinlesen).ConvertAll(ppok => ppok.apoName).ToArray();
		}

		/// <summary>
		/// Die Apotheken-IKs der Keys durch Komma getrennt, z.B. für eine IN-Klausel: "301234561,303100245".
		/// </summary>
		public static string GetKommaSepariertenStringOfApoIKs(List<PrivatePublicOnlineKey> listOfPPOKs)
		{
			return String.Join(",", listOfPPOKs.ConvertAll(ppok => ppok.apoIK.ToString()));
		}

		public static bool Is4KRSAKeysAvaiable()
		{
			SqlConnection con = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = con.CreateCommand();
				con.Open();

				cmd.CommandText = "SELECT count(*) AS Anzahl FROM stamm..PrivatePublicOnlineKeys WHERE KeyInfo = 4";
				cmd.Prepare();

				return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
			}
			catch
			{
				// As in PrivatePublicKey any error counts as "not available".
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

		#region helper
		private static List<PrivatePublicOnlineKey> getListOfOnlinePPOKs(bool isNeuEinlesen)
		{
			if (isNeuEinlesen || listOfOnlinePPOKs == null)
			{
				try
				{
					listOfOnlinePPOKs = getAktuellePPOKsFromDB(null);
				}
				catch (PrivatePublicOnlineKeyException) when (!isNeuEinlesen)
				{
					// Nachschlagen ohne erreichbare Datenbank: keine Apotheke ist online (schon geloggt);
					// der nächste Aufruf liest erneut.
					return new List<PrivatePublicOnlineKey>();
				}
			}
			return listOfOnlinePPOKs;
		}

		/// <summary>
		/// Liest je Apotheke den Key mit dem jüngsten Gültig-Ab-Datum, für alle Apotheken oder nur für die angegebene.
		/// </summary>
		/// <exception cref="PrivatePublicOnlineKeyException"></exception>
		private static List<PrivatePublicOnlineKey> getAktuellePPOKsFromDB(int? apoIK)
		{
			List<PrivatePublicOnlineKey> ppoks = new List<PrivatePublicOnlineKey>();

			SqlConnection con = null;
			SqlDataReader reader = null;
			try
			{
				con = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = con.CreateCommand();
				con.Open();

				cmd.CommandText = "SELECT    p.ApoIK \n" +
						"        , p.GueltigAb               \n" +
						"        , p.PuK AS PublicKeyBase64  \n" +
						"        , p.PrK AS PrivateKeyBase64 \n" +
						"        , p.ApoName                 \n" +
						"        , p.Pin                     \n" +
						"        , p.KeyInfo                 \n" +
						"  FROM \n        stamm..PrivatePublicOnlineKeys p \n" +
						" WHERE \n            p.GueltigAb = (SELECT max(x.GueltigAb) FROM stamm..PrivatePublicOnlineKeys x WHERE x.ApoIK = p.ApoIK) \n" +
						(apoIK.HasValue ? "        AND p.ApoIK = @apoIK \n" : "") +
						" ORDER BY p.ApoName";

				if (apoIK.HasValue)
				{
					cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int).Value = apoIK.Value;
				}
				cmd.Prepare();
				reader = cmd.ExecuteReader();

				int apoIKOrdinal = reader.GetOrdinal("ApoIK");
				int gueltigAbOrdinal = reader.GetOrdinal("GueltigAb");
				int publicKeyBase64Ordinal = reader.GetOrdinal("PublicKeyBase64");
				int privateKeyBase64Ordinal = reader.GetOrdinal("PrivateKeyBase64");
				int apoNameOrdinal = reader.GetOrdinal("ApoName");
				int pinOrdinal = reader.GetOrdinal("Pin");
				int keyInfoOrdinal = reader.GetOrdinal("KeyInfo");

				while (reader.Read())
				{
					ppoks.Add(new PrivatePublicOnlineKey(reader.GetInt32(apoIKOrdinal),
						reader.GetInt32(gueltigAbOrdinal),
						PrivatePublicKey.GetDecryptedKeyAsBase64From(reader.GetString(publicKeyBase64Ordinal)),
						PrivatePublicKey.GetDecryptedKeyAsBase64From(reader.GetString(privateKeyBase64Ordinal)),
						reader.GetString(apoNameOrdinal),
						reader.GetString(pinOrdinal),
						reader.GetInt32(keyInfoOrdinal)));
				}
				return ppoks;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("PPOK", "Exception beim Ermitteln der Online-KeyPaare" + (apoIK.HasValue ? " für Apo-IK: '" + apoIK.ToString() + "'" : "") + NEWLINE + ex.ToString());
				throw new PrivatePublicOnlineKeyException("Exception beim Ermitteln der Online-KeyPaare" + (apoIK.HasValue ? " für Apo-IK: '" + apoIK.ToString() + "'" : "") + NEWLINE + ex.ToString());
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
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
