/*
 * Models the processing state of one e-prescription, serializable to XML, and maps it to rows of
 * the ERezeptStatus table in the EREZEPT catalog. Static members work from an id: an existence
 * check, a single read and a delete. Another static member lists all rows for one apoIK and jjmm
 * pair. Instance members insert, update or delete the row named by the object's own eRezeptId.
 * Every method opens its own connection from DBWork, binds typed parameters, prepares and runs one
 * statement, logs and rethrows failures, and closes resources in finally. Update never creates a
 * row, so a new id needs Insert, and IsERezeptStatusExistingForERezeptId tells which of the two
 * applies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    /// <summary>
    /// XmlSerializer writes the public fields below as elements under an ERezeptStatus root; the
    /// two date fields are excluded.
    /// </summary>
    [XmlRoot("ERezeptStatus")]
    public class ERezeptStatus
    {
        [XmlElement("eRezeptId")]
        public string eRezeptId;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("jjmm")]
        public int jjmm;
        /// <summary>
        /// Stored as smallint and read back with GetInt16, so only values from -32768 to 32767 fit;
        /// statusId is handled the same way.
        /// </summary>
        [XmlElement("zustandId")]
        public int zustandId;
        [XmlElement("statusId")]
        public int statusId;
        /// <summary>
        /// Excluded from XML, so an object deserialized from XML has both dates at
        /// DateTime.MinValue. They are filled only by the constructor, which the database reads
        /// use.
        /// </summary>
        [XmlIgnore]
        public DateTime modifyDate;
        [XmlIgnore]
        public DateTime createDate;

        public ERezeptStatus()
        {

        }

        /// <summary>
        /// Used by both read methods. Insert and Update ignore the two date fields because the
        /// server sets those columns with getDate().
        /// </summary>
        public ERezeptStatus(string eRezeptId, int apoIK, int jjmm, int zustandId, int statusId, DateTime modifyDate, DateTime createDate)
        {
            this.eRezeptId = eRezeptId;
            this.apoIK = apoIK;
            this.jjmm = jjmm;
            this.zustandId = zustandId;
            this.statusId = statusId;
            this.modifyDate = modifyDate;
            this.createDate = createDate;
        }

        public override string ToString()
        {
            return "ERezeptStatus [eRezeptId=" + this.eRezeptId + ", apoIK=" + this.apoIK + ", jjmm=" + this.jjmm + ", zustandId=" + this.zustandId + ", statusId=" + this.statusId + "]";
        }

        /// <summary>
        /// Prüft ob schon eine E-Rezepte ID in der DB vorhanden ist.
        /// </summary>
        /// <param name="eRezeptId">E-Rezept Id welche geprueft werden soll.</param>
        /// <returns>TRUE falls die E-Rezept Id bereits vorhanden ist.</returns>
        internal static bool IsERezeptStatusExistingForERezeptId(string eRezeptId)
        {
            SqlConnection con = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                con.Open();
                SqlCommand countCommand = con.CreateCommand();

                // COUNT(*) returns one row even when nothing matches, so ExecuteScalar yields 0
                // rather than null and the comparison below gives false.
                countCommand.CommandText = "SELECT COUNT(*) AS Anzahl "
                                         + "FROM ERezeptStatus "
                                         + "WHERE ERezeptId = @eRezeptId";

                // Prepare requires a size for variable-length parameters, hence the explicit
                // varchar length of 22 that every method here uses for the id.
                countCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);

                countCommand.Parameters["@eRezeptId"].Value = eRezeptId;

                countCommand.Prepare();

                // Returning from inside try still runs finally, which closes the connection.
                return Convert.ToInt32(countCommand.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                // The method is static, so it logs under the class name and puts the id into the
                // message instead.
                Log.getInstance().error("ERezeptStatus", "Fehler bei Methode IsERezeptStatusExistingForERezeptId() für ERezept-Id:  "
                                        + eRezeptId, e);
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
        /// Erstellt einen neuen Datensatz der Tabelle ERezeptStatus.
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
                insertCommand.CommandTimeout = 240;

                // VALUES is positional, so the table's columns must be ordered as id, ApoIK, JJMM,
                // ZustandId, StatusId and then the two date columns. Both date columns receive the
                // server time at insert, whatever date values the object holds.
                insertCommand.CommandText = "INSERT INTO ERezeptStatus "
                                          + "VALUES (@ERezeptId, @ApoIK, @JJMM, @ZustandId, @StatusId, getDate(), getDate())";

                insertCommand.Parameters.Add("@ERezeptId", SqlDbType.VarChar, 22);
                insertCommand.Parameters.Add("@ApoIK", SqlDbType.Int);
                insertCommand.Parameters.Add("@JJMM", SqlDbType.Int);
                insertCommand.Parameters.Add("@ZustandId", SqlDbType.SmallInt);
                insertCommand.Parameters.Add("@StatusId", SqlDbType.SmallInt);

                insertCommand.Parameters["@ERezeptId"].Value = this.eRezeptId;
                insertCommand.Parameters["@ApoIK"].Value = this.apoIK;
                insertCommand.Parameters["@JJMM"].Value = this.jjmm;
                insertCommand.Parameters["@ZustandId"].Value = this.zustandId;
                insertCommand.Parameters["@StatusId"].Value = this.statusId;

                insertCommand.Prepare();

                insertCommand.ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                Log.getInstance().error(this, "Fehler beim INSERT EREZEPT..ERezeptStatus.", exception);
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
        /// Removes every status row for the id; when nothing matches, nothing is deleted and no
        /// error is raised. It is static so that callers holding only the id need no instance.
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

                deleteCommand.CommandText = "DELETE FROM ERezeptStatus "
                                          + "WHERE ERezeptId = @eRezeptId";

                deleteCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);

                deleteCommand.Parameters["@eRezeptId"].Value = eRezeptId;

                deleteCommand.Prepare();

                deleteCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error("ERezeptStatus", "Exception bei Methode: Delete()", e);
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
        /// Same delete, keyed by this object's eRezeptId; none of the other fields are consulted.
        /// </summary>
        public void Delete()
        {
            SqlConnection con = null;
            SqlCommand deleteCommand = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                deleteCommand = con.CreateCommand();
                con.Open();

                deleteCommand.CommandText = "DELETE FROM ERezeptStatus "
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
        /// Overwrites ApoIK, JJMM, ZustandId and StatusId of the row with this eRezeptId and stamps
        /// ModifyDate with server time, leaving CreateDate unchanged. If no row has the id, zero
        /// rows change, nothing is inserted and no error is raised.
        /// </summary>
        public void Update()
        {
            SqlConnection con = null;
            SqlCommand updateCommand = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                updateCommand = con.CreateCommand();
                con.Open();

                updateCommand.CommandText = "UPDATE ERezeptStatus "
                                          + "SET ApoIK = @ApoIK, "
                                          + "JJMM = @JJMM, "
                                          + "ZustandId = @ZustandId, "
                                          + "StatusId = @StatusId, "
                                          + "ModifyDate = getDate() "
                                          + "WHERE ERezeptId = @eRezeptId";

                updateCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);
                updateCommand.Parameters.Add("@ApoIK", SqlDbType.Int);
                updateCommand.Parameters.Add("@JJMM", SqlDbType.Int);
                updateCommand.Parameters.Add("@ZustandId", SqlDbType.SmallInt);
                updateCommand.Parameters.Add("@StatusId", SqlDbType.SmallInt);

                updateCommand.Parameters["@eRezeptId"].Value = this.eRezeptId;
                updateCommand.Parameters["@ApoIK"].Value = this.apoIK;
                updateCommand.Parameters["@JJMM"].Value = this.jjmm;
                updateCommand.Parameters["@ZustandId"].Value = this.zustandId;
                updateCommand.Parameters["@StatusId"].Value = this.statusId;

                updateCommand.Prepare();

                updateCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: Update()", e);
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
        /// Liefert den E-Rezept Status fuer E-Rezept Id.
        /// </summary>
        /// <param name="eRezeptId">Die E-Rezept Id von welcher der Status geholt werden soll.</param>
        /// <returns>Der Status des E-Rezepts.</returns>
        public static ERezeptStatus GetERezeptStatusFor(string eRezeptId)
        {
            SqlConnection con = null;
            SqlCommand selectCommand = null;
            SqlDataReader dataReader = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                selectCommand = con.CreateCommand();
                con.Open();

                selectCommand.CommandText = "SELECT * FROM ERezeptStatus "
                                          + "WHERE ERezeptID = @eRezeptId";

                selectCommand.Parameters.Add("@eRezeptId", SqlDbType.VarChar, 22);

                selectCommand.Parameters["@eRezeptId"].Value = eRezeptId;

                selectCommand.Prepare();

                dataReader = selectCommand.ExecuteReader();
                // Ordinals come from the result schema, so they resolve even when the query
                // returns no rows, and looking them up once avoids name lookups for every field.
                int apoIKIndex = dataReader.GetOrdinal("ApoIK");
                int jjmmIndex = dataReader.GetOrdinal("JJMM");
                int zustandIdIndex = dataReader.GetOrdinal("ZustandId");
                int statusIdIndex = dataReader.GetOrdinal("StatusId");
                int modifyDateIndex = dataReader.GetOrdinal("ModifyDate");
                int createDateIndex = dataReader.GetOrdinal("CreateDate");

                ERezeptStatus status = null;
                if (dataReader.Read())
                {
                    // GetInt32, GetInt16 and GetDateTime throw on a database NULL, so all these
                    // columns are expected to be non-null.
                    int apoIK = dataReader.GetInt32(apoIKIndex);
                    int jjmm = dataReader.GetInt32(jjmmIndex);
                    // ZustandId and StatusId are smallint columns; GetInt16 reads them and the
                    // values widen to int.
                    int zustandId = dataReader.GetInt16(zustandIdIndex);
                    int statusId = dataReader.GetInt16(statusIdIndex);
                    DateTime modifyDate = dataReader.GetDateTime(modifyDateIndex);
                    DateTime createDate = dataReader.GetDateTime(createDateIndex);

                    // The id comes from the argument, not from the row, so the object carries the
                    // caller's string exactly as it was given.
                    status = new ERezeptStatus(eRezeptId, apoIK, jjmm, zustandId, statusId, modifyDate, createDate);
                }

                return status;
            }
            catch (Exception e)
            {
                Log.getInstance().error("ERezeptStatus", "Exception bei Methode: GetERezeptStatusFor()", e);
                throw;
            }
            finally
            {
                // The reader is closed before its connection. It stays null if the query failed,
                // hence the null checks.
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Liefert alle eRezepte und ihren Status für ein bestimmtes Rechenzentrum ApoIK und einen bestimmten Monat/Jahr jjmm.
        /// Die Reihenfolge ist sortiert aufsteigend nach Zustand und Status.
        /// </summary>
        /// <param name="apoIK">Das RechenzentrumsIK von welchem die eRezepte kommen sollen.</param>
        /// <param name="jjmm">Der Monat und das Jahr von welchem die eRezepte aus der Datenbank rauskommen sollen.</param>
        /// <returns>Liste von ERezeptStatus Objekten.</returns>
        public static List<ERezeptStatus> GetListOfERezeptStatusFor(int apoIK, int jjmm)
        {
            // Created before the query so that the method returns an empty list, never null, when
            // no rows match.
            List<ERezeptStatus> listOfStatus = new List<ERezeptStatus>();

            SqlConnection con = null;
            SqlCommand selectCommand = null;
            SqlDataReader dataReader = null;

            try
            {
                con = DBWork.getConnectionForCatalogEREZEPT();
                selectCommand = con.CreateCommand();
                con.Open();

                // Sorted by ZustandId, then StatusId: rows with pairs (2,1), (1,5) and (1,2) come
                // back as (1,2), (1,5), (2,1). Rows with equal pairs have no fixed order.
                selectCommand.CommandText = "SELECT * FROM ERezeptStatus "
                                          + "WHERE ApoIK = @apoIK "
                                          + "AND JJMM = @jjmm "
                                          + "ORDER BY ZustandId, StatusId";

                selectCommand.Parameters.Add("@apoIK", SqlDbType.Int);
                selectCommand.Parameters.Add("@jjmm", SqlDbType.Int);

                selectCommand.Parameters["@apoIK"].Value = apoIK;
                selectCommand.Parameters["@jjmm"].Value = jjmm;

                selectCommand.Prepare();

                dataReader = selectCommand.ExecuteReader();
                int eRezeptIdIndex = dataReader.GetOrdinal("ERezeptId");
                int apoIkIndex = dataReader.GetOrdinal("ApoIK");
                int jjmmIndex = dataReader.GetOrdinal("JJMM");
                int zustandIdIndex = dataReader.GetOrdinal("ZustandId");
                int statusIdIndex = dataReader.GetOrdinal("StatusId");
                int modifyDateIndex = dataReader.GetOrdinal("ModifyDate");
                int createDateIndex = dataReader.GetOrdinal("CreateDate");

                while (dataReader.Read())
                {
                    // Unlike the single-row lookup, this reads the id from each row.
                    string eRezeptId = dataReader.GetString(eRezeptIdIndex);
                    int apoIk = dataReader.GetInt32(apoIkIndex);
                    int jjm = dataReader.GetInt32(jjmmIndex);
                    int zustandId = dataReader.GetInt16(zustandIdIndex);
                    int statusId = dataReader.GetInt16(statusIdIndex);
                    DateTime modifyDate = dataReader.GetDateTime(modifyDateIndex);
                    DateTime createDate = dataReader.GetDateTime(createDateIndex);

                    ERezeptStatus status = new ERezeptStatus(eRezeptId, apoIk, jjm, zustandId, statusId, modifyDate, createDate);

                    listOfStatus.Add(status);
                }

                return listOfStatus;
            }
            catch (Exception e)
            {
                Log.getInstance().error("ERezeptStatus", "Exception bei Methode: GetListOfERezeptStatusFor()", e);
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }
    }
}
