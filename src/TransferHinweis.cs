/*
 * Checks and records months in the TransferHinweise table of the stamm catalog. isExistingJJJJMM
 * counts the rows for a month. insert adds the instance's month without checking first, so callers
 * that need to avoid duplicates ask isExistingJJJJMM beforehand. Both open their own STAMM
 * connection, log failures and rethrow them, and close the connection in every case.
 */
using System;
using De.BradeFen.DBCoreLib;
using System.Data.SqlClient;
using System.Data;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse wird verwendet, um in der Tabelle TransferHinweise in der Datenbank zu prüfen,
    /// ob für einen Abrechnungsmonat (JJJJMM) bereits ein Eintrag vorhanden ist.
    /// </summary>
    public class TransferHinweis
    {
        /// <summary>
        /// Six-digit month, for example 202403, stored exactly as passed and never validated.
        /// </summary>
        private Int32 jjjjmm;

        #region Konstruktor
        public TransferHinweis(Int32 jjjjmm)
        {
            this.jjjjmm = jjjjmm;
        }
        #endregion

        #region Datenzugriff
        public Int32 getJJJJMM()
        {
            return this.jjjjmm;
        }
        #endregion

        #region statische Methoden
        public static Boolean isExistingJJJJMM(Int32 jjjjmm)
        {
            SqlConnection conn = null;
            SqlCommand cmdSelect = null;
            SqlDataReader reader = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                cmdSelect = conn.CreateCommand();
                conn.Open();
                // Counts instead of fetching rows, so duplicate entries for a month still give
                // true.
                cmdSelect.CommandText = "SELECT count(*) AS Anzahl FROM stamm..TransferHinweise WHERE JJJJMM = @jjjjmm";
                cmdSelect.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmdSelect.Parameters["@jjjjmm"].Value = jjjjmm;
                cmdSelect.Prepare();
                // The result is true when at least one row exists for the month.
                return Convert.ToInt32(cmdSelect.ExecuteScalar()) > 0;
            }
            catch (Exception exc)
            {
                Log.getInstance().error("TransferHinweis", "Exception bei Methode: isExistingJJJJMM():\n\n" + exc.ToString());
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
        #endregion
        #region öffentliche Methoden
        public void insert()
        {
            Log.getInstance().info(this, "stamm..TransferHinweise - Insert Into DB ...");

            SqlConnection conn = null;
            SqlCommand cmdInsert = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                cmdInsert = conn.CreateCommand();
                // Allows up to 240 seconds, which is longer than the default command timeout.
                cmdInsert.CommandTimeout = 240;
                // Has no column list, so it works only while the table has exactly one column.
                cmdInsert.CommandText = "INSERT INTO stamm..TransferHinweise VALUES (@jjjjmm)";
                cmdInsert.Parameters.Add("@jjjjmm", SqlDbType.Int);
                cmdInsert.Parameters["@jjjjmm"].Value = jjjjmm;
                cmdInsert.Prepare();
                cmdInsert.ExecuteNonQuery();

                Log.getInstance().info(this, "Hinzufügen erfolgreich!");
            }
            catch (Exception exc)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..TransferHinweise.", exc);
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
