/*
 * Keeps per-user filter rows in the RubrikenFilter table of the MISC catalog, each pairing a user
 * number with a message type string. An instance is only a value pair with value equality, and all
 * database work sits in static methods. Each static method opens its own connection from DBWork,
 * runs one parameterised command and closes the connection in finally. None of them takes a user
 * number from the caller: each binds Konfiguration.getBenutzer().BenutzerNr, so every read and
 * write touches only the rows of the user configured at call time.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using De.BradeFen.CommonLib;
using De.BradeFen.DBCoreLib;

namespace CommonLib.Objects.Online.Mitteilungssystem
{
    public class RubrikenFilter
    {
        int benutzerNr;
        string messageTyp;

        /// <summary>
        /// Joined with DatabaseCatalog into MISC..RubrikenFilter, where the empty middle part
        /// leaves SQL Server to use the default schema; it also serves as the log source name in
        /// the error calls.
        /// </summary>
        public static string TableName
        {
            get { return "RubrikenFilter"; }
        }
        public static string DatabaseCatalog
        {
            get { return "MISC"; }
        }

        /// <summary>
        /// Goes through the property setters, which only store the values; any number and any
        /// string, null included, is accepted.
        /// </summary>
        public RubrikenFilter(int benutzerNr, string messageTyp)
        {
            this.BenutzerNr = benutzerNr;
            this.MessageTyp = messageTyp;
        }
        public int BenutzerNr
        {
            get { return this.benutzerNr; }
            set { this.benutzerNr = value; }
        }
        public string MessageTyp
        {
            get { return this.messageTyp; }
            set { this.messageTyp = value; }
        }
        /// <summary>
        /// Null or a non-RubrikenFilter gives false; otherwise both fields must match, and string
        /// == compares by value, so two null message types count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var filter = obj as RubrikenFilter;
            return filter != null &&
                   BenutzerNr == filter.BenutzerNr &&
                   MessageTyp == filter.MessageTyp;
        }

        /// <summary>
        /// Mixes the same two fields Equals compares, so equal filters hash alike; the default
        /// string comparer gives a null MessageTyp the hash 0, and the multiplications wrap on
        /// overflow in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 293139513;
            hashCode = hashCode * -1521134295 + BenutzerNr.GetHashCode();
            return hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MessageTyp);
        }



        /// <summary>
        /// Adds a row for the current user with the given message type and the server's current
        /// date; the INSERT names no columns, so it depends on the table's column order being user
        /// number, message type, date.
        /// </summary>
        public static void Insert(string messageTyp)
        {
            SqlConnection connMISC = null;
            try
            {
                connMISC = DBWork.getConnectionForCatalogMISC();
                connMISC.Open();

                SqlCommand command = connMISC.CreateCommand();
                command.CommandTimeout = 120;
                command.CommandText = "INSERT INTO " + DatabaseCatalog + ".." + TableName + " VALUES (@BenutzerNr, @MessageTyp, getDate())";
                command.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.Int);
                // SqlCommand.Prepare requires a size on variable-length parameters, which is why
                // both VarChar parameters in this class declare 64.
                command.Parameters.Add("@MessageTyp", System.Data.SqlDbType.VarChar, 64);

                command.Parameters["@BenutzerNr"].Value = Konfiguration.getBenutzer().BenutzerNr;
                command.Parameters["@MessageTyp"].Value = messageTyp;

                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // An exception whose text contains "doppelter" is dropped and the method returns
                // quietly, so inserting an existing filter is a no-op; the match rests on that
                // word appearing in the server's message text.
                if (ex.ToString().IndexOf("doppelter") >= 0)
                {
                    return;
                }
                else
                {
                    Log.getInstance().error(TableName, "Fehler beim INSERT " + DatabaseCatalog + ".." + TableName + ".", ex);
                    // The bare throw rethrows with the original stack trace after logging.
                    throw;
                }
            }
            finally
            {
                // Runs after the early return in catch as well, so the connection is closed on
                // every path.
                if (connMISC != null)
                {
                    connMISC.Close();
                    connMISC.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the current user's row for this message type and returns true only when at least
        /// one row was deleted, false when none matched.
        /// </summary>
        public static bool Delete(string messageTyp)
        {
            SqlConnection connMISC = null;
            SqlCommand command = null;
            try
            {
                connMISC = DBWork.getConnectionForCatalogMISC();
                command = connMISC.CreateCommand();
                connMISC.Open();
                command.CommandText = "DELETE FROM " + DatabaseCatalog + ".." + TableName
                    + " WHERE BenutzerNr = @BenutzerNr AND MessageTyp = @MessageTyp";

                command.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.Int);
                command.Parameters.Add("@MessageTyp", System.Data.SqlDbType.VarChar, 64);
                command.Parameters["@BenutzerNr"].Value = Konfiguration.getBenutzer().BenutzerNr;
                command.Parameters["@MessageTyp"].Value = messageTyp;

                command.Prepare();
                return command.ExecuteNonQuery() > 0;
            }
            catch (Exception ex)
            {
                // This method logs the whole exception text in the message string instead of
                // passing the exception object.
                Log.getInstance().error(TableName, "Exception bei Methode: Delete():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (connMISC != null)
                {
                    connMISC.Close();
                    connMISC.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns the current user's filters as new objects, or an empty list when the user has
        /// none; the list is built fresh on every call.
        /// </summary>
        public static List<RubrikenFilter> GetFilteredRubrikenForCurrentBenutzer()
        {
            List<RubrikenFilter> retVal = new List<RubrikenFilter>();
            SqlConnection connMISC = null;
            SqlCommand command = null;

            SqlDataReader reader = null;
            try
            {
                connMISC = DBWork.getConnectionForCatalogMISC();
                command = connMISC.CreateCommand();
                connMISC.Open();
                command.CommandText = "SELECT * FROM " + DatabaseCatalog + ".." + TableName
                    + " WHERE BenutzerNr = @BenutzerNr";

                command.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.Int);
                command.Parameters["@BenutzerNr"].Value = Konfiguration.getBenutzer().BenutzerNr;

                command.Prepare();
                reader = command.ExecuteReader();

                // Looked up once before the loop so each row is read by index; GetOrdinal throws
                // if the result set has no MessageTyp column.
                int ordinalMessageTyp = reader.GetOrdinal("MessageTyp");

                while (reader.Read())
                {
                    // The user number comes from Konfiguration again, not from the row; it is the
                    // same number bound to the WHERE clause. GetString throws on a NULL MessageTyp
                    // value.
                    RubrikenFilter filter = new RubrikenFilter(Konfiguration.getBenutzer().BenutzerNr, reader.GetString(ordinalMessageTyp));
                    retVal.Add(filter);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TableName, "Exception bei Methode: GetFilteredRubrikenForCurrentBenutzer():\n", ex);
                throw;
            }
            finally
            {

                // The reader is closed before its connection, and this also runs after the return
                // inside try.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (connMISC != null)
                {
                    connMISC.Close();
                    connMISC.Dispose();
                }
            }
        }
        /// <summary>
        /// True when the current user has at least one row for this message type, found by COUNT(*)
        /// rather than by loading rows.
        /// </summary>
        public static bool isRubrikGefiltert(string messageTyp)
        {
            SqlConnection connMISC = null;

            try
            {
                connMISC = DBWork.getConnectionForCatalogMISC();
                connMISC.Open();

                SqlCommand selectCommand = connMISC.CreateCommand();
                // Unlike the other methods, this statement spells the catalog and table out
                // instead of using DatabaseCatalog and TableName, so changing those properties
                // does not affect it.
                selectCommand.CommandText = "SELECT COUNT(*) AS Anzahl FROM MISC..RubrikenFilter WHERE MessageTyp = @MessageTyp AND BenutzerNr = @BenutzerNr";
                selectCommand.Parameters.Add("@MessageTyp", System.Data.SqlDbType.VarChar, 64);
                selectCommand.Parameters.Add("@BenutzerNr", System.Data.SqlDbType.Int);
                selectCommand.Parameters["@MessageTyp"].Value = messageTyp;
                selectCommand.Parameters["@BenutzerNr"].Value = Konfiguration.getBenutzer().BenutzerNr;
                selectCommand.Prepare();
                // ExecuteScalar hands back the single count value, and Convert.ToInt32 turns it
                // into an int; any count above 0 means the rubric is filtered.
                return Convert.ToInt32(selectCommand.ExecuteScalar()) > 0;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(TableName, "Fehler bei Methode isRubrikGefiltert() für rubrikBezeichnung:  " + messageTyp, ex);
                throw;
            }
            finally
            {
                if (connMISC != null)
                {
                    connMISC.Close();
                    connMISC.Dispose();
                }
            }
        }
    }
}
