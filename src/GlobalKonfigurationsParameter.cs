/*
 * Wraps one row of the GlobalKonfiguration table in the STAMM catalog as a name, value and type
 * string triple, and writes it back to that table. Each database method opens its own connection
 * from DBWork, runs one parameterized statement keyed by the name, and closes the connection in
 * its finally block. Insert, update and delete log their errors without rethrowing, so their
 * callers get no signal of failure. save picks update or insert by first counting the rows that
 * have the same name.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// Die Klasse kapselt die GlobalKonfigurationsParameter aus der Arzneimittel-Datenbank.
	/// </summary>
	public class GlobalKonfigurationsParameter
	{
		private string feldName;
		private string feldWert;
		private string feldTyp;

		/// <summary>
		/// Tags meant for the type column; the constructor accepts any string, so these values are
		/// not enforced here.
		/// </summary>
		public const string TYP_STRING = "string";
		public const string TYP_INT32 = "int";
		public const string TYP_BOOL = "bool";
		public const string TYP_LONG = "long";

		/// <summary>
		/// Konstruktor.
		/// </summary>
		public GlobalKonfigurationsParameter(string feldName, string feldWert, string feldTyp)
		{
			this.feldName = feldName;
			this.feldWert = feldWert;
			this.feldTyp = feldTyp;
		}

		/// <summary>
		/// Typsicherer Getter.
		/// </summary>
		public string FeldName
		{
			get { return feldName; }
		}

		/// <summary>
		/// Typsicherer Getter.
		/// </summary>
		public string FeldWert
		{
			get { return feldWert; }
		}

		/// <summary>
		/// Typsicherer Getter.
		/// </summary>
		public string FeldTyp
		{
			get { return feldTyp; }
		}

		public void print()
		{
			Console.WriteLine("GlobalKonfigurationsParameter: " + this.feldName + " = '" + this.feldWert + "' vom Type: " + this.feldTyp);
		}

		public void deleteKonfigurationsParameter()
		{
			SqlConnection con = null;
			SqlCommand    cmd = null;
			try
			{
				con = DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();
				// Removes every row with this name; if no row has it, nothing is deleted and no
				// error is raised.
				cmd.CommandText = "DELETE FROM GlobalKonfiguration WHERE FeldName = @feldName";
				cmd.Parameters.Add("@feldName", SqlDbType.VarChar, 50);
				cmd.Parameters["@feldName"].Value = this.feldName;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed, so the caller cannot tell a failed delete
				// from a successful one.
				Log.getInstance().error("GlobalKonfigurationsParameter", "Exception beim Delete des Parameters: '" + this.feldName + "'", ex);
			}
			finally
			{
				// con stays null if getting the connection threw, so this check keeps the cleanup
				// from throwing a second exception.
				if (con != null)
				{
					con.Close();
					con.Dispose();
				}
			}
		}

		public void insertKonfigurationsParameter()
		{
			SqlConnection con = null;
			SqlCommand    cmd = null;
			try
			{
				con = DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();
				// No column list is given, so the table's columns must be in the order name,
				// value, type for each value to land in its column.
				cmd.CommandText = "INSERT INTO GlobalKonfiguration VALUES (@feldName, @feldWert, @feldTyp)";
				cmd.Parameters.Add("@feldName", SqlDbType.VarChar, 50);
				cmd.Parameters.Add("@feldWert", SqlDbType.VarChar, 255);
				cmd.Parameters.Add("@feldTyp", SqlDbType.VarChar, 10);
				cmd.Parameters["@feldName"].Value = this.feldName;
				cmd.Parameters["@feldWert"].Value = this.feldWert;
				cmd.Parameters["@feldTyp"].Value = this.feldTyp;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error("GlobalKonfigurationsParameter", "Exception beim Insert des Parameters: '" + this.feldName + "'", ex);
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

		public void updateKonfigurationsParameter()
		{
			SqlConnection con = null;
			SqlCommand    cmd = null;
			try
			{
				con = DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();
				// Sets value and type on every row with this name; if none matches, no row changes
				// and nothing is inserted.
				cmd.CommandText = "UPDATE GlobalKonfiguration "
						+ "SET           FeldWert = @feldWert"
						+ "        , FeldTyp  = @feldTyp   "
						+ "WHERE        FeldName   = @feldName";
				cmd.Parameters.Add("@feldName", SqlDbType.VarChar, 50);
				cmd.Parameters.Add("@feldWert", SqlDbType.VarChar, 255);
				cmd.Parameters.Add("@feldTyp", SqlDbType.VarChar, 10);
				cmd.Parameters["@feldName"].Value = this.feldName;
				cmd.Parameters["@feldWert"].Value = this.feldWert;
				cmd.Parameters["@feldTyp"].Value = this.feldTyp;
				cmd.Prepare();
				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error("GlobalKonfigurationsParameter", "Exception beim Update des Parameters: '" + this.feldName + "'", ex);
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


		public Boolean isKonfigurationsParameterExisting()
		{
			SqlConnection con = null;
			SqlCommand    cmd = null;
			try
			{
				con = DBWork.getConnectionForCatalogSTAMM();
				cmd = con.CreateCommand();
				con.Open();
				cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM GlobalKonfiguration WHERE FeldName  = @feldName";
				cmd.Parameters.Add("@feldName", SqlDbType.VarChar, 50);
				cmd.Parameters["@feldName"].Value = this.feldName;
				cmd.Prepare();
				// Only a count of exactly one yields true; zero and any larger count both yield
				// false.
				return Convert.ToInt32(cmd.ExecuteScalar()) == 1 ? true : false;

			}
			catch (Exception ex)
			{
				Log.getInstance().error("GlobalKonfigurationsParameter", "Exception bei isKonfigurationsParameterExisting(): '" + this.feldName + "'", ex);
				// A failed lookup reports false, which makes save try an insert.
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

		/// <summary>
		/// Uses one connection for the existence check and a separate one for the write, and
		/// neither step reports a failure to the caller.
		/// </summary>
		public void save()
		{
			if (this.isKonfigurationsParameterExisting())
			{ // UPDATE
				this.updateKonfigurationsParameter();
			}
			else
			{ // INSERT
				this.insertKonfigurationsParameter();
			}
		}
	} // end of class GlobalKonfigurationsParameter
}
