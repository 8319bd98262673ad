/*
 * Uses the table stamm..CheckUrlSecurity as a log of check timestamps. IsCheckNecessary asks
 * whether any row lies within the last day, InsertDateOfToday records the current server time, and
 * DeleteOldData removes rows older than a day. Each method opens its own connection from
 * DBWork.getConnectionForCatalogSTAMM and closes and disposes it in finally, so the table is the
 * only state shared between calls. IsCheckNecessary turns errors into true, while the other two
 * methods log and rethrow them.
 */
using System;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Verwaltet das Datum der letzten URL-Sicherheitsprüfung, damit diese höchstens einmal täglich erfolgt
    /// </summary>
    public static class CheckUrlSecurity
    {
        public static bool IsCheckNecessary()
        {
            SqlConnection connection = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                connection.Open();

                SqlCommand command = connection.CreateCommand();
                // getDate()-1 is the server's current time minus one day, so the window is rolling
                // rather than calendar-based. A row written 23 hours ago counts, and one written
                // 25 hours ago does not.
                command.CommandText = "SELECT count(*) AS Anzahl FROM stamm..CheckUrlSecurity WHERE LastCheckDate > getDate()-1";

                // Zero matching rows means no check was recorded in the last 24 hours, so a check
                // is needed.
                return Convert.ToInt32(command.ExecuteScalar()) == 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error(nameof(CheckUrlSecurity), "Exception bei Methode: IsCheckNecessary():\n\n" + e.ToString());
                return true; //Im Zweifel check machen (auch wenn es eigentlich nicht notwendig ist).
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        public static void InsertDateOfToday()
        {
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();

                connection.Open();

                // The value comes from the database server clock, not the client, so it compares
                // consistently with the getDate() used in the other two queries.
                command.CommandText = "INSERT INTO stamm..CheckUrlSecurity VALUES (getDate())";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(nameof(CheckUrlSecurity), "Exception bei Methode: InsertDateOfToday():\n\n" + e.ToString());
                // Unlike IsCheckNecessary, this method logs the failure and rethrows it, so the
                // caller learns that no timestamp was stored.
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        public static void DeleteOldData()
        {
            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                connection = DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();

                connection.Open();

                // Uses the same rolling one-day boundary as the count query. The deleted rows
                // could never match that query, so cleanup does not change the answer of
                // IsCheckNecessary.
                command.CommandText = "DELETE FROM stamm..CheckUrlSecurity WHERE LastCheckDate < getDate()-1";
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(nameof(CheckUrlSecurity), "Exception bei Methode: DeleteOldData():\n\n" + e.ToString());
                // Cleanup failures are logged and then passed on to the caller, as with the
                // insert.
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

    }
}
