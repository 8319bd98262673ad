/*
 * Manages the assignment of customers to customer groups, stored as GrNr/KundenNr pairs in the
 * KundenGrpZuord table of the Stamm catalog. Static methods delete assignments by group, by
 * customer, by pair or all at once. Others test whether a group or a pair is assigned, or read
 * assignments as objects or nested ArrayLists. The instance methods insert or update the object's
 * own pair through one shared routine. The group name is not stored with the pair: the joined
 * queries take it from KundenGrp, while getKundenGrpZuordForGrNrAsObject leaves it empty. Each
 * method opens and closes its own connection, logs exceptions and rethrows them.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects
{
    #region Klasse KundenGrpZuord
    public class KundenGrpZuord
    {
        /// <summary>
        /// Mode selectors for doInsertUpdateKundenGrpZuord. As constants of value 1 and 2 they
        /// convert implicitly to its byte parameter.
        /// </summary>
        private const int MODE_INSERT = 1;
        private const int MODE_UPDATE = 2;
		
        /// <summary>
        /// GrNr and KundenNr together identify one assignment row. The constructor fixes both and
        /// no setter changes them.
        /// </summary>
        private int grNr;		
        private int kundenNr;	
        /// <summary>
        /// Display name of the group, filled from KundenGrp by the joined queries. The insert and
        /// update statements never write it.
        /// </summary>
        private string gruppenname = "";

        #region Konstruktor
        /// <summary>
        /// The name is only used for display and by ToString, so passing "" is enough for an object
        /// built just to insert a pair.
        /// </summary>
        public KundenGrpZuord(int grNr, int kundenNr, string gruppenname)
        {
            this.grNr = grNr;
            this.kundenNr = kundenNr;
            this.gruppenname = gruppenname;
        }
        #endregion

        #region Methoden

        public int GrNr
        {
            get {
                return this.grNr;
            }
        }

        public int KundenNr
        {
            get {
                return this.kundenNr;
            }
        }

        public string Gruppenname
        {
            get {
                return this.gruppenname;
            }
        }

        /// <summary>
        /// Shows the group name. For objects from getKundenGrpZuordForGrNrAsObject this is an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            return this.gruppenname;
        }


        /// <summary>
        /// Removes every customer assignment of one group. Returns true when at least one row was
        /// deleted and false when the group had no assignments.
        /// </summary>
        public static bool doDeleteKundenGrpZuordByGrNr(int grNr) 
        {
            SqlConnection conn = null;
            bool deleted = false;
            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = conn.CreateCommand();
                conn.Open();			
                cmd.CommandText = "DELETE Stamm..KundenGrpZuord WHERE GrNr = @GrNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Prepare();
                // ExecuteNonQuery reports how many rows were deleted; any count above zero becomes
                // true.
                deleted = cmd.ExecuteNonQuery() > 0;

            } 
            catch (Exception ex) 
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: doDeleteKundenGrpZuord():\n\n" + ex.ToString());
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
        /// Removes every group assignment of one customer. Returns false when the customer belonged
        /// to no group, so false does not mean failure.
        /// </summary>
        public static bool doDeleteAllKundenGrpZuordByKundenNr(int kundenNr) 
        {
            SqlConnection conn = null;
            bool deleted = false;
            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = conn.CreateCommand();
                conn.Open();			
                cmd.CommandText = "DELETE Stamm..KundenGrpZuord WHERE KundenNr = @KundenNr";
                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Prepare();
                deleted = cmd.ExecuteNonQuery() > 0;

            } 
            catch (Exception ex) 
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: doDeleteAllKundenGrpZuordByKundenNr():\n\n" + ex.ToString());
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
        /// Removes only rows matching both numbers. Returns false when this pair was not assigned,
        /// even if the group or the customer has other assignments.
        /// </summary>
        public static bool doDeleteKundenGrpZuordByGrNrKundenNr(int grNr, int kundenNr) 
        {
            SqlConnection conn = null;
            bool deleted = false;
            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = conn.CreateCommand();
                conn.Open();			
                cmd.CommandText = "DELETE Stamm..KundenGrpZuord WHERE GrNr = @GrNr AND KundenNr = @KundenNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Prepare();
                deleted = cmd.ExecuteNonQuery() > 0;

            } 
            catch (Exception ex) 
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: doDeleteKundenGrpZuordByGrNrKundenNr():\n\n" + ex.ToString());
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
        /// With no WHERE clause this empties the whole assignment table for all customers and
        /// groups. It returns false only when the table was already empty.
        /// </summary>
        public static bool doDeleteAllKundenGrpZuord() 
        {
            SqlConnection conn = null;
            bool deleted = false;
            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();

                SqlCommand cmd = conn.CreateCommand();
                conn.Open();			
                cmd.CommandText = "DELETE Stamm..KundenGrpZuord";
                cmd.Prepare();
                deleted = cmd.ExecuteNonQuery() > 0;

            } 
            catch (Exception ex) 
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: doDeleteAllKundenGrpZuord():\n\n" + ex.ToString());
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
        /// Adds this object's pair. isGrNrKundenNrExists can be used first to learn whether the
        /// pair is already present.
        /// </summary>
        public bool DoInsertKundenGrpZuord()
        {
            return doInsertUpdateKundenGrpZuord(MODE_INSERT);
        }

        /// <summary>
        /// Runs the update statement for this object's pair. Because it matches and sets the same
        /// numbers, it succeeds only when the pair already exists.
        /// </summary>
        public bool DoUpdateKundenGrpZuord()
        {
            return doInsertUpdateKundenGrpZuord(MODE_UPDATE);
        }

        /// <summary>
        /// Shared body of insert and update, reached only through the two public wrappers with the
        /// private constants. It binds only GrNr and KundenNr, because the group name is not a
        /// column of this table. If no row is affected, a warning box is shown and false is
        /// returned. Exceptions are logged and rethrown, and the connection is closed in finally.
        /// </summary>
        private bool doInsertUpdateKundenGrpZuord(byte insertUpdate)
        {
            string sql = "";
            SqlConnection conn = null;
            bool success = false;

            switch (insertUpdate)
            {
                case MODE_INSERT:
                    sql = "INSERT INTO Stamm..KundenGrpZuord (GrNr, KundenNr) Values (@GrNr, @KundenNr)";
                    break;
                // SET assigns the same values the WHERE clause matches, so the stored pair keeps
                // its numbers, and success depends only on the pair being present.
                case MODE_UPDATE:
                    // The WHERE clause filters on GrNr and KundenNr, so this update affects only
                    // the assignment row of this object.
                    sql = "UPDATE Stamm..KundenGrpZuord SET GrNr = @GrNr, KundenNr = @KundenNr WHERE GrNr = @GrNr AND KundenNr = @KundenNr";
                    break;
            }

            try 
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                conn.Open();
				
                SqlCommand sqlCmd = new SqlCommand(sql, conn);
                // Declares @GrNr and @KundenNr as int, so the lookups by name below find them.
                getSqlCommandParameter(ref sqlCmd);

                sqlCmd.Parameters["@GrNr"].Value = grNr;
                sqlCmd.Parameters["@KundenNr"].Value = kundenNr;
                
                if (sqlCmd.ExecuteNonQuery() > 0) 
                {
                    success = true;
                } 
                else 
                {
                    MessageBox.Show("Datensatz wurde nicht gespeichert.", "KundenGrpZuord", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }			
            }
            catch (Exception x) 
            {
                Log.getInstance().error(this, "Exception bei Methode: doInsertUpdateKundenGrpZuord():\n\n" + x.ToString());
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

        /// <summary>
        /// Declares both int parameters without values. Callers set them afterwards by name, as
        /// doInsertUpdateKundenGrpZuord does.
        /// </summary>
        public static void getSqlCommandParameter(ref SqlCommand sqlCmd)
        {
            sqlCmd.Parameters.Add(new SqlParameter("@GrNr", SqlDbType.Int));
            sqlCmd.Parameters.Add(new SqlParameter("@KundenNr", SqlDbType.Int));
        }

        /// <summary>
        /// True when any customer is assigned to this group, meaning at least one assignment row
        /// carries the GrNr. KundenGrp.isGrNrExists checks the group table instead.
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
                cmd.CommandText = "SELECT * FROM Stamm..KundenGrpZuord WHERE GrNr = @GrNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                dsExists = reader.HasRows;
                return dsExists;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: isGrNrExists():\n\n" + ex.ToString());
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
        /// True when this exact customer-group pair is stored. A customer in other groups, or a
        /// group with other customers, gives false.
        /// </summary>
        public static bool isGrNrKundenNrExists(int grNr, int kundenNr)
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            bool dsExists = false;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM Stamm..KundenGrpZuord WHERE GrNr = @GrNr AND KundenNr = @KundenNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();
                dsExists = reader.HasRows;
                return dsExists;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: isGrNrKundenNrExists():\n\n" + ex.ToString());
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
        /// Returns all assignments of one group as objects. The group name is set to an empty
        /// string, because only the assignment table is queried. No match gives an empty array
        /// rather than null.
        /// </summary>
        public static KundenGrpZuord[] getKundenGrpZuordForGrNrAsObject(int grNr)
        {
            SqlConnection con = null;
            SqlCommand cmd = null;
            SqlDataReader reader = null;
            try
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                cmd = con.CreateCommand();
                con.Open();
                cmd.CommandText = "SELECT * FROM Stamm..KundenGrpZuord WHERE GrNr = @GrNr";
                cmd.Parameters.Add("@GrNr", SqlDbType.Int);
                cmd.Parameters["@GrNr"].Value = grNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();
                while(reader.Read()) 
                {
                    // Because of the WHERE clause, the GrNr read here always equals the argument,
                    // while KundenNr varies per row.
                    int readerGrNr = Tools.getIntField(reader, "GrNr");
                    int kundenNr = Tools.getIntField(reader, "KundenNr");
                    KundenGrpZuord kundenGrpZuord = new KundenGrpZuord(
                        readerGrNr,
                        kundenNr,
                        ""
                   );
                   list.Add(kundenGrpZuord);
                }
                return (KundenGrpZuord[])list.ToArray(typeof(KundenGrpZuord));
            }
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrpZuord", "Exception bei Methode: getKundenGrpZuordForGrNr():\n\n" + ex.ToString());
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
        /// gibt alle Einträge der Tabelle KundenGrpZuord zu einem Kunden zurück
        /// es wird eine ArrayList of ArrayList zurückgegeben
        /// innerste ArrayList-Pos. 0: GrNr, Pos. 1:  KundenNr, Pos. 2: Gruppenname 
        /// </summary>
        public static ArrayList getAllKundenGrpZuordForKundenNrAsArray(int kundenNr) 
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            try 
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();

                // The LEFT OUTER JOIN keeps assignment rows whose GrNr has no entry in KundenGrp,
                // and for those Gruppenname is NULL. For example, if customer 5 is assigned to
                // groups 2 and 9 and only group 2 exists, there are two rows and the second has no
                // name.
                cmd.CommandText = "SELECT "
                    + "   KGrpZ.GrNr "
                    + " , KGrpZ.KundenNr "
                    + " , KGrp.Gruppenname "
                    + "FROM "
                    + "   Stamm..KundenGrpZuord KGrpZ "
                    + "LEFT OUTER JOIN "
                    + "   Stamm..KundenGrp KGrp "
                    + "ON "
                    + "   KGrpZ.GrNr = KGrp.GrNr "
                    + "WHERE "
                    + "   KundenNr = @KundenNr";

                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();
                // Each result row becomes one inner ArrayList in the column order of the SELECT.
                // The two numbers are stored there as boxed int values.
                while(reader.Read()) 
                {
                    int grNr = Tools.getIntField(reader, "GrNr");
                    int kundenNr1 = Tools.getIntField(reader, "KundenNr");
                    string gruppenName1 = Tools.getStringField(reader, "Gruppenname"); 

                    ArrayList dsArray = new ArrayList();
                    dsArray.Add(grNr);
                    dsArray.Add(kundenNr1 );
                    dsArray.Add( gruppenName1 );

                    list.Add( dsArray );
                }
                return list;
            } 
            catch (Exception ex)
            {
                // This logger overload receives a fixed message and the exception object rather
                // than its text.
                Log.getInstance().error("KundenGrpZuord", "Fehler beim Ermitteln der Kundengruppenzuordnung", ex);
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
        /// gibt alle Einträge der Tabelle KundenGrpZuord zu einem Kunden zurück
        /// </summary>
        public static KundenGrpZuord[] getAllKundenGrpZuordForKundenNrAsObject(int kundenNr) 
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            try 
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();

                // Uses the same join as the array variant, so Gruppenname can be NULL for
                // assignments to groups missing from KundenGrp. The resulting objects carry the
                // name for display through ToString.
                cmd.CommandText = "SELECT "
                    + "   KGrpZ.GrNr "
                    + " , KGrpZ.KundenNr "
                    + " , KGrp.Gruppenname "
                    + "FROM "
                    + "   Stamm..KundenGrpZuord KGrpZ "
                    + "LEFT OUTER JOIN "
                    + "   Stamm..KundenGrp KGrp "
                    + "ON "
                    + "   KGrpZ.GrNr = KGrp.GrNr "
                    + "WHERE "
                    + "   KundenNr = @KundenNr";

                cmd.Parameters.Add("@KundenNr", SqlDbType.Int);
                cmd.Parameters["@KundenNr"].Value = kundenNr;
                cmd.Prepare();
                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();
                while(reader.Read()) 
                {
                    KundenGrpZuord kundenGrpZuord = new KundenGrpZuord(
                        Tools.getIntField(reader, "GrNr"), 
                        Tools.getIntField(reader, "KundenNr"), 
                        Tools.getStringField(reader, "Gruppenname")
                        );
                    list.Add( kundenGrpZuord );
                }
                // An unassigned customer gives an empty array, not null.
                return (KundenGrpZuord[])list.ToArray(typeof(KundenGrpZuord));
            } 
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrpZuord", "Fehler beim Ermitteln der Kundengruppenzuordnung", ex);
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
        /// gibt alle Einträge der Tabelle KundenGrpZuord zurück
        /// </summary>
        public static KundenGrpZuord[] getAllKundenGrpZuordAsObject() 
        {
            SqlConnection con = null;
            SqlDataReader reader = null;
            try 
            {
                con = DBWork.getConnectionForCatalogSTAMM();
                SqlCommand cmd = con.CreateCommand();
                con.Open();

                // Without a WHERE clause, the join returns every assignment of every customer.
                // Each row carries its group name where the group exists in KundenGrp.
                cmd.CommandText = "SELECT "
                    + "   KGrpZ.GrNr "
                    + " , KGrpZ.KundenNr "
                    + " , KGrp.Gruppenname "
                    + "FROM "
                    + "   Stamm..KundenGrpZuord KGrpZ "
                    + "LEFT OUTER JOIN "
                    + "   Stamm..KundenGrp KGrp "
                    + "ON "
                    + "   KGrpZ.GrNr = KGrp.GrNr ";

                cmd.Prepare();
                reader = cmd.ExecuteReader();

                ArrayList list = new ArrayList();
                while(reader.Read()) 
                {
                    KundenGrpZuord kundenGrpZuord = new KundenGrpZuord(
                        Tools.getIntField(reader, "GrNr"), 
                        Tools.getIntField(reader, "KundenNr"), 
                        Tools.getStringField(reader, "Gruppenname")
                        );
                    list.Add( kundenGrpZuord );
                }
                // An empty assignment table gives an empty array, not null.
                return (KundenGrpZuord[])list.ToArray(typeof(KundenGrpZuord));
            } 
            catch (Exception ex)
            {
                Log.getInstance().error("KundenGrpZuord", "Fehler beim Ermitteln der Kundengruppenzuordnung", ex);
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
