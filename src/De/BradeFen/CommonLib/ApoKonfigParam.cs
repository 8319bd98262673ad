/*
 * Represents one row of the ApoKonfig table. The row is keyed by the integer ApoIK together with
 * FeldName, and it carries a value string plus a type tag; the class reads and writes it through
 * the connection returned by DBWork.getConnectionForCatalogSTAMM. The four fields are set once in
 * the constructor and only read afterwards, so every database method acts on the values given at
 * construction. Each database method opens its own connection and runs one parameterized
 * statement. It logs any exception instead of throwing it and closes the connection in finally.
 * save chains these methods: it counts matching rows first and then either updates or inserts,
 * using two separate connections with no transaction spanning them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib
{
    public class ApoKonfigParam
    {
        /// <summary>
        /// Type tags meant for feldTyp; nothing in this class compares feldTyp against them, so any
        /// string is written as given.
        /// </summary>
        public const String TYP_DECIMAL = "decimal";
        public const String TYP_BOOL = "bool";
        public const String TYP_INT32 = "int";
        public const String TYP_LONG = "long";
        public const String TYP_STRING = "string";
        /// <summary>
        /// apoIK together with feldName selects the row in every WHERE clause of this class.
        /// </summary>
        private int apoIK;
        private String feldName;
        /// <summary>
        /// The value is always held as text whatever feldTyp says; this class never parses or
        /// converts it.
        /// </summary>
        private String feldWert;
        private string feldTyp;

        public ApoKonfigParam(int apoIK, string feldName, string feldWert, string feldTyp) 
        {
            this.apoIK = apoIK;
            this.feldName = feldName;
            this.feldWert = feldWert;
            this.feldTyp = feldTyp;
        }

        public int ApoIK
        {
            get
            {
                return apoIK;
            }
        }

        public string FeldName
        {
            get
            {
                return feldName;
            }
        }

        public string FeldWert
        {
            get
            {
                return feldWert;
            }
        }

        public string FeldTyp
        {
            get
            {
                return feldTyp;
            }
        }

        /// <summary>
        /// Writes to standard output only, not to Log.
        /// </summary>
        public void print()
        {
            Console.WriteLine("ApoKonfigParam: " + feldName + " = '" + feldWert + "' vom Type: " + feldTyp);
        }

        /// <summary>
        /// Removes every row matching apoIK and feldName; with no match the statement affects zero
        /// rows and nothing is reported. Failures are only logged, so the caller cannot tell
        /// whether the delete happened.
        /// </summary>
        public void deleteKonfigurationsParameter()
        {
            SqlConnection conn = null;
            SqlCommand command = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                command = conn.CreateCommand();
                // The connection is opened before Prepare and ExecuteNonQuery run, and both of
                // those need an open connection.
                conn.Open();
                command.CommandText = "DELETE FROM ApoKonfig WHERE ApoIK = @apoIK AND FeldName = @feldName";
                // Types and sizes are declared explicitly because Prepare requires a size for
                // variable-length parameters; values travel as parameters, not inside the SQL
                // text.
                command.Parameters.Add("@apoIK", SqlDbType.Int);
                command.Parameters.Add("@feldName", SqlDbType.VarChar, 64);
                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@feldName"].Value = feldName;

                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception beim Delete des Parameters: '" + feldName + "'", ex);
            }
            finally
            {
                // conn is still null only if getting the connection threw, so this check keeps
                // finally from raising a second exception.
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        public void insertKonfigurationsParameter()
        {
            SqlConnection conn = null;
            SqlCommand command = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                command = conn.CreateCommand();
                conn.Open();
                command.CommandText = "INSERT INTO ApoKonfig VALUES (@benutzerNr, @feldName, @feldWert, @feldTyp)";
                command.Parameters.Add("@benutzerNr", SqlDbType.Int);
                command.Parameters.Add("@feldName", SqlDbType.VarChar, 64);
                command.Parameters.Add("@feldWert", SqlDbType.VarChar, 255);
                command.Parameters.Add("@feldTyp", SqlDbType.VarChar, 10);
                command.Parameters["@benutzerNr"].Value = apoIK;
                command.Parameters["@feldName"].Value = feldName;
                command.Parameters["@feldWert"].Value = feldWert;
                command.Parameters["@feldTyp"].Value = feldTyp;

                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception beim Insert des Parameters: '" + feldName + "'", ex);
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
        /// Overwrites FeldWert and FeldTyp of the rows matching apoIK and feldName. When none
        /// match, nothing changes and no error is raised, so save depends on the existence check to
        /// send new keys to insert.
        /// </summary>
        public void updateKonfigurationsParameter()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                // CommandTimeout is in seconds; 240 applies to this statement only, while delete
                // and insert keep the default.
                command.CommandTimeout = 240;
                command.CommandText = "UPDATE ApoKonfig SET " +
                    "          FeldWert = @feldWert " +
                    "        , FeldTyp  = @feldTyp " +
                    "  WHERE " +
                    "          apoIK      = @apoIK " +
                    "    AND FeldName   = @feldName"
                    ;
                command.Parameters.Add("@apoIK", SqlDbType.Int);
                command.Parameters.Add("@feldName", SqlDbType.VarChar, 50);
                command.Parameters.Add("@feldWert", SqlDbType.VarChar, 255);
                command.Parameters.Add("@feldTyp", SqlDbType.VarChar, 10);
                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@feldName"].Value = feldName;
                command.Parameters["@feldWert"].Value = feldWert;
                command.Parameters["@feldTyp"].Value = feldTyp;

                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception beim Update des Parameters: '" + feldName + "'", ex);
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
        /// Counts the rows with this key. Only a count of exactly 1 returns true, so both 0 rows
        /// and duplicates, for example 2, return false.
        /// </summary>
        public bool isKonfigurationsParameterExisting()
        {
            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
                SqlCommand command = conn.CreateCommand();
                command.CommandTimeout = 240;
                command.CommandText = "SELECT COUNT(*) AS Anzahl FROM ApoKonfig WHERE ApoIK = @apoIK AND FeldName  = @feldName";
                command.Parameters.Add("@apoIK", SqlDbType.Int);
                command.Parameters.Add("@feldName", SqlDbType.VarChar, 50);
                command.Parameters["@apoIK"].Value = apoIK;
                command.Parameters["@feldName"].Value = feldName;

                command.Prepare();
                // ExecuteScalar returns the single COUNT value as an object, and Convert.ToInt32
                // turns it into an int.
                int anzahl = Convert.ToInt32(command.ExecuteScalar());
                return anzahl == 1;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei isKonfigurationsParameterExisting(): '" + feldName + "'", ex);
                // A failed query reads as not existing, which makes save attempt an insert.
                return false;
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
        /// If exactly one row exists, save updates its value and type; otherwise it inserts a new
        /// row. Example: if a key is stored twice, the count is 2, the check returns false, and
        /// insert adds a third row. The check and the write use separate connections, so a row
        /// added between them by other code is not seen.
        /// </summary>
        public void save()
        {
            if (isKonfigurationsParameterExisting())
            {
                updateKonfigurationsParameter();
            }
            else
            {
                insertKonfigurationsParameter();
            }
        }
    }
}
