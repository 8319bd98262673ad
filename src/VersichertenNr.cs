/*
 * Reads and writes one customer's insurance numbers (VersNr plus KassenIK with a validity range
 * and an IsAktuell flag) in the VersichertenNr table, on connections from
 * DBWork.getConnectionForCatalogSTAMM. Every database method opens its own connection and closes
 * it in finally, except getAktuelleVersNrWithCon, which borrows the caller's. Every exception is
 * logged and then rethrown, so a bool result is false only in the cases each method names. Writes
 * that change a customer's numbers call setAktuelleVersNr afterwards, and that method uses
 * getAktuelleVersNr to mark the row with the latest Datum_Ab as current. VersNrKassenNrVersAusweis
 * is a separate immutable pair of a number and an integer.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using System.Windows.Forms;
using De.BradeFen.CommonLib;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// Summary description for VersichertenNr.
	/// </summary>
	public class VersichertenNr
	{
		#region Attribs
		/// <summary>
		/// These names are concatenated straight into the SQL text, so changing one changes every
		/// statement that uses it. The KundenNr column is written as a literal in the queries
		/// instead.
		/// </summary>
		private static string TableVersNr		= "VersichertenNr";
		private static string FieldVersNr		= "VersNr";
		private static string FieldKassenIK		= "KassenIK";
		private static string FieldDatum_Ab		= "Datum_Ab";
		private static string FieldDatum_Bis	= "Datum_Bis";
		private static string FieldIsAktuell	= "IsAktuell";

		/// <summary>
		/// This only adds line breaks to the SQL text that is built; the server ignores them.
		/// </summary>
		private const string NL	= "\n";
		/// <summary>
		/// Both modes are passed to doInsertUpdateVersichertenNr, whose parameter is a byte; the
		/// constant values fit, so they convert implicitly.
		/// </summary>
		public const int MODE_INSERT = 1;
		public const int MODE_UPDATE = 2;

		//Pseudoversichertennummern Dictionary
		private static Dictionary<string, string> pseudoVersichertenNrDIC = new Dictionary<string, string>();

		/// <summary>
		/// These defaults are never used, because the only constructor overwrites every field. A
		/// DateTime.MinValue date is later written as SQL NULL.
		/// </summary>
		private int kundenNr			= 0;
		private string versNr			= "";
		private int kassenIK			= 0;
		private DateTime datum_Ab		= DateTime.MinValue;
		private DateTime datum_Bis		= DateTime.MinValue;
		private bool isAktuell			= false;

		#endregion Attribs
		#region Properties
		/// <summary>
		/// Each read goes through getPseudoVersichertenNrDIC, so the first access fills the
		/// dictionary.
		/// </summary>
		public static Dictionary<string, string> PseudoVersichertenNrDIC
		{ get { return getPseudoVersichertenNrDIC(); } }		
		#endregion Properties
		#region ctors
		/// <summary>
		/// VersichertenNr constructor - wird vom Reader aufgerufen
		/// </summary>
		public VersichertenNr( int kundenNr, string versNr, int kassenIK, DateTime datum_Ab, DateTime datum_Bis, bool isAktuell)
		{
			// The readers in this class call this constructor with the values of one row, so an
			// instance is a snapshot and no write happens until an insert or update method runs.
			this.kundenNr			= kundenNr;
			this.versNr				= versNr;
			this.kassenIK			= kassenIK;
			this.datum_Ab			= datum_Ab;
			this.datum_Bis			= datum_Bis;
			this.isAktuell			= isAktuell;
		}
		#endregion ctors
		#region Getters
		public int KundenNr{ get{ return this.kundenNr; } }
		public string VersNr{ get{ return this.versNr; } }
		public int KassenIK { get{ return this.kassenIK; } }
		public DateTime Datum_Ab{ get{ return this.datum_Ab; } }
		public DateTime Datum_Bis{ get{ return this.datum_Bis; } }
		public bool IsAktuell{ get{ return this.isAktuell; } }
		#endregion Getters
		#region Public functions - CRUD related - Update related
		public static Dictionary<string, string>getPseudoVersichertenNrDIC()
		{
			// The fixed entries are added only while the dictionary is empty, so later calls
			// return the same instance without adding duplicates. Because key and value are the
			// same in each entry, the dictionary serves as a lookup set of these number strings.
			if (pseudoVersichertenNrDIC.Count == 0)
			{
				pseudoVersichertenNrDIC.Add("0","0");
				pseudoVersichertenNrDIC.Add("1","1");

				pseudoVersichertenNrDIC.Add("999999","999999");
				pseudoVersichertenNrDIC.Add("9999999","9999999");
				pseudoVersichertenNrDIC.Add("99999999","99999999");

				pseudoVersichertenNrDIC.Add("999999999","999999999");
				pseudoVersichertenNrDIC.Add("9999999999","9999999999");
				pseudoVersichertenNrDIC.Add("99999999999","99999999999");
				pseudoVersichertenNrDIC.Add("999999999999","999999999999");
			}
			return pseudoVersichertenNrDIC;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		public static  bool doDeleteAllVersNr(int kundenNr)
		{
			SqlConnection conn = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// Removes every row of the customer. The method returns true whenever it returns
				// normally, because failures are logged and rethrown rather than turned into
				// false.
				sqlString = "DELETE " + TableVersNr + " WHERE KundenNr =  @kundenNr";

				cmd.CommandText = sqlString;
				
				cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@kundenNr"].Value	= kundenNr;

				cmd.Prepare();
				cmd.ExecuteNonQuery();
				result = true;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: doDeleteAllVersNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		public static  bool doDeleteAllNullKundenNr()
		{
			SqlConnection conn = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// Rows whose KundenNr is NULL need their own statement, because a parameter
				// comparison with = never matches NULL.
				sqlString = "DELETE " + TableVersNr + " WHERE KundenNr IS NULL";

				cmd.CommandText = sqlString;
				
				cmd.Prepare();
				cmd.ExecuteNonQuery();
				result = true;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: doDeleteAllNullKundenNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <param name="versNr"></param>
		/// <param name="kassenIK"></param>
		public static  bool doDeleteVersNr(int kundenNr, string versNr, int kassenIK)
		{
			SqlConnection conn = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// Only rows that match customer, number and fund together are removed, so the same
				// number under another KassenIK stays.
				sqlString = "DELETE " + TableVersNr +
					" WHERE KundenNr = @KundenNr And " +
					FieldVersNr + " = @VersNr And " +
					FieldKassenIK + " = @KassenIK";

				cmd.CommandText = sqlString;

				cmd.Parameters.Add("@KundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@VersNr", System.Data.SqlDbType.NVarChar,	12);
				cmd.Parameters.Add("@KassenIK", System.Data.SqlDbType.Int);

				cmd.Parameters["@KundenNr"].Value	= kundenNr;
				cmd.Parameters["@VersNr"].Value		= versNr;
				cmd.Parameters["@KassenIK"].Value	= kassenIK;

				// The result is true only if at least one row was deleted.
				result = (cmd.ExecuteNonQuery() > 0);

				// Runs even when nothing was deleted, so the remaining rows get their IsAktuell
				// flag and open end date recomputed. It uses its own connection while this one is
				// still open.
				setAktuelleVersNr(kundenNr);
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: doDeleteVersichertenNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		public static  bool doDeleteAllVersichertenNr()
		{
			SqlConnection conn = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// With no WHERE clause this empties the whole table for all customers. An already
				// empty table returns false.
				sqlString = "DELETE " + TableVersNr;

				cmd.CommandText = sqlString;
				result = (cmd.ExecuteNonQuery() > 0);
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: doDeleteAllVersichertenNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <returns></returns>
		public static VersichertenNr getAktuelleVersNr(int kundenNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			VersichertenNr AktuelleVersichertenNr = null;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// Sorting by Datum_Ab descending puts the row with the latest start first. SQL
				// Server sorts NULL dates last in descending order, so such a row is picked only
				// if no row has a date.
				sqlString = "SELECT * FROM " + TableVersNr +
					" WHERE KundenNr = @KundenNr ORDER BY " + FieldDatum_Ab + " DESC";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@KundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@KundenNr"].Value	= kundenNr;
				cmd.Prepare();
				sdr = cmd.ExecuteReader();

				if (sdr.HasRows)
				{
					// The break after the first row means only the newest row is built. For rows
					// starting earlier and later, the later one is returned. With no rows the
					// result stays null.
					while (sdr.Read())
					{
						AktuelleVersichertenNr = new VersichertenNr(
							Tools.getIntField(sdr, "KundenNr") ,
							Tools.getStringField(sdr, FieldVersNr) ,
							Tools.getIntField(sdr, FieldKassenIK) ,
							Tools.getDateTimeField(sdr, FieldDatum_Ab) ,
							Tools.getDateTimeField(sdr, FieldDatum_Bis) ,
							Tools.getBooleanField(sdr, FieldIsAktuell));
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: getAktuelleVersNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return AktuelleVersichertenNr;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <returns></returns>
		public static VersichertenNr getAktuelleVersNrWithCon(SqlConnection con, int kundenNr)
		{
			SqlDataReader sdr = null;
			VersichertenNr AktuelleVersichertenNr = null;
			string sqlString = "";

			try
			{
				// The caller's connection must already be open: this method never opens or closes
				// it and only closes its own reader.
				SqlCommand cmd = con.CreateCommand();
				sqlString = "SELECT * FROM " + TableVersNr +
					" WHERE KundenNr = @KundenNr ORDER BY " + FieldDatum_Ab + " DESC";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@KundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@KundenNr"].Value	= kundenNr;
				cmd.Prepare();
				sdr = cmd.ExecuteReader();

				if (sdr.HasRows)
				{
					while (sdr.Read())
					{
						AktuelleVersichertenNr = new VersichertenNr(
							Tools.getIntField(sdr, "KundenNr") ,
							Tools.getStringField(sdr, FieldVersNr) ,
							Tools.getIntField(sdr, FieldKassenIK) ,
							Tools.getDateTimeField(sdr, FieldDatum_Ab) ,
							Tools.getDateTimeField(sdr, FieldDatum_Bis) ,
							Tools.getBooleanField(sdr, FieldIsAktuell));
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: getAktuelleVersNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
			}
			return AktuelleVersichertenNr;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		public static bool setAktuelleVersNr(int kundenNr)
		{
			SqlConnection conn = null;
			bool result = false;
			// This lookup opens and closes its own connection before the update below opens
			// another. Without any rows for the customer, the method returns false and changes
			// nothing.
			VersichertenNr AktuelleVersichertenNr = getAktuelleVersNr(kundenNr);
			string sqlString = "";

			if (AktuelleVersichertenNr == null) return result;

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// One UPDATE covers all rows of the customer. Rows that match the newest VersNr
				// and KassenIK get IsAktuell 1 and Datum_Bis set to the highest SQL date, which
				// makes their range open-ended. All other rows get IsAktuell 0 and keep their
				// Datum_Bis. If several rows share that pair, all of them are marked current.
				sqlString = "UPDATE " + NL +
					TableVersNr + NL +
					"SET " + NL +
					FieldIsAktuell + " = " + NL + "CASE WHEN " + FieldVersNr	+ "   = @VersNr And " + NL +
					FieldKassenIK	+ "   = @KassenIK" + NL + "THEN 1 ELSE 0 END" + NL + " , Datum_Bis =" + NL + "CASE WHEN " + FieldVersNr	+ "   = @VersNr And " + NL +
					FieldKassenIK	+ "   = @KassenIK" + NL + "THEN @MaxDate ELSE Datum_Bis END" + NL +
					"WHERE" + NL +
					"   KundenNr = @KundenNr";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@KundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@VersNr", System.Data.SqlDbType.NVarChar, 12);
				cmd.Parameters.Add("@KassenIK",		System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@MaxDate",		System.Data.SqlDbType.DateTime);

				cmd.Parameters["@KundenNr"].Value	= kundenNr;
				cmd.Parameters["@VersNr"].Value		= AktuelleVersichertenNr.VersNr;
				cmd.Parameters["@KassenIK"].Value	= AktuelleVersichertenNr.KassenIK;
				// SqlDateTime.MaxValue is the largest value SQL Server's datetime accepts, so the
				// current row counts as valid in date range checks such as
				// GetAktuellstenVersichertenNrDatensatzFor.
				cmd.Parameters["@MaxDate"].Value	= System.Data.SqlTypes.SqlDateTime.MaxValue;
				cmd.Prepare();

				cmd.ExecuteNonQuery();
				result = true;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: setAktuelleVersNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		public bool doInsertVersichertenNr()
		{
			// Inserting with recompute on means the new row becomes current only if its Datum_Ab
			// is the latest of the customer's rows, whatever IsAktuell this instance holds.
			return this.doInsertUpdateVersichertenNr(VersichertenNr.MODE_INSERT, true);
		}
		public bool doUpdateVersichertenNr()
		{
			return this.doInsertUpdateVersichertenNr(VersichertenNr.MODE_UPDATE, true);
		}
		public bool doUpdateVersichertenNr(bool isSetAktuelleVersNr)
		{
			// Passing false keeps the IsAktuell value written by the update, which lets a caller
			// update several rows and recompute once at the end.
			return this.doInsertUpdateVersichertenNr(VersichertenNr.MODE_UPDATE, isSetAktuelleVersNr);
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="insertUpdate"></param>
		/// <param name="isSetAktuelleVersNr"></param>
		private bool doInsertUpdateVersichertenNr(byte insertUpdate, bool isSetAktuelleVersNr)
		{
			string sqlString = "";

			switch (insertUpdate)
			{	
				case MODE_INSERT: 
					// The column list and the placeholders must match the names added by
					// getSqlCommandParameter, which is shared by both modes.
					sqlString = "INSERT INTO " + TableVersNr +
						" (" + 
						"KundenNr, " + 
						FieldVersNr + ", " + 
						FieldKassenIK + ", " + 
						FieldDatum_Ab + ", " + 
						FieldDatum_Bis + ", " + 
						FieldIsAktuell + ") " +
						" Values (@KundenNr, @VersNr, @KassenIK, @Datum_Ab, " +
						"@Datum_Bis, @IsAktuell)";
					break;
				case MODE_UPDATE:
					// The WHERE clause matches on the same three values that the SET writes, so an
					// update can only change the dates and the flag. It cannot move a row to
					// another number, fund or customer.
					sqlString = "UPDATE " + TableVersNr + " SET " +
						"KundenNr = @KundenNr, " +
						FieldVersNr + " = @VersNr, " +
						FieldKassenIK + " = @KassenIK, " +
						FieldDatum_Ab + " = @Datum_Ab, " +
						FieldDatum_Bis + " = @Datum_Bis, " +
						FieldIsAktuell + " = @IsAktuell " +
						" WHERE KundenNr = @KundenNr And " +
						FieldVersNr + " = @VersNr And " +
						FieldKassenIK + " = @KassenIK";
					break;
			}

			SqlConnection conn	= null;
			bool result			= false;
			SqlDateTime dt		= System.Data.SqlTypes.SqlDateTime.Null;

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				cmd.CommandText = sqlString;
				getSqlCommandParameter(ref cmd);
				dt = System.Data.SqlTypes.SqlDateTime.Null;

				cmd.Parameters["@KundenNr"].Value	= this.KundenNr;
				// The number is stored after stripZerosFromVersNr, and the same stripped value is
				// used in the UPDATE's WHERE, so only rows already stored in that form can be
				// updated. The existence checks strip the same way.
				cmd.Parameters["@VersNr"].Value		= Tools.stripZerosFromVersNr(this.VersNr);
				cmd.Parameters["@KassenIK"].Value	= this.KassenIK;
				// Dates at or below SQL Server's lowest datetime cannot be sent, so they go out as
				// SqlDateTime.Null. This includes the DateTime.MinValue default, which is stored
				// as NULL.
				if (this.Datum_Ab <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
				{
					cmd.Parameters["@Datum_Ab"].Value = dt;
				}
				else
				{
					cmd.Parameters["@Datum_Ab"].Value = this.Datum_Ab;
				}
				if (this.Datum_Bis <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
				{
					cmd.Parameters["@Datum_Bis"].Value = dt;
				}
				else
				{
					cmd.Parameters["@Datum_Bis"].Value = this.Datum_Bis;
				}
				cmd.Parameters["@IsAktuell"].Value	= this.IsAktuell;

				// A result of zero affected rows happens for an update whose key matches nothing.
				// The user then sees a warning box with the table name as caption, and the method
				// returns false.
				if (cmd.ExecuteNonQuery() > 0)
				{
					// The recompute runs after this write and can overwrite the IsAktuell value
					// just stored. It uses the kundenNr field of this instance.
					if (isSetAktuelleVersNr) setAktuelleVersNr(kundenNr);
					result = true;
				}
				else
				{
					MessageBox.Show("Datensatz wurde nicht gespeichert.",
						TableVersNr,
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning); 
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateVersichertenNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="sqlCmd"></param>
		public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
		{
			// Adds the six typed parameters that both the INSERT and UPDATE statements use; the
			// caller must set every value before executing. VersNr is declared with size 12, the
			// same as in every other query here.
			sqlCmd.Parameters.Add(new SqlParameter("@KundenNr",		System.Data.SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@VersNr",		System.Data.SqlDbType.NVarChar,	12));
			sqlCmd.Parameters.Add(new SqlParameter("@KassenIK",		System.Data.SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@Datum_Ab",		System.Data.SqlDbType.DateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@Datum_Bis",	System.Data.SqlDbType.DateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@IsAktuell",	System.Data.SqlDbType.Bit));
		}
		#endregion Public functions - CRUD related - Update related

		#region VersNr - Checks
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <param name="versNr"></param>
		/// <returns></returns>
		public static VersichertenNr getVersichertenNrForKundenNrVersNr(int kundenNr, string versNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			VersichertenNr VersichertenNr = null;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// Unlike the existence checks, this query uses the number as given, without
				// stripping zeros.
				sqlString = "SELECT * FROM " + TableVersNr + NL +
					"WHERE" + NL +
					"KundenNr = @KundenNr And" + NL +
					FieldVersNr + " = @VersNr";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@KundenNr",	System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@VersNr",	System.Data.SqlDbType.NVarChar,	12);

				cmd.Parameters["@KundenNr"].Value	= kundenNr;
				cmd.Parameters["@VersNr"].Value		= versNr;
				sdr = cmd.ExecuteReader();
				if (sdr.HasRows)
				{
					int				tkundenNr		= 0;
					string			tversNr			= "";
					int				tkassenIK		= 0;
					DateTime		tdatum_Ab		= DateTime.MinValue;
					DateTime		tdatum_Bis		= DateTime.MinValue;
					bool			tisAktuell		= false;

					// Each row overwrites the temporary values, so with several matches the last
					// row read wins. The query has no ORDER BY, so which row that is depends on
					// the server.
					while (sdr.Read())
					{
						tkundenNr		= Tools.getIntField(sdr, "KundenNr");
						tversNr			= Tools.getStringField(sdr, FieldVersNr);
						tkassenIK		= Tools.getIntField(sdr, FieldKassenIK);
						tdatum_Ab		= Tools.getDateTimeField(sdr, FieldDatum_Ab);
						tdatum_Bis		= Tools.getDateTimeField(sdr, FieldDatum_Bis);
						tisAktuell		= Tools.getBooleanField(sdr, FieldIsAktuell);
					}
					// The object is built only when the reader has rows. Without a match the
					// method returns null.
					VersichertenNr = new VersichertenNr(
						tkundenNr,
						tversNr,
						tkassenIK,
						tdatum_Ab,
						tdatum_Bis,
						tisAktuell);
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Kunden", "Exception bei Methode: getVersichertenNrForKundenNrVersNr():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return VersichertenNr;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <param name="versNr"></param>
		/// <param name="kassenIK"></param>
		/// <returns></returns>
		public static VersichertenNr getVersichertenNrForKundenNrVersNrKassenIK(int kundenNr, string versNr, int kassenIK)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			VersichertenNr VersichertenNr = null;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// The three-part key here matches the WHERE clause used by update and delete. The
				// number, however, is passed as given and is not stripped.
				sqlString = "SELECT * FROM " + TableVersNr + NL +
					"WHERE" + NL +
					"KundenNr = @KundenNr And" + NL +
					FieldVersNr + " = @VersNr And" + NL +
					FieldKassenIK + " = @KassenIK";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@KundenNr",	System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@VersNr",	System.Data.SqlDbType.NVarChar,	12);
				cmd.Parameters.Add("@KassenIK",	System.Data.SqlDbType.Int);

				cmd.Parameters["@KundenNr"].Value	= kundenNr;
				cmd.Parameters["@VersNr"].Value		= versNr;
				cmd.Parameters["@KassenIK"].Value	= kassenIK;

				sdr = cmd.ExecuteReader();
				if (sdr.HasRows)
				{
					int				tkundenNr		= 0;
					string			tversNr			= "";
					int				tkassenIK		= 0;
					DateTime		tdatum_Ab		= DateTime.MinValue;
					DateTime		tdatum_Bis		= DateTime.MinValue;
					bool			tisAktuell		= false;

					while (sdr.Read())
					{
						tkundenNr		= Tools.getIntField(sdr, "KundenNr");
						tversNr			= Tools.getStringField(sdr, FieldVersNr);
						tkassenIK		= Tools.getIntField(sdr, FieldKassenIK);
						tdatum_Ab		= Tools.getDateTimeField(sdr, FieldDatum_Ab);
						tdatum_Bis		= Tools.getDateTimeField(sdr, FieldDatum_Bis);
						tisAktuell		= Tools.getBooleanField(sdr, FieldIsAktuell);
					}
					VersichertenNr = new VersichertenNr(
						tkundenNr,
						tversNr,
						tkassenIK,
						tdatum_Ab,
						tdatum_Bis,
						tisAktuell);
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error("Kunden", "Exception bei Methode: getVersichertenNrForKundenNrVersNrKassenIK():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return VersichertenNr;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="versNr"></param>
		/// <returns></returns>
		public static bool isVersNrExists(string versNr)
		{
			int kundenNr = 0;
			// The customer number that was found is thrown away, so this overload reports only
			// whether the number exists.
			return isVersNrExists(versNr, ref kundenNr);
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="versNr"></param>
		/// <returns></returns>
		public static bool isVersNrExists(string versNr, ref int kundenNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// The lookup runs across all customers, so it finds the number wherever it is
				// assigned.
				sqlString = "SELECT * FROM " + TableVersNr +
					" WHERE " + FieldVersNr + " = @VersNr";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@VersNr", System.Data.SqlDbType.NVarChar,	12);
				cmd.Parameters["@VersNr"].Value		= Tools.stripZerosFromVersNr(versNr);
				cmd.Prepare();
				sdr = cmd.ExecuteReader();
				// HasRows decides the result first, and the customer number is taken from the
				// first row read.
				result = sdr.HasRows;

				if (result)
				{
					if (sdr.Read()) 
					{
						kundenNr = Tools.getIntField(sdr, "KundenNr");
						// When the first row yields 0, the rest of the reader is checked for a
						// real customer, and the result may turn to false.
						if (kundenNr == 0)
						{
							doCheckForNullKundenNr(sdr, ref kundenNr, ref result);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The log message includes the number and the customer number reached so far,
				// which is the value passed in if no row was read.
				Log.getInstance().error("VersichertenNr", string.Format("Exception bei Methode: isVersNrExists(): für VersNr.:{0} - KundenNr.: {1} \n\n", versNr, kundenNr), ex);
				throw;
			}
			finally
			{
				if  (sdr != null)  { sdr.Close();  }
				if (conn != null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="sdr"></param>
		/// <param name="kundenNr"></param>
		/// <param name="result"></param>
		private static void doCheckForNullKundenNr(System.Data.SqlClient.SqlDataReader sdr, ref int kundenNr, ref bool result)
		{
			// Reading continues from the caller's reader position, so the first row already read
			// is not seen again. The result becomes true if any remaining row has a positive
			// customer number. kundenNr ends at the value of the last row read, so rows yielding
			// 0, 17, 0 give true with kundenNr 0.
			result = false;
			while (sdr.Read())
			{
				kundenNr = Tools.getIntField(sdr, "KundenNr");
				if (kundenNr > 0)
				{
					result = true;
				}
			}
			//Bereinigen der VersNr. Tabelle
			doDeleteAllVersNr(0);
			doDeleteAllNullKundenNr();
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="versNr"></param>
		/// <returns></returns>
		public static bool isVersNrKassenIKExists(string versNr, int kassenIK, ref int kundenNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// Like isVersNrExists but restricted to one fund, with the same zero-customer
				// handling and cleanup through doCheckForNullKundenNr.
				sqlString = "SELECT * FROM " + TableVersNr + NL +
					" WHERE" + NL +
					FieldVersNr + " = @VersNr And" + NL +
					FieldKassenIK + " = @KassenIK";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@VersNr",	System.Data.SqlDbType.NVarChar,	12);
				cmd.Parameters.Add("@KassenIK", System.Data.SqlDbType.Int);

				cmd.Parameters["@VersNr"].Value		= Tools.stripZerosFromVersNr(versNr);
				cmd.Parameters["@KassenIK"].Value	= kassenIK;
				cmd.Prepare();
				sdr = cmd.ExecuteReader();
				result = sdr.HasRows;

				if (result)
				{
					if (sdr.Read()) 
					{
						// kundenNr is changed only when a row is read, so without a match the
						// caller's value stays as it was.
						kundenNr = Tools.getIntField(sdr, "KundenNr");
						if (kundenNr == 0)
						{
							doCheckForNullKundenNr(sdr, ref kundenNr, ref result);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: isVersNrExists():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if  (sdr != null)  { sdr.Close();  }
				if (conn != null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="versNr"></param>
		/// <returns></returns>
		public static bool isVersNrKundenNrExists(string versNr, int kundenNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			bool result = false;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				sqlString = "SELECT * FROM " + TableVersNr + " WHERE KundenNr=@kundenNr AND " + FieldVersNr + " = @versNr";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@versNr", System.Data.SqlDbType.NVarChar,	12);
				cmd.Parameters["@kundenNr"].Value	= kundenNr;
				cmd.Parameters["@versNr"].Value		= Tools.stripZerosFromVersNr(versNr);
				cmd.Prepare();
				sdr = cmd.ExecuteReader();
				// True if the customer holds the stripped number under any fund. No row is read
				// and nothing is deleted.
				result = sdr.HasRows;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Exception bei Methode: isVersNrKundenNrExists():\n\n"+ex.ToString());
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
			return result;
		}
		#endregion VersNr - Checks
		#region lists
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <returns></returns>
		public static ArrayList getAllVersNrForKundenNrAsArray(int kundenNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				sqlString = "SELECT * FROM " + TableVersNr +
					" WHERE KundenNr=@kundenNr";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@kundenNr"].Value	= kundenNr;
				cmd.Prepare();
				sdr = cmd.ExecuteReader();
				ArrayList a = new ArrayList();

				// Each entry is a two-element ArrayList of the number as string at index 0 and
				// KassenIK as int at index 1. A customer without rows gives an empty list, not
				// null.
				while (sdr.Read())
				{
					string  cVersNr			= Tools.getStringField(sdr, "VersNr");
					int		cIK				= Tools.getIntField(sdr, "KassenIK");
					ArrayList tmp = new ArrayList();
					tmp.Add(cVersNr);
					tmp.Add(cIK);
					a.Add(tmp);
				}
				// Returning inside try still runs finally, so the reader and connection close
				// before the caller gets the list.
				return a;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Fehler beim Ermitteln der Versichertennummern" , ex);
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="kundenNr"></param>
		/// <returns></returns>
		public static VersichertenNr[] getAllVersNrForKundenNrAsObject(int kundenNr)
		{
			SqlConnection conn = null;
			SqlDataReader sdr = null;
			string sqlString = "";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				sqlString = "SELECT * FROM " + TableVersNr +
					" WHERE KundenNr=@kundenNr";

				cmd.CommandText = sqlString;
				cmd.Parameters.Add("@kundenNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@kundenNr"].Value	= kundenNr;
				cmd.Prepare();
				sdr = cmd.ExecuteReader();
				ArrayList a = new ArrayList();

				while (sdr.Read())
				{
					VersichertenNr versicherten = new VersichertenNr(
						Tools.getIntField(sdr, "KundenNr") ,
						Tools.getStringField(sdr, "VersNr") ,
						Tools.getIntField(sdr, "KassenIK") ,
						Tools.getDateTimeField(sdr, "Datum_Ab") ,
						Tools.getDateTimeField(sdr, "Datum_Bis") ,
						Tools.getBooleanField(sdr, "IsAktuell"));
					a.Add(versicherten);
				}
				// A customer without rows gives an empty array. The order follows the server, as
				// the query has no ORDER BY.
				return (VersichertenNr[])a.ToArray(typeof(VersichertenNr));
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Fehler beim Ermitteln der Versichertennummern" , ex);
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
		}
		#endregion lists
		#region Utils
		/// <summary>
		/// Liefert den heute gültigen Datensatz zur VersNr.
		/// </summary>
		/// <param name="versNr"></param>
		/// <returns></returns>
		public static VersichertenNr GetAktuellstenVersichertenNrDatensatzFor(string versNr)
		{
			VersichertenNr versichertenNr = null;
			SqlConnection conn = null;
			SqlDataReader sdr = null;

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conn.CreateCommand();
				conn.Open();
				// getDate() uses the server's clock, and BETWEEN includes both limits. Rows whose
				// Datum_Ab or Datum_Bis is NULL never match, because a comparison with NULL is not
				// true, so only rows with both dates set can be found. Rows marked current by
				// setAktuelleVersNr have an open end date and match from their start on.
				cmd.CommandText = "SELECT * FROM VersichertenNr WHERE [VersNr] = @versNr AND getDate() BETWEEN [Datum_Ab] AND [Datum_Bis]";
				cmd.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
				// The number goes in as given, without stripping zeros, as VarChar and not
				// NVarChar like the other queries.
				cmd.Parameters["@versNr"].Value	= versNr;
				cmd.Prepare();
				sdr = cmd.ExecuteReader();

				// Only the first matching row is read. If several ranges cover today, which one is
				// returned depends on the server, and with no match the result is null.
				if (sdr.Read())
				{
					versichertenNr = new VersichertenNr(
						Tools.getIntField(sdr, "KundenNr") ,
						Tools.getStringField(sdr, "VersNr") ,
						Tools.getIntField(sdr, "KassenIK") ,
						Tools.getDateTimeField(sdr, "Datum_Ab") ,
						Tools.getDateTimeField(sdr, "Datum_Bis") ,
						Tools.getBooleanField(sdr, "IsAktuell"));
				}
				return versichertenNr;
			}
			catch (Exception ex)
			{
				Log.getInstance().error("VersichertenNr", "Fehler beim Ermitteln des aktuellsten VersichertenNr Datensatzes VersNr: " + versNr, ex);
				throw;
			}
			finally
			{
				if (sdr!=null) sdr.Close();
				if (conn!=null) {conn.Close(); conn.Dispose();}
			}
		}
		#endregion Utils
	}
	/// <summary>
	/// Holds a number together with an integer set once in the constructor, with no setters and no
	/// database access.
	/// </summary>
	public class VersNrKassenNrVersAusweis
	{
		#region Attribs
		private string	versNr				= "";
		private int		kassenNrVersAusweis	= 0;
		#endregion Attribs
		#region ctors
		public VersNrKassenNrVersAusweis(string versNr, int kassenNrVersAusweis)
		{
			this.versNr				= versNr;
			this.kassenNrVersAusweis= kassenNrVersAusweis;
		}
		#endregion ctors
		#region get/set
		public string VersNr              { get { return this.versNr; } }
		public int KassenNrVersAusweis    { get { return this.kassenNrVersAusweis; } }
		#endregion Gettter / Settter
	}
}
