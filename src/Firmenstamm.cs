/*
 * Holds one company master record from the Stamm..Firmenstamm table and reads, inserts, updates
 * and deletes it. The static getFirmenstamm runs SELECT * and builds an instance from the first
 * row only, or returns null when the table has no rows. An instance is filled entirely through the
 * constructor, and only KundenNr can be changed afterwards, so changing any other value means
 * building a new instance. doInsertFirmenstamm and doUpdateFirmenstamm both call one private
 * method, which picks the statement by mode and binds every property as a typed parameter.
 * doDeleteFirmenstamm removes the rows whose IK matches this instance.
 */
using System;
using System.Data.SqlClient;
using De.BradeFen.CommonLib;
using System.Data;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// Diese Klasse liegt in der Datenbank auf der Stamm-DB und enthaelt die Daten einer Firma.
	/// </summary>
	public class Firmenstamm
	{
		/// <summary>
		/// Mode values passed to doInsertUpdateFirmenstamm; its switch has one case for each of the
		/// two, and that case chooses the SQL statement.
		/// </summary>
		public const int MODE_INSERT = 1;
		public const int MODE_UPDATE = 2;

		/// <summary>
		/// IK is the column that doDeleteFirmenstamm matches on, and the update statement writes it
		/// back like any other column.
		/// </summary>
		private int iK;
		/// <summary>
		/// The string fields start out empty, but the constructor overwrites every one of them, so
		/// a null argument stays null here.
		/// </summary>
		private string inhaber = "";
		private string apoName = "";
		private string strasse = "";
		private string plz = "";
		private string ort = "";
		private string nation = "";
		private string bundesland = "";
		private string telefon = "";
		private string fax = "";
		private string eMail = "";
		private int rZ;
		private bool isHauptApo;
		private int hauptApoIK;
		private int iDF;
		private int kundenNr;
		private int antragNr;

		/// <summary>
		/// Takes every column value in table order. getFirmenstamm passes the reader fields in this
		/// same order, so a new column needs a matching parameter here and a matching field read
		/// there.
		/// </summary>
		public Firmenstamm(int iK, string inhaber, string apoName, string strasse, string plz, string ort, string nation, string bundesland,
			string telefon, string fax, string eMail, int rZ, bool isHauptApo, int hauptApoIK, int iDF, int kundenNr, int antragNr)
		{
			this.iK = iK;
			this.inhaber = inhaber;
			this.apoName = apoName;
			this.strasse = strasse;
			this.plz = plz;
			this.ort = ort;
			this.nation = nation;
			this.bundesland = bundesland;
			this.telefon = telefon;
			this.fax = fax;
			this.eMail = eMail;
			this.rZ = rZ;
			this.isHauptApo = isHauptApo;
			this.hauptApoIK = hauptApoIK;
			this.iDF = iDF;
			this.kundenNr = kundenNr;
			this.antragNr = antragNr;
		}// Ende Konstruktor

		public int IK
		{
			get
			{
				return iK;
			}
		}// Ende public int IK

		public string Inhaber
		{
			get
			{
				return inhaber;
			}
		}//Ende public String Inhaber

		public string ApoName
		{
			get
			{
				return apoName;
			}
		}//Ende public String ApoName

		public string Strasse
		{
			get
			{
				return strasse;
			}
		}//Ende public String Strasse

		public string Plz
		{
			get
			{
				return plz;
			}
		}//Ende public String Plz

		public string Ort
		{
			get
			{
				return ort;
			}
		}//Ende public String Ort

		public string Nation
		{
			get
			{
				return nation;
			}
		}//Ende public String Nation

		public string Bundesland
		{
			get
			{
				return bundesland;
			}
		}//Ende public String Bundesland

		public string Telefon
		{
			get
			{
				return telefon;
			}
		}//Ende public String Telefon

		public string Fax
		{
			get
			{
				return fax;
			}
		}//Ende public String Fax

		public string EMail
		{
			get
			{
				return eMail;
			}
		}//Ende public String EMail

		public int RZ
		{
			get
			{
				return rZ;
			}
		}//Ende public int RZ

		public bool IsHauptApo
		{
			get
			{
				return isHauptApo;
			}
		}//Ende public bool IsHauptApo

		public int HauptApoIK
		{
			get
			{
				return hauptApoIK;
			}
		}//Ende public int HauptApoIK

		public int IDF
		{
			get
			{
				return iDF;
			}
		}//Ende public int IDF

		/// <summary>
		/// This is the only property with a setter, so the customer number can be changed on an
		/// existing instance before it is written with doInsertFirmenstamm or doUpdateFirmenstamm.
		/// </summary>
		public int KundenNr
		{
			get
			{
				return this.kundenNr;
			}
			set
			{ this.kundenNr = value;
			}
		}//Ende public int KundenNr

		public int AntragNr
		{
			get
			{
				return this.antragNr;
			}
		}//Ende public int AntragNr

		/// <summary>
		/// Loescht den Firmenstamm von der DB. 
		/// </summary>
		public void doDeleteFirmenstamm()
		{
			// IK is an int, so the concatenated text holds only digits. The statement deletes
			// every row with this IK, and because the row count from ExecuteNonQuery is not
			// checked, a missing row raises no error.
			string sql = "DELETE Stamm..Firmenstamm WHERE IK = " + IK.ToString();
			SqlConnection conn = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
			conn.Open();
			SqlCommand cmd = new SqlCommand(sql, conn);
			cmd.ExecuteNonQuery();
			conn.Close();
		}//doDeleteFirmenstamm

		/// <summary>
		/// Speichert den Firmenstamm in die Datenbank.
		/// </summary>
		public void doInsertFirmenstamm()
		{
			// Delegates to the shared method so that insert and update bind exactly the same
			// parameters.
			doInsertUpdateFirmenstamm(MODE_INSERT);
		}// Ende doInsertFirmenstamm

		/// <summary>
		/// Aktualisiert den Firmenstamm in der DB.
		/// </summary>
		public void doUpdateFirmenstamm()
		{
			// Uses the same binding as the insert, only with the UPDATE text.
			doInsertUpdateFirmenstamm(MODE_UPDATE);
		}// doUpdateFirmenstamm

		/// <summary>
		/// Speichert oder aktualisiert den Firmenstamm in der DB.
		/// </summary>
		private void doInsertUpdateFirmenstamm(int insertUpdate)
		{
			string sql = "";
			// Chooses the statement text by mode. The placeholders in both texts must match the
			// parameter names added below.
			switch (insertUpdate)
			{   case MODE_INSERT: sql = "INSERT INTO Stamm..Firmenstamm (IK, Inhaber, ApoName, Strasse, Plz, Ort, Nation, Bundesland, " +
				                            "Telefon, Fax, EMAil, RZ, IsHauptApo, HauptApoIK, IDF, KundenNr, AntragNr) " +
				                    "Values (@IK, @Inhaber, @ApoName, @Strasse, @Plz, @Ort, @Nation, @Bundesland, " +
				                            "@Telefon, @Fax, @EMAil, @RZ, @IsHauptApo, @HauptApoIK, @IDF, @KundenNr, @AntragNr)";
						break;
				case MODE_UPDATE: sql = "UPDATE Stamm..Firmenstamm SET IK = @IK, Inhaber = @Inhaber, ApoName = @ApoName, Strasse = @Strasse, Plz = @Plz, " +
				                                 "Ort = @Ort, Nation = @Nation, Bundesland = @Bundesland, Telefon = @Telefon, Fax = @Fax, EMail = @EMail, " +
				                                 "RZ = @RZ, IsHauptApo = @IsHauptApo, HauptApoIK = @HauptApoIK, IDF = @IDF, KundenNr = @KundenNr, AntragNr = @AntragNr";
						break;
			}
			SqlConnection conn = null;
			try
			{
				conn = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
				conn.Open();
				SqlCommand cmd = new SqlCommand(sql, conn);
				// Parameters are first declared with SQL types and sizes and only then given
				// values. When a column is added, both lists must be extended, because a
				// placeholder that has no parameter makes ExecuteNonQuery fail.
				cmd.Parameters.Add(new SqlParameter("@IK", SqlDbType.Int));
				cmd.Parameters.Add(new SqlParameter("@Inhaber", SqlDbType.NVarChar, 40));
				cmd.Parameters.Add(new SqlParameter("@ApoName", SqlDbType.NVarChar, 40));
				cmd.Parameters.Add(new SqlParameter("@Strasse", SqlDbType.NVarChar, 40));
				cmd.Parameters.Add(new SqlParameter("@Plz", SqlDbType.NVarChar, 10));
				cmd.Parameters.Add(new SqlParameter("@Ort", SqlDbType.NVarChar, 40));
				cmd.Parameters.Add(new SqlParameter("@Nation", SqlDbType.NVarChar, 3));
				cmd.Parameters.Add(new SqlParameter("@Bundesland", SqlDbType.NVarChar, 50));
				cmd.Parameters.Add(new SqlParameter("@Telefon", SqlDbType.NVarChar, 30));
				cmd.Parameters.Add(new SqlParameter("@Fax", SqlDbType.NVarChar, 30));
				cmd.Parameters.Add(new SqlParameter("@EMail", SqlDbType.NVarChar, 30));
				cmd.Parameters.Add(new SqlParameter("@RZ", SqlDbType.Int));
				cmd.Parameters.Add(new SqlParameter("@IsHauptApo", SqlDbType.Bit));
				cmd.Parameters.Add(new SqlParameter("@HauptApoIK", SqlDbType.Int));
				cmd.Parameters.Add(new SqlParameter("@IDF", SqlDbType.Int));
				cmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
				cmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));

				// Values are taken from the properties, so a KundenNr changed through its setter
				// is the value written. The bool IsHauptApo goes to the Bit parameter.
				cmd.Parameters["@IK"].Value = IK;
				cmd.Parameters["@Inhaber"].Value = Inhaber; 
				cmd.Parameters["@ApoName"].Value = ApoName;
				cmd.Parameters["@Strasse"].Value = Strasse;
				cmd.Parameters["@Plz"].Value = Plz;
				cmd.Parameters["@Ort"].Value = Ort;
				cmd.Parameters["@Nation"].Value = Nation;
				cmd.Parameters["@Bundesland"].Value = Bundesland;
				cmd.Parameters["@Telefon"].Value = Telefon;
				cmd.Parameters["@Fax"].Value = Fax;
				cmd.Parameters["@EMail"].Value = EMail;
				cmd.Parameters["@RZ"].Value = this.RZ;
				cmd.Parameters["@IsHauptApo"].Value = IsHauptApo;
				cmd.Parameters["@HauptApoIK"].Value = HauptApoIK;
				cmd.Parameters["@IDF"].Value = IDF;
				cmd.Parameters["@KundenNr"].Value = KundenNr;
				cmd.Parameters["@AntragNr"].Value = AntragNr;

				cmd.ExecuteNonQuery();
			}
			catch (Exception e)
			{
				// Logs the full exception text, then rethrows with a bare throw, so the caller
				// still receives the original exception and its stack trace.
				Log.getInstance().error("Firmenstamm", "Exception bei Methode: doInsertUpdateFirmenstamm():\n\n" + e.ToString());
				throw;
			}
			finally
			{
                // conn stays null if getConnectionForCatalogSTAMM throws, which is why it is
                // checked before Close and Dispose.
                if (conn != null)
                {
                    conn.Close();
					conn.Dispose();
                }
            }
		}// Ende doInsertUpdateFirmenstamm()

		/// <summary>
		/// Returns the first row of the table as an instance, or null when there is no row; any
		/// further rows are ignored.
		/// </summary>
		public static Firmenstamm getFirmenstamm()
		{  
			SqlConnection conn = null;
			SqlDataReader sqlReader = null;
			
			Firmenstamm firmenstamm = null;
			
			try
			{   conn = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
			    // The command can be created before the connection is opened, because only
			    // ExecuteReader needs an open connection.
			    SqlCommand cmd = conn.CreateCommand();
				cmd.CommandText = "SELECT * FROM Stamm..Firmenstamm";
				conn.Open();
				sqlReader = cmd.ExecuteReader();
				if (sqlReader.HasRows)
				{   // Selektiere den Firmenstamm
					// A single Read moves to the first row, so at most one record is built.
					if (sqlReader.Read())
					{   firmenstamm = new Firmenstamm(Tools.getIntField(sqlReader, "IK"), Tools.getStringField(sqlReader, "Inhaber"), 
					                          Tools.getStringField(sqlReader, "ApoName"), Tools.getStringField(sqlReader, "Strasse"), Tools.getStringField(sqlReader, "Plz"), 
					                          Tools.getStringField(sqlReader,"Ort"), Tools.getStringField(sqlReader, "Nation"), 
					                          Tools.getStringField(sqlReader, "Bundesland"), Tools.getStringField(sqlReader, "Telefon"), Tools.getStringField(sqlReader, "Fax"), 
					                          Tools.getStringField(sqlReader, "EMail"), Tools.getIntField(sqlReader, "RZ"), Tools.getBooleanField(sqlReader, "IsHauptApo"), 
					                          Tools.getIntField(sqlReader, "HauptApoIK"), Tools.getIntField(sqlReader, "IDF"), Tools.getIntField(sqlReader, "KundenNr"), 
					                          Tools.getIntField(sqlReader, "AntragNr"));
					}// Ende if (sqlReader.Read())
				}
			}
			catch (Exception e)
			{	Log.getInstance().error("Firmenstamm", "Exception bei Methode: getFirmenstamm():\n\n" + e.ToString());
				throw;
			}
			finally
			{
				// Closes the reader before the connection. Both are checked for null because the
				// try block can fail before either one is assigned.
				if (sqlReader != null)
					sqlReader.Close();

                if (conn != null)
                {
                    conn.Close();
					conn.Dispose();
                }
            }
			// firmenstamm keeps its starting value of null when the table has no rows.
			return firmenstamm;
		}// Ende getFirmenstamm
	}
}
