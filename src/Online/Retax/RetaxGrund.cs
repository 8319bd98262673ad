/*
 * Maps rows of the stamm..RetaxGruende table, each an id and a text, and lists, adds, checks and
 * removes them over short-lived SQL connections. Insert sends only the text, so the GrundId of a
 * new row comes from the database. A row can be removed by id through an instance, or all rows
 * with one text through a static call. IsExistingGrundText tests whether a text is already
 * present. Each method logs a failure, rethrows it, and closes its connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online.Retax {
	public class RetaxGrund {
		private int grundId;
		private string grundText;

		/// <summary>
		/// Read-only; it is set only by the constructor.
		/// </summary>
		public int GrundId {
			get {
				return this.grundId;
			}
		}

		public string GrundText {
			get {
				return grundText;
			}
			set {
				this.grundText = value;
			}
		}

		public RetaxGrund(int grundId, string grundText) {
			this.grundId = grundId;
			this.grundText = grundText;
		}

		public override string ToString() {
			return this.grundText;
		}

		/// <summary>
		/// Deletes every row with this text, so duplicates go together. Matching follows the
		/// column's collation, and a text with no match affects zero rows without error.
		/// </summary>
		public static void DeleteByName(string grundText) {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "DELETE FROM stamm..RetaxGruende WHERE GrundText = @GrundText";
				cmd.Parameters.Add("@GrundText", SqlDbType.VarChar, 64);
				cmd.Parameters["@GrundText"].Value = grundText;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch ( Exception ex ) {
				Log.getInstance().error("RetaxGrund", "Exception bei Methode: DeleteByName():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// Deletes only the row with this GrundId; other rows with the same text stay.
		/// </summary>
		public void delete() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "DELETE FROM stamm..RetaxGruende WHERE GrundId = @GrundId";
				cmd.Parameters.Add("@GrundId", SqlDbType.Int);
				cmd.Parameters["@GrundId"].Value = this.grundId;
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
		/// Returns rows sorted by text ascending, and an empty table gives an empty list. GetString
		/// throws if any GrundText is NULL.
		/// </summary>
		public static List<RetaxGrund> GetAlleRetaxGruende() {
			SqlConnection conn = null;
			SqlCommand cmd = null;
			var liste = new List<RetaxGrund>();
			SqlDataReader reader = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = "SELECT * FROM stamm..RetaxGruende ORDER BY GrundText ASC";
				cmd.Prepare();
				reader = cmd.ExecuteReader();
				int grundIdOrdi = reader.GetOrdinal("GrundId");
				int grundTextOrdi = reader.GetOrdinal("GrundText");
				while ( reader.Read() ) {
					var rg = new RetaxGrund(reader.GetInt32(grundIdOrdi), reader.GetString(grundTextOrdi));
					liste.Add(rg);
				}
				return liste;
			}
			catch ( Exception ex ) {
				Log.getInstance().error("RetaxGrund", "Exception bei Methode: GetAlleRetaxGruende():\n\n" + ex.ToString());
				throw;
			}
			finally {
				if (reader != null) { reader.Close(); reader.Dispose(); }
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		public static void Insert(string grundText) {
			Log.getInstance().info("RetaxGrund", "stamm..RetaxGruende - Insert Into DB ...");
			SqlConnection conn = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandTimeout = 240;
				// Only the text is supplied; GrundId is left for the database to produce.
				cmd.CommandText = "INSERT INTO stamm..RetaxGruende VALUES (@grundText)";
				cmd.Parameters.Add("@grundText", SqlDbType.VarChar, 64);
				cmd.Parameters["@grundText"].Value = grundText;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch ( Exception ex ) {
				Log.getInstance().error("RetaxGrund", "Fehler beim INSERT stamm..RetaxGruende.", ex);
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}

		/// <summary>
		/// Counts rows with this text, so two matches give COUNT 2 and true, and none give 0 and
		/// false.
		/// </summary>
		public static bool IsExistingGrundText(string grundText) {
			SqlConnection conn = null;
			try {
				conn = DBWork.getConnectionForCatalogSTAMM();
				conn.Open();
				SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM stamm..RetaxGruende WHERE GrundText = @GrundText";
				cmd.Parameters.Add("@GrundText", SqlDbType.VarChar, 64);
				cmd.Parameters["@GrundText"].Value = grundText;
				cmd.Prepare();

				return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
			}
			catch ( Exception ex ) {
				Log.getInstance().error("RetaxGrund", "Fehler bei Methode IsExistingGrundText() für:  " + grundText, ex);
				throw;
			}
			finally {
				if (conn != null) { conn.Close(); conn.Dispose(); }
			}
		}
	}
}
