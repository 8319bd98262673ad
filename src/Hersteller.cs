/*
 * Represents a manufacturer with id, company name, street, postal code and town, and manages the
 * Hersteller table in the ARZNEI catalog. The static part creates the database and table on
 * demand, refills the table from a zipped text file by turning its lines into a batched INSERT
 * script, and reads single manufacturers by number. getFromCache puts a process-wide dictionary in
 * front of getFromDB, so each manufacturer that is found is loaded from the database only once.
 * The instance part only holds the values and offers getters and setters.
 */
using System;

using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using de.bradefen.commonlib.Properties;
using De.BradeFen.CryptoLib;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    public class Hersteller
    {	
		#region static
		public const string TABLENAME = "Hersteller";
		public const string CATALOGNAME = "ARZNEI";

		/// <summary>
		/// Process-wide cache keyed by manufacturer number and filled only by getFromCache; this
		/// class never removes entries, so refilling the table does not change objects that are
		/// already cached.
		/// </summary>
		static Dictionary<int, Hersteller> dicOfHersteller = new Dictionary<int, Hersteller>();
		#endregion static

		#region non static
		/** Hersteller-ID */
		int id;
		/** Firmenname */
		string name;
		/** Strasse mit Hausnummer */
		string strasse;
		/** Postleitzahl mit Länderkennung */
		string plz;
		/** Ortsname */
		string ort;
		
		public Hersteller(int id, string name, string strasse, string plz, string ort)
		{
			this.id = id;
			this.name = name;
			this.strasse = strasse;
			this.plz = plz;
			this.ort = ort;
		}
		
		/** Typsichere Getter & Setter */
		public int getId() {
			return id;
		}
		
		/** Typsichere Getter & Setter */
		public void setId(int id) {
			this.id = id;
		}
		
		/** Typsichere Getter & Setter */
		public String getName() {
			return name;
		}
		
		/** Typsichere Getter & Setter */
		public void setName(string name) {
			this.name = name;
		}
		
		/** Typsichere Getter & Setter */
		public String getStrasse() {
			return strasse;
		}
		
		/** Typsichere Getter & Setter */
		public void setStrasse(String strasse) {
			this.strasse = strasse;
		}
		
		/** Typsichere Getter & Setter */
		public String getPlz() {
			return plz;
		}
		
		/** Typsichere Getter & Setter */
		public void setPlz(String plz) {
			this.plz = plz;
		}
		
		/** Typsichere Getter & Setter */
		public String getOrt() {
			return ort;
		}
		
		/** Typsichere Getter & Setter */
		public void setOrt(String ort) {
			this.ort = ort;
		}
		
		/**
		 * toString()
		 */
		public override String ToString() {
			return "Hersteller [id=" + this.id + ", name=" + name + ", strasse=" + strasse + ", plz=" + plz + ", ort=" + ort + "]";
		}
		#endregion non static

		#region public static
			
		public static string getCatalogName()
		{
			return CATALOGNAME;
		}
		
		public static String getTabellenName()
		{
			return TABLENAME;
		}

		public static String getCatalogTabellenName()
		{
			// Catalog and table joined with two dots, which leaves the schema to the server
			// default; used in log text and in the TRUNCATE statement.
			return "ARZNEI..Hersteller";
		}

		public static void CreateTable()
		{
			try
			{
				// The catalog is created first if it is missing, using the statement
				// GlobalKonfiguration supplies for it, because the table script runs inside that
				// catalog.
				if (!DBWork.isDatabaseCatalogExisting(CATALOGNAME))
				{
					DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
				}

				Log.getInstance().info(TABLENAME, "Erzeuge neue Tabelle " + getCatalogTabellenName() + " ...");
				DBWork.executeSQLScript(Resources.Hersteller_Create, CATALOGNAME);
				Log.getInstance().info(TABLENAME, getCatalogTabellenName() + " erfolgreich erzeugt!");
			}
			catch (Exception ex)
			{
				Log.getInstance().error(TABLENAME, "Exception beim Erzeugen der neue Tabelle: '" + getCatalogTabellenName() + "'\n\n", ex);
				// Rethrown after logging, so FillTableHersteller stops before it reads the file.
				throw;
			}
		}
		
		public static int FillTableHersteller(int istStandYYYYMMDD, string pathFilename, bool isForce)
		{
			// The table script runs on every fill before the file is read, even when the data then
			// turns out to be current.
			CreateTable();

			int hstStandYYYYMMDD = 0;
			try
			{
				Log.getInstance().info(TABLENAME, "Starte füllen der Tabelle: " + getCatalogTabellenName());
				StringBuilder sqlStatements = new StringBuilder();
				// The TRUNCATE is only the first batch of the script and runs only if the script
				// is executed below, so a current or empty file leaves the old rows in place.
				sqlStatements.Append("TRUNCATE TABLE " + getCatalogTabellenName() + "\nGO\n");
				char[] delimiter = { '\n' };



				Log.getInstance().info(TABLENAME, "UnZip Hersteller.zip ...");
				// The whole unzipped text is split on line feeds; a carriage return, if present,
				// stays at the end of each record.
				string[] records = Tools.UnZipAsStringDataDefault(pathFilename).Split(delimiter);
                Log.getInstance().info(TABLENAME, "Build SQL-Statements ...");
                int countInserts = 0;
                int currentLine = 0;
				foreach (string record in records)
				{
                    currentLine = currentLine + 1;
                    if (currentLine == 1)
                    {
                        // The first line is the header: after trimming and removing every '#', its
                        // first eight characters are parsed as the file's stand in YYYYMMDD form;
                        // a shorter or non-numeric header throws and is rethrown below.
                        hstStandYYYYMMDD = Convert.ToInt32(record.Trim().Replace("#", "").Substring(0, 8));
                        // The file is loaded only if it is newer than the given stand or isForce
                        // is set; otherwise the loop ends with no insert counted.
                        if (hstStandYYYYMMDD > istStandYYYYMMDD || isForce)
						{ // OK
						}
						else
						{
							Log.getInstance().info(TABLENAME, "Der Hersteller Datenbestand ist aktuell!");
							break;
						}
					}
					else
					{
						// Later lines that start with '#' and blank lines are skipped.
						if (!record.StartsWith("#"))
						{
							if (!record.Trim().Equals(""))
							{
								countInserts = countInserts + 1;
								// The record is appended untrimmed right after the opening
								// bracket, so each data line must carry its value list and its
								// closing bracket itself.
								sqlStatements.Append("INSERT INTO arznei..Hersteller VALUES (" + record);
								// A GO after every hundredth insert splits the script into
								// batches; with 250 inserts, separators follow inserts 100 and
								// 200, and the final GO below closes the last 50.
								if (countInserts % 100 == 0)
								{
									sqlStatements.Append("\nGO\n");
								}
							}
						}
					}
				}
				
				sqlStatements.Append("\nGO\n");
				// With no inserts, the script is never executed, including its TRUNCATE, and 0 is
				// returned instead of the file's stand.
				if (countInserts > 0)
				{
					Log.getInstance().info(TABLENAME, "Execute Insert für " + countInserts + " Datensätze ...");
					DBWork.executeSQLScript(sqlStatements.ToString(), CATALOGNAME);
					Log.getInstance().info(TABLENAME, "Füllen der Tabelle " + getCatalogTabellenName() + " erfolgreich abgeschlossen.");
					return hstStandYYYYMMDD;
				}
				else
				{
					Log.getInstance().info(TABLENAME, "Es wurden KEINE Herstellerdaten gelesen!");
					return 0;
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error(TABLENAME, "Exception beim Methode: FillTableHersteller()", ex);
				throw;
			}
		}
		#endregion public static
		
		#region public static
		public static Hersteller getFromDB(int herstellerNr)
		{
			SqlConnection con = null;
			SqlCommand cmd = null;
			Hersteller theOne = null;
			SqlDataReader dataReader = null;
			try
			{
				con = DBWork.getConnectionForCatalogARZNEI();
				cmd = con.CreateCommand();
				con.Open();
				// AnbieterNr is the lookup column; the new object's id is taken from the number
				// passed in, not read from the row.
				cmd.CommandText = "SELECT * FROM Hersteller WHERE AnbieterNr = @anbieterNr";
				cmd.Prepare();
				cmd.Parameters.Add("@anbieterNr", SqlDbType.Int);
				cmd.Parameters["@anbieterNr"].Value = herstellerNr;
				dataReader = cmd.ExecuteReader();
				
				// Column ordinals are resolved once, before the row is read.
				int indexOfFirmenname = dataReader.GetOrdinal("Firmenname");
				int indexOfStrasse = dataReader.GetOrdinal("Strasse");
				int indexOfHausNr = dataReader.GetOrdinal("HausNr");
				int indexOfLand = dataReader.GetOrdinal("Land");
				int indexOfPlz = dataReader.GetOrdinal("Plz");
				int indexOfOrt = dataReader.GetOrdinal("Ort");

				if (dataReader.Read() == true)
				{
					// The street is built from Strasse and HausNr joined by a space, and plz from
					// Land and Plz joined by a hyphen, so Land 'D' and Plz '12345' give 'D-12345'.
					theOne = new Hersteller(herstellerNr, dataReader.GetString(indexOfFirmenname), dataReader.GetString(indexOfStrasse) + " " + dataReader.GetString(indexOfHausNr), dataReader.GetString(indexOfLand) + "-" + dataReader.GetString(indexOfPlz), dataReader.GetString(indexOfOrt));
				}
				// Null when no row matches the number.
				return theOne;
			}
			catch (Exception ex)
			{
				Log.getInstance().error(TABLENAME, "Exception bei Methode: Hersteller.getFromDB():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				// The reader is closed before its connection.
				if (dataReader != null) { dataReader.Close();dataReader.Dispose();}
				if (con != null) { con.Close();con.Dispose(); }
			}
		} //end of method
	
		/**
		 * Prüffung, ob der Hersteller schon im Dictionary vorhanden ist.
		 */
		public static Hersteller getFromCache(int herstellerNr)
		{
			Hersteller treff = null;
			dicOfHersteller.TryGetValue(herstellerNr, out treff);
			// A miss falls back to the database; a null result is not cached, so an unknown number
			// is queried again on every call.
			if (treff == null)
			{ // Nicht im Dictionry Cache gefunden -->  Daten aus der ?Datenbank holen und im Dictionry eintragen
				treff = Hersteller.getFromDB(herstellerNr);
				if (treff != null)
				{
					dicOfHersteller.Add(herstellerNr, treff);
				}
			}		
		
			return treff;
		}
		#endregion public static
	} // end of class Hersteller
}
