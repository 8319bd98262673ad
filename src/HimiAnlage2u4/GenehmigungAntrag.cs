/*
 * Stores and loads zipped PDF byte data keyed by VersNr and AntragNr in the HIMIGenehmigungAntrag
 * table, using connections from DBWork.getConnectionForCatalogPFLHIMI. Each method opens its own
 * connection, runs parameterised SQL and closes the connection in a finally block, so calls share
 * no connection state. Saving counts the matching rows inside a transaction and then updates or
 * inserts. Loading throws AbrechnungNotFoundException when no row matches, and both delete methods
 * act only when the table exists. The save, delete and existence methods log any exception through
 * Log and rethrow it.
 */
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.DBCoreLib;
using System;
using System.Data;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects.HimiAnlage2u4
{
	public class GenehmigungAntrag : GenehmigungCore
	{
		/// <summary>
		/// The table name is concatenated into every SQL string, and the static delete and
		/// existence methods also pass it to Log as the error source.
		/// </summary>
		private static readonly string TABLE_HIMIGENEHMIGUNGANTRAG = "HIMIGenehmigungAntrag";

		public GenehmigungAntrag(string versNr, int antragNr, byte[] zipedPDFByteData) : base(versNr, antragNr, zipedPDFByteData)
		{
		}

		/// <summary>
		/// Reads only the first matching row and sizes the buffer from its DataSize column, so
		/// DataSize 2048 yields a 2048-byte array filled from offset 0 of ZipedPDFByteData.
		/// </summary>
		public static GenehmigungAntrag getGenehmigungFromDB(string versNr, int antragNr)
		{
			SqlConnection sqlCon = null;
			SqlCommand sqlCmd = null;
			SqlDataReader reader = null;

			GenehmigungAntrag result = null;

			try
			{
				sqlCon = DBWork.getConnectionForCatalogPFLHIMI();
				sqlCmd = sqlCon.CreateCommand();

				sqlCon.Open();

				sqlCmd.CommandText = "SELECT ZipedPDFByteData, DataSize "
							+ "FROM " + TABLE_HIMIGENEHMIGUNGANTRAG + " "
							+ "WHERE VersNr = @versNr AND AntragNr = @antragNr";

				sqlCmd.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
				sqlCmd.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);

				sqlCmd.Parameters["@versNr"].Value = versNr;
				sqlCmd.Parameters["@antragNr"].Value = antragNr;

				sqlCmd.Prepare();

				reader = sqlCmd.ExecuteReader();

				// Ordinals come from the result schema, so these lookups work even when the query
				// returned no rows.
				int pdfByteDataOrdi = reader.GetOrdinal("ZipedPDFByteData");
				int dataSizeOrdi = reader.GetOrdinal("DataSize");

				if (reader.HasRows)
				{
					reader.Read();
					int dataSize = reader.GetInt32(dataSizeOrdi);
					byte[] originalByteArray = new byte[dataSize];
					reader.GetBytes(pdfByteDataOrdi, 0, originalByteArray, 0, dataSize);
					result = new GenehmigungAntrag(versNr, antragNr, originalByteArray);
				}

				// result is still null only when the reader had no rows, so a missing record
				// throws instead of returning null.
				if (result == null)
				{
					throw new AbrechnungNotFoundException("Genehmigung für Versichertennummer: '" + versNr + "', Antrag Nummer: '" + antragNr + "' kann NICHT geladen werden!");
				}

				return result;
			}
			finally
			{
				// The reader is closed before the connection, including when the not-found
				// exception is thrown.
				if (reader != null)
				{
					reader.Close();
				}

				if (sqlCon != null)
				{
					sqlCon.Close();
					sqlCon.Dispose();
				}
			}
		}

		public override void InsertInDB()
		{
			SaveInDB();
		}

		public void SaveInDB()
		{
			SqlConnection sqlCon = null;
			SqlCommand sqlCmd = null;
			SqlDataReader reader = null;

			try
			{
				// Null data is rejected before any connection is opened, so the rethrowing catch
				// below logs it without touching the database.
				if (zipedPDFByteData == null)
				{
					throw new NullReferenceException("zipedPDFByteData darf nicht <null> sein.");
				}

				sqlCon = DBWork.getConnectionForCatalogPFLHIMI();
				sqlCmd = sqlCon.CreateCommand();

				sqlCon.Open();

				// The count and the following write run in one transaction on the same command,
				// which is committed only after ExecuteNonQuery succeeds.
				SqlTransaction sqlSaveTrans = sqlCon.BeginTransaction();
				sqlCmd.Transaction = sqlSaveTrans;

				sqlCmd.CommandText = "SELECT COUNT(*) AS Anzahl "
							+ "FROM " + TABLE_HIMIGENEHMIGUNGANTRAG + " "
							+ "WHERE VersNr = @versNr AND AntragNr = @antragNr";

				sqlCmd.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
				sqlCmd.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);

				sqlCmd.Parameters["@versNr"].Value = versNr;
				sqlCmd.Parameters["@antragNr"].Value = antragNr;

				sqlCmd.Prepare();

				reader = sqlCmd.ExecuteReader();

				int resOrdi1 = reader.GetOrdinal("Anzahl");

				reader.Read();
				int anzahl = reader.GetInt32(resOrdi1);
				// The reader must be closed before the same connection can run the write command.
				reader.Close();

				if (anzahl > 0)
				{
					// The UPDATE writes the key columns back with their own values and refreshes
					// LastChangeDate, leaving CreateDate unchanged.
					sqlCmd.CommandText = "UPDATE " + TABLE_HIMIGENEHMIGUNGANTRAG + " SET "
									+ "        VersNr           = @versNr       "
									+ "      , AntragNr         = @antragNr       "
									+ "      , ZipedPDFByteData = @zipedPDFByteData       "
									+ "      , DataSize         = @dataSize       "
									+ "      , LastChangeDate   = getDate() "
									+ "WHERE versNr = @versNr "
									+ "AND antragNr = @antragNr";
				}
				else
				{
					// The INSERT has no column list, so the value order must match the table's
					// column order: AntragNr, VersNr, data, size, then two dates that both get the
					// current server time.
					sqlCmd.CommandText = "INSERT INTO " + TABLE_HIMIGENEHMIGUNGANTRAG + " "
								+ "VALUES (@antragNr, @versNr, @zipedPDFByteData, @dataSize, getDate(), getDate())";
				}

				// Parameters are cleared and re-added because the command is reused. VarBinary is
				// sized to the data length, so 2048 bytes gives VarBinary(2048) and DataSize 2048,
				// which getGenehmigungFromDB later uses to size its buffer.
				sqlCmd.Parameters.Clear();
				sqlCmd.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);
				sqlCmd.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
				sqlCmd.Parameters.Add("@zipedPDFByteData", SqlDbType.VarBinary, ZipedPDFByteData.Length);
				sqlCmd.Parameters.Add("@dataSize", System.Data.SqlDbType.Int);

				sqlCmd.Parameters["@antragNr"].Value = antragNr;
				sqlCmd.Parameters["@versNr"].Value = versNr;
				sqlCmd.Parameters["@zipedPDFByteData"].Value = ZipedPDFByteData;
				sqlCmd.Parameters["@dataSize"].Value = ZipedPDFByteData.Length;
				sqlCmd.Prepare();

				sqlCmd.ExecuteNonQuery();
				sqlSaveTrans.Commit();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}

				if (sqlCon != null)
				{
					sqlCon.Close();
					sqlCon.Dispose();
				}
			}
		}

		/// <summary>
		/// Deletes this instance's row by passing its own key fields to the static overload.
		/// </summary>
		public override void DeleteFromDB()
		{
			DeleteFromDB(versNr, antragNr);
		}

		public static void DeleteFromDB(string versNr, int antragNr)
		{
			SqlConnection sqlCon = null;
			SqlCommand sqlCmd = null;

			try
			{
				sqlCon = DBWork.getConnectionForCatalogPFLHIMI();
				sqlCmd = sqlCon.CreateCommand();

				sqlCon.Open();

				// The sysobjects check with type 'U' limits the DELETE to the case where the user
				// table exists, so a missing table causes no error.
				sqlCmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = '" + TABLE_HIMIGENEHMIGUNGANTRAG + "' AND type = 'U')";
				sqlCmd.CommandText += "   DELETE FROM " + TABLE_HIMIGENEHMIGUNGANTRAG + " WHERE  versNr = @versNr AND antragNr = @antragNr";

				sqlCmd.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
				sqlCmd.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);

				sqlCmd.Parameters["@versNr"].Value = versNr;
				sqlCmd.Parameters["@antragNr"].Value = antragNr;

				sqlCmd.Prepare();

				sqlCmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(TABLE_HIMIGENEHMIGUNGANTRAG, "Exception bei Methode: deleteFromDB():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (sqlCon != null)
				{
					sqlCon.Close();
					sqlCon.Dispose();
				}
			}
		}

		/// <summary>
		/// Removes every row whose CreateDate is strictly earlier than ablaufZeitpunkt, so a row
		/// created exactly at that moment is kept. The caller computes the cutoff, and the count of
		/// deleted rows is logged.
		/// </summary>
		public static void DeleteGenehmigungAelterAlsXJahre(DateTime ablaufZeitpunkt)
		{
			SqlConnection sqlCon = null;
			SqlCommand sqlCmd = null;

			Log.getInstance().info("GenehmigungAntrag", "Housekeeping Pflegehimi digital Genehmigungen-Antraege loeschen - alles was aelter ist als " + ablaufZeitpunkt.ToString() + " loeschen ...");

			try
			{
				sqlCon = DBWork.getConnectionForCatalogPFLHIMI();
				sqlCmd = sqlCon.CreateCommand();

				sqlCon.Open();

				sqlCmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = '" + TABLE_HIMIGENEHMIGUNGANTRAG + "' AND type = 'U')";
				sqlCmd.CommandText += " DELETE FROM " + TABLE_HIMIGENEHMIGUNGANTRAG + "  WHERE CreateDate < @ablaufZeitpunkt";

				sqlCmd.Parameters.Add("@ablaufZeitpunkt", System.Data.SqlDbType.DateTime);
				sqlCmd.Parameters["@ablaufZeitpunkt"].Value = ablaufZeitpunkt;

				sqlCmd.Prepare();

				int rowchanged = sqlCmd.ExecuteNonQuery();

				Log.getInstance().info("GenehmigungAntrag", "Housekeeping Pflegehimi digital Genehmigungen-Antraege loeschen erfolgreich! Systemdatum: " + System.Convert.ToString(DateTime.Now) + " - Deleted Rows: " + rowchanged);
			}
			catch (Exception ex)
			{
				Log.getInstance().error(TABLE_HIMIGENEHMIGUNGANTRAG, "Exception bei Methode: DeleteGenehmigungAelterAlsXJahre():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (sqlCon != null)
				{
					sqlCon.Close();
					sqlCon.Dispose();
				}
			}
		}

		/// <summary>
		/// Counts the matching rows and returns true when the count is above zero. anzahl is
		/// definitely assigned afterwards, because the catch block always rethrows.
		/// </summary>
		public static bool PDFExistInDB(string versNr, int antragNr)
		{
			SqlConnection sqlCon = null;
			SqlCommand sqlCmd = null;
			SqlDataReader reader = null;

			int anzahl;

			try
			{
				sqlCon = DBWork.getConnectionForCatalogPFLHIMI();
				sqlCmd = sqlCon.CreateCommand();

				sqlCon.Open();

				// The transaction wraps only the single count query and is committed once the
				// count has been read.
				SqlTransaction saveTrans = sqlCon.BeginTransaction();
				sqlCmd.Transaction = saveTrans;

				sqlCmd.CommandText = "SELECT COUNT(*) AS Anzahl "
							+ "FROM " + TABLE_HIMIGENEHMIGUNGANTRAG + " "
							+ "WHERE versNr = @versNr AND antragNr = @antragNr";

				sqlCmd.Parameters.Add("@versNr", System.Data.SqlDbType.VarChar, 12);
				sqlCmd.Parameters.Add("@antragNr", System.Data.SqlDbType.Int);

				sqlCmd.Parameters["@versNr"].Value = versNr;
				sqlCmd.Parameters["@antragNr"].Value = antragNr;

				sqlCmd.Prepare();

				reader = sqlCmd.ExecuteReader();

				int resOrdi1 = reader.GetOrdinal("Anzahl");

				reader.Read();
				anzahl = reader.GetInt32(resOrdi1);
				reader.Close();

				saveTrans.Commit();
			}
			catch (Exception ex)
			{
				Log.getInstance().error(TABLE_HIMIGENEHMIGUNGANTRAG, "Exception bei Methode: PDFExistInDB():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader.Dispose();
				}

				if (sqlCon != null)
				{
					sqlCon.Close();
					sqlCon.Dispose();
				}
			}

			bool result = false;

			if (anzahl > 0)
			{
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Adds six untyped-value parameters named after the table columns, in the same order the
		/// INSERT uses. No values are set here, so the caller must assign them before executing the
		/// command.
		/// </summary>
		public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
		{
			sqlCmd.Parameters.Add(new SqlParameter("@AntragNr", SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@VersNr", SqlDbType.NVarChar, 12));
			sqlCmd.Parameters.Add(new SqlParameter("@ZipedPDFByteData", SqlDbType.VarBinary));
			sqlCmd.Parameters.Add(new SqlParameter("@DataSize", SqlDbType.Int));
			sqlCmd.Parameters.Add(new SqlParameter("@CreateDate", SqlDbType.DateTime));
			sqlCmd.Parameters.Add(new SqlParameter("@LastChangeDate", SqlDbType.DateTime));
		}
	}
}
