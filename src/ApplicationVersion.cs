using System;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Forms;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
	public static class ApplicationVersion
	{
		public const int DEFAULT_VERSION_NR = 0;
		/// <summary>
		/// Adds a row with the server's current time only if this computer and version pair is not
		/// already present, so repeated starts with the same version add no row. Both values are
		/// sent as VarChar(32). Failures are only logged.
		/// </summary>
		public static void SetApplicationVersionIntoDB(string rechnerName, string versionNr)
		{
			SqlConnection conn = null;
			SqlCommand command = null;
			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();

				command.CommandText = "IF NOT EXISTS (SELECT * FROM ApplicationVersion WHERE RechnerName = @rechnerName AND VersionNr = @versionNr)";
				command.CommandText += "   INSERT INTO ApplicationVersion VALUES (@rechnerName, @versionNr, getDate())";

				command.Parameters.Add("@rechnerName", SqlDbType.VarChar, 32);
				command.Parameters.Add("@versionNr", SqlDbType.VarChar, 32);

				command.Parameters["@rechnerName"].Value = rechnerName;
				command.Parameters["@versionNr"].Value = versionNr;

				command.Prepare();
				command.ExecuteNonQuery();
			}
			catch (Exception exc)
			{
				Log.getInstance().error("ApplicationVersion", "Exception beim Setzen der Applications Version:", exc);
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

		public static int GetMaxVersionNr()
		{
			SqlConnection conn = null;
			SqlCommand command = null;
			SqlDataReader reader = null;
			int maxVersionNr = 0;

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();

				// NULL versions count as 0, and the NULL maximum of an empty table is replaced by
				// 1000. A version that is not numeric after its dots are removed makes the
				// conversion fail, which ends in the catch and returns 0.
				command.CommandText = "SELECT IsNUll(Max(Convert(INT, REPLACE(IsNull(VersionNr, 0), '.', ''))), 1000) As MaxVersionNr FROM ApplicationVersion";
				command.Prepare();
				reader = command.ExecuteReader();

				int maxVersionNrOrdinal = reader.GetOrdinal("MaxVersionNr");

				if (reader.Read())
				{
					maxVersionNr = reader.GetInt32(maxVersionNrOrdinal);
				}
				return maxVersionNr;
			}
			catch (Exception exc)
			{
				Log.getInstance().error("", "Exception beim Ermitteln der MaxVersionNr:", exc);
				return 0;
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
				if (conn != null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}

		public static string GetMaxVersionNrWithDots()
		{
			SqlConnection conn = null;
			SqlCommand command = null;
			SqlDataReader reader = null;
			string maxVersionNr = "0000";

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();

				// Groups by version string, sorts by the numeric value in descending order and
				// returns the dotted string of the first row; an empty table leaves the default
				// "0000".
				command.CommandText = "SELECT TOP 1 IsNull(Convert(INT, REPLACE(IsNull(VersionNr, 0), '.', '')), 1000) As MaxVersionNr, VersionNr FROM ApplicationVersion GROUP BY VersionNr Order by MaxVersionNr DESC";
				command.Prepare();
				reader = command.ExecuteReader();

				int MaxVersionNrOrdinal = reader.GetOrdinal("MaxVersionNr");
				int versionNrOrdinal = reader.GetOrdinal("VersionNr");

				if (reader.Read())
				{
					maxVersionNr = reader.GetString(versionNrOrdinal);
				}
				return maxVersionNr;
			}
			catch (Exception exc)
			{
				Log.getInstance().error("", "Exception beim Ermitteln der MaxVersionNr:", exc);
				return "0.0.0.0";
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
				if (conn != null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}

		public static string GetRechnerNamenForMaxVersionNr()
		{
			SqlConnection conn = null;
			SqlCommand command = null;
			SqlDataReader reader = null;
			StringBuilder rechnerNamen = new StringBuilder();

			try
			{
				conn = DBWork.getConnectionForCatalogSTAMM();
				command = conn.CreateCommand();
				conn.Open();

				// Selects every computer whose version equals the highest numeric value; the names
				// are joined with ", " (e.g. "A, B"), and an empty table yields "".
				command.CommandText = "SELECT RechnerName FROM ApplicationVersion WHERE Convert(INT, REPLACE(IsNull(VersionNr, 0), '.', '')) = (SELECT Max(Convert(INT, REPLACE(IsNull(VersionNr, 0), '.', ''))) FROM ApplicationVersion)";
				command.Prepare();
				reader = command.ExecuteReader();

				int rechnerNameOrdinal = reader.GetOrdinal("RechnerName");
				while (reader.Read())
				{
					if (rechnerNamen.Length == 0)
					{
						rechnerNamen.Append(reader.GetString(rechnerNameOrdinal));
					}
					else
					{
						rechnerNamen.Append(", " + reader.GetString(rechnerNameOrdinal));
					}
				}
				return rechnerNamen.ToString();
			}
			catch (Exception exc)
			{
				Log.getInstance().error("", "Exception beim Ermitteln der RechnerNamen mit der Max VersionNr:", exc);
				// Shows a message box before returning the fallback text, so this path needs a UI
				// context.
				CancelMessageBox.ShowBox(null, "Fehler beim Ermitteln des Rechnernamens.", true);
				return "unbek. Rechnername";
			}
			finally
			{
				if (reader != null)
				{
					reader.Dispose();
				}
				if (conn != null)
				{
					conn.Close();
					conn.Dispose();
				}
			}
		}
	}
}
