/*
 * Maps rows of the stamm..PruefZentrum table to objects with settable properties, and reads, adds,
 * changes and removes those rows over short-lived SQL connections. insert takes
 * max(PruefZentrumsId)+1 from getNextId, stores it in the instance, and then writes the row.
 * insert and update both store the name behind the id as a nine-digit zero-padded prefix, and
 * getAlle cuts that prefix off again. An object returned by getAlle therefore holds the bare name
 * and can go straight to update or delete. Every database method logs and rethrows a failure and
 * closes its connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.Retax {

	public class PruefZentrum {
		/// <summary>
		/// Stays 0 for objects made by the parameterless or the five-argument constructor until
		/// insert assigns the next id.
		/// </summary>
		private int pruefZentrumsId;
		private string pruefZentrumName;
		private string strasse;
		private string plz;
		private string ort;
		private string optionalText;

		public int PruefZentrumsId {
			get {
				return pruefZentrumsId;
			}
			set {
				this.pruefZentrumsId = value;
			}
		}

		public string PruefZentrumName {
			get {
				return pruefZentrumName;
			}
			set {
				this.pruefZentrumName = value;
			}
		}

		public string Strasse {
			get {
				return strasse;
			}
			set {
				this.strasse = value;
			}
		}

		public string Plz {
			get {
				return plz;
			}
			set {
				this.plz = value;
			}
		}

		public string Ort {
			get {
				return ort;
			}
			set {
				this.ort = value;
			}
		}

		public string OptionalText {
			get {
				return this.optionalText;
			}
			set {
				this.optionalText = value;
			}
		}

		/// <summary>
		/// All fields keep their defaults: id 0 and null strings.
		/// </summary>
		public PruefZentrum() {
		}

		public PruefZentrum(int pruefZentrumsId, string pruefZentrumName, string strasse, string plz, string ort, string optionalText) {
			this.pruefZentrumsId = pruefZentrumsId;
			this.pruefZentrumName = pruefZentrumName;
			this.strasse = strasse;
			this.plz = plz;
			this.ort = ort;
			this.optionalText = optionalText;
		}

		/// <summary>
		/// The id is not taken here; it stays 0 until insert fills it from getNextId.
		/// </summary>
		public PruefZentrum(string pruefZentrumName, string strasse, string plz, string ort, string optionalText) {
			this.pruefZentrumName = pruefZentrumName;
			this.strasse = strasse;
			this.plz = plz;
			this.ort = ort;
			this.optionalText = optionalText;
		}

		/// <summary>
		/// Removes the row with the current PruefZentrumsId. An id with no row affects zero rows
		/// and raises no error.
		/// </summary>
		public void delete() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "DELETE FROM stamm..PruefZentrum WHERE PruefZentrumsId = @pruefZentrumsId";
				cmd.Parameters.Add("@pruefZentrumsId", SqlDbType.Int);
				cmd.Parameters["@pruefZentrumsId"].Value = this.pruefZentrumsId;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch ( Exception ex ) {
				Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// The query has no ORDER BY, so rows come back in whatever order the server returns them.
		/// An empty table yields an empty list.
		/// </summary>
		public static List<PruefZentrum> getAlle() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			var liste = new List<PruefZentrum>();
			SqlDataReader reader = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				// SQL SUBSTRING counts from 1, so starting at 10 skips the nine-digit prefix
				// written by insert and update. A stored 000000042Nord comes back as Nord, and at
				// most 60 characters are returned.
				cmd.CommandText = "SELECT PruefZentrumsId, substring(PruefZentrumName, 10, 60) AS PruefZentrumName, Strasse, PLZ, Ort, OptionalText " +
					" FROM stamm..PruefZentrum";
				cmd.Prepare();
				reader = cmd.ExecuteReader();
				int pruefZentrumsIdOrdinal = reader.GetOrdinal("PruefZentrumsId");
				int pruefZentrumNameOrdinal = reader.GetOrdinal("PruefZentrumName");
				int strasseOrdinal = reader.GetOrdinal("Strasse");
				int plzOrdinal = reader.GetOrdinal("PLZ");
				int ortOrdinal = reader.GetOrdinal("Ort");
				int optionalTextOrdinal = reader.GetOrdinal("OptionalText");
				// GetString throws on NULL, so Strasse, PLZ, Ort and OptionalText must be non-null
				// in every row for the list to load.
				while ( reader.Read() ) {
					var item = new PruefZentrum(
						reader.GetInt32(pruefZentrumsIdOrdinal),
						reader.GetString(pruefZentrumNameOrdinal),
						reader.GetString(strasseOrdinal),
						reader.GetString(plzOrdinal),
						reader.GetString(ortOrdinal),
						reader.GetString(optionalTextOrdinal));
					liste.Add(item);
				}
				return liste;
			}
			catch ( Exception ex ) {
				Log.getInstance().error("PruefZentrum", "Exception bei Methode: getAlle():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (reader != null) { reader.Close(); reader.Dispose(); }
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// Ids 3 and 9 give 10. For an empty table the result is 1, because IsNull turns the NULL
		/// max into 0. The query runs on its own connection, separate from the insert that follows.
		/// </summary>
		private int getNextId() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "SELECT IsNull(max(PruefZentrumsId), 0) +1 AS Anzahl FROM stamm..PruefZentrum";
				cmd.Prepare();
				return Convert.ToInt32(cmd.ExecuteScalar());
			}
			catch ( Exception ex ) {
				Log.getInstance().error("PruefZentrum", "Exception bei Methode: getNextId():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// The id is stored in the object before the row is written. After a successful insert the
		/// object can be updated or deleted directly; if the INSERT fails, the new id still remains
		/// on the object.
		/// </summary>
		public void insert() {
			this.pruefZentrumsId = getNextId();
			Log.getInstance().info(this, "stamm..PruefZentrum - Insert Into DB ...");
			SqlConnection conn = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 240;
				// The VALUES list is positional, so the table columns must come in the order id,
				// name, Strasse, PLZ, Ort, LastChange, OptionalText. LastChange is taken from the
				// server's getDate().
				cmd.CommandText = "INSERT INTO stamm..PruefZentrum VALUES (@id, @pruefZentrumName, @strasse, @plz, @ort, getDate(), @optionalText)";
				cmd.Parameters.Add("@id", SqlDbType.Int);
				cmd.Parameters.Add("@pruefZentrumName", SqlDbType.VarChar, 60);
				cmd.Parameters.Add("@strasse", SqlDbType.VarChar, 60);
				cmd.Parameters.Add("@plz", SqlDbType.VarChar, 10);
				cmd.Parameters.Add("@ort", SqlDbType.VarChar, 60);
				cmd.Parameters.Add("@optionalText", SqlDbType.VarChar, 64);
				cmd.Parameters["@id"].Value = this.pruefZentrumsId;
				// D9 pads the id to nine digits, so id 42 with name Nord is stored as
				// 000000042Nord. The offset used in getAlle fits this exactly for ids up to
				// 999999999.
				cmd.Parameters["@pruefZentrumName"].Value = String.Format("{0:D9}", this.pruefZentrumsId) + this.pruefZentrumName;
				cmd.Parameters["@strasse"].Value = this.strasse;
				cmd.Parameters["@plz"].Value = this.plz;
				cmd.Parameters["@ort"].Value = this.ort;
				cmd.Parameters["@optionalText"].Value = this.optionalText;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
				Log.getInstance().info(this, "Insert erfolgreich!");
			}
			catch ( Exception ex ) {
				Log.getInstance().error(this, "Fehler beim INSERT stamm..PruefZentrum.", ex);
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// Expects the bare name, as getAlle delivers it, because the nine-digit prefix of the
		/// current id is added again below. LastChange is refreshed, and an id with no row updates
		/// nothing.
		/// </summary>
		public void update() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "UPDATE stamm..PruefZentrum " +
						"SET " +
						"         PruefZentrumName        = @pruefZentrumName" +
						"       , Strasse                 = @strasse" +
						"       , PLZ                     = @plz" +
						"       , Ort                     = @ort" +
						"       , LastChange              = getDate()" +
						"       , OptionalText            = @optionalText " +
						" WHERE PruefZentrumsId = @pruefZentrumsId";
				cmd.Parameters.Add("@pruefZentrumsId", SqlDbType.Int);
				cmd.Parameters.Add("@pruefZentrumName", SqlDbType.VarChar, 60);
				cmd.Parameters.Add("@strasse", SqlDbType.VarChar, 60);
				cmd.Parameters.Add("@plz", SqlDbType.VarChar, 10);
				cmd.Parameters.Add("@ort", SqlDbType.VarChar, 60);
				cmd.Parameters.Add("@optionalText", SqlDbType.VarChar, 64);

				cmd.Parameters["@pruefZentrumsId"].Value = this.pruefZentrumsId;
				cmd.Parameters["@pruefZentrumName"].Value = String.Format("{0:D9}", this.pruefZentrumsId) + this.pruefZentrumName;
				cmd.Parameters["@strasse"].Value = this.strasse;
				cmd.Parameters["@plz"].Value = this.plz;
				cmd.Parameters["@ort"].Value = this.ort;
				cmd.Parameters["@optionalText"].Value = this.optionalText;

				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch ( Exception ex ) {
				Log.getInstance().error(this, "Exception bei Methode: UPDATE stamm..PruefZentrum():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// For objects from getAlle this is the name without the id prefix.
		/// </summary>
		public override string ToString() {
			return this.pruefZentrumName;
		}
	}
}
