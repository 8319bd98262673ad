/*
 * Holds every correction row of one pharmacy and month, parsed from UTF-8 CSV bytes, and writes
 * them into the ApoKorrekturdaten table of a per-year catalog named "APO" plus the four-digit
 * year. insertIntoDB makes sure the catalog and table exist, removes the month's existing rows for
 * the IK, and then sends the INSERT statements in batches of 1000. The static delete methods work
 * without an instance and return quietly when the year's catalog does not exist. Database errors
 * are logged and rethrown.
 */
using System;
using De.BradeFen.CommonLib.Exceptions;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Data;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects {
	public class ApoKorrekturdaten {
		private const string NEWLINE = "\n";
		public const string TABLENAME = "ApoKorrekturdaten";

		private readonly int apoIK;
		private readonly int jjjjmm;

		private List<ApoKorrekturDatensatz> apoKorrekturDatensaetzeListe = new List<ApoKorrekturDatensatz>();

		public ApoKorrekturdaten(int apoIK, int jjjjmm, byte[] csvByteData) {
			this.apoIK = apoIK;
			this.jjjjmm = jjjjmm;
			// Lines are split on '\n' only; the Trim below removes a trailing '\r' left by Windows
			// line ends.
			char[] zeilenTrennzeichen = new char[] { '\n' };
			string inhaltCsvDatei = System.Text.Encoding.UTF8.GetString(csvByteData);
			string[] csvDataZeilen = inhaltCsvDatei.Split(zeilenTrennzeichen, Int32.MaxValue);

			int anzahlVerarbeitetZeilen = 0;
			foreach (string rohZeile in csvDataZeilen) {
				string zeile = rohZeile.Trim();
				// Lines starting with '#' and blank lines are skipped; any other line that fails
				// to parse throws from the row constructor and aborts the whole object.
				if (!zeile.StartsWith("#") && !zeile.Equals("")) {
					anzahlVerarbeitetZeilen++;
					ApoKorrekturDatensatz korrekturDatensatz = new ApoKorrekturDatensatz(zeile, jjjjmm, this.apoIK);
					apoKorrekturDatensaetzeListe.Add(korrekturDatensatz);
				}
			}
		}

		public int getApoIK() {
			return apoIK;
		}

		public int getJJJJ() {			
			// 202303 / 100 = 2023.
			return this.jjjjmm / 100;
		}

		public int getJJMM() {
			// 202303 - 200000 = 2303, the same JJMM form stored in each row.
			return this.jjjjmm - 200000;
		}

		public int getJJJJMM() {
			return this.jjjjmm;
		}

		public string getCatalogName() {
			return "APO" + this.getJJJJ().ToString();
		}

		public string getTabellenName() {
			return TABLENAME;
		}

		public string getCatalogTabellenName() {
			// Yields a catalog-qualified name such as "APO2023..ApoKorrekturdaten", using the
			// two-dot form for the default schema.
			return this.getCatalogName() + "..ApoKorrekturdaten";
		}

		public int getAnzahlDatensaetze() {
			return apoKorrekturDatensaetzeListe.Count;
		}

		public List<ApoKorrekturDatensatz> getApoKorrekturdatensaetze() {
			return this.apoKorrekturDatensaetzeListe;
		}

		/// <summary>
		/// Logs and rethrows, so insertIntoDB stops before inserting into a table that could not be
		/// created.
		/// </summary>
		private void createTable() {
			try {
				Log.getInstance().info(this, "Erzeuge neue Tabelle " + this.getCatalogTabellenName() + " ...");
				DBWork.executeSQLScript(this.getCreateTableScript(), this.getCatalogName());
				Log.getInstance().info(this, this.getCatalogTabellenName() + " erfolgreich erzeugt!");
			} catch (Exception exc) {
				Log.getInstance().error(this, "Exception beim Erzeugen der neue Tabelle " + this.getCatalogTabellenName()
						+ NEWLINE + NEWLINE + exc.ToString());
				throw;
			}
		}

		private string getCreateTableScript() {
			return de.bradefen.commonlib.Properties.Resources.ApoKorrekturdaten_CREATE;
		}

		public void deleteFromDB() {
			DeleteFromDB(this.apoIK, this.getJJMM());
		}

		/// <summary>
		/// Reverses getJJMM: 2303 + 200000 = 202303, and 202303 / 100 = 2023, giving catalog
		/// APO2023.
		/// </summary>
		public static void DeleteFromDB(int apoIK, int jjmm) {
			int jjjj = (jjmm + 200000) / 100;
			if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj.ToString())) {
				return;
			}

			SqlConnection conn = null;
			Log.getInstance().debug(TABLENAME, "Lösche ApoKorrekturdaten von ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm + "'");
			try {
				conn = DBWork.getConnectionForCatalogAPO(jjjj);
				conn.Open();
				SqlCommand command = conn.CreateCommand();
				// The IF EXISTS guard turns the delete into a no-op when the table is missing from
				// the catalog. The two strings are joined without a line break, so the DELETE
				// follows the condition directly.
				command.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoKorrekturdaten' AND type = 'U')";
				command.CommandText += "    DELETE FROM ApoKorrekturdaten WHERE ApoIK = @apoIK AND JJMM = @jjmm";
				command.Parameters.Add("@apoIK", SqlDbType.Int);
				// JJMM is sent as SmallInt; values such as 2303 fit its range.
				command.Parameters.Add("@jjmm", SqlDbType.SmallInt);
				command.Parameters["@apoIK"].Value = apoIK;
				command.Parameters["@jjmm"].Value = jjmm;
				command.Prepare();

				int anzDatensaetze = command.ExecuteNonQuery();
				Log.getInstance().debug(TABLENAME, "Es wurden '" + anzDatensaetze.ToString() + "' Datensätze für ApoIK: '" + apoIK + "' im Zeitraum: '" + jjmm
								+ "' erfolgreich gelöscht!");
			} catch (Exception exc) {
				Log.getInstance().error(TABLENAME, "Exception bei Methode: DeleteFromDB():"
						+ NEWLINE + NEWLINE + exc.ToString());
				throw;
			} finally {
				if (conn != null) {
					conn.Close();
					conn.Dispose();
				}
			}
		}

		/// <summary>
		/// Deletes every row of the IK in the year's catalog with no month filter, because each
		/// catalog holds a single year.
		/// </summary>
		public static void DeleteJahrFromDB(int apoIK, int jjjj) {
			if (!DBWork.isDatabaseCatalogExisting("APO" + jjjj.ToString())) {
				return;
			}

			SqlConnection conn = null;
			Log.getInstance().debug(TABLENAME, "Lösche ApoKorrekturdaten von ApoIK: '" + apoIK + "' für Jahr: '" + jjjj + "'");
			try {
				conn = DBWork.getConnectionForCatalogAPO(jjjj);
				conn.Open();
				SqlCommand command = conn.CreateCommand();
				command.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = 'ApoKorrekturdaten' AND type = 'U')";
				command.CommandText += "    DELETE FROM ApoKorrekturdaten WHERE ApoIK = @apoIK";
				command.Parameters.Add("@apoIK", SqlDbType.Int);
				command.Parameters["@apoIK"].Value = apoIK;
				command.Prepare();

				int anzDatensaetze = command.ExecuteNonQuery();
				Log.getInstance().debug(TABLENAME, "Es wurden '" + anzDatensaetze.ToString() + "' Datensätze für ApoIK: '" + apoIK + "' für Jahr: '" + jjjj
						+ "' erfolgreich gelöscht!");

			} catch (Exception exc) {
				Log.getInstance().error(TABLENAME, "Exception bei Methode: DeleteJahrFromDB():" + NEWLINE + NEWLINE + exc.ToString());
				throw;
			} finally {
				if (conn != null) {
					conn.Close();
					conn.Dispose();
				}
			}
		}

		/// <summary>
		/// The order is required: create the catalog if needed, then delete the month's old rows or
		/// create the table, then insert. Re-importing the same month therefore replaces its rows
		/// instead of duplicating them.
		/// </summary>
		public void insertIntoDB() {
			if (!DBWork.isDatabaseCatalogExisting(this.getCatalogName())) {
				DBWork.CreateDatabase(this.getCatalogName(), GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(this.getCatalogName()));
			}
			if (DBWork.isTableExistingInCatalog(TABLENAME, this.getCatalogName())) {
				this.deleteFromDB();
			} else {
				this.createTable();
			}
			SqlConnection conn = null;
			SqlCommand command = null;

			try {
				conn = DBWork.getConnectionForCatalog(this.getCatalogName());
				conn.Open();
				command = conn.CreateCommand();
				Log.getInstance().info(this, "ApoKorrekturdatensätze INSERT für ApoIK: " + this.apoIK + " im Zeitraum: " + this.getJJJJMM());
				#region Insert-Statements
				int anzahlVersucht = 0;
				int anzahlEingefuegt = 0;
				int anzhalserien = 0;
				int anzahlStatement = 0;

				foreach (ApoKorrekturDatensatz apoKorrekturDatensatz in this.getApoKorrekturdatensaetze()) {
					anzahlVersucht++;
					anzhalserien++;
					// Statements build up in one command text, one per line.
					command.CommandText = command.CommandText + apoKorrekturDatensatz.getSQLInsertStatement() + NEWLINE;
					// At every 1000th row the batch is sent and the text cleared; 2500 rows give
					// batches of 1000 and 1000, and the remaining 500 are sent after the loop.
					if ((anzhalserien % 1000) == 0) {
						command.Prepare();
						Log.getInstance().info(this, "Versuche " + anzhalserien + " ApoKorrekturdatensätze einzufügen ...");
						// The count is the number of affected rows that the server reports for the
						// batch, summed into anzahlEingefuegt. No transaction wraps the batches,
						// so an exception after the first batch leaves the batches already sent in
						// the table.
						anzahlStatement = command.ExecuteNonQuery();
						anzahlEingefuegt += anzahlStatement;
						Log.getInstance().info(this, anzahlStatement + " ApoKorrekturdatensätze eingefügt");
						anzhalserien = 0;
						anzahlStatement = 0;
						command.CommandText = "";
					}
				}
				// Sends the remainder; with an empty row list no command is executed at all.
				if (anzhalserien > 0) {
					command.Prepare();
					Log.getInstance().info(this, "Versuche " + anzhalserien + " ApoKorrekturdatensätze einzufügen ...");
					anzahlStatement = command.ExecuteNonQuery();
					anzahlEingefuegt += anzahlStatement;
					Log.getInstance().info(this, "Anzahl ApoKorrekturdatensätze eingefügt: " + anzahlStatement);
					anzhalserien = 0;
				}
				#endregion
				Log.getInstance().info(this, "Insgesamt " + anzahlEingefuegt + " von " + anzahlVersucht + " ApoKorrekturdatensätze eingefügt.");
			} catch (Exception exc) {
				Log.getInstance().error(this, "Exception bei Methode: insertIntoDB():" + NEWLINE + NEWLINE + exc.ToString());
				throw;
			} finally {
				if (conn != null) {
					conn.Close();
					conn.Dispose();
				}
			}
		}
	}
}
