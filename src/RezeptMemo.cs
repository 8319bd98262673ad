/*
 * Stores text memos attached to a scanned TIFF image in the RezeptMemo table of the STAMM catalog,
 * and manages the category and status lookup tables that those memos refer to. An instance wraps a
 * TiffImage plus RTF content, a headline, a date and category and status numbers, and saveToDB
 * writes it keyed by the image's JJMM and Pic values. The static methods load every memo with its
 * joined names, delete a memo, and read, add, rename or remove categories. Each database method
 * opens its own connection from DBWork.getConnectionForCatalogSTAMM and closes or disposes it in
 * its finally block, so no connection or transaction is shared between calls. saveToDB and
 * GetAllRezeptMemos first call CreateTable, so that the catalog exists and the creation script has
 * run before they touch the table.
 */
using De.BradeFen.CommonLib.Forms;
using De.BradeFen.DBCoreLib;
using de.bradefen.commonlib.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Windows.Forms;

namespace De.BradeFen.CommonLib.Objects
{
	/// <summary>
	/// One memo row. Image-derived values (JJMM, Pic, ApoIK, ByteData) are read through the wrapped
	/// TiffImage, so those properties throw if the instance was built with a null image.
	/// </summary>
	public class RezeptMemo
	{
		/// <summary>
		/// Equals the value statusNr has before a constructor runs; every constructor overwrites
		/// it.
		/// </summary>
		public const int STATUS_NA = 0;

		private int statusNr = 0;
		private TiffImage tiffimage;
		/// <summary>
		/// Main RTF content; saveToDB writes its Length, so it must be non-null when saving.
		/// </summary>
		private byte[] rtfData;
		/// <summary>
		/// Correction hint RTF; only the eleven-argument constructor or the RTFKorrHinw setter
		/// fills it, otherwise it stays null.
		/// </summary>
		private byte[] rtfKorrHinwData;
		/// <summary>
		/// Set only through RTFDataString; no constructor sets it and saveToDB does not write it.
		/// </summary>
		private string rtfDataString;
		private string headline;
		private DateTime dateFrom;
		private int kategorieNr;

		public const string TABLENAME = "RezeptMemo";
		public const string CATALOGNAME = "STAMM";
        /// <summary>
        /// Row id from the table; delete() treats -1 as "no stored row" and does nothing.
        /// </summary>
        private int RezeptMemoId;
        private string kategorieName;
        private string statusName;
        private string apothekeName;

        public static string getCatalogName()
		{
			return CATALOGNAME;
		}

		public static string getTabellenName()
		{
			return TABLENAME;
		}

		/// <summary>
		/// Builds the three-part name "STAMM..RezeptMemo", leaving the schema part empty; it is
		/// used in log messages.
		/// </summary>
		public static string getCatalogTabellenName()
		{
			return CATALOGNAME + ".." + TABLENAME;
		}

        /// <summary>
        /// Leaves the correction hint and the three display names null; used when a memo is created
        /// before it is saved.
        /// </summary>
        public RezeptMemo(TiffImage tiffimage, byte[] rtfData, string headerLine, DateTime dateFrom, int kategorieNr, int statusNr, int id)
		{
			this.tiffimage = tiffimage;
			this.rtfData = rtfData;
			this.headline = headerLine;
			this.dateFrom = dateFrom;
			this.kategorieNr = kategorieNr;
			this.statusNr = statusNr;
            this.RezeptMemoId = id;
		}

		/// <summary>
		/// Used by GetAllRezeptMemos for rows whose InfoDataSize is not NULL; the names come from
		/// the joined Apotheken, category and status tables.
		/// </summary>
		public RezeptMemo(TiffImage tiffimage, byte[] rtfData, byte[] rtfKorrHinwData, string headerLine, DateTime dateFrom, int kategorieNr, int statusNr, string apothekeName, string kategorieName, string statusName, int id)
		{
			this.tiffimage = tiffimage;
			this.rtfData = rtfData;
			this.rtfKorrHinwData = rtfKorrHinwData;
			this.headline = headerLine;
			this.dateFrom = dateFrom;
			this.kategorieNr = kategorieNr;
			this.statusNr = statusNr;
			this.kategorieName = kategorieName;
			this.statusName = statusName;
			this.apothekeName = apothekeName;
            this.RezeptMemoId = id;
        }

        /// <summary>
        /// Used by GetAllRezeptMemos for rows without correction hint data; rtfKorrHinwData stays
        /// null.
        /// </summary>
        public RezeptMemo(TiffImage tiffimage, byte[] rtfData, string headerLine, DateTime dateFrom, int kategorieNr, int statusNr, string apothekeName, string kategorieName, string statusName, int id)
        {
            this.tiffimage = tiffimage;
            this.rtfData = rtfData;
            this.headline = headerLine;
            this.dateFrom = dateFrom;
            this.kategorieNr = kategorieNr;
            this.statusNr = statusNr;
            this.kategorieName = kategorieName;
            this.statusName = statusName;
            this.apothekeName = apothekeName;
            this.RezeptMemoId = id;
        }

        public int RezeptMemoID
        {
            get { return RezeptMemoId; }
        }

        public string ApothekeName => apothekeName;

        public string KategorieName
		{
			get { return kategorieName; }
			set { kategorieName = value; }
		}

		public string StatusName
		{
			get { return statusName; }
			set { statusName = value; }
		}

		/// <summary>
		/// Returns the image value unchanged; saveToDB stores it after checkValid has reduced it.
		/// </summary>
		public int JJMM 
		{ 
			get { return this.tiffimage.JJMM; }
		}
		public long Pic 
		{
			get { return this.tiffimage.Pic; }
		}
		public int ApoIK 
		{ 
			get { return this.tiffimage.ApoIK; }
		}
		public byte[] ByteData 
		{
			get 
			{
				return this.tiffimage.ByteData;
			}
		}

		public TiffImage tiffImage
		{
			get { return tiffimage; }
		}

		public byte[] RTFData
		{
			get { return this.rtfData; }
			set { this.rtfData = value; }
		}

		public int StatusNr
		{
			get { return statusNr; }
			set { statusNr = value; }
		}

		public byte[] RTFKorrHinw
		{
			get { return this.rtfKorrHinwData; }
			set { this.rtfKorrHinwData = value; }
		}

		/// <summary>
		/// Free string slot for callers; nothing in this class reads it.
		/// </summary>
		public string RTFDataString
		{
			get { return rtfDataString; }
			set { this.rtfDataString = value; }
		}

		public string Headline
		{
			get { return headline; }
			set { this.headline = value; }
		}

		public DateTime DateFrom
		{
			get { return dateFrom; }
		}

		public int KategorieNr
		{
			get { return this.kategorieNr; }
			set { kategorieNr = value; }
		}

		/// <summary>
		/// Returns the name for one category number, or null when no row matches; only the first
		/// matching row is read.
		/// </summary>
		public static String getKategorieName(int kategorieNr)
		{
			String rezeptMemoKategorieName = null;

			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;
			SqlDataReader sqlDataReader = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				// The transaction is only used for the read and is never committed; disposing the
				// connection ends it.
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				cmd.CommandText = "SELECT KategorieName FROM RezeptMemoKategorien where KategorieNr = @kategorieNr";
				cmd.Parameters.Add("@kategorieNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@kategorieNr"].Value = kategorieNr;

				sqlDataReader = cmd.ExecuteReader();
				int iKategNameIdx = sqlDataReader.GetOrdinal("KategorieName");

				if (sqlDataReader.Read())
				{
					rezeptMemoKategorieName = sqlDataReader.GetString(iKategNameIdx);
				}    

				return rezeptMemoKategorieName;
			}
			catch(Exception ex)
			{
				// Rethrows unchanged, so the finally block still closes the reader and the
				// connection.
				throw;
			}
			finally
			{
				if (sqlDataReader != null)
				{
					sqlDataReader.Close();
				}

				if (conSTAMM != null)
				{
					conSTAMM.Close();
					conSTAMM.Dispose();
				}
			}

		}

		/// <summary>
		/// Writes this memo as one row keyed by the image's JJMM and Pic, asking the user before it
		/// replaces an existing row. The delete and the insert run in one transaction, so a failure
		/// leaves the old row in place.
		/// </summary>
		public void saveToDB()
		{
			CreateTable();

			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;
			SqlDataReader sqlDataReader = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				// Counts existing rows for the same JJMM and Pic, using the same
				// checkValid-reduced JJMM as the insert so the match is against stored values.
				cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM " + TABLENAME + " WHERE JJMM = @jjmm AND Pic = @pic";
				cmd.Parameters.Add("@jjmm", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@pic", System.Data.SqlDbType.Int);
				cmd.Parameters["@jjmm"].Value = checkValid(this.tiffimage.JJMM);
				cmd.Parameters["@pic"].Value = this.tiffimage.Pic;
				cmd.Prepare();

				sqlDataReader = cmd.ExecuteReader();
				int iAnzahlIdx = sqlDataReader.GetOrdinal("Anzahl");

				// COUNT(*) always yields exactly one row, so Read is not checked.
				sqlDataReader.Read();
				int iAnzahl = sqlDataReader.GetInt32(iAnzahlIdx);
				// The reader must be closed before the same command and connection can run the
				// DELETE or INSERT.
				sqlDataReader.Close();
				if (iAnzahl > 0)
				{
					// Any answer but Yes returns without committing; the finally block disposes
					// the connection and the transaction with it, so nothing is changed.
					if (YesNoMessageBox.ShowBox(null, 
						"Zu dem Rezept existiert bereits ein Eintrag!\n\nWollen Sie diesen Eintrag überschreiben?",
						"Frage", true) != DialogResult.Yes)
					{ return; }

					// bestehenden Eintrag löschen
					cmd.CommandText = "DELETE FROM " + TABLENAME + " WHERE JJMM = @jjmm AND Pic = @pic";
					// The command is reused, so the previous parameters are cleared before
					// rebinding the same names.
					cmd.Parameters.Clear();
					cmd.Parameters.Add("@jjmm", System.Data.SqlDbType.Int);
					cmd.Parameters.Add("@pic", System.Data.SqlDbType.Int);
					cmd.Parameters["@jjmm"].Value = checkValid(this.tiffimage.JJMM);
					cmd.Parameters["@pic"].Value = this.tiffimage.Pic;
					cmd.Prepare();
					cmd.ExecuteNonQuery();
				}

				// The INSERT names no columns, so these thirteen values must follow the table's
				// column order exactly.
				cmd.CommandText = "INSERT INTO " + TABLENAME + " VALUES (@jjmm, @pic, @apoIK, @ByteData, @dataSize, @rtfData, @rtfDataSize, @headline, @dateFrom, @kategorieNr, @statusNr, @infoData, @infoDataSize)";
				cmd.Parameters.Clear();
				cmd.Parameters.Add("@jjmm", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@pic", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
				// The VarBinary and VarChar sizes are those of the columns, so empty data or an empty
				// headline can be prepared. The image data, rtfData and headline must not be null;
				// a memo without correction hint data stores NULL in InfoData and InfoDataSize.
				cmd.Parameters.Add("@ByteData", System.Data.SqlDbType.VarBinary, -1);
				cmd.Parameters.Add("@dataSize", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@rtfData", System.Data.SqlDbType.VarBinary, -1);
				cmd.Parameters.Add("@rtfDataSize", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@headline", System.Data.SqlDbType.VarChar, 200);
				cmd.Parameters.Add("@dateFrom", System.Data.SqlDbType.DateTime);
				cmd.Parameters.Add("@kategorieNr", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@statusNr", System.Data.SqlDbType.Int);
				cmd.Parameters.Add("@infoData", System.Data.SqlDbType.VarBinary, -1);
				cmd.Parameters.Add("@infoDataSize", System.Data.SqlDbType.Int);
				cmd.Parameters["@jjmm"].Value = checkValid(this.tiffimage.JJMM);
				cmd.Parameters["@pic"].Value = this.tiffimage.Pic;
				cmd.Parameters["@apoIK"].Value = this.tiffimage.ApoIK;
				cmd.Parameters["@ByteData"].Value = this.tiffimage.ByteData;
				cmd.Parameters["@dataSize"].Value = this.tiffimage.ByteData.Length;
				cmd.Parameters["@rtfData"].Value = this.rtfData;
				cmd.Parameters["@rtfDataSize"].Value = this.rtfData.Length;
				cmd.Parameters["@headline"].Value = this.headline;
				cmd.Parameters["@dateFrom"].Value = this.dateFrom;
				cmd.Parameters["@kategorieNr"].Value = this.kategorieNr;
				cmd.Parameters["@statusNr"].Value = this.statusNr;
				cmd.Parameters["@infoData"].Value = (object)this.rtfKorrHinwData ?? DBNull.Value;
				cmd.Parameters["@infoDataSize"].Value = this.rtfKorrHinwData == null ? (object)DBNull.Value : this.rtfKorrHinwData.Length;
				cmd.Prepare();

				cmd.ExecuteNonQuery();
				// Committing only here makes the optional DELETE and the INSERT take effect
				// together; an exception before this point leaves both undone.
				tran.Commit();
			}
			catch (Exception ex)
			{
				// Logs and rethrows, so callers still see the exception after the resources are
				// released in finally.
				Log.getInstance().error(this, "Exception bei Methode: saveInDB():\n\n" + ex.ToString());
				throw;
			}
			finally
			{
				if (sqlDataReader != null)
				{
					sqlDataReader.Close();
					sqlDataReader.Dispose();
				}

				if (conSTAMM != null)
				{
					conSTAMM.Close();
					conSTAMM.Dispose();
				}
			}
		}

		/// <summary>
		/// Values above 200000 are stored reduced by 200000, others as they are; for example 201512
		/// becomes 1512 and 1512 stays 1512.
		/// </summary>
		private object checkValid(Int32 jjmm)
		{
            int jjmminDB;
            if (jjmm > 200000)
            {
                jjmminDB = jjmm - 200000;
            }
			else
			{
                jjmminDB = jjmm;
            }

			return jjmminDB;
        }

        /// <summary>
        /// Skips rows never loaded from the table (id -1) and otherwise deletes by value through
        /// the static Delete.
        /// </summary>
        public void delete()
        {
            if (RezeptMemoId == -1)
            {
                return;
            }
            
            Delete(this);
        }
        
        /// <summary>
        /// Deletes every row matching the memo's ApoIK, JJMM, Headline and Pic; it does not use the
        /// id and runs without a transaction.
        /// </summary>
        public static void Delete(RezeptMemo rezeptMemo)
        {
            SqlConnection conSTAMM = null;
            SqlCommand cmd = null;

            try
            {
                conSTAMM = DBWork.getConnectionForCatalogSTAMM();
                cmd = conSTAMM.CreateCommand();
                conSTAMM.Open();

                // The IF EXISTS guard makes the statement a no-op when no user table named
                // RezeptMemo exists, instead of raising an error.
                cmd.CommandText = "IF EXISTS (SELECT name FROM sysobjects WHERE name = " + "'RezeptMemo'" + " AND type = 'U')";
                cmd.CommandText += "   DELETE FROM RezeptMemo WHERE  ApoIK = @apoIK AND JJMM = @jjmm AND Headline = @headline AND Pic = @pic";

                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@jjmm", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@headline", System.Data.SqlDbType.VarChar, 200);
                cmd.Parameters.Add("@pic", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = rezeptMemo.ApoIK;
                cmd.Parameters["@jjmm"].Value = rezeptMemo.JJMM;
                cmd.Parameters["@headline"].Value = rezeptMemo.Headline;
                cmd.Parameters["@pic"].Value = rezeptMemo.Pic;
                cmd.Prepare();

                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error("rezeptMemo", "Exception bei Methode: deleteFromDB():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (conSTAMM != null)
                {
                    conSTAMM.Close();
                    conSTAMM.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads every memo with its pharmacy, category and status names, one RezeptMemo per result
        /// row.
        /// </summary>
        public static List<RezeptMemo> GetAllRezeptMemos()
        {

            CreateTable();

            List<RezeptMemo> rezeptMemos = new List<RezeptMemo>();

            DataSet dset = new DataSet();
            SqlConnection conSTAMM = null;

            try
            {
                conSTAMM = DBWork.getConnectionForCatalogSTAMM();

                StringBuilder query = new StringBuilder();
                query.Append("SELECT distinct id, JJMM, Pic, r.ApoIK As apoik, ByteData, DataSize, RtfData, RtfDataSize, InfoData, InfoDataSize, DateFrom, Headline, KategorieName, k.KategorieNr AS KategorieNr, StatusName, s.StatusNr AS StatusNr, ");
                // Prefers the name from Apotheken and falls back to the name from
                // PrivatePublicOnlineKeys; if both are missing ApoName is NULL.
                query.Append(" CASE WHEN a.ApoName IS NOT NULL THEN a.ApoName ELSE x.ApoName END AS ApoName FROM ");
                query.Append(TABLENAME);
                query.Append(" r");
                query.Append(" ");
                query.Append("LEFT OUTER JOIN Apotheken a ON(r.ApoIK = a.ApoIK)");
                query.Append(" ");
                query.Append("LEFT OUTER JOIN (SELECT DISTINCT ApoIK, ApoName FROM PrivatePublicOnlineKeys) x ON(r.ApoIK = x.ApoIK)");
                query.Append(" ");
                // Inner joins drop memos whose KategorieNr or StatusNr has no row in the category
                // or status table.
                query.Append("INNER JOIN RezeptMemoKategorien k ON(r.KategorieNr = k.KategorieNr)");
                query.Append(" ");
                query.Append("INNER JOIN RezeptMemoStati s ON(r.StatusNr = s.StatusNr)");

                SqlDataAdapter adapter = new SqlDataAdapter(query.ToString(), conSTAMM);
                // The adapter opens and closes the connection itself, so no explicit Open is
                // needed.
                adapter.Fill(dset, TABLENAME);

                foreach (DataRow dRow in dset.Tables[TABLENAME].Rows)
                {
                    byte[] data = new byte[(int)dRow["DataSize"]];
                    data = (byte[])dRow["ByteData"];
                    byte[] rtfData = new byte[(int)dRow["RtfDataSize"]];
                    rtfData = (byte[])dRow["RtfData"];
                    // Unboxing casts must match the column types exactly: JJMM must come back as
                    // smallint and Pic, apoik and id as int, or an InvalidCastException is thrown.
                    short jjmm = (short)dRow["JJMM"];
                    int pic = (int)dRow["Pic"];
                    int apoIK = (int)dRow["apoik"];
                    int rId = (int)dRow["id"];

                    TiffImage tiff = new TiffImage(jjmm, pic, apoIK, data);

                    // A NULL InfoDataSize selects the constructor without correction hint data.
                    if (dRow["InfoDataSize"] != System.DBNull.Value)
                    {
                        byte[] infoData = new byte[(int)dRow["InfoDataSize"]];
                        infoData = (byte[])dRow["InfoData"];
                        // ToString on a NULL column gives an empty string, so a missing name
                        // becomes "" rather than null.
                        RezeptMemo _rezemo = new RezeptMemo(tiff, rtfData, infoData, dRow["Headline"].ToString(),
                            (DateTime)dRow["DateFrom"], (int)dRow["KategorieNr"], (int)dRow["StatusNr"], dRow["ApoName"].ToString(), dRow["KategorieName"].ToString(), dRow["StatusName"].ToString(), rId);

                        rezeptMemos.Add(_rezemo);

                    }
                    else
                    {
                        RezeptMemo _rezemo = new RezeptMemo(tiff, rtfData, dRow["Headline"].ToString(),
                            (DateTime)dRow["DateFrom"], (int)dRow["KategorieNr"], (int)dRow["StatusNr"], dRow["ApoName"].ToString(), dRow["KategorieName"].ToString(), dRow["StatusName"].ToString(), rId);
                        rezeptMemos.Add(_rezemo);
                    }
                }
            }
            catch (DbException)
            {
                throw;
            }
            finally
            {
                dset.Dispose();
                if (conSTAMM != null)
                {
                    conSTAMM.Close();
                    conSTAMM.Dispose();
                    conSTAMM = null;
                }
            }
            return rezeptMemos;
        }

        public static RezeptMemo getRezeptMemoForId(int id)
		{
			return null;
		}

		#region KateoryTable

		/// <summary>
		/// Erzeugt die Tabelle für die RezeptMemos
		/// </summary>
		private static void CreateTable()
		{
			// Creates the STAMM catalog when it is missing and then runs the RezeptMemo_Create
			// resource script; this happens on every call, before each save and each load.
			try
			{
				if (!DBWork.isDatabaseCatalogExisting(RezeptMemo.CATALOGNAME))
				{
					DBWork.CreateDatabase(RezeptMemo.CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(RezeptMemo.CATALOGNAME));
				}
				Log.getInstance().info(RezeptMemo.TABLENAME, $"Erzeuge neue Tabelle {RezeptMemo.getCatalogTabellenName()} ...");
				DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.RezeptMemo_Create, RezeptMemo.CATALOGNAME);
				Log.getInstance().info(RezeptMemo.TABLENAME, RezeptMemo.getCatalogTabellenName() + " erfolgreich erzeugt!");

			}
			catch (Exception exc)
			{
				// The error is logged and rethrown, so the caller's save or load does not
				// continue.
				Log.getInstance().error(RezeptMemo.TABLENAME, $"Exception beim Erzeugen der neue Tabelle: '{RezeptMemo.getCatalogTabellenName()}'\n\n", exc);
				throw;
			}
		}

		/// <summary>
		/// Checks case-insensitively whether a category name exists by lowering both sides. Any
		/// exception, including a null name or a failed connection, yields false instead of
		/// propagating.
		/// </summary>
		public static bool IsKategorieExisting(String kategorieName)
		{
			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();

				cmd.CommandText = "SELECT count(*) AS Anzahl FROM RezeptMemoKategorien WHERE Lower(KategorieName) = @kategorieName";

				cmd.Parameters.Add("@kategorieName", System.Data.SqlDbType.VarChar, 80);
				cmd.Parameters["@kategorieName"].Value = kategorieName.ToLower();

				cmd.Prepare();

				return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if (conSTAMM != null)
				{
					conSTAMM.Close();
					conSTAMM.Dispose();
				}
			}
		}

		/// <summary>
		/// Same steps as the parameterless CreateTable; CatalogName selects the catalog, while
		/// TableName only appears in the log messages and the script run is always
		/// RezeptMemo_Create.
		/// </summary>
		private static void CreateTable(String TableName, String CatalogName)
		{
			try
			{
				if (!DBWork.isDatabaseCatalogExisting(CatalogName))
				{
					DBWork.CreateDatabase(CatalogName, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CatalogName));
				}
				Log.getInstance().info(TABLENAME, $"Erzeuge neue Tabelle {TableName} ...");
				DBWork.executeSQLScript(Resources.RezeptMemo_Create, CatalogName);
				Log.getInstance().info(TABLENAME, $"{TableName} erfolgreich erzeugt!");

			}
			catch (Exception exc)
			{
				Log.getInstance().error(TABLENAME, $"Exception beim Erzeugen der neue Tabelle: '{TableName}'\n\n", exc);
				throw;
			} // try - catch
		} // CreateTable

		/// <summary>
		/// Speichert einen Kategorie in der Datenbank.
		/// </summary>
		public static bool saveCategoryToDB(String category)
		{
			// Ensures the catalog exists and the creation script has run before the category table
			// is read.
			CreateTable("RezeptMemoKategorien", CATALOGNAME);

			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				// The comparison here is exact, unlike IsKategorieExisting, so a name differing
				// only in case counts as new and is inserted.
				cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM RezeptMemoKategorien WHERE KategorieName = @catName";
				cmd.Parameters.Add("@catName", System.Data.SqlDbType.VarChar, category.Length);
				cmd.Parameters["@catName"].Value = category;
				cmd.Prepare();

				SqlDataReader reader = cmd.ExecuteReader();
				int iAnzahlIdx = reader.GetOrdinal("Anzahl");

				reader.Read();
				int iAnzahl = reader.GetInt32(iAnzahlIdx);
				reader.Close();

				// Inserts only when no row matches; the transaction is committed only in this
				// branch, and for an existing name it ends uncommitted with no change.
				if (iAnzahl <= 0)
				{
					cmd.CommandText = "INSERT INTO RezeptMemoKategorien VALUES (@catName)";
					cmd.Parameters.Clear();
					cmd.Parameters.Add("@catName", System.Data.SqlDbType.VarChar, category.Length);
					cmd.Parameters["@catName"].Value = category;
					cmd.Prepare();
					cmd.ExecuteNonQuery();
					tran.Commit();
				}
			}
			catch (Exception exc)
			{
				Log.getInstance().error(TABLENAME, $"Exception beim Erzeugen der neue Tabelle: '{"RezeptMemoKategorien"}'\n\n", exc);
				throw;
			}
			finally
			{
				if (conSTAMM != null)
				{
					conSTAMM.Close();
					conSTAMM.Dispose();
				}
			}

			// True whenever no exception occurred, whether or not a row was inserted.
			return true;
		}

		/// <summary>
		/// Löscht eine Kategorie aus der Datenbank und verschiebt alle Memos dieser Kategorie in die Kategorie Allgemeines
		/// </summary>
		public static bool removeCategoryFromDB(int kategorieNr)
		{
			// Works in steps, each on its own connection: find the number of "Allgemeines", move
			// each memo of the removed category to it, then delete the category. Example: removing
			// 5 while "Allgemeines" is 1 and memos 10 and 11 are in category 5 updates both memos
			// to 1, deletes category 5 and returns true.
			bool removed = false;
			int iKatNrAllgemeines = -1;
			string strKategorieAllgemeines = "Allgemeines";

			DataSet rezeptMemoKategorienSet = new DataSet();
			SqlConnection conSTAMM = null;
			SqlDataReader reader = null;

			bool commited = false;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				SqlCommand cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				cmd.CommandText = "SELECT KategorieNr FROM RezeptMemoKategorien WHERE KategorieName = @katName";
				cmd.Parameters.Add("@katName", System.Data.SqlDbType.VarChar, strKategorieAllgemeines.Length);
				cmd.Parameters["@katName"].Value = strKategorieAllgemeines;

				cmd.Prepare();
				reader = cmd.ExecuteReader();
				int Idx = reader.GetOrdinal("KategorieNr");

				// With no "Allgemeines" row the transaction stays open and uncommitted, commited
				// stays false and the method returns false without changing anything.
				if (reader.HasRows)
				{
					reader.Read();

					iKatNrAllgemeines = reader.GetInt32(Idx);

					reader.Close();
					commited = true;
					// Committing ends the local transaction, so the adapter's command, which has
					// no Transaction set, can then run on this connection.
					tran.Commit();
				}

				if (commited)
				{
					// Requires a positive number for "Allgemeines" and refuses to remove
					// "Allgemeines" itself; the latter returns false.
					if (iKatNrAllgemeines > 0)
						if (kategorieNr != iKatNrAllgemeines)
						{
							// The category number is an int appended as text, so the query needs
							// no parameter.
							StringBuilder query = new StringBuilder("SELECT Id FROM " + RezeptMemo.TABLENAME + " WHERE KategorieNr = ");
							query.Append(kategorieNr);

							SqlDataAdapter adapter = new SqlDataAdapter(query.ToString(), conSTAMM);
							adapter.Fill(rezeptMemoKategorienSet, TABLENAME);

							if (rezeptMemoKategorienSet.Tables[TABLENAME].Rows.Count > 0)
							{
								foreach (DataRow row in rezeptMemoKategorienSet.Tables[TABLENAME].Rows)
								{
									int EntryId = (int)row["Id"];

									// Each memo is moved in its own connection and transaction, so
									// a failure part-way leaves the earlier memos already moved.
									updateTableForKat(TABLENAME, EntryId, iKatNrAllgemeines);
								}
								// The category row is deleted only after all of its memos have
								// been moved.
								DeleteRezeptMemoKategorie(kategorieNr);
							}
							else
							{
								DeleteRezeptMemoKategorie(kategorieNr);
							}

							removed = true;
						}
						else
						{
							removed = false;
						}
				}
			}
			catch (Exception exc)
			{
				Log.getInstance().error(RezeptMemo.TABLENAME, "Exception bei Methode: removeCategoryFromDB():\n\n" + exc.ToString());
				throw;
			}
			finally
			{


				if (rezeptMemoKategorienSet != null) rezeptMemoKategorienSet.Dispose();
				// Disposing the connection also releases the reader, which the HasRows branch may
				// have left open.
				if (conSTAMM != null) conSTAMM.Dispose();
				if (reader != null) reader.Dispose();
			}

			return removed;
		}

		/// <summary>
		/// Deletes one category row by number in its own transaction; memos are not touched here.
		/// </summary>
		private static void DeleteRezeptMemoKategorie(int KatNr)
		{
			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				cmd.CommandText = "DELETE FROM RezeptMemoKategorien WHERE KategorieNr = @catNr";
				cmd.Parameters.Add("@catNr", System.Data.SqlDbType.Int);
				cmd.Parameters["@catNr"].Value = KatNr;

				cmd.Prepare();
				cmd.ExecuteNonQuery();

				tran.Commit();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(RezeptMemo.TABLENAME, "Exception bei Methode: DeleteRezeptMemoKategorie():\n\n" + exc.ToString());
				throw;
			}
			finally
			{
				if (conSTAMM != null) conSTAMM.Dispose();
			}
		}

		/// <summary>
		/// Looks up the number of "Allgemeines" by name and sets one row of tableName to it. When
		/// no such category row exists, nothing is updated and no error is raised.
		/// </summary>
		private static void updateTableForKat(String tableName, int EntryId, int DefaultKategorieNr)
		{
			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;

			SqlDataReader reader = null;

			int iKatNrAllgemeines;

			{
				string strKategorieAllgemeines = "Allgemeines";

				try
				{
					conSTAMM = DBWork.getConnectionForCatalogSTAMM();
					cmd = conSTAMM.CreateCommand();
					conSTAMM.Open();
					SqlTransaction tran = conSTAMM.BeginTransaction();
					cmd.Transaction = tran;

					cmd.CommandText = "SELECT KategorieNr FROM RezeptMemoKategorien WHERE KategorieName = @katName";
					cmd.Parameters.Add("@katName", System.Data.SqlDbType.VarChar, strKategorieAllgemeines.Length);
					cmd.Parameters["@katName"].Value = strKategorieAllgemeines;

					cmd.Prepare();
					reader = cmd.ExecuteReader();
					int KatNrIdx = reader.GetOrdinal("KategorieNr");

					if (reader.HasRows)
					{
						reader.Read();

						iKatNrAllgemeines = reader.GetInt32(KatNrIdx);

						reader.Close();

						// tableName is concatenated into the SQL, so it must be a table name from
						// code; the only caller passes TABLENAME.
						cmd.CommandText = "UPDATE " + tableName + " " + " SET KategorieNr = @katId WHERE Id = @entryId";
						cmd.Parameters.Clear();
						cmd.Parameters.Add("@entryId", System.Data.SqlDbType.Int);
						cmd.Parameters.Add("@katId", System.Data.SqlDbType.Int);
						cmd.Parameters["@entryId"].Value = EntryId;
						cmd.Parameters["@katId"].Value = iKatNrAllgemeines;

						cmd.Prepare();
						cmd.ExecuteNonQuery();

						tran.Commit();
					}
				}
				catch (Exception exc)
				{
					Log.getInstance().error(RezeptMemo.TABLENAME, "Exception bei Methode: updateTableForKat():\n\n" + exc.ToString());
					throw;
				}
				finally
				{
					if (reader != null) reader.Dispose();
					if (conSTAMM != null) conSTAMM.Dispose();
				}
			}
		}


		/// <summary>
		/// Renames a category when a row with exactly oldCategory exists and returns whether it
		/// did; the existence check and the rename use separate connections and transactions.
		/// </summary>
		public static bool renameCategory(String oldCategory, String newCategory)
		{
			bool rename = false;

			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;
			SqlDataReader reader = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				// The count transaction is only read through and is never committed.
				cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM RezeptMemoKategorien WHERE KategorieName = @catName";
				cmd.Parameters.Add("@catName", System.Data.SqlDbType.VarChar, oldCategory.Length);
				cmd.Parameters["@catName"].Value = oldCategory;
				cmd.Prepare();

				reader = cmd.ExecuteReader();
				int Idx = reader.GetOrdinal("Anzahl");

				reader.Read();
				int Anzahl = reader.GetInt32(Idx);
				reader.Close();

				if (Anzahl > 0)
				{
					// Runs on its own connection, so the outer transaction does not cover the
					// rename.
					updateKategorieTable(oldCategory, newCategory);

					rename = true;
				}
				else
				{
					rename = false;
				}
			}
			catch (Exception exc)
			{
				rename = false;
				Log.getInstance().error(RezeptMemo.TABLENAME, "Exception bei Methode: renameCategory():\n\n" + exc.ToString());
				throw;
			}
			finally
			{
				if (reader != null) reader.Dispose();
				if (conSTAMM != null) conSTAMM.Dispose();
			}

			return rename;
		}

		/// <summary>
		/// Renames every category row whose name equals oldCategory exactly, committing in its own
		/// transaction.
		/// </summary>
		private static void updateKategorieTable(String oldCategory, String newCategory)
		{
			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				cmd.CommandText = "UPDATE RezeptMemoKategorien " + " SET KategorieName = @newCatName WHERE KategorieName = @catName";
				cmd.Parameters.Add("@catName", System.Data.SqlDbType.VarChar, oldCategory.Length);
				cmd.Parameters.Add("@newCatName", System.Data.SqlDbType.VarChar, newCategory.Length);
				cmd.Parameters["@catName"].Value = oldCategory;
				cmd.Parameters["@newCatName"].Value = newCategory;

				cmd.Prepare();
				cmd.ExecuteNonQuery();

				tran.Commit();
			}
			catch (Exception exc)
			{
				Log.getInstance().error(RezeptMemo.TABLENAME, "Exception bei Methode: updateKategorieTable():\n\n" + exc.ToString());
				throw;
			}
			finally
			{
				if (conSTAMM != null) conSTAMM.Dispose();
			}
		}

		/// <summary>
		/// Returns every category as name to number, ordered by name with the default string
		/// comparer; an empty table gives an empty dictionary.
		/// </summary>
		public static SortedDictionary<string, int> getKategorien()
		{
			SortedDictionary<string, int> _rezeptMemoKategorien = new SortedDictionary<string, int>();

			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;
			SqlDataReader sqlDataReader = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				cmd.CommandText = "SELECT * FROM RezeptMemoKategorien";

				sqlDataReader = cmd.ExecuteReader();
				int iKategNrIdx = sqlDataReader.GetOrdinal("KategorieNr");
				int iKategNameIdx = sqlDataReader.GetOrdinal("KategorieName");

				if (sqlDataReader.HasRows)
				{
					while (sqlDataReader.Read())
					{
						int RezeptMemoKategorieNr = sqlDataReader.GetInt32(iKategNrIdx);
						String RezeptMemoKategorieName = sqlDataReader.GetString(iKategNameIdx);

						// Add throws on a duplicate name, so two categories with the same name
						// make the whole call fail.
						_rezeptMemoKategorien.Add(RezeptMemoKategorieName, RezeptMemoKategorieNr);
					}
				}
				return _rezeptMemoKategorien;

			}
			finally
			{
				if (sqlDataReader != null)
				{
					sqlDataReader.Close();
				}

				if (conSTAMM != null)
				{
					conSTAMM.Close();
					conSTAMM.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns every status as name to number, built the same way as getKategorien; exceptions
		/// propagate after the finally block closes the reader and connection.
		/// </summary>
		public static SortedDictionary<string, int> getStati()
		{
			SortedDictionary<string, int> _rezeptMemoStati = new SortedDictionary<string, int>();

			SqlConnection conSTAMM = null;
			SqlCommand cmd = null;
			SqlDataReader sqlDataReader = null;

			try
			{
				conSTAMM = DBWork.getConnectionForCatalogSTAMM();
				cmd = conSTAMM.CreateCommand();
				conSTAMM.Open();
				SqlTransaction tran = conSTAMM.BeginTransaction();
				cmd.Transaction = tran;

				cmd.CommandText = "SELECT * FROM RezeptMemoStati";

				sqlDataReader = cmd.ExecuteReader();
				int iStatusNrIdx = sqlDataReader.GetOrdinal("StatusNr");
				int iStatusNameIdx = sqlDataReader.GetOrdinal("StatusName");

				if (sqlDataReader.HasRows)
				{
					while (sqlDataReader.Read())
					{
						int iStatusNr = sqlDataReader.GetInt32(iStatusNrIdx);
						String strStatusName = sqlDataReader.GetString(iStatusNameIdx);

						// Add throws on a duplicate status name, so two statuses with the same
						// name make the whole call fail.
						_rezeptMemoStati.Add(strStatusName, iStatusNr);
					}
				}
				return _rezeptMemoStati;

			}
			finally
			{
				if (sqlDataReader != null)
				{
					sqlDataReader.Close();
				}

				if (conSTAMM != null)
				{
					conSTAMM.Close();
					conSTAMM.Dispose();
				}
			}
		}

		#endregion KateoryTable
	}
}
