/*
 * Reads and writes customer groups in the KundenGrp table of the Stamm catalog, with each group
 * held as an unchangeable number, name and remark. Static methods look up, list, test and delete
 * rows by GrNr, and propose the next number. The instance methods insert or update the row for the
 * object's own fields through one shared routine. Each database method opens its own connection
 * from DBWork and runs one parameterised statement. It logs any exception with a message, rethrows
 * it, and closes the reader and connection in finally. A new group can take its number from
 * getNewGrNr before DoInsertKundenGrp saves it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    #region Klasse KundenGrp
    public class KundenGrp
    {
        /// <summary>
        /// Mode selectors for doInsertUpdateKundenGrp. As constant expressions of value 1 and 2
        /// they convert implicitly to its byte parameter and to the byte switch cases.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;
		
        /// <summary>
        /// Key of the group row. Only the constructor sets it, so an object inserts or updates
        /// under the number it was created with.
        /// </summary>
        private int grNr;		
        /// <summary>
        /// The empty-string initialisers are overwritten by the constructor, which stores whatever
        /// it is given, null included.
        /// </summary>
        private string gruppenname = "";	
        private string bemerkung = "";

        #region Konstruktor
        /// <summary>
        /// Stores the values without checks. The class has no setters, so changing a group means
        /// building a new instance with the same GrNr and calling DoUpdateKundenGrp.
        /// </summary>
        public KundenGrp(int grNr, string gruppenname, string bemerkung)
        {
            this.grNr = grNr;
            this.gruppenname = gruppenname;
            this.bemerkung = bemerkung;
        }
        #endregion

        #region Methoden

        public int GrNr
        {
            get {
                return this.grNr;
            }
        }

        public string Gruppenname
        {
            get {
                return this.gruppenname;
            }
        }

        public string Bemerkung
        {
            get {
                return this.bemerkung;
            }
        }

        /// <summary>
        /// Returning the name lets controls that display items through ToString, such as list and
        /// combo boxes, show the group name.
        /// </summary>
        public override string ToString()
        {
            return this.gruppenname;
        }

        /// <summary>
        /// Deletes the group row with this number. Returns true when at least one row was removed
        /// and false when none matched. The statement names only KundenGrp; assignment rows are
        /// removed separately by KundenGrpZuord.doDeleteKundenGrpZuordByGrNr.
        /// </summary>
        public static bool doDeleteKundenGrp(int grNr) 
        {
            SqlConnection conn = null;
            bool deleted = false;
            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = conn.CreateCommand();
                conn.Open();			
                cmd.CommandText = "DELETE Stamm..KundenGrp WHERE GrNr = @GrNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Prepare();
                // ExecuteNonQuery returns the number of affected rows, so any count above zero
                // becomes true.
                deleted = cmd.ExecuteNonQuery() > 0;

            } 
            catch (Exception ex) 
            {
                // The exception is logged and then rethrown with a bare throw, so callers still
                // get the original stack trace. The finally block closes the connection in either
                // case.
                Log.getInstance().error("KundenGrp", "Exception bei Methode: doDeleteKundenGrp():\n\n" + ex.ToString());
                throw;
            } 
            finally 
            {
                if(conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return deleted;
        }

        /// <summary>
        /// Writes this object as a new row. isGrNrExists can be used first to learn whether the
        /// number is already taken.
        /// </summary>
        public bool DoInsertKundenGrp()
        {
            return doInsertUpdateKundenGrp(MODE_INSERT);
        }

        public bool DoUpdateKundenGrp()
        {
            return doInsertUpdateKundenGrp(MODE_UPDATE);
        }

        /// <summary>
        /// Shared body of insert and update, reached only through the two public wrappers with the
        /// private constants. It picks the statement by mode, binds all three fields and returns
        /// true when a row was written. If the statement affects no row, it shows a warning box to
        /// the user and returns false instead of throwing. An example is an update whose GrNr is
        /// not in the table.
        /// </summary>
        private bool doInsertUpdateKundenGrp(byte insertUpdate)
        {
            string sql = "";
            SqlConnection conn = null;
            bool success = false;

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO Stamm..KundenGrp (GrNr, Gruppenname, Bemerkung) Values (@GrNr, @Gruppenname, @Bemerkung)";
                    break;
                case MODE_UPDATE:
                    // GrNr appears in both SET and WHERE. The update rewrites the name and remark
                    // of the row keyed by this object's number and leaves the number itself
                    // unchanged.
                    sql = "UPDATE Stamm..KundenGrp SET GrNr = @GrNr, Gruppenname = @Gruppenname, Bemerkung = @Bemerkung WHERE GrNr = @GrNr";
                    break;
            }

            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
				
                SqlCommand sqlCmd = new SqlCommand(sql, conn);
                // The three typed parameters must be declared first, because the lookups by name
                // below expect them in the collection.
                getSqlCommandParameter(ref sqlCmd);

                sqlCmd.Parameters["@GrNr"].Value = grNr;
                sqlCmd.Parameters["@Gruppenname"].Value = gruppenname;
                sqlCmd.Parameters["@Bemerkung"].Value = bemerkung;
                
                if (sqlCmd.ExecuteNonQuery() > 0) 
                {
                    success = true;
                } 
                else 
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "KundenGrp", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }			
            }
            catch (Exception x) 
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateKundenGrp():\n\n" + x.ToString());
                throw;
            }
            finally
            {
                if(conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return success;
        }

        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {            
            sqlCmd.Parameters.Add(new SqlParameter("@GrNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@Gruppenname", SqlDbType.NVarChar, 100));
            sqlCmd.Parameters.Add(new SqlParameter("@Bemerkung", SqlDbType.NVarChar, 200));
        }

        /// <summary>
        /// Returns the group with this number, or null when no row matches. Only the first row is
        /// read. The return inside try still runs finally, which closes the reader and the
        /// connection.
        /// </summary>
        public static KundenGrp getKundenGrpForGrNr(int grNr)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            KundenGrp kundenGrp = null;
            SqlDataReader reader = null;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM Stamm..KundenGrp WHERE GrNr = @GrNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();                
                if (reader.HasRows)
                {
                    reader.Read();
                    kundenGrp = new KundenGrp(Tools.getIntField(reader, "GrNr"), Tools.getStringField(reader, "Gruppenname"), Tools.getStringField(reader, "Bemerkung"));
                }
                return kundenGrp;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrp", "Exception bei Methode: getKundenGrpForGrNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// True when at least one row carries this number. HasRows answers without reading any
        /// column.
        /// </summary>
        public static bool isGrNrExists(int grNr)
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            bool dsExists = false;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM Stamm..KundenGrp WHERE GrNr = @GrNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                dsExists = reader.HasRows;
                return dsExists;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrp", "Exception bei Methode: isGrNrExists():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }
        /// <summary>
        /// Lists every group as a two-element ArrayList of GrNr (int) and group name (string),
        /// without the remark. Rows come in whatever order the server returns, since there is no
        /// ORDER BY. An empty table gives an empty list, not null.
        /// </summary>
        public static ArrayList getAllKundenGrpAsArray() 
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            try 
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();

                cmd.CommandText = "SELECT * FROM Stamm..KundenGrp";
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();
                while(reader.Read()) 
                {
                    int grNr = Tools.getIntField(reader, "GrNr");
                    string gruppenName = Tools.getStringField(reader, "GruppenName"); 

                    ArrayList dsArray = new ArrayList();
                    dsArray.Add( grNr );
                    dsArray.Add( gruppenName );

                    list.Add( dsArray );
                }
                return list;
            } 
            catch (Exception ex)
            {
                // This logger overload takes a fixed message and the exception object itself
                // rather than its text.
                Log.getInstance().error("KundenGrp", "Fehler beim Ermitteln der Kundengruppen", ex);
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }            
        }
        /// <summary>
        /// Runs the same query as getAllKundenGrpAsArray but builds full KundenGrp objects,
        /// including the remark. It then turns the ArrayList into a typed array, which is empty
        /// when the table is empty.
        /// </summary>
        public static KundenGrp[] getAllKundenGrpAsObject() 
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            try 
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();

                cmd.CommandText = "SELECT * FROM Stamm..KundenGrp";
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();
                while(reader.Read()) 
                {

                    KundenGrp kundenGrp = new KundenGrp(
                        Tools.getIntField(reader, "GrNr"), 
                        Tools.getStringField(reader, "Gruppenname"), 
                        Tools.getStringField(reader, "Bemerkung")
                        );
                    list.Add( kundenGrp );
                }
                return (KundenGrp[])list.ToArray(typeof(KundenGrp));
            } 
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrp", "Fehler beim Ermitteln der Kundengruppen", ex);
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }            
        }
        /// <summary>
        /// Proposes the next group number as the current maximum plus one. For example, with
        /// numbers 3, 7 and 12 in the table it returns 13. The value is only computed and not
        /// reserved in the table.
        /// </summary>
        public static int getNewGrNr()
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            // This starting value is returned only when the reader reports no rows.
            int newNr = 1;
            SqlDataReader reader = null;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT Max(GrNr) AS GrNr FROM Stamm..KundenGrp";
                reader = cmd.ExecuteReader();
                // Max always yields exactly one row, so HasRows is true even for an empty table,
                // and the GrNr column then holds NULL.
                if (reader.HasRows)
                {
                    reader.Read();
                    newNr = Tools.getIntField(reader, "GrNr") + 1;
                }
                return newNr;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrp", "Exception bei Methode: getNewGrNr():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        #endregion
    }
    #endregion
}
