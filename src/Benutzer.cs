/*
 * Represents one row of the Benutzer table in the STAMM catalog and holds the methods that read,
 * create, change and delete such rows. Each database method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM, runs one command and closes the connection in its finally
 * block; most log a failure through Log before rethrowing it. Passwords are kept as SHA-224 hex
 * strings that Hasher builds from the ASCII bytes of the plain text, so PasswortKlarText,
 * isPasswortRichtigForBenutzer, the password update methods and CreateNewBenutzerInDB must all
 * hash the same way. Group membership is loaded from Benutzergruppe during construction and
 * reloaded, overwriting the cached array, on every call of
 * getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst. Menu usage counters live in BenutzerMenue,
 * and a counter row is created on its first increment.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// In-memory copy of one Benutzer row plus its group list. The setters only change this object;
	/// a change reaches the database only through InsertBenutzer, UpdateBenutzer or one of the
	/// single-purpose update methods.
	/// </summary>
	public class Benutzer
	{
		/// <summary>
		/// User number treated as the administrator. IsAdministrator compares against it,
		/// DeleteBenutzer refuses to delete it and UpdateBenutzer refuses to deactivate it.
		/// hasAdminDefaultPasswort writes the number 1 directly into its SQL instead of reading
		/// this field, so the two must stay equal.
		/// </summary>
		public static readonly int ADMINBENUTZERNR = 1;
		public static readonly string ADMINBENUTZERNAME = "Administrator";

		/// <summary>
		/// Separates the log text from the exception dump. In DeleteBenutzer it also separates the
		/// statements of the SQL batch.
		/// </summary>
		private const string NL = "\n";

		private int benutzerNr;
		private string benutzerName;
		private string beschreibung;
		/// <summary>
		/// Holds the stored hash string, never the plain text. PasswortKlarText replaces it with
		/// the hash of a new plain text, and InsertBenutzer and UpdateBenutzer(true) write it
		/// unchanged into the Passwort column.
		/// </summary>
		private string passwort;
		
		private bool isAktiv;
		private bool isSperrenAktiv;
		private int timeToLockingInMS;

		private DateTime letztePasswortAenderung;
		/// <summary>
		/// When this is 0, the two password update methods store the reminder flag as false
		/// whatever IsPasswortAenderungBerechtigt says.
		/// </summary>
		private long ablaufZeitraumPasswort;
		private bool isPasswortAenderungBerechtigt;
		private bool isPasswortAenderungErinnerungAn;

		/// <summary>
		/// Cached result of the last group lookup. Because the lookup passes withBenutzer = true,
		/// it includes the user's own personal group. Each call of
		/// getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst replaces it.
		/// </summary>
		private Benutzergruppe[] benutzergruppen;
		private bool isVorlaeufigesPasswortAendern;

		/// <summary>
		/// Copies the row values and then loads the group membership, so building a Benutzer also
		/// queries the database. The row-reading methods below call this constructor once per row
		/// they read.
		/// </summary>
		public Benutzer(int benutzerNr, string benutzerName, string beschreibung,
										string passwort, bool isAktiv, bool isSperrenAktiv,
										int timeToLockingInMS,
										DateTime letztePasswortAenderung,
										long ablaufZeitraumPasswort,
										bool isPasswortAenderungBerechtigt,
										bool isPasswortAenderungErinnerungAn,
										bool isVorlaeufigesPasswortAendern)
		{
			this.benutzerNr = benutzerNr;
			this.benutzerName = benutzerName;
			this.beschreibung = beschreibung;
			this.passwort = passwort;
			this.isAktiv = isAktiv;
			this.isSperrenAktiv = isSperrenAktiv;
			this.timeToLockingInMS = timeToLockingInMS;
			this.letztePasswortAenderung = letztePasswortAenderung;
			this.ablaufZeitraumPasswort = ablaufZeitraumPasswort;
			this.isPasswortAenderungBerechtigt = isPasswortAenderungBerechtigt;
			this.isPasswortAenderungErinnerungAn = isPasswortAenderungErinnerungAn;
			// The lookup receives this while the object is still being built. benutzerNr and the
			// fields above are already set. isVorlaeufigesPasswortAendern is assigned on the next
			// line, so it still holds its default false while the lookup runs.
			this.benutzergruppen = getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst();
			this.isVorlaeufigesPasswortAendern = isVorlaeufigesPasswortAendern;
		}

		#region get and set

		public int BenutzerNr
		{
			get { return benutzerNr; }
		}

		public string BenutzerName
		{
			get { return benutzerName; }
			set { benutzerName = value; }
		}

		public string Beschreibung
		{
			get { return beschreibung; }
			set { beschreibung = value; }
		}

		/// <summary>
		/// Returns the stored hex hash. No getter for the plain text exists.
		/// </summary>
		public string PasswortHashwert
		{
			get { return passwort; }
		}

		/// <summary>
		/// Write-only. Setting a plain text replaces the in-memory hash only. InsertBenutzer or
		/// UpdateBenutzer(true) must follow to store it.
		/// </summary>
		public string PasswortKlarText
		{
			set
			{
				Hasher hasher = new Hasher();
				// SHA-224 gives 224 bits, which is 28 bytes or 56 hex characters. That matches the
				// VarChar(56) parameters used for Passwort throughout this class.
				passwort = hasher.getSHA224HexHashForByteArray(
					Encoding.ASCII.GetBytes(value));
			}
		}

		public bool IsAktiv
		{
			get { return isAktiv; }
			set { isAktiv = value; }
		}

		public bool IsSperrenAktiv
		{
			get { return isSperrenAktiv; }
			set { isSperrenAktiv = value; }
		}

		public int TimeToLockingInMS
		{
			get { return timeToLockingInMS; }
			set { timeToLockingInMS = value; }
		}

		public DateTime LetztePasswortAenderung
		{
			get { return letztePasswortAenderung; }
			set { letztePasswortAenderung = value; }
		}

		public long AblaufZeitraumPasswort
		{
			get { return ablaufZeitraumPasswort; }
			set { ablaufZeitraumPasswort = value; }
		}

		public bool IsPasswortAenderungBerechtigt
		{
			get { return isPasswortAenderungBerechtigt; }
			set { isPasswortAenderungBerechtigt = value; }
		}

		public bool IsPasswortAenderungErinnerungAn
		{
			get { return isPasswortAenderungErinnerungAn; }
			set { isPasswortAenderungErinnerungAn = value; }
		}

		public Benutzergruppe[] Benutzergruppen
		{
			get { return benutzergruppen; }
		}

		public bool IsVorlaeufigesPasswortAendern
		{
			get { return isVorlaeufigesPasswortAendern; }
			set { isVorlaeufigesPasswortAendern = value; }
		}

		#endregion

		/// <summary>
		/// Returns the name, so the user appears by name wherever it is converted to a string.
		/// </summary>
		public override string ToString()
		{
			return benutzerName;
		}

		/// <summary>
		/// Decides by number alone. isMitgliedBeiAdministartorBenutzergruppe also checks the
		/// groups.
		/// </summary>
		public bool IsAdministrator
		{
			get { return benutzerNr == ADMINBENUTZERNR; }
		}

		/// <summary>
		/// Joins the numbers of all groups the user belongs to, including the personal group, with
		/// ", ". For example, groups 5, 12 and 17 give "5, 12, 17", and no groups give "".
		/// </summary>
		public String getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIstAsSQLStmWhereClause()
		{
			//gebe die Nummer des Benutzers selbst + alle Benutzergruppen, 
			//in denen der Benutzer per Zuordnung Mitglied ist an

			getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst();
			// The call just above refreshed benutzergruppen, so the loop reads current membership
			// and not the array cached at construction.
			String raus = "";

			foreach (Benutzergruppe bg in benutzergruppen)
			{
				// An empty result marks the first element, which gets no leading separator.
				if (raus.Equals(""))
				{
					raus = raus + bg.BenutzerGrpNr;
				}
				else
				{
					raus = raus + ", " + bg.BenutzerGrpNr;
				}
			}

			return raus;
		}

		/// <summary>
		/// Produces the same comma list as the method above. Here the separator is controlled by
		/// counting elements instead of checking for an empty string. For example, with two groups
		/// the counter reaches 2 before the second number, so ", " is placed only between them.
		/// </summary>
		public String getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIstKommaSeparated()
		{
			StringBuilder raus = new StringBuilder();
			int anzahl = 0;

			foreach (Benutzergruppe bg in getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst())
			{
				anzahl++;
				if (anzahl > 1)
				{
					raus.Append(", ");
				}
				raus.Append(bg.BenutzerGrpNr);
			}

			return raus.ToString();
		}
		/// <summary>
		/// Lists group names instead of numbers, after a fixed " --&gt; " prefix. For example,
		/// groups named A and B give " --&gt; A, B". With no groups the result is just " --&gt; ",
		/// not an empty string.
		/// </summary>
		public String getAlleBenutzergruppenNamenBeiDemDerBenutzerMitgliedIst()
		{
			StringBuilder raus = new StringBuilder();
			raus.Append(" --> ");
			int anzahl = 0;

			foreach (Benutzergruppe bg in getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst())
			{
				anzahl++;
				if (anzahl > 1)
				{
					raus.Append(", ");
				}
				raus.Append(bg.BenutzerGrpName);
			}

			return raus.ToString();
		}


		/// <summary>
		/// Queries Benutzergruppe again on every call and stores the result in the field before
		/// returning it. Callers that loop over the return value therefore also refresh the cache.
		/// </summary>
		public Benutzergruppe[] getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst()
		{
			//gebe die Nummer des Benutzers selbst + alle Benutzergruppen, 
			//in denen der Benutzer per Zuordnung Mitglied ist

			bool withBenutzer = true;
			// With withBenutzer set to true, the list also contains the personal group that
			// CreateNewBenutzerInDB creates under the same number as the user.
			benutzergruppen = Benutzergruppe.getAlleBenutzerGruppenEinesBenutzers(this, withBenutzer);

			return benutzergruppen;
		}

		/////////////////////////Static section///////////////////////////////

		public static Benutzer getBenutzerForName(String benutzerName)
		{
			// Loads the user whose BenutzerName matches, or returns null when there is none. If
			// several rows match, only the first one read is used.
			SqlConnection conn = null;
			SqlCommand command = null;
			Benutzer back = null;
			SqlDataReader reader = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The name goes into a VarChar(40) parameter, the same size InsertBenutzer and
				// UpdateBenutzer use for this column.
				command.CommandText = "SELECT * FROM Benutzer WHERE BenutzerName = @benutzerName";
				command.Prepare();
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters["@benutzerName"].Value = benutzerName;
				reader = command.ExecuteReader();

				// Column positions are looked up by name once, before reading, so SELECT * works
				// whatever the column order is. A missing or renamed column makes GetOrdinal throw
				// IndexOutOfRangeException here.
				int benutzerNrIdx = reader.GetOrdinal("BenutzerNr");
				int benutzerNameIdx = reader.GetOrdinal("BenutzerName");
				int beschreibungIdx = reader.GetOrdinal("Beschreibung");
				int passwortIdx = reader.GetOrdinal("Passwort");
				int isAktivIdx = reader.GetOrdinal("IsAktiv");
				int isSperrenAktivIdx = reader.GetOrdinal("IsSperrenAktiv");
				int timeToLockingInMSIdx = reader.GetOrdinal("TimeToLockingInMS");
				int letztePasswortAenderungIdx = reader.GetOrdinal("LetztePasswortAenderung");
				int ablaufZeitraumPasswortIdx = reader.GetOrdinal("AblaufZeitraumPasswort");
				int isPasswortAenderungBerechtigtIdx = reader.GetOrdinal("IsPasswortAenderungBerechtigt");
				int isPasswortAenderungErinnerungAnIdx = reader.GetOrdinal("IsPasswortAenderungErinnerungAn");
				int isVorlaeufigesPasswortAendernIdx = reader.GetOrdinal("IsVorlaeufigesPasswortAendern");

				// Only the first row is read. With no match, back stays null and null is returned.
				if (reader.Read())
				{
					// The typed getters throw on a NULL column value. Such an error reaches the
					// catch below, which logs it and rethrows.
					back = new Benutzer(
							reader.GetInt32(benutzerNrIdx),
							reader.GetString(benutzerNameIdx),
							reader.GetString(beschreibungIdx),
							reader.GetString(passwortIdx),
							reader.GetBoolean(isAktivIdx),
							reader.GetBoolean(isSperrenAktivIdx),
							reader.GetInt32(timeToLockingInMSIdx),
							reader.GetDateTime(letztePasswortAenderungIdx),
							reader.GetInt64(ablaufZeitraumPasswortIdx),
							reader.GetBoolean(isPasswortAenderungBerechtigtIdx),
							reader.GetBoolean(isPasswortAenderungErinnerungAnIdx),
							reader.GetBoolean(isVorlaeufigesPasswortAendernIdx));
				}
				return back;
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer", "Exception bei Methode: getBenutzerForName():" + 
					NL + NL + exc);
				// A bare throw rethrows the same exception with its original stack trace, after
				// the log entry is written.
				throw;
			}
			finally
			{
				// The reader is closed before its connection. The null checks cover failures that
				// happen before either object was assigned.
				if (reader != null)
				{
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

		/// <summary>
		/// Same as getBenutzerForName, but matched on the number. Returns null when no row has that
		/// number.
		/// </summary>
		public static Benutzer getBenutzerForNr(int benutzerNr)
		{
			SqlConnection conn = null;
			SqlCommand command = null;
			Benutzer back = null;
			SqlDataReader reader = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				command.CommandText = "SELECT * FROM Benutzer WHERE BenutzerNr = @benutzerNr";
				command.Prepare();
				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters["@benutzerNr"].Value = benutzerNr;
				reader = command.ExecuteReader();

				int benutzerNrIdx = reader.GetOrdinal("BenutzerNr");
				int benutzerNameIdx = reader.GetOrdinal("BenutzerName");
				int beschreibungIdx = reader.GetOrdinal("Beschreibung");
				int passwortIdx = reader.GetOrdinal("Passwort");
				int isAktivIdx = reader.GetOrdinal("IsAktiv");
				int isSperrenAktivIdx = reader.GetOrdinal("IsSperrenAktiv");
				int timeToLockingInMSIdx = reader.GetOrdinal("TimeToLockingInMS");
				int letztePasswortAenderungIdx = reader.GetOrdinal("LetztePasswortAenderung");
				int ablaufZeitraumPasswortIdx = reader.GetOrdinal("AblaufZeitraumPasswort");
				int isPasswortAenderungBerechtigtIdx = reader.GetOrdinal("IsPasswortAenderungBerechtigt");
				int isPasswortAenderungErinnerungAnIdx = reader.GetOrdinal("IsPasswortAenderungErinnerungAn");
				int isVorlaeufigesPasswortAendernIdx = reader.GetOrdinal("IsVorlaeufigesPasswortAendern");

				// HasRows followed by Read takes the first row, just as if (reader.Read()) does in
				// getBenutzerForName.
				if (reader.HasRows)
				{
					reader.Read();
					int benutzerNrh = reader.GetInt32(benutzerNrIdx);
					string benutzerNameh = reader.GetString(benutzerNameIdx);
					string beschreibungh = reader.GetString(beschreibungIdx);
					string passwort = reader.GetString(passwortIdx);
					bool isAktiv = reader.GetBoolean(isAktivIdx);
					bool isSperrenAktiv = reader.GetBoolean(isSperrenAktivIdx);
					int timeToLockingInMS = reader.GetInt32(timeToLockingInMSIdx);
					DateTime letztePasswortAenderung = reader.GetDateTime(letztePasswortAenderungIdx);
					long ablaufZeitraumPasswort = reader.GetInt64(ablaufZeitraumPasswortIdx);
					bool isPasswortAenderungBerechtigt = reader.GetBoolean(isPasswortAenderungBerechtigtIdx);
					bool isPasswortAenderungErinnerungAn = reader.GetBoolean(isPasswortAenderungErinnerungAnIdx);
					bool isVorlaeufigesPasswortAendern = reader.GetBoolean(isVorlaeufigesPasswortAendernIdx);
					back = new Benutzer(benutzerNrh, benutzerNameh,
															beschreibungh, passwort, isAktiv, isSperrenAktiv,
															timeToLockingInMS, letztePasswortAenderung,
															ablaufZeitraumPasswort, isPasswortAenderungBerechtigt,
															isPasswortAenderungErinnerungAn,
															isVorlaeufigesPasswortAendern);
				}
				return back;
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer",
																"Exception bei Methode: getBenutzerForNr():" + NL + NL + exc);
				throw;
			}
			finally
			{
				if (reader != null)
				{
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

		/// <summary>
		/// Liest alle Benutzer aus der DB in ein Array von Benutzer[]
		/// </summary>
		/// <param name="isNurAktiveBenutzer">true, wenn nur aktive Benutzer zurückgegeben werden sollen</param>
		/// <returns>Benutzer-Array</returns>
		private static Benutzer[] getAlleBenutzer(Boolean isNurAktiveBenutzer)
		{
			// The SQL text is built from fixed pieces. For example, isNurAktiveBenutzer = true
			// gives "SELECT * FROM Benutzer  WHERE IsAktiv = 1 ORDER BY BenutzerNr ASC". Rows come
			// back in ascending number order, and an empty table returns an empty array, not null.
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The leading and trailing spaces keep the appended WHERE and ORDER BY clauses
				// apart from the table name.
				command.CommandText = "SELECT * FROM Benutzer ";
				if (isNurAktiveBenutzer)
				{
					command.CommandText += " WHERE IsAktiv = 1";
				}
				command.CommandText += " ORDER BY BenutzerNr ASC";
				command.Prepare();
				SqlDataReader reader = command.ExecuteReader();

				int benutzerNrIdx = reader.GetOrdinal("BenutzerNr");
				int benutzerNameIdx = reader.GetOrdinal("BenutzerName");
				int beschreibungIdx = reader.GetOrdinal("Beschreibung");
				int passwortIdx = reader.GetOrdinal("Passwort");
				int isAktivIdx = reader.GetOrdinal("IsAktiv");
				int isSperrenAktivIdx = reader.GetOrdinal("IsSperrenAktiv");
				int timeToLockingInMSIdx = reader.GetOrdinal("TimeToLockingInMS");
				int letztePasswortAenderungIdx = reader.GetOrdinal("LetztePasswortAenderung");
				int ablaufZeitraumPasswortIdx = reader.GetOrdinal("AblaufZeitraumPasswort");
				int isPasswortAenderungBerechtigtIdx = reader.GetOrdinal("IsPasswortAenderungBerechtigt");
				int isPasswortAenderungErinnerungAnIdx = reader.GetOrdinal("IsPasswortAenderungErinnerungAn");
				int isVorlaeufigesPasswortAendernIdx = reader.GetOrdinal("IsVorlaeufigesPasswortAendern");

				// Rows are collected in an untyped list because their count is unknown until the
				// reader is used up.
				ArrayList alleBenutzerList = new ArrayList();

				while (reader.Read())
				{
					Benutzer benutzer = new Benutzer(
							reader.GetInt32(benutzerNrIdx),
							reader.GetString(benutzerNameIdx),
							reader.GetString(beschreibungIdx),
							reader.GetString(passwortIdx),
							reader.GetBoolean(isAktivIdx),
							reader.GetBoolean(isSperrenAktivIdx),
							reader.GetInt32(timeToLockingInMSIdx),
							reader.GetDateTime(letztePasswortAenderungIdx),
							reader.GetInt64(ablaufZeitraumPasswortIdx),
							reader.GetBoolean(isPasswortAenderungBerechtigtIdx),
							reader.GetBoolean(isPasswortAenderungErinnerungAnIdx),
							reader.GetBoolean(isVorlaeufigesPasswortAendernIdx));
					alleBenutzerList.Add(benutzer);
				}

				// ToArray with typeof(Benutzer) produces a typed Benutzer[] that can be cast
				// directly. An ArrayList that stays empty gives a zero-length array.
				return (Benutzer[])alleBenutzerList.ToArray(typeof(Benutzer));
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer",
					"Exception bei Methode: getAlleBenutzer():" + NL + NL + exc);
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

		public static Benutzer[] getAlleBenutzer()
		{
			// Returns all users, active or not.
			return Benutzer.getAlleBenutzer(false);
		}

		public static Benutzer[] getAlleAktivenBenutzer()
		{
			// Returns only rows with IsAktiv = 1.
			return Benutzer.getAlleBenutzer(true);
		}

		/// <summary>
		/// Removes the user together with their personal group, memberships, rights, configuration,
		/// usage counts and favorites, all in one batch inside one transaction. The administrator
		/// check runs before any database work. Only database rows are deleted; this object stays
		/// usable afterwards.
		/// </summary>
		public void DeleteBenutzer()
		{
			if (BenutzerNr == Benutzer.ADMINBENUTZERNR)
			{
				throw new Exception("Der Benutzer 'Administrator' kann NICHT gelöscht werden!");
			}
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The command joins the transaction, which is committed only after the whole batch
				// succeeds. If an exception skips the Commit, closing the connection in finally
				// rolls back the pending transaction, so no delete is applied by itself.
				SqlTransaction myTransaction = conn.BeginTransaction();
				command.Transaction = myTransaction;
				// All eight statements go to SQL Server as one batch, split by newlines, and share
				// the single @benutzerNr parameter added below.
				command.CommandText = "DELETE FROM Benutzer WHERE BenutzerNr = @benutzerNr" + NL;
				// The IsBenutzer = 1 condition limits this to the user's personal group, which
				// carries the user's number. A regular group with the same number is left alone.
				command.CommandText += "DELETE FROM BenutzerGrp WHERE BenutzerGrpNr = @benutzerNr " +
																" AND IsBenutzer = 1" + NL;
				command.CommandText += "DELETE FROM BenutzerGrpZuord WHERE BenutzerNr = @benutzerNr" + NL;
				// Rights are keyed by group number. For the personal group, that number equals the
				// user number.
				command.CommandText += "DELETE FROM RechteBenutzerGrp WHERE BenutzerGrpNr = @benutzerNr" + NL;
				command.CommandText += "DELETE FROM RechteBenutzerGrp4ApoGrp" +
																" WHERE BenutzerGrpNr = @benutzerNr" + NL;
				command.CommandText += "DELETE FROM Konfiguration WHERE BenutzerNr = @benutzerNr" + NL;
				command.CommandText += "DELETE FROM FuncNrUseCount WHERE BenutzerNr = @benutzerNr" + NL;
				command.CommandText += "DELETE FROM Favoriten WHERE BenutzerNr = @benutzerNr" + NL;

				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters["@benutzerNr"].Value = benutzerNr;
				command.Prepare();
				command.ExecuteNonQuery();
				myTransaction.Commit();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(this, "Exception bei Methode: DeleteBenutzer():" + NL + NL + exc);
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
		/// Inserts the object as a new row under its own benutzerNr, unlike CreateNewBenutzerInDB,
		/// which computes the next free number. passwort is stored exactly as held, so it must
		/// already be a hash, for example one set through PasswortKlarText. No personal group or
		/// membership row is created here.
		/// </summary>
		public void InsertBenutzer()
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The INSERT names no columns. The twelve values must therefore match the table's
				// column order exactly, and any change to the table changes what this statement
				// needs.
				command.CommandText = "INSERT INTO Benutzer" +
					" VALUES (@benutzerNr, @benutzerName, @beschreibung, @passwort, @isAktiv, @isSperrenAktiv, @timeToLockingInMS, @letztePasswortAenderung, @ablaufZeitraumPasswort, @isPasswortAenderungBerechtigt, @isPasswortAenderungErinnerungAn, @isVorlaeufigesPasswortAendern)";

				// The sizes here (40 for the name, 100 for the description, 56 for the hash) match
				// those used by UpdateBenutzer and CreateNewBenutzerInDB.
				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters.Add("@beschreibung", System.Data.SqlDbType.VarChar, 100);
				command.Parameters.Add("@passwort", System.Data.SqlDbType.VarChar, 56);
				command.Parameters.Add("@isAktiv", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@isSperrenAktiv", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@timeToLockingInMS", System.Data.SqlDbType.Int);
				command.Parameters.Add("@letztePasswortAenderung", System.Data.SqlDbType.DateTime);
				command.Parameters.Add("@ablaufZeitraumPasswort", System.Data.SqlDbType.BigInt);
				command.Parameters.Add("@isPasswortAenderungBerechtigt", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@isPasswortAenderungErinnerungAn", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@isVorlaeufigesPasswortAendern", System.Data.SqlDbType.Bit);

				command.Parameters["@benutzerNr"].Value = benutzerNr;
				command.Parameters["@benutzerName"].Value = benutzerName;
				command.Parameters["@beschreibung"].Value = beschreibung;
				command.Parameters["@passwort"].Value = passwort;
				command.Parameters["@isAktiv"].Value = isAktiv;
				command.Parameters["@isSperrenAktiv"].Value = isSperrenAktiv;
				command.Parameters["@timeToLockingInMS"].Value = timeToLockingInMS;
				command.Parameters["@letztePasswortAenderung"].Value = letztePasswortAenderung;
				command.Parameters["@ablaufZeitraumPasswort"].Value = ablaufZeitraumPasswort;
				command.Parameters["@isPasswortAenderungBerechtigt"].Value = isPasswortAenderungBerechtigt;
				command.Parameters["@isPasswortAenderungErinnerungAn"].Value = isPasswortAenderungErinnerungAn;
				command.Parameters["@isVorlaeufigesPasswortAendern"].Value = isVorlaeufigesPasswortAendern;

				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(this,
					"Exception bei Methode: InsertBenutzer():" + NL + NL + exc);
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
		/// Writes every field back to the row with the same BenutzerNr. When isPasswortChanged is
		/// false, the Passwort column is left out of both the SET list and the parameters, so the
		/// stored hash stays as it is. Deactivating the administrator is refused before any
		/// database work.
		/// </summary>
		public void UpdateBenutzer(bool isPasswortChanged)
		{
			if (BenutzerNr == Benutzer.ADMINBENUTZERNR && !isAktiv)
			{
				throw new Exception("Der Benutzer Administator kann NICHT deaktiviert werden!");
			}

			// Logs the temporary-password flag at info level on every update, before the
			// connection is opened.
			Log.getInstance().info(this, $"Benutzer: {benutzerName} - isVorläufigesPasswort: {isVorlaeufigesPasswortAendern}");

			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The two statements differ only in the Passwort assignment. Any other column
				// change has to be made in both.
				command.CommandText = isPasswortChanged ? "UPDATE Benutzer" +
						" SET" +
						"         BenutzerName                    = @benutzerName," +
						"        Beschreibung                    = @beschreibung," +
						"        Passwort                        = @passwort," +
						"        IsAktiv                         = @isAktiv," +
						"        IsSperrenAktiv                  = @isSperrenAktiv," +
						"        TimeToLockingInMS               = @timeToLockingInMS," +
						"        LetztePasswortAenderung         = @letztePasswortAenderung," +
						"        AblaufZeitraumPasswort          = @ablaufZeitraumPasswort," +
						"        IsPasswortAenderungBerechtigt   = @isPasswortAenderungBerechtigt," +
						"        IsPasswortAenderungErinnerungAn = @isPasswortAenderungErinnerungAn," +
						"        IsVorlaeufigesPasswortAendern   = @isVorlaeufigesPasswortAendern" +
						"  WHERE BenutzerNr                = @benutzerNr" :

						"UPDATE Benutzer" +
						" SET" +
						"         BenutzerName                    = @benutzerName," +
						"        Beschreibung                    = @beschreibung," +
						"        IsAktiv                         = @isAktiv," +
						"        IsSperrenAktiv                  = @isSperrenAktiv," +
						"        TimeToLockingInMS               = @timeToLockingInMS," +
						"        LetztePasswortAenderung         = @letztePasswortAenderung," +
						"        AblaufZeitraumPasswort          = @ablaufZeitraumPasswort," +
						"        IsPasswortAenderungBerechtigt   = @isPasswortAenderungBerechtigt," +
						"        IsPasswortAenderungErinnerungAn = @isPasswortAenderungErinnerungAn," +
						"        IsVorlaeufigesPasswortAendern   = @isVorlaeufigesPasswortAendern" +
						"  WHERE BenutzerNr                = @benutzerNr";

				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters.Add("@beschreibung", System.Data.SqlDbType.VarChar, 100);

				// @passwort is added only when the chosen statement refers to it. The same
				// condition guards its value below, so both checks must stay in line with the
				// statement choice.
				if (isPasswortChanged)
				{
					command.Parameters.Add("@passwort", System.Data.SqlDbType.VarChar, 56);
				}
				command.Parameters.Add("@isAktiv", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@isSperrenAktiv", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@timeToLockingInMS", System.Data.SqlDbType.Int);
				command.Parameters.Add("@letztePasswortAenderung", System.Data.SqlDbType.DateTime);
				command.Parameters.Add("@ablaufZeitraumPasswort", System.Data.SqlDbType.BigInt);
				command.Parameters.Add("@isPasswortAenderungBerechtigt", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@isPasswortAenderungErinnerungAn", System.Data.SqlDbType.Bit);
				command.Parameters.Add("@isVorlaeufigesPasswortAendern", System.Data.SqlDbType.Bit);

				command.Parameters["@benutzerNr"].Value = benutzerNr;
				command.Parameters["@benutzerName"].Value = benutzerName;
				command.Parameters["@beschreibung"].Value = beschreibung;

				if (isPasswortChanged)
				{
					command.Parameters["@passwort"].Value = passwort;
				}
				command.Parameters["@isAktiv"].Value = isAktiv;
				command.Parameters["@isSperrenAktiv"].Value = isSperrenAktiv;
				command.Parameters["@timeToLockingInMS"].Value = timeToLockingInMS;
				command.Parameters["@letztePasswortAenderung"].Value = letztePasswortAenderung;
				command.Parameters["@ablaufZeitraumPasswort"].Value = ablaufZeitraumPasswort;
				command.Parameters["@isPasswortAenderungBerechtigt"].Value =
																					isPasswortAenderungBerechtigt;
				command.Parameters["@isPasswortAenderungErinnerungAn"].Value =
																					isPasswortAenderungErinnerungAn;

				command.Parameters["@isVorlaeufigesPasswortAendern"].Value =
																					isVorlaeufigesPasswortAendern;

				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(this,
						"Exception bei Methode: UpdateBenutzer():" + NL + NL + exc);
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
		/// Sets UseCounter to 0 on every BenutzerMenue row of this user. A user without rows is
		/// left unchanged and no error is raised.
		/// </summary>
		public void resetMenueAufrufZaehler()
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				command.CommandText = "UPDATE BenutzerMenue SET UseCounter = 0 WHERE BenutzerNr = @benutzerNr";
				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);

				command.Parameters["@benutzerNr"].Value = benutzerNr;

				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(this,
					"Exception bei Methode: resetMenueAufrufZaehler():" + NL + NL + exc);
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
		/// Makes sure a counter row exists for this user and function, then raises it by one. These
		/// are three separate connections: check, insert at 0, and update. For example, the first
		/// call for function 7 inserts (user, 7, 0) and then raises that row to 1.
		/// </summary>
		public void erhoeheMenueAufrufZaehler(int funcNr)
		{
			if (!isExistingBenutzerMenueFunktionsEintrag(funcNr))
			{
				erzeugeMenueEintragFuerZaehler(funcNr);
			}

			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The increment happens inside SQL, so the current value is never read into this
				// process.
				command.CommandText = "UPDATE BenutzerMenue" +
																" SET UseCounter = (UseCounter + 1)" +
																" WHERE BenutzerNr = @benutzerNr" +
																" AND FuncNr = @funcNr";
				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters.Add("@funcNr", System.Data.SqlDbType.Int);

				command.Parameters["@benutzerNr"].Value = benutzerNr;
				command.Parameters["@funcNr"].Value = funcNr;

				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(this,
					"Exception bei Methode: erhoeheMenueAufrufZaehler():" + NL + NL + exc);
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
		/// Creates the counter row with a starting value of 0. The VALUES are positional: user
		/// number, function number, counter.
		/// </summary>
		private void erzeugeMenueEintragFuerZaehler(int funcNr)
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				command.CommandText = "INSERT INTO BenutzerMenue VALUES (@benutzerNr, @funcNr, 0)";
				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters.Add("@funcNr", System.Data.SqlDbType.Int);

				command.Parameters["@benutzerNr"].Value = benutzerNr;
				command.Parameters["@funcNr"].Value = funcNr;

				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(this,
					"Exception bei Methode: erzeugeMenueEintragFuerZaehler():" + NL + NL + exc);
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
		/// Counts the BenutzerMenue rows for this user and function, naming the stamm database
		/// directly in the table reference. It returns true only when the count is exactly 1.
		/// </summary>
		private bool isExistingBenutzerMenueFunktionsEintrag(int funcNr)
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				command.CommandText = "SELECT COUNT(*) AS Anzahl FROM " +
															" stamm..BenutzerMenue WHERE benutzerNr = @benutzerNr" +
															" AND FuncNr = @funcNr";
				command.Parameters.Add("@benutzerNr", System.Data.SqlDbType.Int);
				command.Parameters.Add("@funcNr", System.Data.SqlDbType.Int);

				command.Parameters["@benutzerNr"].Value = benutzerNr;
				command.Parameters["@funcNr"].Value = funcNr;

				command.Prepare();
				// ExecuteScalar returns the single COUNT value as an object. Convert.ToInt32 turns
				// it into an int for the comparison.
				return Convert.ToInt32(command.ExecuteScalar()) == 1;

			}
			catch (Exception exc)
			{
				Log.getInstance().error(this,
					"Exception bei Methode: isExistingBenutzerMenueFunktionsEintrag() FuncNr: '" +
					funcNr.ToString() + "' :" + NL + NL + exc);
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
		/// Checks a plain-text password against the stored hash of an active user. An unknown or
		/// inactive name returns false before any hashing is done.
		/// </summary>
		public static bool isPasswortRichtigForBenutzer(String benutzerName, String passwort)
		{
			String pwFromDB = "";
			SqlConnection conn = null;
			SqlCommand command = null;
			SqlDataReader reader = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// The IsAktiv = 1 condition makes a deactivated user fail the check even when the
				// password is correct.
				command.CommandText = "SELECT Passwort FROM Benutzer WHERE BenutzerName = @benutzerName AND IsAktiv = 1";				
				command.Prepare();
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters["@benutzerName"].Value = benutzerName;
				reader = command.ExecuteReader();

				int passwortIdx = reader.GetOrdinal("Passwort");

				if (reader.HasRows)
				{
					reader.Read();
					pwFromDB = reader.GetString(passwortIdx);
				} else
				{
					return false;
				}

				Hasher hasher = new Hasher();

				// Hashes the same way as PasswortKlarText, so a password set through either path
				// compares equal here.
				string hashPw = hasher.getSHA224HexHashForByteArray(
					Encoding.ASCII.GetBytes(passwort));

				// String equality is ordinal and case-sensitive, so the hex letter case from
				// Hasher must match the stored text.
				return (hashPw == pwFromDB);
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer",
					"Exception beim Überprüfen des Passwortes für den Benutzer: '" + benutzerName +
					"' :" + NL + NL + exc);
				throw;
			}
			finally
			{
				if (reader != null)
				{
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

		/// <summary>
		/// Tries the instances in list order. Each one first switches DBWork's server, instance and
		/// description settings, then runs the single-instance check. The first match calls
		/// GlobalKonfiguration.reInit and returns true. An empty list returns false without
		/// changing any settings, and an exception from any instance ends the loop.
		/// </summary>
		public static bool isPasswortRichtigForBenutzer(String benutzerName,
										string passwort, List<MultiInstance> listOfMultiInstances)
		{
			foreach (MultiInstance multiInstance in listOfMultiInstances)
			{
				// These DBWork settings are static, so the values from the last instance tried
				// remain set after the method returns, whether it succeeded or not.
				DBWork.setDBInstanceDescription(multiInstance.getBeschreibung());
				DBWork.setDBInstanceName(multiInstance.getInstanceName());
				DBWork.setDBServerName(multiInstance.getServerHostName());

				bool isPwRichtig = Benutzer.isPasswortRichtigForBenutzer(benutzerName, passwort);
				if (isPwRichtig)
				{
					GlobalKonfiguration.reInit();

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores the hash of newPasswort, the current time, the reminder flag and the
		/// temporary-password flag. The row is found by name, not by number. It returns true only
		/// when exactly one row changed. The passed Benutzer object itself is not updated.
		/// </summary>
		public static bool updateBenutzerPasswort(Benutzer benutzer, string newPasswort, bool IsVorlaeufigesPasswortAendern)
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			Hasher hasher = new Hasher();

			string newHashPw = hasher.getSHA224HexHashForByteArray(
				Encoding.ASCII.GetBytes(newPasswort));

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();

				// The flag goes into the SQL text as a literal 1 or 0, with its leading comma. For
				// example, true gives "... = @isPasswortAenderungErinnerungAn ,
				// IsVorlaeufigesPasswortAendern = 1  WHERE BenutzerName = @benutzerName".
				string vorlaeufigesPWAendern = IsVorlaeufigesPasswortAendern  
					? ", IsVorlaeufigesPasswortAendern = 1 " : ", IsVorlaeufigesPasswortAendern = 0 ";

				command.CommandText = 
					 "UPDATE Benutzer SET Passwort = @newPasswortSHA224, " +
					 "LetztePasswortAenderung = @letztePasswortAenderung, " +
					 "IsPasswortAenderungErinnerungAn = @isPasswortAenderungErinnerungAn " +
					 vorlaeufigesPWAendern + " WHERE BenutzerName = @benutzerName";

				command.Parameters.Add("@newPasswortSHA224", System.Data.SqlDbType.VarChar, 56);
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters.Add("@letztePasswortAenderung", System.Data.SqlDbType.DateTime);
				command.Parameters.Add("@isPasswortAenderungErinnerungAn", System.Data.SqlDbType.Bit);

				command.Parameters["@newPasswortSHA224"].Value = newHashPw;
				command.Parameters["@benutzerName"].Value = benutzer.BenutzerName;
				// The change time is the local clock time of this process, not the server's time.
				command.Parameters["@letztePasswortAenderung"].Value = DateTime.Now;

				// The reminder is switched on only when an expiry period is set and the user may
				// change the password. For example, 90 with permission gives true, while 0 gives
				// false whatever the permission.
				if (benutzer.ablaufZeitraumPasswort != 0 && 
						benutzer.IsPasswortAenderungBerechtigt)
				{
					command.Parameters["@isPasswortAenderungErinnerungAn"].Value = true;
				}
				else
				{
					command.Parameters["@isPasswortAenderungErinnerungAn"].Value = false;
				}
				command.Prepare();

				return (command.ExecuteNonQuery() == 1);
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer",
					"Exception beim Update des Passwortes für Benutzer: '" + benutzer.benutzerName + 
					"' :" + NL + NL + exc);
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
		/// Works like updateBenutzerPasswort, but the WHERE clause also requires that the stored
		/// hash equals the hash of oldPasswort. A wrong old password therefore updates no row and
		/// returns false without throwing. The temporary-password flag is not touched.
		/// </summary>
		public static bool updateBenutzerPasswortWithOldPassword(Benutzer benutzer,
																		String newPasswort,
																		String oldPasswort)
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			Hasher hasher = new Hasher();

			String oldHashPw = hasher.getSHA224HexHashForByteArray(
				Encoding.ASCII.GetBytes(oldPasswort));
			String newHashPw = hasher.getSHA224HexHashForByteArray(
				Encoding.ASCII.GetBytes(newPasswort));

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// Because the old-hash check is part of the same UPDATE, checking and changing
				// happen in one statement, with no separate read in between.
				command.CommandText = 
					"UPDATE Benutzer SET Passwort  " +
					"  = @newPasswortSHA224, " +

					"LetztePasswortAenderung  " +
					"  = @letztePasswortAenderung, " +

					"IsPasswortAenderungErinnerungAn  " +
					"  = @isPasswortAenderungErinnerungAn " +

					"WHERE BenutzerName  " +
					"     = @benutzerName " +

					"AND Passwort " +
					"                    = @oldPasswortSHA224";
				command.Parameters.Add("@newPasswortSHA224", System.Data.SqlDbType.VarChar, 56);
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters.Add("@oldPasswortSHA224", System.Data.SqlDbType.VarChar, 56);
				command.Parameters.Add("@letztePasswortAenderung", System.Data.SqlDbType.DateTime);
				command.Parameters.Add("@isPasswortAenderungErinnerungAn", System.Data.SqlDbType.Bit);

				command.Parameters["@newPasswortSHA224"].Value = newHashPw;
				command.Parameters["@benutzerName"].Value = benutzer.BenutzerName;
				command.Parameters["@oldPasswortSHA224"].Value = oldHashPw;
				command.Parameters["@letztePasswortAenderung"].Value = DateTime.Now;

				if (benutzer.ablaufZeitraumPasswort != 0 &&
																benutzer.IsPasswortAenderungBerechtigt)
				{
					command.Parameters["@isPasswortAenderungErinnerungAn"].Value = true;
				}
				else
				{
					command.Parameters["@isPasswortAenderungErinnerungAn"].Value = false;
				}
				command.Prepare();

				return (command.ExecuteNonQuery() == 1);
			}
			catch (System.Exception exc)
			{
				Log.getInstance().error("Benutzer", 
					"Exception beim Update des Passwortes für Benutzer: '" +
					benutzer.benutzerName + "' :" + NL + NL + exc);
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
		/// Reads the Passwort of user number 1 and compares it with the fixed hash in pwDefault. A
		/// missing row returns false.
		/// </summary>
		public static bool hasAdminDefaultPasswort()
		{
			SqlConnection conn = null;
			SqlCommand command = null;
			SqlDataReader reader = null;

			// A 56-character uppercase hex string, the same form as the other stored hashes. The
			// comparison below is case-sensitive.
			String pwDefault = "D5A99288B270B6C1989975FDB352425913C45E1640B35473EF9370FC";
			String pwFromDB = "";

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				command.CommandText = "SELECT Passwort FROM Benutzer WHERE BenutzerNr = 1";
				command.Prepare();
				reader = command.ExecuteReader();
				int passwortIdx = reader.GetOrdinal("Passwort");

				if (reader.HasRows)
				{
					reader.Read();
					pwFromDB = reader.GetString(passwortIdx);
				} else
				{
					return false;
				}
				return pwDefault.Equals(pwFromDB);
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer", 
					"Exception bei Methode: hasHauptBenutzerDefaultPasswort():" + NL + NL + exc);
				throw;
			}
			finally
			{
				if (reader != null)
				{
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

		/// <summary>
		/// The administrator number returns true without a database call. Otherwise the groups are
		/// reloaded and the first group whose IsAdministrator flag is set returns true.
		/// </summary>
		public bool isMitgliedBeiAdministartorBenutzergruppe()
		{
			if (IsAdministrator)
			{
				return true;
			}

			foreach (Benutzergruppe gruppe in getAlleBenutzergruppenBeiDemDerBenutzerMitgliedIst())
			{
				if (gruppe.IsAdministrator)
				{
					return true;
				}
			}

			return false;
		}

		#region static CreateNeuBenutzer

		/// <summary>
		/// Creates a user from its values, together with a personal group and a membership row. All
		/// three inserts run in one transaction under a number computed inside the database. The
		/// password is hashed before the connection is opened. A duplicate key becomes a
		/// DoppelterSchluesselException.
		/// </summary>
		public static Benutzer CreateNewBenutzerInDB(
											string benutzerName, string beschreibung, bool isAktiv,
											bool isSperrenAktiv, int timeToLockingInMS,
											DateTime letztePasswortAenderung,
											long ablaufZeitraumPasswort, bool isPasswortAenderungBerechtigt,
											bool isPasswortAenderungErinnerungAn, string passwort,
											bool isVorlaeufigesPasswortAendern)
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			Hasher hasher = new Hasher();

			string hashPw = hasher.getSHA224HexHashForByteArray(
				Encoding.ASCII.GetBytes(passwort));


			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				// If the batch fails before Commit, closing the connection rolls the transaction
				// back, so the user, the group and the membership are created together or not at
				// all.
				SqlTransaction myTransaction = conn.BeginTransaction();
				command.Transaction = myTransaction;

				command.CommandText = "DECLARE @MAX_NR INT" + NL;
				// The new number is one above the current highest. For example, a highest
				// BenutzerNr of 41 gives 42, which is then used by all three inserts.
				command.CommandText += "SELECT  @MAX_NR = max(BenutzerNr) + 1 FROM Benutzer" + NL;
				// Booleans and numbers are written into the text as literals, for example isAktiv
				// becomes 1 or 0. The strings and the date go through parameters. The column order
				// must match the Benutzer table, as in InsertBenutzer.
				command.CommandText += "INSERT INTO Benutzer VALUES" +
					" ( @MAX_NR , @benutzerName, @beschreibung, @passwort" +
					", " + (isAktiv ? 1 : 0) + ", " + (isSperrenAktiv ? 1 : 0) + 
					", " + timeToLockingInMS + ", @letztePasswortAenderung" +
					", " + ablaufZeitraumPasswort + ", " + (isPasswortAenderungBerechtigt ? 1 : 0) +
					", " + (isPasswortAenderungErinnerungAn ? 1 : 0) + ", " + 
					(isVorlaeufigesPasswortAendern ? 1 : 0) + " )";

				// The personal group shares the user's number, name and description, with a
				// literal 1 in the fourth position and the active state in the fifth. Because of
				// this, a name already used by a group also collides, which is why the error
				// message mentions both.
				command.CommandText += "INSERT INTO BenutzerGrp" +
					" VALUES ( @MAX_NR , @benutzerName , @beschreibung, 1, " +
					(isAktiv ? 1 : 0) + ")";

				// Links the new number to itself, making the user a member of their own personal
				// group.
				command.CommandText += "INSERT INTO BenutzerGrpZuord VALUES (@MAX_NR, @MAX_NR)";

				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);
				command.Parameters.Add("@beschreibung", System.Data.SqlDbType.VarChar, 100);
				command.Parameters.Add("@passwort", System.Data.SqlDbType.VarChar, 56);
				command.Parameters.Add("@letztePasswortAenderung", System.Data.SqlDbType.DateTime);

				// A null name or description is stored as an empty string.
				command.Parameters["@benutzerName"].Value = benutzerName ?? "";
				command.Parameters["@beschreibung"].Value = beschreibung ?? "";
				command.Parameters["@passwort"].Value = hashPw;
				command.Parameters["@letztePasswortAenderung"].Value = letztePasswortAenderung;

				command.ExecuteNonQuery();
				myTransaction.Commit();

				// After the commit, the row is read back by name, so the returned object carries
				// the new number and the group list loaded by the constructor.
				return getBenutzerForName(benutzerName);
			}
			catch (SqlException exc)
			{
				// hier wird eine geworfene Exceptuion der unteren Ebene abgefangen und analysiert
				if (DBWork.isDoppelterSchluesselException(exc))
				{
					// A duplicate key is logged and then replaced by a
					// DoppelterSchluesselException with a message for the user. The SqlException
					// is not attached to it.
					Log.getInstance().error("Benutzer", "Exception beim Anlegen des Benutzers: '" +
							benutzerName + "' in der Datenbank: '" +
							benutzerName + "' :" + Benutzer.NL + Benutzer.NL + exc);
					throw new DoppelterSchluesselException("Der Benutzer: '" + benutzerName +
						"' existiert bereits (als Benutzername oder Benutzergruppenname) - Bitte wählen Sie einen anderen Namen!");
				}
				else
				{
					// Other SQL errors are rethrown here without a log entry. Only one catch
					// clause of a try runs, so the general handler below does not see them.
					throw exc;
				}
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer",
					"Exception beim Anlegen des Benutzers: '" + benutzerName +
					"' in der Datenbank: '" + benutzerName + "' :" +
					Benutzer.NL + Benutzer.NL + exc);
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

		#endregion

		#region update existing User with Key

		/// <summary>
		/// Changes only the reminder flag in the database, finding the row by this object's current
		/// name. The in-memory field keeps its old value. If the name was changed in memory but
		/// never saved, no row matches and nothing is updated.
		/// </summary>
		public void UpdateBenutzerFuerPasswortAenderungErinnerungAn(
															bool isPasswortAenderungErinnerungAn)
		{
			SqlConnection conn = null;
			SqlCommand command = null;

			try
			{
				conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();
				command.CommandText = "UPDATE Benutzer" +
																" SET IsPasswortAenderungErinnerungAn = " +
																"@isPasswortAenderungErinnerungAn" +
																" WHERE BenutzerName = @benutzerName";

				command.Parameters.Add("@isPasswortAenderungErinnerungAn",
																System.Data.SqlDbType.Bit);
				command.Parameters.Add("@benutzerName", System.Data.SqlDbType.VarChar, 40);

				command.Parameters["@isPasswortAenderungErinnerungAn"].Value =
																isPasswortAenderungErinnerungAn;
				command.Parameters["@benutzerName"].Value = benutzerName;
				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error("Benutzer", 
					"Exception beim Update der Erinnerung des Passwortablaufes für Benutzer: '" + 
					benutzerName + "' :" + NL + NL + exc);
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
		#endregion
	}
}
