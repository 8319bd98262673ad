/*
 * Represents one e-prescription record keyed by eRezeptId and stores its scalar values in the
 * ERezeptData table of the EREZEPT catalog. Insert writes eRezeptId, apoIK, jjmm and pic, plus the
 * server time from getDate(). listOfMeldungen is carried in memory only; no SQL in this class
 * writes or reads it. Both Delete variants remove every row with the given id, and the static one
 * serves callers that hold just the id. Each database method opens its own connection from DBWork,
 * logs and rethrows any exception, and closes the connection in finally, so calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class ERezeptData
    {
        public string eRezeptId { get; set; }
        public int apoIK { get; set; }
        public int jjmm { get; set; }
        public int pic { get; set; }
        /// <summary>
        /// No SQL here touches this list; ToString reports only its count, or NULL when it is
        /// unset.
        /// </summary>
        public List<Meldung> listOfMeldungen { get; set; }

        public ERezeptData()
        {

        }

        public ERezeptData(string eRezeptId, int apoIK, int jjmm, int pic, List<Meldung> listOfMeldungen)
        {
            this.eRezeptId = eRezeptId;
            this.apoIK = apoIK;
            this.jjmm = jjmm;
            this.pic = pic;
            this.listOfMeldungen = listOfMeldungen;
        }

        public override string ToString()
        {
            return "ERezeptData [eRezeptId=" + this.eRezeptId + ", apoIK=" + this.apoIK + ", jjmm=" + this.jjmm + ", pic=" + this.pic
                    + ", listOfMeldungen=" + (this.listOfMeldungen != null ? this.listOfMeldungen.Count.ToString() : "NULL") + "]";
        }

        /// <summary>
        /// Static form for when only the id is known, so the log source is the class name as a
        /// string rather than an instance. An id with no matching row deletes zero rows and raises
        /// no error.
        /// </summary>
        internal static void Delete(string eRezeptId)
        {
            SqlConnection con = null;
            SqlCommand deleteCommand = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                deleteCommand = con.CreateCommand();
                con.Open();

                deleteCommand.CommandText = "DELETE FROM ERezeptData "
                                          + "WHERE ERezeptId = @eRezeptId";

                // Prepare needs an explicit size for variable-length parameters, which is why the
                // id is declared as varchar with a length of 22.
                deleteCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);

                deleteCommand.Parameters["@eRezeptId"].Value = eRezeptId;

                deleteCommand.Prepare();

                deleteCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("ERezeptData", "Exception bei Methode: Delete()", e);
                // The bare throw after logging keeps the original stack trace, so callers still
                // see the failure.
                throw;
            }
            finally
            {
                // con stays null if obtaining the connection threw, which is why it is checked
                // before closing.
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        public void Delete()
        {
            SqlConnection con = null;
            SqlCommand deleteCommand = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                deleteCommand = con.CreateCommand();
                con.Open();

                deleteCommand.CommandText = "DELETE FROM ERezeptData "
                                          + "WHERE ERezeptId = @eRezeptId";

                deleteCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);

                deleteCommand.Parameters["@eRezeptId"].Value = this.eRezeptId;

                deleteCommand.Prepare();

                deleteCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: Delete()", e);
                throw;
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
        /// Erstellt einen neuen Datensatz der Tabelle ERezeptData.
        /// </summary>
        public void Insert()
        {
            SqlConnection con = null;
            SqlCommand insertCommand = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                con.Open();
                insertCommand = con.CreateCommand();
                // Raises the timeout to 240 seconds from the 30-second default.
                insertCommand.CommandTimeout = 240;

                // The statement has no column list, so the values bind by position and must match
                // the table's column order: id, ApoIK, JJMM, PIC, then the server timestamp.
                insertCommand.CommandText = "INSERT INTO ERezeptData "
                                          + "VALUES (@ERezeptId, @ApoIK, @JJMM, @PIC, getDate())";

                insertCommand.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                insertCommand.Parameters.Add("@ApoIK", SqlDbType.Int);
                insertCommand.Parameters.Add("@JJMM", SqlDbType.Int);
                insertCommand.Parameters.Add("@PIC", SqlDbType.Int);            

                insertCommand.Parameters["@ERezeptId"].Value = this.eRezeptId;
                insertCommand.Parameters["@ApoIK"].Value = this.apoIK;
                insertCommand.Parameters["@JJMM"].Value = this.jjmm;
                insertCommand.Parameters["@PIC"].Value = this.pic;

                insertCommand.Prepare();

                insertCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..ERezeptData.", exception);
                throw;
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
    }
}
