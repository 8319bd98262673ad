/*
 * Stores user-defined searches, each a name plus a list of PZN entries, in the SQL Server catalog
 * STAMM and reads them back. Three tables are involved: NutzerDefRecherche holds one row per
 * search (Id, RechercheName); NutzerDefRecherchePzn links a search Id (column PZNId) to a PZN, its
 * PZNListId and a description; NutzerDefRecherchePznList is a pool of PZN entries with a ReadOnly
 * flag, handled by the nested class. Most entry points first call CreateTable, then open their own
 * connection from DBCoreLib.DBWork, usually work inside a local transaction, log and rethrow
 * errors, and close the connection in finally. saveInDB inserts the search row when its name is
 * new, reads back its Id into PZNId and then rewrites all link rows through updatePznList.
 * GetAllNutzerDefinierteRecherche rebuilds the objects from one joined query.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// In-memory form of one search: PZNId is the row Id in NutzerDefRecherche and also the value
    /// of column PZNId in NutzerDefRecherchePzn, so every instance method that writes or deletes
    /// depends on it being set. saveInDB sets it for a new name, and GetRecherchePznListFromTable
    /// sets it when loading.
    /// </summary>
    public class NutzerDefinierteRecherche
    {
        /// <summary>
        /// Backing field of IsCanceled. None of the database methods in this class consult it, so
        /// setting it does not stop a save or load that is already running.
        /// </summary>
        private bool isCanceled;
        /// <summary>
        /// STAMM-Datenbankname
        /// </summary>
        public const String CATALOGNAME = "STAMM";

        /// <summary>
        /// STAMM-Tabellenname
        /// </summary>
        public const String TABLENAME = "NutzerDefRecherche";

        /// <summary>
        /// Id der Rechercheinträge 
        /// </summary>
        private int _PZNId;

        /// <summary>
        /// Rechername, Eindeutig für jeden Eintrag
        /// </summary>
        private String _RechercheName;

        /// <summary>
        /// Liste der jeweiligen Rechercheeinträge 
        /// </summary>
        private List<NutzerDefinierteRecherchePzn> _PznList;

        // ==========================================================
        #region constructors

        /// <summary>
        /// Konstruktor mit dem Recherchenamen
        /// </summary>
        public NutzerDefinierteRecherche(String RechercheName)
        {
            // Leaves PznList null and PZNId 0. getPZNsKommaList needs a list before it can be
            // called. saveInDB on such an object stores only the name and removes any link rows.
            this.RechercheName = RechercheName;
        }

        /// <summary>
        /// Konstruktor mit allen Rechercheparamenter aus dem Datenbank ausgelesen und übergeben 
        /// </summary>
        public NutzerDefinierteRecherche(String RechercheName, List<NutzerDefinierteRecherchePzn> PZNs)
        {
            // Sets the name through the property, exactly as the single-argument constructor does.
            this.RechercheName = RechercheName;
            // Keeps the caller's list reference, because the setter assigns it directly. Entries
            // the caller later adds or removes therefore show up here and are written by the next
            // saveInDB.
            this.PznList = PZNs;
        }
        #endregion
        // ==========================================================
        #region public functions
        /// <summary>
        /// Gibt die Liste der eine Recherche enthaltenen PZN als String, 
        /// die durch Komma getrennt sind, zurück  
        /// </summary>
        public String getPZNsKommaList()
        {
            // Joins the Pzn values of all list entries into one string. For entries with Pzn 123
            // and 456 the result is "123, 456".
            StringBuilder builder = new StringBuilder();
            // Reads the field directly, so PznList must not be null, for example after the
            // one-argument constructor. An empty list gives an empty string.
            foreach (NutzerDefinierteRecherchePzn nutzerDefPZN in this._PznList)
            {
                // An empty builder means this is the first entry, which gets no separator. A long
                // always yields at least one digit, so after the first append the length is never
                // below 1 again.
                if (builder.Length < 1)
                {
                    builder.Append(nutzerDefPZN.Pzn);
                }
                else
                {
                    // Every later entry is prefixed with a comma and a space.
                    builder.Append(", " + nutzerDefPZN.Pzn.ToString());
                }
            }
            // With no entries the builder was never written to, so the result is "".
            return builder.ToString();
        }

        #endregion
        // ==========================================================
        #region EEA

        #endregion        
        // ==========================================================
        #region Properties
        public bool IsCanceled
        {
            // Plain get and set. The flag is only stored here.
            get { return isCanceled; }
            set { isCanceled = value; }
        }
        /// <summary>
        /// Static access to the catalog name STAMM, which every connection and the creation script
        /// use.
        /// </summary>
        public static String CatalogName
        {
            get
            {
                return CATALOGNAME;
            }
        }
        /// <summary>
        /// Static access to the main table name. It is also used as the DataTable name when data
        /// sets are filled.
        /// </summary>
        public static String TabellenName
        {
            get
            {
                return TABLENAME;
            }
        }
        /// <summary>
        /// Builds the SQL Server three-part name with the schema left empty, e.g.
        /// "STAMM..NutzerDefRecherche". Here it appears only in CreateTable's log messages.
        /// </summary>
        public static String CatalogTabellenName
        {
            get
            {
                return CatalogName + ".." + TabellenName;
            }
        }
        /// <summary>
        /// Row Id of this search in NutzerDefRecherche. deleteRecherche, clearDependency and
        /// saveRecherchePznInDB all filter or insert with it.
        /// </summary>
        public int PZNId
        {
            get { return this._PZNId; }
            set { _PZNId = value; }
        }
        /// <summary>
        /// Name that identifies the search in the database. saveInDB looks rows up by this name, so
        /// it must be unique per row.
        /// </summary>
        public String RechercheName
        {
            get { return this._RechercheName; }
            set { _RechercheName = value; }
        }
        /// <summary>
        /// Entries that updatePznList writes as link rows. A null or empty list makes a save remove
        /// every link of this search.
        /// </summary>
        public List<NutzerDefinierteRecherchePzn> PznList
        {
            get { return _PznList; }
            set { _PznList = value; }
        }
        #endregion
        // ==========================================================
        #region public operations

        #region Publiv static operations
        /// <summary>
        /// Überprüft einen Rechercheeintrag mit "name" im Datenbank gibt true zurück
        /// wenn eine Eintrag mit "name" bereits vorhanden ist
        /// </summary>
        public static bool rechercheNameExist(String name)
        {
            // Returns true when at least one NutzerDefRecherche row has exactly this name.
            // Otherwise it returns false; on any error it logs and rethrows instead.
            bool result = false;

            // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
            CreateTable();

            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                // The connection always points to catalog STAMM. It is opened before the
                // transaction because BeginTransaction requires an open connection.
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                // ADO.NET requires every command on a connection with a pending local transaction
                // to be enlisted, which the next assignment does. Here the transaction only wraps
                // one read.
                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                command.Transaction = transaction;

                command.CommandText = "SELECT COUNT(*) AS Anzahl FROM NutzerDefRecherche WHERE RechercheName = @rechercheName";
                // The parameter size is taken from name.Length, so a null name throws at this
                // point. That exception is logged and rethrown by the catch below.
                command.Parameters.Add("@rechercheName", System.Data.SqlDbType.VarChar, name.Length);
                command.Parameters["@rechercheName"].Value = name;
                command.Prepare();

                dataReader = command.ExecuteReader();

                // Looks up the column by the alias given in the SELECT, so the alias and this
                // string must match.
                int ordAnzahl = dataReader.GetOrdinal("Anzahl");

                // COUNT(*) returns exactly one row even for a missing name, so Read is called
                // without checking its result.
                dataReader.Read();
                int number = dataReader.GetInt32(ordAnzahl);
                // The reader must be closed before the transaction is committed or another command
                // runs on this connection.
                dataReader.Close();
                // Wenn der Recherchename schon in der DB vorhanden ist ...
                if (number > 0)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                // Commits only after the count has been read. An exception before this point
                // leaves the transaction open, and it ends when the connection is disposed.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(MethodInfo.GetCurrentMethod().Name, "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                // Close was already called in the normal path. Calling it again on a closed reader
                // does no harm, and this covers the case where the try block was left early.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                // Disposing the connection also ends any transaction on it that was not committed.
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }

            // The value is only reached when no exception occurred.
            return result;
        }
        #endregion
        #region Public instance operations

        /// <summary>
        /// Löschen die "this" Rechercheeintrag aus der Datenbank
        /// </summary>
        public void deleteRecherche()
        {
            // The reader variable stays null in this method and is declared only for the shared
            // cleanup pattern.
            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                // Deletes this search by PZNId: first its own row, then its link rows. Both happen
                // in one transaction, so a failure in the second delete leaves the first one
                // uncommitted.
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                command.Transaction = transaction;

                // Removes the search row. Id must equal this.PZNId, so an object whose PZNId was
                // never set matches only a row whose Id equals 0.
                command.CommandText = "DELETE  FROM NutzerDefRecherche WHERE Id = @id";
                command.Parameters.Add("@id", System.Data.SqlDbType.Int);
                command.Parameters["@id"].Value = PZNId;
                command.Prepare();
                command.ExecuteNonQuery();

                // Reuses the @id parameter with the same value for the link table, whose column
                // PZNId holds the search Id. Prepare is called again because the command text
                // changed.
                command.CommandText = "DELETE  FROM NutzerDefRecherchePzn WHERE PZNId = @id";
                command.Prepare();
                command.ExecuteNonQuery();
                // Both deletes become visible together only here.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Logs under a fixed class name rather than the instance and rethrows, so callers
                // still see the failure.
                Log.getInstance().error("NutzerDefinierteRecherche", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Stringausgabe des Ojektes, in diesem Fall wird den Attribut RechercheName als string zurück gegeben
        /// </summary>
        public override string ToString()
        {
            // Returns the name, which can be null only if a constructor or the setter was given
            // null.
            return this.RechercheName;
        }

        /// <summary>
        /// Speichert ein Recherche host Pzn-liste in die Datenbank
        /// </summary>
        public void saveInDB()
        {
            // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
            CreateTable();

            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                // Every step below shares this one connection and transaction, except the writes
                // done through updatePznList.
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                command.Transaction = transaction;
                
                // Same existence check as rechercheNameExist, but done inside this transaction so
                // the insert decision rests on the same transaction.
                command.CommandText = "SELECT COUNT(*) AS Anzahl FROM NutzerDefRecherche WHERE RechercheName = @rechercheName";
                // Throws if RechercheName is null, because its Length sets the parameter size. The
                // exception is logged and rethrown below.
                command.Parameters.Add("@rechercheName", System.Data.SqlDbType.VarChar, RechercheName.Length);
                command.Parameters["@rechercheName"].Value = this.RechercheName;
                command.Prepare();

                dataReader = command.ExecuteReader();

                int ordAnzahl = dataReader.GetOrdinal("Anzahl");

                dataReader.Read();
                int number = dataReader.GetInt32(ordAnzahl);
                // The reader is closed before the INSERT, because a connection cannot run another
                // command while a reader is still open on it.
                dataReader.Close();
                // Wenn der Recherchename noch nicht in der DB vorhanden ist ...
                if (number < 1)
                {
                    // Only @rechercheName is passed, with no column list, so this relies on the
                    // table taking the name as its only supplied value. The parameter from the
                    // COUNT query is reused.
                    command.CommandText = "INSERT INTO NutzerDefRecherche VALUES (@rechercheName)";                                      
                    command.Prepare();
                    command.ExecuteNonQuery();

                    // Reads back the Id of the row just inserted, matched by the unique name,
                    // within the same transaction.
                    command.CommandText = "SELECT Id  FROM NutzerDefRecherche WHERE RechercheName = @rechercheName";
                    dataReader = command.ExecuteReader();
                    // If no row comes back, PZNId keeps its old value and no PZN links are
                    // written.
                    if (dataReader.HasRows)
                    {
                        int ordId = dataReader.GetOrdinal("Id");
                        dataReader.Read();
                        // From now on, link rows and deletes for this search use this Id.
                        this.PZNId = dataReader.GetInt32(ordId);
                        dataReader.Close();
                        // updatePznList calls methods that each open their own connection and
                        // commit on their own. Their writes are therefore not part of this
                        // transaction and are not rolled back with it.
                        updatePznList();
                    }
                }
                // Behandeln wir den schon vorhandenen Fall
                else
                {
                    // For a name that already exists, PZNId is not read from the database. It must
                    // already hold the existing row's Id, as it does for objects from
                    // GetAllNutzerDefinierteRecherche.
                    updatePznList();
                }
                // Commits the search row. The link rows were already committed separately by
                // updatePznList.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Logs with this instance as the source, then rethrows.
                Log.getInstance().error(this, "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        /// <summary>
        /// Speichert ein PZN in die Tabelle Recherdefpzn
        /// </summary>
        private void saveRecherchePznInDB(NutzerDefinierteRecherchePzn pzn)
        {
            // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
            CreateTable();

            // Called once per list entry from updatePznList. Each call opens a connection, runs a
            // transaction and commits it.
            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                command.Transaction = transaction;

                // Checks whether this search already links this PZN, so a PZN that appears twice
                // in PznList is stored only once.
                command.CommandText = "SELECT COUNT(*) AS Anzahl FROM NutzerDefRecherchePzn WHERE PZN = @Pzn AND PZNId = @pznId";
                // All four parameters are added here even though the COUNT uses only two, because
                // the same command and parameter collection are reused by the INSERT below.
                command.Parameters.Add("@pznId", System.Data.SqlDbType.Int);
                command.Parameters.Add("@pznListId", System.Data.SqlDbType.Int);
                command.Parameters.Add("@Pzn", System.Data.SqlDbType.BigInt);
                // Size comes from Description.Length, so an entry with a null Description throws
                // here and stops the rest of the save.
                command.Parameters.Add("@description", System.Data.SqlDbType.VarChar, pzn.Description.Length);
                command.Parameters["@pznId"].Value = this.PZNId;
                command.Parameters["@pznListId"].Value = pzn.Id;
                command.Parameters["@Pzn"].Value = pzn.Pzn;
                command.Parameters["@description"].Value = pzn.Description;
                command.Prepare();

                // Reads the single count row that COUNT(*) always returns.
                dataReader = command.ExecuteReader();

                int ordAnzahl = dataReader.GetOrdinal("Anzahl");

                dataReader.Read();
                int number = dataReader.GetInt32(ordAnzahl);
                dataReader.Close();
                // Wenn pzn noch nicht in der DB vorhanden ist ...
                if (number <= 0)
                {
                    // Values are in the order search Id, pool entry Id, PZN, description, with no
                    // column list. For PZNId 7 and an entry with Id 12, Pzn 1234567 and
                    // description "X", the new row is (7, 12, 1234567, "X").
                    command.CommandText = "INSERT INTO NutzerDefRecherchePzn VALUES (@pznId, @pznListId, @pzn, @description)";
                    command.Prepare();
                    command.ExecuteNonQuery();
                }
                // Commits this one link row independently of any other entry.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Update der Tabelle NutzerDefRecherchePzn, alle Datsätze beziehen sich diesen Recherchepzn
        /// werden zuertst gelöscht aus der Tabelle und dann neue werden bzw. die vorhandene werden 
        /// hinzugefügt
        /// </summary>
        private void updatePznList()
        {
            // Removes all existing links first, so the stored links end up exactly matching
            // PznList. Entries left out of the list are deleted.
            clearDependency();
            // With a null or empty list only the delete happens, and the search keeps no PZN
            // links.
            if (PznList != null && PznList.Count > 0)
            {
                // Writes entries in list order. Each one is committed on its own, so an exception
                // partway leaves the earlier entries stored and the later ones missing.
                foreach (NutzerDefinierteRecherchePzn pzn in PznList)
                {
                    this.saveRecherchePznInDB(pzn);
                }
            }
        }

        /// <summary>
        /// Alle Datensätze aus der Tabelle NutzerDefRecherchePzn entfernen mit dem 
        /// entsprechenden Recherchepzn
        /// </summary>
        private void clearDependency()
        {
            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();
                command.Transaction = transaction;

                // Deletes every link row of this search, keyed on PZNId. Pool entries in
                // NutzerDefRecherchePznList are left untouched.
                command.CommandText = "DELETE FROM NutzerDefRecherchePzn WHERE PZNId = @pznId";
                command.Parameters.Add("@pznId", System.Data.SqlDbType.Int);
                command.Parameters["@pznId"].Value = PZNId;
                command.Prepare();

                command.ExecuteNonQuery();

                // Commits before updatePznList writes new links, since those use separate
                // connections.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// Recherchename umbenennen
        /// </summary>
        public void renameRecherche(String oldName, String newName)
        {
            // The reader variable is never assigned here and only serves the common cleanup.
            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();
                command.Transaction = transaction;

                // Renames every row whose name equals oldName. It does not use this.RechercheName
                // or PZNId, and it does not change this object's RechercheName. Uniqueness of
                // newName is not checked here.
                command.CommandText = String.Format("UPDATE NutzerDefRecherche " +
                    " SET RechercheName = @newName " +
                    "WHERE RechercheName = @oldName");

                // Parameter sizes come from the string lengths, so a null oldName or newName
                // throws before the update runs.
                command.Parameters.Add("@oldName", System.Data.SqlDbType.VarChar, oldName.Length);
                command.Parameters.Add("@newName", System.Data.SqlDbType.VarChar, newName.Length);

                command.Parameters["@oldName"].Value = oldName;
                command.Parameters["@newName"].Value = newName;
               
                command.Prepare();
                // Zero matched rows is not treated as an error.
                command.ExecuteNonQuery();
                transaction.Commit();
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Alle Recherchen drin bzw all einträge in der Tabelle NutzerDefRecherche 
        /// </summary>
        public static List<NutzerDefinierteRecherche> GetAllNutzerDefinierteRecherche()
        {
            // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
            CreateTable();

            // The list starts empty and stays empty when the tables hold no search.
            List<NutzerDefinierteRecherche> allNutzerDefRecherchen = new List<NutzerDefinierteRecherche>();
            List<NutzerDefinierteRecherchePzn> recherchePznList = new List<NutzerDefinierteRecherchePzn>();
            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.DataSet dataSet = new System.Data.DataSet();
            try
            {
                // This method runs no transaction. It only reads.
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                System.Data.SqlClient.SqlCommand command = connection.CreateCommand();
                connection.Open();

                // The LEFT JOIN keeps searches that have no PZN link: they come back as one row
                // with null link columns. The ORDER BY on r.Id puts all rows of one search next to
                // each other.
                command.CommandText = "SELECT * FROM NutzerDefRecherche r LEFT JOIN NutzerDefRecherchePZN p ON(r.Id = p.PZNId) ORDER BY r.Id";
                // The adapter is built from the command text and the already open connection, so
                // the command object itself is never executed.
                System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(command.CommandText, connection);
                // The joined result is stored under the main table name, which every lookup below
                // must use.
                adapter.Fill(dataSet, TABLENAME);
                // Zusammenstellung der Recherchen
                if (dataSet.Tables[TABLENAME].Rows.Count > 0)
                {
                    // The first row starts the first search. For rows A(Id 1), A(Id 1), B(Id 2), A
                    // is added here and the loop below adds only B.
                    System.Data.DataRow firstDataRow = dataSet.Tables[TABLENAME].Rows[0];

                    String recName = firstDataRow["RechercheName"].ToString();
                    // A direct cast that assumes the Id column is a non-null int, which holds for
                    // the r side of the join.
                    int id = (int)firstDataRow["Id"];

                    // Each call scans the whole joined table for rows with this name. The work
                    // therefore grows with the number of searches times the number of rows.
                    allNutzerDefRecherchen.Add(GetRecherchePznListFromTable(dataSet.Tables[TABLENAME], recName, id));
                    if (dataSet.Tables[TABLENAME].Rows.Count > 1)
                    {
                        // This loop visits the first row again. A new search is added only when
                        // the name differs from the previous one; ORDER BY r.Id brings all rows
                        // of one search together as one run.
                        foreach (System.Data.DataRow dataRow in dataSet.Tables[TABLENAME].Rows)
                        {
                            // A change of name starts the next search. This relies on names being
                            // unique, so one name never occurs in two separate runs.
                            if (dataRow["RechercheName"].ToString() != recName)
                            {
                                recName = dataRow["RechercheName"].ToString();
                                id = (int)dataRow["Id"];
                                // Builds the next search from its first row's Id and every row
                                // carrying its name.
                                allNutzerDefRecherchen.Add(GetRecherchePznListFromTable(dataSet.Tables[TABLENAME], recName, id));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs under a fixed source name and rethrows, so a caller never gets a partly
                // built list.
                Log.getInstance().error("NutzerDefinierteRecherche", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
                // The data set was created before the try block, so it is never null here. It is
                // disposed after the objects have been built from its rows.
                if (dataSet != null)
                    dataSet.Dispose();
            }
            return allNutzerDefRecherchen;
        }

        /// <summary>
        /// Methode zum wandeln der Datentabele in NutzerDefinierte Recherchen Objekt 
        /// </summary>
        private static NutzerDefinierteRecherche GetRecherchePznListFromTable(System.Data.DataTable table, String rechercheName, int id)
        {
            // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
            CreateTable();

            // Collects the PZN entries of one search from the joined table.
            List<NutzerDefinierteRecherchePzn> list = new List<NutzerDefinierteRecherchePzn>();

            foreach (System.Data.DataRow row in table.Rows)
            {
                // Rows are matched by name only, not by Id, so the result depends on names being
                // unique.
                if (row["RechercheName"].ToString() == rechercheName)
                {
                    // Each row is converted on its own. For a search without links the LEFT JOIN
                    // gives DBNull in PZN, the cast to long throws InvalidCastException, and the
                    // catch logs it and skips the row, so that search ends up with an empty list.
                    try
                    {
                        long pzn = (long)row["PZN"];
                        String description = row["Description"].ToString();
                        int pznListId = (int)row["PZNListId"];
                        // The pool entry Id from PZNListId becomes the entry's Id, which deletePzn
                        // and getRecherchePznDependecy later rely on.
                        NutzerDefinierteRecherchePzn pznEntry = new NutzerDefinierteRecherchePzn(pzn, description, pznListId);
                        list.Add(pznEntry);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged but not rethrown, so one bad row does not stop the
                        // other rows or searches from loading.
                        Log.getInstance().error("NutzerDefinierteRecherche", "Exception:", ex);
                    }
                }
            }

            // Stores the search row Id, so the returned object can be saved or deleted without a
            // further lookup.
            return new NutzerDefinierteRecherche(rechercheName, list) { PZNId = id }; ;
        }


        /// <summary>
        /// Löschen eines rows aus der Tabelle NutzerDefRechercehPzn
        /// </summary>
        public static void deleteRecherchePzn(int pznId, long Pzn)
        {
            // Removes one link between a search and a PZN without touching the search row or the
            // pool entry.
            System.Data.SqlClient.SqlConnection connection = null;
            System.Data.SqlClient.SqlCommand command = null;
            System.Data.SqlClient.SqlDataReader dataReader = null;

            try
            {
                connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                command = connection.CreateCommand();
                connection.Open();

                System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                command.Transaction = transaction;

                // Matches both the search Id and the PZN. If the same PZN is linked under
                // different pool entries, all of those links of this search are removed.
                command.CommandText = "DELETE  FROM NutzerDefRecherchePzn WHERE PZNId = @id AND PZN = @pzn";
                command.Parameters.Add("@id", System.Data.SqlDbType.Int);
                command.Parameters.Add("@pzn", System.Data.SqlDbType.BigInt);
                command.Parameters["@id"].Value = pznId;
                command.Parameters["@Pzn"].Value = Pzn;
                command.Prepare();
                command.ExecuteNonQuery();
                // Zero deleted rows is not reported.
                transaction.Commit();
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Only SqlException is caught here. Any other exception leaves the method without
                // being logged, but the connection is still closed in finally.
                Log.getInstance().error("NutzerDefinierteRecherche", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
        }
        #endregion
        #endregion

        #region Private static operations

        /// <summary>
        /// Makes sure catalog STAMM exists and runs the table creation script. It is called at the
        /// start of most database operations, so it runs many times per session.
        /// </summary>
        private static void CreateTable()
        {
            try
            {
                // Datenbank-Catalog STAMM anlegen, wenn dieser noch nicht exisitiert ...
                if (!DBCoreLib.DBWork.isDatabaseCatalogExisting(CATALOGNAME))
                {
                    // Creates the catalog only when DBWork reports it missing, passing the
                    // collation statement that GlobalKonfiguration builds for this catalog.
                    DBCoreLib.DBWork.CreateDatabase(CATALOGNAME, GlobalKonfiguration.GetSQLAlterStatementForDatenbankSortierung(CATALOGNAME));
                }
                
                // This line is logged on every call, whether or not the table already exists.
                Log.getInstance().info(NutzerDefinierteRecherche.TabellenName, String.Format("Erzeuge neue Tabelle {0} ...", NutzerDefinierteRecherche.CatalogTabellenName));

                // The creation script from the resources runs unconditionally in catalog STAMM on
                // every call.
                DBCoreLib.DBWork.executeSQLScript(global::de.bradefen.commonlib.Properties.Resources.NutzerDefRecherche_Create, CATALOGNAME);

                Log.getInstance().info(NutzerDefinierteRecherche.TabellenName, NutzerDefinierteRecherche.CatalogTabellenName + " erfolgreich erzeugt!");
            }
            catch (Exception exc)
            {
                Log.getInstance().error(NutzerDefinierteRecherche.TabellenName, String.Format("Exception beim Erzeugen der neue Tabelle: '{0}'\n\n", NutzerDefinierteRecherche.CatalogTabellenName), exc);
                // Rethrows, so when creation fails, the operation that called CreateTable is
                // aborted before it opens its own connection.
                throw;
            }
        }
        #endregion
        // ==========================================================
        #region Komposition
        /// <summary>
        /// Klasse erstelle eine ArtikelPzns
        /// </summary>
        public class NutzerDefinierteRecherchePzn
        {
            #region vars
            /// <summary>
            /// Selection flag. It starts as false in the constructor, and no method here reads or
            /// stores it.
            /// </summary>
            private bool _Auswahl;
            /// <summary>
            /// PZN value, stored as BigInt in both PZN tables.
            /// </summary>
            private long _Pzn;
            private String _Description;
            /// <summary>
            /// Row Id of the entry in NutzerDefRecherchePznList. In link rows this value is stored
            /// as PZNListId.
            /// </summary>
            private int _Id;
            /// <summary>
            /// Only GetPznList copies the ReadOnly column into this field. Every other way of
            /// creating an entry leaves it false.
            /// </summary>
            private bool readOnly;
            #endregion
            #region Constructors
            /// <summary>
            /// Every new entry starts unselected and with readOnly false.
            /// </summary>
            public NutzerDefinierteRecherchePzn(long pzn, String Description, int id)
            {
                this.Auswahl = false;
                this.Pzn = pzn;
                this.Description = Description;
                this.Id = id;
            }
            #endregion
            #region Properties

            /// <summary>
            /// No setter, so outside this class the flag can only be read.
            /// </summary>
            public bool isReadOnly
            {
                get
                {
                    return readOnly;
                }
            }
            /// <summary>
            /// Plain get and set of the selection flag.
            /// </summary>
            public bool Auswahl
            {
                get { return _Auswahl; }
                set { _Auswahl = value; }
            }
            public int Id
            {
                get { return _Id; }
                set { _Id = value; }
            }
            public long Pzn
            {
                get { return _Pzn; }
                set { _Pzn = value; }
            }
            public String Description
            {
                get { return _Description; }
                set { _Description = value; }
            }
            #endregion
            #region public static Operations
            /// <summary>
            /// Liste der neu erstellte Pzn zurück geben 
            /// </summary>
            public static List<NutzerDefinierteRecherchePzn> GetPznList()
            {
                // Loads every row of NutzerDefRecherchePznList as an entry, including its ReadOnly
                // flag.
                List<NutzerDefinierteRecherchePzn> newPznList = new List<NutzerDefinierteRecherchePzn>();
                System.Data.SqlClient.SqlConnection connection = null;
                System.Data.SqlClient.SqlDataAdapter adapter = null;
                System.Data.DataSet dataSet = new System.Data.DataSet();
                try
                {
                    connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                    System.Data.SqlClient.SqlCommand command = connection.CreateCommand();
                    connection.Open();
                    // The format call just puts the fixed table name into the query.
                    command.CommandText = String.Format("SELECT * FROM {0}", "NutzerDefRecherchePznList");
                    adapter = new System.Data.SqlClient.SqlDataAdapter(command.CommandText, connection);
                    // The filled table is named after the pool table so that the lookup below
                    // finds it.
                    adapter.Fill(dataSet, "NutzerDefRecherchePznList");
                    // DataTable aus Datenbank und umwandeln in 
                    if (dataSet.Tables["NutzerDefRecherchePznList"].Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow dataRow in dataSet.Tables["NutzerDefRecherchePznList"].Rows)
                        {
                            // Direct casts: a null in PZN, Id or ReadOnly throws
                            // InvalidCastException. That exception is logged and rethrown by the
                            // catch below, so the whole load fails rather than skipping the row.
                            long pzn = (long)dataRow["PZN"];
                            int id = (int)dataRow["Id"];
                            String description = dataRow["Description"].ToString();
                            bool readOnly = (bool)dataRow["ReadOnly"];
                            NutzerDefinierteRecherchePzn pzns = new NutzerDefinierteRecherchePzn(pzn, description, id);
                            pzns.Id = id;
                            // Sets the private field directly, which works because this static
                            // method belongs to the same class.
                            pzns.readOnly = readOnly;
                            newPznList.Add(pzns);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs and rethrows. The finally block still disposes the data set, the
                    // adapter and the connection.
                    Log.getInstance().error("NutzerDefinierteRecherchePzn", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                    throw;
                }
                finally
                {
                    if (dataSet != null)
                    {
                        dataSet.Dispose();
                    }
                    if (adapter != null)
                    {
                        adapter.Dispose();
                    }
                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return newPznList;
            }

            /// <summary>
            /// Schreibt einen neuen Eintrag in die Tabelle NutzerDefRecherchePznList
            /// Rückgabe des Ids, der auf die gerade eingefügte pzn zeigt, bei misserfolg
            /// gibt es -1 zurück
            /// </summary>
            /// <param name="pzn">Einzutragende Pzn mit Beschreibung</param>
            public static int writePznInDB(NutzerDefinierteRecherchePzn pzn)
            {
                // Returns the new row's Id, or -1 when the PZN already exists as a non-read-only
                // entry and nothing was inserted.
                int result = -1;
                // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
                CreateTable();
                System.Data.SqlClient.SqlConnection connection = null;
                System.Data.SqlClient.SqlCommand command = null;
                System.Data.SqlClient.SqlDataReader dataReader = null;

                try
                {
                    connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                    command = connection.CreateCommand();
                    connection.Open();

                    System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                    command.Transaction = transaction;

                    // Only rows with ReadOnly = false count. A PZN that exists only as a read-only
                    // entry therefore does not block the insert.
                    command.CommandText = "SELECT COUNT(*) AS Anzahl FROM NutzerDefRecherchePznList WHERE PZN = @Pzn AND ReadOnly = @readOnly";
                    command.Parameters.Add("@Pzn", System.Data.SqlDbType.BigInt);
                    command.Parameters.Add("@readOnly", System.Data.SqlDbType.Bit);
                    // Added now for the INSERT below, which reuses the same parameters. A null
                    // Description throws here because its Length sets the size.
                    command.Parameters.Add("@description", System.Data.SqlDbType.VarChar, pzn.Description.Length);
                    command.Parameters["@Pzn"].Value = pzn.Pzn;
                    // Entries written by this method are always marked not read-only.
                    command.Parameters["@readOnly"].Value = false;
                    command.Parameters["@description"].Value = pzn.Description;
                    command.Prepare();

                    dataReader = command.ExecuteReader();

                    int ordAnzahl = dataReader.GetOrdinal("Anzahl");

                    dataReader.Read();
                    int number = dataReader.GetInt32(ordAnzahl);
                    dataReader.Close();
                    // Pzn schon in der Datenbank vorhanden?
                    if (number <= 0)
                    {
                        // Values are in the order PZN, description, ReadOnly, with no column list.
                        command.CommandText = "INSERT INTO NutzerDefRecherchePznList VALUES (@pzn, @description, @readOnly)";
                        command.Prepare();
                        command.ExecuteNonQuery();
                        // Dann den Id der eingefügten Pzn raussuchen
                        command.CommandText = "SELECT Id FROM NutzerDefRecherchePznList WHERE PZN = @Pzn AND ReadOnly = @readOnly";
                        dataReader = command.ExecuteReader();

                        int ordId = dataReader.GetOrdinal("Id");
                        dataReader.Read();
                        // Reads the first row without checking Read's result.
                        result = dataReader.GetInt32(ordId);
                        dataReader.Close();
                    }

                    // Commits even when nothing was inserted, which only ends the transaction.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("NutzerDefinierteRecherche.NutzerDefinierteRecherchePzn", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                    throw;
                }
                finally
                {
                    if (dataReader != null)
                    {
                        dataReader.Close();
                        dataReader.Dispose();
                    }

                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                // -1 bedeutet misseerfolg, da id nie negativ     
                return result;
            }

            /// <summary>
            /// Schreibt einen neuen Eintrag in die Tabelle NutzerDefRecherchePznList
            /// Rückgabe mit NutzerDefinierteRecherchePZN als result, null bei Misserfolg
            /// </summary>
            /// <param name="pzn"> long Pzn use for Select</param>
            /// <param name="description"> string Description</param>
            public static NutzerDefinierteRecherchePzn writePznInDB(long pzn, String description)
            {
                // Same check and insert as the other overload, but takes raw values and returns a
                // new entry object, or null when the PZN already exists as a non-read-only row.
                NutzerDefinierteRecherchePzn result = null;
                // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
                CreateTable();

                System.Data.SqlClient.SqlConnection connection = null;
                System.Data.SqlClient.SqlCommand command = null;
                System.Data.SqlClient.SqlDataReader dataReader = null;

                try
                {
                    connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                    command = connection.CreateCommand();
                    connection.Open();

                    System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                    command.Transaction = transaction;

                    command.CommandText = "SELECT COUNT(*) AS Anzahl FROM NutzerDefRecherchePznList WHERE PZN = @Pzn AND ReadOnly = @readOnly";
                    command.Parameters.Add("@Pzn", System.Data.SqlDbType.BigInt);
                    command.Parameters.Add("@readOnly", System.Data.SqlDbType.Bit);
                    // A null description throws here, and the exception is logged and rethrown.
                    command.Parameters.Add("@description", System.Data.SqlDbType.VarChar, description.Length);
                    command.Parameters["@Pzn"].Value = pzn;
                    // As in the other overload, the new entry is stored with ReadOnly = false.
                    command.Parameters["@readOnly"].Value = false;
                    command.Parameters["@description"].Value = description;
                    command.Prepare();

                    dataReader = command.ExecuteReader();

                    int ordAnzahl = dataReader.GetOrdinal("Anzahl");

                    dataReader.Read();
                    int number = dataReader.GetInt32(ordAnzahl);
                    dataReader.Close();
                    // Pzn schon in der Datenbank vorhanden?
                    if (number <= 0)
                    {
                        command.CommandText = "INSERT INTO NutzerDefRecherchePznList VALUES (@pzn, @description, @readOnly)";
                        command.Prepare();
                        command.ExecuteNonQuery();
                        // Dann den Id der eingefügten Pzn raussuchen
                        command.CommandText = "SELECT Id FROM NutzerDefRecherchePznList WHERE PZN = @Pzn AND ReadOnly = @readOnly";
                        // Finds the inserted row by PZN among the non-read-only entries.
                        dataReader = command.ExecuteReader();

                        int ordId = dataReader.GetOrdinal("Id");
                        dataReader.Read();
                        int id = dataReader.GetInt32(ordId);
                        // Builds the result only for a non-negative Id. For example, an Id of 15
                        // gives an entry with Pzn pzn, this description, Id 15 and readOnly false.
                        if (id > -1)
                        {
                            result = new NutzerDefinierteRecherchePzn(pzn, description, id);
                        }
                        // The reader is closed before Commit, because an open reader would block
                        // further use of the connection.
                        dataReader.Close();
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("NutzerDefinierteRecherche.NutzerDefinierteRecherchePzn", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                    throw;
                }
                finally
                {
                    if (dataReader != null)
                    {
                        dataReader.Close();
                        dataReader.Dispose();
                    }

                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }

            /// <summary>
            /// Überprüft eine Pzn ob eine Pzn  bereits im Pzn bzw. NutzerDefRecherchePznList exisitiert bzw. vorhanden ist bzw. bereits eingetragen wurde
            /// </summary>
            public static bool PZNExist(long pzn)
            {
                // Returns true if any pool row has this PZN, read-only or not. A PZN that exists
                // only as read-only gives true here, while writePznInDB would still insert it.
                bool result = false;

                // Ggf. noch die Tabelle anlegen, wenn diese nicht vorhanden ist ...
                CreateTable();

                System.Data.SqlClient.SqlConnection connection = null;
                System.Data.SqlClient.SqlCommand command = null;
                System.Data.SqlClient.SqlDataReader dataReader = null;

                try
                {
                    connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                    command = connection.CreateCommand();
                    connection.Open();

                    System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                    command.Transaction = transaction;

                    // Unlike the write methods, this count has no ReadOnly filter.
                    command.CommandText = "SELECT COUNT(*) AS Anzahl FROM NutzerDefRecherchePznList WHERE PZN = @pzn";
                    command.Parameters.Add("@pzn", System.Data.SqlDbType.BigInt);
                    command.Parameters["@pzn"].Value = pzn;
                    command.Prepare();

                    dataReader = command.ExecuteReader();

                    int ordAnzahl = dataReader.GetOrdinal("Anzahl");

                    // COUNT(*) always yields one row, so the result of Read is not checked.
                    dataReader.Read();
                    int number = dataReader.GetInt32(ordAnzahl);
                    dataReader.Close();
                    // Wenn pzn bereits in der DB vorhanden ist ...
                    if (number > 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    Log.getInstance().error(MethodInfo.GetCurrentMethod().Name, "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                    throw;
                }
                finally
                {
                    if (dataReader != null)
                    {
                        dataReader.Close();
                        dataReader.Dispose();
                    }
                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }

                return result;
            }

            /// <summary>
            /// Löscht eine Pzn aus der Datenbank und gibt bei Erfolg true bzw false zurück
            /// </summary>
            public static bool deletePzn(NutzerDefinierteRecherchePzn pzn)
            {
                // Returns true only when PZNExist found the PZN and both deletes ran. It does not
                // tell whether any row was actually removed.
                bool result = false;
                System.Data.SqlClient.SqlConnection connection = null;
                System.Data.SqlClient.SqlCommand command = null;
                System.Data.SqlClient.SqlDataReader dataReader = null;

                try
                {
                    connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                    command = connection.CreateCommand();
                    // This connection is opened before the existence check, but the check itself
                    // runs on its own separate connection.
                    connection.Open();
                    // PZNExist calls CreateTable and uses its own connection. This method's
                    // transaction starts only afterwards.
                    if (PZNExist(pzn.Pzn))
                    {
                        System.Data.SqlClient.SqlTransaction transaction = connection.BeginTransaction();

                        command.Transaction = transaction;

                        // Removes only non-read-only pool rows with this PZN. Read-only rows stay
                        // in place.
                        command.CommandText = "DELETE  FROM NutzerDefRecherchePznList WHERE PZN = @Pzn AND ReadOnly = @readOnly";
                        command.Parameters.Add("@Pzn", System.Data.SqlDbType.BigInt);
                        command.Parameters.Add("@readOnly", System.Data.SqlDbType.Bit);
                        command.Parameters["@Pzn"].Value = pzn.Pzn;
                        command.Parameters["@readOnly"].Value = false;
                        command.Prepare();
                        command.ExecuteNonQuery();

                        // Then removes links from every search that point to this PZN under this
                        // entry's Id.
                        command.CommandText = "DELETE  FROM NutzerDefRecherchePzn WHERE PZN = @Pzn AND PznListId = @Id";
                        // The second statement starts with a fresh parameter set holding only @Pzn
                        // and @Id.
                        command.Parameters.Clear();
                        command.Parameters.Add("@Pzn", System.Data.SqlDbType.BigInt);
                        command.Parameters.Add("@Id", System.Data.SqlDbType.Int);
                        command.Parameters["@Pzn"].Value = pzn.Pzn;
                        command.Parameters["@Id"].Value = pzn.Id;
                        command.Prepare();
                        command.ExecuteNonQuery();

                        transaction.Commit();
                        // Reached only after both deletes succeeded and were committed together.
                        // For a PZN stored only as read-only, the first delete removes nothing,
                        // the matching links are still removed, and the result is true.
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("NutzerDefinierteRecherche.NutzerDefinierteRecherchePzn", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                    throw;
                }
                finally
                {
                    if (dataReader != null)
                    {
                        dataReader.Close();
                        dataReader.Dispose();
                    }
                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }

            #endregion

            #region public instance 

            /// <summary>
            /// Gibt eine Liste der Recherchen die abhängig von dem aktuellen "this" Pzn sind
            /// </summary>
            public List<String> getRecherchePznDependecy()
            {
                // Returns the names of all searches that link this pool entry, found through its
                // Id. The list is empty when there are none.
                List<String> result = new List<string>();
                System.Data.SqlClient.SqlConnection connection = null;
                System.Data.DataSet dataSet = new System.Data.DataSet();
                try
                {
                    connection = DBCoreLib.DBWork.getConnectionForCatalogSTAMM();
                    System.Data.SqlClient.SqlCommand command = connection.CreateCommand();
                    connection.Open();

                    // The entry Id filter is placed inside the ON clause of the inner join, next
                    // to the join condition r.Id = PZNId.
                    StringBuilder builder = new StringBuilder("SELECT RechercheName FROM NutzerDefRecherchePzn p INNER JOIN NutzerDefRecherche r ON(PZNListId = ");
                    builder.Append("@pznListId");
                    builder.Append(" AND r.Id = PZNId)");

                    command.CommandText = builder.ToString();
                    command.Parameters.Add("@pznListId", System.Data.SqlDbType.Int);
                    command.Parameters["@pznListId"].Value = this.Id;
                    // The adapter is built from the command, so the @pznListId parameter set on it
                    // is used.
                    System.Data.SqlClient.SqlDataAdapter adapter = new System.Data.SqlClient.SqlDataAdapter(command);
                    // The result is stored under the main table name and read back under that same
                    // name.
                    adapter.Fill(dataSet, TABLENAME);
                    foreach (System.Data.DataRow dataRow in dataSet.Tables[TABLENAME].Rows)
                    {
                        // Adds one name per link row, in the order the rows come back.
                        String rechecheName = dataRow["RechercheName"].ToString();
                        result.Add(rechecheName);
                    }
                }
                catch (Exception ex)
                {
                    // Logs and rethrows. The finally block still disposes the data set and the
                    // connection.
                    Log.getInstance().error("NutzerDefinierteRecherche.NutzerDefinierteRecherchePzn", "Exception bei Methode: " + MethodInfo.GetCurrentMethod().Name + "():\n\n" + ex.ToString());
                    throw;
                }
                finally
                {
                    if (dataSet != null)
                    {
                        dataSet.Dispose();
                    }
                    if (connection != null)
                    {
                        connection.Close();
                        connection.Dispose();
                    }
                }
                return result;
            }
            #endregion
        }
        #endregion
    }
}
