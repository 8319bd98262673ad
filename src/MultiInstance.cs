/*
 * Represents one database connection target: id, instance name, server host name, description,
 * active flag and last-change time. These are loaded from and saved to stamm..MultiInstance.
 * getAlle puts a built-in entry with id 1 for the local default server first and then appends the
 * table rows; getAlleAktivenInstanzen filters that list by the active flag. insert, update and
 * delete each write this object's row on a separate connection, logging errors and rethrowing
 * them. insert takes its id from getNextId, which keeps 1 for the built-in entry. Setters change
 * only the object until update or insert writes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{
#pragma warning disable

    public class MultiInstance
    {
        /// <summary>
        /// Key of the row, set by the first constructor or by insert.
        /// </summary>
        int id;
        String instanceName;
        String serverHostName;
        String beschreibung;
        Boolean isAktiv;
        /// <summary>
        /// Filled from the LastChange column on load. insert and update have the server set the
        /// column with getDate() instead of sending this value, so the field is not refreshed after
        /// a write.
        /// </summary>
        DateTime lastChange;

        /// <summary>
        /// Konstruktor mit instanceName
        ///  liefert Objekt anhand des in der STAMM..MultiInstance vorhanden Wertes.
        /// </summary>
        public MultiInstance(int id, String instanceName, String serverHostName, String beschreibung, bool isAktiv, DateTime lastChange)
        {
            this.id = id;
            this.instanceName = instanceName;
            this.serverHostName = serverHostName;
            this.beschreibung = beschreibung;
            this.isAktiv = isAktiv;
            this.lastChange = lastChange;
        }



        /// <summary>
        /// Für Erzeugung einer neuen Instanz, ohne dass noch die ID verfügbar ist/sein kann!
        /// </summary>
        public MultiInstance(String instanceName, String serverHostName, String beschreibung, bool isAktiv, DateTime lastChange)
        {
            // The id is not assigned here and stays 0 until insert sets it.
            this.instanceName = instanceName;
            this.serverHostName = serverHostName;
            this.beschreibung = beschreibung;
            this.isAktiv = isAktiv;
            this.lastChange = lastChange;
        }


        #region STATIC

        /// <summary>
        /// Builds on getAlle, so the built-in entry, which is created active, is always part of the
        /// result, even when the table read fails.
        /// </summary>
        public static List<MultiInstance> getAlleAktivenInstanzen()
        {
            List<MultiInstance> lst = new List<MultiInstance>();
            List<MultiInstance> lstAlle = getAlle();
            foreach (MultiInstance mi in lstAlle)
            {
                if (mi.IsAktiv())
                    lst.Add(mi);
            }

            return lst;
        }

        /**
         * Liefert alle (auch inaktive) Verbindungsdatensätze der stamm..MultiInstance-Tabelle
         */
        public static List<MultiInstance> getAlle()
        {
            List<MultiInstance> lst = new List<MultiInstance>();

            // Vorbelegter Eintrag in MultiInstance für lokale Standard-Anmeldung.
            // Den immer bei 0 beginnend hinzufügen!
            MultiInstance mi = new MultiInstance(1, "APOCDNEXTGEN", DBWork.getDBServerName(), "Dies ist die Standard DB-Instanz. Sie kann nicht bearbeitet oder gelöscht werden!", true, DateTime.MinValue);
            // The built-in entry is added before the table is read, so it stays first and survives
            // a failed read. Its change time is DateTime.MinValue, and its server name comes from
            // DBWork.getDBServerName on every call.
            lst.Add(mi);


            SqlConnection conn = null;
            SqlCommand comm = null;
            SqlDataReader dr = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // No ORDER BY, so table rows follow whatever order the server returns, after the
                // built-in entry.
                comm.CommandText = "SELECT * FROM stamm..MultiInstance";
                comm.Prepare();
                dr = comm.ExecuteReader();

                int ordId = dr.GetOrdinal("Id");
                int ordInstanceName = dr.GetOrdinal("InstanceName");
                int ordServerHostName = dr.GetOrdinal("ServerHostName");
                int ordBeschreibung = dr.GetOrdinal("Beschreibung");
                int ordIsAktiv = dr.GetOrdinal("IsAktiv");
                int ordLastChange = dr.GetOrdinal("LastChange");

                while (dr.Read())
                {
                    // GetString and GetDateTime throw on NULL columns, which ends the loop; rows
                    // read before that stay in the list.
                    MultiInstance mi2 = new MultiInstance(
                        dr.GetInt32(ordId),
                        dr.GetString(ordInstanceName),
                        dr.GetString(ordServerHostName),
                        dr.GetString(ordBeschreibung),
                        dr.GetBoolean(ordIsAktiv),
                        dr.GetDateTime(ordLastChange)
                    );

                    lst.Add(mi2);
                }

                return lst;
            }
            catch (System.Exception e)
            {
                // The error is logged but not rethrown. The method falls through to the final
                // return with the built-in entry plus any rows already read.
                Log.getInstance().error("MultiInstance", "Exception bei Methode: getAlle():\n\n" + e.ToString());
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }

            return lst;
        }

        #endregion STATIC



        #region DB

        /// <summary>
        /// Deletes by id only. An id with no row, such as 0 on an object not yet inserted, removes
        /// nothing and raises no error.
        /// </summary>
        public void delete()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = "DELETE FROM stamm..MultiInstance WHERE Id = @id";
                comm.Parameters.Add("@id", System.Data.SqlDbType.Int);
                comm.Parameters["@id"].Value = id;

                comm.Prepare();
                comm.ExecuteNonQuery();

                return;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + e.ToString());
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

        private int getNextId()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                // Computes max(Id) + 1, with IsNull turning an empty table into 1. Example: stored
                // ids 2 and 5 give 6.
                comm.CommandText = "SELECT IsNull(max(Id), 0) +1 AS Anzahl FROM stamm..MultiInstance";
                comm.Prepare();
                int ret = Convert.ToInt32(comm.ExecuteScalar());
                if (ret == 1) // Ids 1 sind reserviert für den lokalen Zugang.
                {
                    ret=2; // ...sonst APOCDNextGen wird doppelt bei ->
                }
                return ret;
            }
            catch (System.Exception e)
            {
                Log.getInstance().error("MultiInstance", "Exception bei Methode: getNextId():\n\n" + e.ToString());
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

        public void insert()
        {
            // The object's id is overwritten before the write, so any id given to the first
            // constructor is not used. If the INSERT then fails, the object keeps the new id even
            // though no row holds it.
            id = getNextId();
          


            Log.getInstance().info(this, "stamm..MultiInstance - Insert Into DB ...");

            SqlConnection myConn = null;
            try
            {
                myConn = DBWork.getConnectionForCatalogSTAMM();
                myConn.Open();

                SqlCommand comm = myConn.CreateCommand();
                comm.CommandTimeout = 240;
                // With no column list, the values must follow the table's column order, and the
                // server sets LastChange through getDate(). The VarChar sizes 32, 32 and 256 cut
                // longer strings before they are sent.
                comm.CommandText = "INSERT INTO stamm..MultiInstance VALUES (@id, @instanceName, @serverHostName, @beschreibung, @isAktiv, getDate())";
                comm.Parameters.Add("@id", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@instanceName", System.Data.SqlDbType.VarChar, 32);
                comm.Parameters.Add("@serverHostName", System.Data.SqlDbType.VarChar, 32);
                comm.Parameters.Add("@beschreibung", System.Data.SqlDbType.VarChar, 256);
                comm.Parameters.Add("@isAktiv", System.Data.SqlDbType.Bit);
                comm.Parameters["@id"].Value = id;
                comm.Parameters["@instanceName"].Value = instanceName;
                comm.Parameters["@serverHostName"].Value = serverHostName;
                comm.Parameters["@beschreibung"].Value = beschreibung;
                comm.Parameters["@isAktiv"].Value = isAktiv;

                comm.Prepare();
                comm.ExecuteNonQuery();

                Log.getInstance().info(this, "Insert erfolgreich!");
            }
            catch (System.Exception e)
            {
                Log.getInstance().error(this, "Fehler beim INSERT stamm..MultiInstance.", e);
                throw;
            }
            finally
            {
                if (myConn != null)
                {
                    myConn.Close();
                    myConn.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes every editable field for the row with this id and stamps LastChange on the
        /// server. An id with no row, such as 0 before insert, changes nothing and raises no error.
        /// </summary>
        public void update()
        {
            SqlConnection conn = null;
            SqlCommand comm = null;
            try
            {
                conn = DBWork.getConnectionForCatalogSTAMM();
                comm = conn.CreateCommand();
                conn.Open();

                comm.CommandText = ""
                                    + "UPDATE stamm..MultiInstance SET "
                                    + "         InstanceName   = @instanceName "
                                    + "      , ServerHostName = @serverHostName "
                                    + "      , Beschreibung   = @beschreibung "
                                    + "      , IsAktiv        = @isAktiv "
                                    + "      , LastChange     = getDate() "
                                    + ""
                                    + " WHERE Id = @id";
                comm.Parameters.Add("@id", System.Data.SqlDbType.Int);
                comm.Parameters.Add("@instanceName", System.Data.SqlDbType.VarChar, 32);
                comm.Parameters.Add("@serverHostName", System.Data.SqlDbType.VarChar, 32);
                comm.Parameters.Add("@beschreibung", System.Data.SqlDbType.VarChar, 256);
                comm.Parameters.Add("@isAktiv", System.Data.SqlDbType.Bit);
                comm.Parameters["@id"].Value = id;
                comm.Parameters["@instanceName"].Value = instanceName;
                comm.Parameters["@serverHostName"].Value = serverHostName;
                comm.Parameters["@beschreibung"].Value = beschreibung;
                comm.Parameters["@isAktiv"].Value = isAktiv;

                comm.Prepare();
                comm.ExecuteNonQuery();
            }
            catch (System.Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: UPDATE stamm..MultiInstance():\n\n" + e.ToString());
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

        #endregion DB


        #region GET
        public int getId()
        {
            return id;
        }
        public String getInstanceName()
        {
            return instanceName;
        }

        public String getServerHostName()
        {
            return serverHostName;
        }

        /// <summary>
        /// Liefert den Text, der für eine Anmeldung am Datenbankinstanzmanager gebraucht wird.
        /// Also SERVERNAME\Instanz
        /// </summary>
        /// <returns>Anmeldetext am DB-Server</returns>
        public String getAnmeldeString()
        {
            // Joins host and instance with a single backslash. Example: server SRV and instance
            // INST give SRV\INST.
            return serverHostName + "\\" + instanceName;
        }

        public String getBeschreibung()
        {
            return beschreibung;
        }

        /// <summary>
        /// Returns the DateTime boxed as Object, so MultiInstanceData can store it directly in a
        /// DataRow cell.
        /// </summary>
        public Object getLastChangeDate()
        {
            return lastChange;
        }

        public Boolean IsAktiv()
        {
            return isAktiv;
        }
        #endregion GET

        #region SET
        public void setInstanceName(String instanceName)
        {
            this.instanceName = instanceName;
        }

        public void setServerHostName(String serverHostname)
        {
            this.serverHostName = serverHostname;
        }

        public void setBeschreibung(String beschreibung)
        {
            this.beschreibung = beschreibung;
        }

        /// <summary>
        /// Overload of IsAktiv(): the parameterless form reads the flag and this form sets it; they
        /// differ only by parameter.
        /// </summary>
        public void IsAktiv(Boolean isAktiv)
        {
            this.isAktiv = isAktiv;
        }

        #endregion SET
    }
}
