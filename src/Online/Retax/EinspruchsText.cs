/*
 * Reads, adds, changes and removes rows of the stamm..EinspruchsTexte table over SQL connections
 * that each method opens and closes itself. An instance holds one row, with its text kept as a
 * Base64 string. Static methods list all rows or add one, and instance methods change or remove
 * the row matching the held TextId. Insert first gets max(TextId)+1 from getNextTextId on one
 * connection, then writes the row on a second one. Each database method logs an exception,
 * rethrows it, and closes its connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.Retax {
	public class EinspruchsText {
		private int textId;
		private string beschreibung;
		/// <summary>
		/// Holds the column value as Base64 text. It is decoded only by
		/// getEinspruchsTextAsRtfByteData and is otherwise passed through unchanged.
		/// </summary>
		private string einspruchsText;
		private DateTime lastChange;

		public EinspruchsText(int textId, string beschreibung, string einspruchsText, DateTime lastChange) {
			this.textId = textId;
			this.beschreibung = beschreibung;
			this.einspruchsText = einspruchsText;
			this.lastChange = lastChange;
		}

		/// <summary>
		/// String conversion shows the Beschreibung rather than the type name.
		/// </summary>
		public override string ToString() {
			return beschreibung;
		}

		public string getBeschreibung() {
			return this.beschreibung;
		}

		/// <summary>
		/// Decodes the stored string on every call and returns a new byte array each time.
		/// Convert.FromBase64String throws FormatException for text that is not valid Base64, and
		/// ArgumentNullException for null.
		/// </summary>
		public byte[] getEinspruchsTextAsRtfByteData() {
			return Convert.FromBase64String(einspruchsText);
		}

		public string getEinspruchsTextAsBase64() {
			return einspruchsText;
		}

		/// <summary>
		/// Removes only the row whose TextId equals this instance's id. If no row matches, zero
		/// rows are affected and no error is raised, and the object itself is left as it was.
		/// </summary>
		public void delete() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "DELETE FROM stamm..EinspruchsTexte WHERE TextId = @textId";
				cmd.Parameters.Add("@textId", SqlDbType.Int);
				cmd.Parameters["@textId"].Value = this.textId;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch ( Exception ex ) {
				Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
				// A bare throw keeps the original exception and stack trace, so the caller still
				// sees the failure after it is logged.
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// Builds a new list sorted by Beschreibung, and an empty table gives an empty list rather
		/// than null. Column positions are looked up by name once before the loop, so a missing
		/// column fails before any row is read.
		/// </summary>
		public static List<EinspruchsText> GetAlleEinspruchsTexte() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			var liste = new List<EinspruchsText>();
			SqlDataReader reader = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "SELECT * FROM stamm..EinspruchsTexte ORDER BY Beschreibung";
				cmd.Prepare();
				reader = cmd.ExecuteReader();
				int textIdOrdinal = reader.GetOrdinal("TextId");
				int beschreibungOrdinal = reader.GetOrdinal("Beschreibung");
				int einspruchsTextOrdinal = reader.GetOrdinal("EinspruchsText");
				int lastChangeOrdinal = reader.GetOrdinal("LastChange");
				// GetString and GetDateTime throw on NULL, so every Beschreibung, EinspruchsText
				// and LastChange must be non-null for the list to load.
				while ( reader.Read() ) {
					var elem = new EinspruchsText(
						reader.GetInt32(textIdOrdinal),
						reader.GetString(beschreibungOrdinal),
						reader.GetString(einspruchsTextOrdinal),
						reader.GetDateTime(lastChangeOrdinal)
					);
					liste.Add(elem);
				}
				return liste;
			}
			catch ( Exception ex ) {
				Log.getInstance().error("EinspruchsText", "Exception bei Methode: GetAlleEinspruchsTexte():\n\n" + ex.ToString());
				throw;
			}
			finally {
				// The reader and connection are null-checked because an exception can occur before
				// either is assigned. The reader is closed before its connection.
				if (reader != null) { reader.Close(); reader.Dispose(); }
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// The VALUES list is positional, so the table columns must come in the order TextId,
		/// Beschreibung, EinspruchsText, LastChange. LastChange is taken from the server's
		/// getDate().
		/// </summary>
		public static void Insert(string beschreibung, string anschreibenTextAsBase64) {
			Log.getInstance().info("EinspruchsText", "stamm..EinspruchsText - Insert Into DB ...");
			int textId = getNextTextId();
			SqlConnection conn = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				// The insert may run up to 240 seconds before SqlClient aborts it.
				cmd.CommandTimeout = 240;
				cmd.CommandText = "INSERT INTO stamm..EinspruchsTexte VALUES (@textId, @beschreibung, @einspruchsText, getDate())";
				cmd.Parameters.Add("@textId", SqlDbType.Int);
				cmd.Parameters.Add("@beschreibung", SqlDbType.VarChar, 100);
				// The parameter is declared without a size limit so long Base64 text is passed
				// in full.
				cmd.Parameters.Add("@einspruchsText", SqlDbType.VarChar, -1);
				cmd.Parameters["@textId"].Value = textId;
				cmd.Parameters["@beschreibung"].Value = beschreibung;
				cmd.Parameters["@einspruchsText"].Value = anschreibenTextAsBase64;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
				Log.getInstance().info("EinspruchsText", "Insert erfolgreich!");
			}
			catch ( Exception ex ) {
				Log.getInstance().error("EinspruchsText", "Fehler beim INSERT stamm..EinspruchsTexte.", ex);
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// Writes this instance's Beschreibung and Base64 text to the row with its TextId and
		/// resets LastChange to server time. A TextId with no row updates nothing and raises no
		/// error.
		/// </summary>
		public void update() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "UPDATE stamm..EinspruchsTexte "
						+ "SET          Beschreibung   = @beschreibung         , EinspruchsText = @einspruchsText       , LastChange     = getDate()        " 
						+ "WHERE TextId = @textId";

				cmd.Parameters.Add("@textId", SqlDbType.Int);
				cmd.Parameters.Add("@beschreibung", SqlDbType.VarChar, 100);
				cmd.Parameters.Add("@einspruchsText", SqlDbType.VarChar, -1);

				cmd.Parameters["@textId"].Value = this.textId;
				cmd.Parameters["@beschreibung"].Value = this.beschreibung;
				cmd.Parameters["@einspruchsText"].Value = this.einspruchsText;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch ( Exception ex ) {
				Log.getInstance().error(this, "Exception bei Methode: update stamm..EinspruchsTexte():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		private static int getNextTextId() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				// IsNull turns the NULL max of an empty table into 0, so the first id is 1. Ids 1,
				// 2 and 7 give 8.
				cmd.CommandText = "SELECT IsNull(max(TextId), 0) +1 AS Anzahl FROM stamm..EinspruchsTexte";
				cmd.Prepare();
				return Convert.ToInt32(cmd.ExecuteScalar());
			}
			catch ( Exception ex ) {
				Log.getInstance().error("EinspruchsText", "Exception bei Methode: getNextTextId():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

	}
}
