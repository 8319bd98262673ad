/*
 * Represents a token queued for removal together with its apoIK, and mirrors rows of
 * stamm..TokenToRemove. The static reader loads every row into new objects, doSave inserts this
 * instance, and Delete removes rows by token. Each method opens and closes its own connection,
 * logs failures and rethrows them.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects.App
{
    public class TokenToRemove
    {
        private string token;
        private int apoIK;

        public string Token
        {
            get { return token; }
            set { token = value; }
        }

        public int ApoIK
        {
            get { return apoIK; }
            set { apoIK = value; }
        }

        public TokenToRemove(string token, int apoIK)
        {
            Token = token;
            ApoIK = apoIK;
        }

        /// <summary>
        /// An empty table gives an empty list, not null. Column positions are looked up once,
        /// before the loop.
        /// </summary>
        public static List<TokenToRemove> getListOfTokenToRemove()
        {
            List<TokenToRemove> ListOfTokenToRemove = new List<TokenToRemove>();

            SqlConnection conn = null;
            SqlCommand comm = null;
            SqlDataReader reader = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "SELECT * FROM stamm..TokenToRemove";
                comm.Prepare();
                reader = comm.ExecuteReader();

                int oToken = reader.GetOrdinal("Token");
                int oApoIK = reader.GetOrdinal("ApoIK");              

                while (reader.Read())
                {
                    // GetString and GetInt32 throw when Token or ApoIK holds a database NULL.
                    TokenToRemove tokenToRemove = new TokenToRemove(reader.GetString(oToken), reader.GetInt32(oApoIK));                   
                    ListOfTokenToRemove.Add(tokenToRemove);
                }
                return ListOfTokenToRemove;
            }
            catch (Exception e)
            {
                // The entry is logged under the label "AppTokenDevicePlain", so log searches for
                // this reader need that label; the exception is then rethrown with its original
                // stack trace.
                Log.getInstance().error("AppTokenDevicePlain", "Exception bei Methode: getListOfTokenToRemove():\n\n" + e.ToString());
                throw;
            }
            finally
            {
                // Closes the reader before the connection it reads from; the null checks cover a
                // failure before either object exists.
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

        public void doSave()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();

                SqlCommand comm = conn.CreateCommand();
                comm.CommandTimeout = 120;
                // The VALUES list is positional, so the table must hold token, apoIK and a date
                // column in this order. The date is the server's getDate(), not a client value.
                comm.CommandText = "INSERT INTO stamm..TokenToRemove VALUES (@Token, @ApoIK, getDate())";
                comm.Parameters.Add("@Token", System.Data.SqlDbType.Char, 36);
                comm.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
              
                comm.Parameters["@Token"].Value = Token;
                comm.Parameters["@ApoIK"].Value = ApoIK;             
                comm.Prepare();

                comm.ExecuteNonQuery();
                return;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..TokenToRemove", e);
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
        /// Matches on token only, so every row with this token is removed whatever its apoIK; no
        /// match is not an error.
        /// </summary>
        public void Delete()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;

            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM(); // Stamm
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "DELETE FROM stamm..TokenToRemove WHERE Token = @Token";
                comm.Parameters.Add("@Token", System.Data.SqlDbType.Char, 36);
                comm.Parameters["@Token"].Value = Token;
                comm.Prepare();
                comm.ExecuteNonQuery();
                return;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: Delete():\n\n" + e.ToString());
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
    }
}
