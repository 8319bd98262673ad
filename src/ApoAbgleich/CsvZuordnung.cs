/*
 * Represents one row of the CsvZuordnungen table, keyed by a hash code, and moves it to and from
 * the STAMM catalog with ADO.NET. Insert writes all ten fields, Delete removes rows by hash code,
 * and GetListeOfCsvZuordnungenFor loads every row for one apoIK and jjmm. Each method opens its
 * own connection and closes it in finally; errors are logged and rethrown to the caller. Equality
 * and hashing use only the hash code, so two objects with the same hash code count as one entry in
 * sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using static De.BradeFen.CommonLib.Objects.CSVAbgleich.PositionCore;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class CsvZuordnung
    {
        private string hashCode;
        private int apoIK;
        private int jjmm;
        private StatusCsv statusCsv;
        private long imageId;
        private int jjmmZugeordnet;
        private int positionZugeordnet;
        private string vorgangsId;
        private int muster16Id;
        private DateTime createDate;

        /// <summary>
        /// Plain assignment of all ten fields, in the column order of the table; no value is
        /// checked.
        /// </summary>
        public CsvZuordnung(string hashCode, int apoIK, int jjmm, StatusCsv statusCsv, long imageId, int jjmmZugeordnet,
            int positionZugeordnet, string vorgangsId, int muster16Id, DateTime createDate)
        {
            this.hashCode = hashCode;
            this.apoIK = apoIK;
            this.jjmm = jjmm;
            this.statusCsv = statusCsv;
            this.imageId = imageId;
            this.jjmmZugeordnet = jjmmZugeordnet;
            this.positionZugeordnet = positionZugeordnet;
            this.vorgangsId = vorgangsId;
            this.muster16Id = muster16Id;
            this.createDate = createDate;
        }

        public string HashCode
        {
            get { return hashCode; }
            set { hashCode = value; }
        }

        public int ApoIK
        {
            get { return apoIK; }
            set { apoIK = value; }
        }

        public int Jjmm
        {
            get { return jjmm; }
            set { jjmm = value; }
        }

        public long ImageId
        {
            get { return imageId; }
            set { imageId = value; }
        }

        public int JjmmZugeordnet
        {
            get { return jjmmZugeordnet; }
            set { jjmmZugeordnet = value; }
        }

        public int PositionZugeordnet
        {
            get { return positionZugeordnet; }
            set { positionZugeordnet = value; }
        }

        public string VorgangsId
        {
            get { return vorgangsId; }
            set { vorgangsId = value; }
        }

        public int Muster16Id
        {
            get { return muster16Id; }
            set { muster16Id = value; }
        }

        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        public StatusCsv StatusCsv
        {
            get { return statusCsv; }
            set { statusCsv = value; }
        }

        /// <summary>
        /// Only hashCode decides equality; all other fields may differ. Two objects whose hashCode
        /// is null are equal, since == on two null strings is true.
        /// </summary>
        public override bool Equals(object obj)
        {
            CsvZuordnung other = obj as CsvZuordnung;
            return other != null && this.hashCode == other.hashCode;
        }

        /// <summary>
        /// Built from hashCode alone, matching Equals, so equal objects give equal hash values. A
        /// null hashCode still hashes without throwing.
        /// </summary>
        public override int GetHashCode()
        {
            return -1162723848 + EqualityComparer<string>.Default.GetHashCode(hashCode);
        }

        /// <summary>
        /// Adds this object as a new row. The statement lists no column names, so the ten values
        /// must follow the table's column order. If the insert fails, the error is logged and
        /// rethrown, and the connection is closed either way.
        /// </summary>
        public void Insert()
        {
            Log.getInstance()
                .info(this, "stamm..CsvZuordnungen - Insert Into DB ...");
            SqlConnection dbConnection = null;
            try
            {
                // The connection comes from DBWork for the STAMM catalog and is opened here; the
                // finally block below closes and disposes it.
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                dbConnection.Open();
                SqlCommand command = dbConnection.CreateCommand();
                // Timeout in seconds, raised above the ADO.NET default of 30.
                command.CommandTimeout = 240;
                command.CommandText =
                    "INSERT INTO CsvZuordnungen VALUES (@HashCode, @ApoIK, @JJMM, @StatusCsv, @ImageId, @JJMMZugeordnet, @PositionZugeordnet, @VorgangsId, @Muster16Id, @CreateDate)";
                command.Parameters.Add("@HashCode", SqlDbType.VarChar, 64);
                command.Parameters.Add("@ApoIK", SqlDbType.Int);
                command.Parameters.Add("@JJMM", SqlDbType.Int);
                command.Parameters.Add("@StatusCsv", SqlDbType.Int);
                command.Parameters.Add("@ImageId", SqlDbType.BigInt);
                command.Parameters.Add("@JJMMZugeordnet", SqlDbType.VarChar, 32);
                command.Parameters.Add("@PositionZugeordnet", SqlDbType.Int);
                command.Parameters.Add("@VorgangsId", SqlDbType.VarChar, 32);
                command.Parameters.Add("@Muster16Id", SqlDbType.Int);
                command.Parameters.Add("@CreateDate", SqlDbType.DateTime);
                command.Parameters["@HashCode"].Value = hashCode;
                command.Parameters["@ApoIK"].Value = apoIK;
                command.Parameters["@JJMM"].Value = jjmm;
                command.Parameters["@StatusCsv"].Value = statusCsv;
                command.Parameters["@ImageId"].Value = imageId;
                command.Parameters["@JJMMZugeordnet"].Value = jjmmZugeordnet;
                command.Parameters["@PositionZugeordnet"].Value = positionZugeordnet;
                command.Parameters["@VorgangsId"].Value = vorgangsId;
                command.Parameters["@Muster16Id"].Value = muster16Id;
                command.Parameters["@CreateDate"].Value = createDate;
                // Prepare needs an explicit size on each variable-length parameter, which is why
                // the VarChar parameters above are declared with lengths.
                command.Prepare();
                command.ExecuteNonQuery();
                Log.getInstance()
                    .info(this, "Hinzufügen erfolgreich!");
            }
            catch (Exception e)
            {
                Log.getInstance()
                    .error(this, "Fehler beim INSERT stamm..CsvZuordnungen.", e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes the database row for this object's current HashCode; the object itself is left
        /// unchanged.
        /// </summary>
        public void Delete()
        {
            Delete(HashCode);
        }

        /// <summary>
        /// Deletes every row with this hash code. A missing row is not an error; ExecuteNonQuery
        /// then just affects zero rows. No command timeout is set here, so the default applies.
        /// </summary>
        public static void Delete(string hashcode2Delete)
        {
            SqlConnection dbConnection = null;
            SqlCommand command = null;
            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                command = dbConnection.CreateCommand();
                dbConnection.Open();
                command.CommandText = "DELETE FROM stamm..CsvZuordnungen WHERE HashCode = @Hashcode";
                command.Parameters.Add("@Hashcode", SqlDbType.VarChar, 64);
                command.Parameters["@Hashcode"].Value = hashcode2Delete;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance()
                    .error("CsvZuordnung",
                        "Exception bei Methode: Delete():\n\n" + e.ToString());

                throw;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when nothing matches. Column ordinals are looked up once, before
        /// the loop, so each row is read by index.
        /// </summary>
        public static List<CsvZuordnung> GetListeOfCsvZuordnungenFor(int apoIK, int jjmm)
        {
            List<CsvZuordnung> listOfCsvZuordnungen = new List<CsvZuordnung>();
            SqlConnection dbConnection = null;
            SqlCommand command = null;
            SqlDataReader reader = null;
            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();
                command = dbConnection.CreateCommand();
                dbConnection.Open();
                // Uses the catalog-qualified name stamm..CsvZuordnungen, while Insert names the
                // table alone and relies on the connection's catalog.
                command.CommandText = "SELECT * FROM stamm..CsvZuordnungen WHERE ApoIK = @ApoIK AND JJMM = @JJMM";
                command.Parameters.Add("@ApoIK", SqlDbType.Int);
                command.Parameters.Add("@JJMM", SqlDbType.Int);
                command.Parameters["@ApoIK"].Value = apoIK;
                command.Parameters["@JJMM"].Value = jjmm;
                command.Prepare();
                reader = command.ExecuteReader();
                int hashCodeColumn = reader.GetOrdinal("HashCode");
                int apoIKColumn = reader.GetOrdinal("ApoIK");
                int jjmmColumn = reader.GetOrdinal("JJMM");
                int statusCsvColumn = reader.GetOrdinal("StatusCsv");
                int imageIdColumn = reader.GetOrdinal("ImageId");
                int jjmmZugeordnetColumn = reader.GetOrdinal("JJMMZugeordnet");
                int positionZugeordnetColumn = reader.GetOrdinal("PositionZugeordnet");
                int vorgangsIdColumn = reader.GetOrdinal("VorgangsId");
                int muster16IdColumn = reader.GetOrdinal("Muster16Id");
                int createDateColumn = reader.GetOrdinal("CreateDate");
                while (reader.Read())
                {
                    // The typed getters throw on NULL, so every selected column must be filled.
                    // StatusCsv is cast from its stored integer without checking that the value is
                    // defined in the enum.
                    CsvZuordnung csvZuordnung = new CsvZuordnung(
                        reader.GetString(hashCodeColumn),
                        reader.GetInt32(apoIKColumn),
                        reader.GetInt32(jjmmColumn),
                        (StatusCsv) reader.GetInt32(statusCsvColumn),
                        reader.GetInt64(imageIdColumn),
                        reader.GetInt32(jjmmZugeordnetColumn),
                        reader.GetInt32(positionZugeordnetColumn),
                        reader.GetString(vorgangsIdColumn),
                        reader.GetInt32(muster16IdColumn),
                        reader.GetDateTime(createDateColumn)
                        );

                    listOfCsvZuordnungen.Add(csvZuordnung);
                }
                // Returning from inside try still runs finally, so the reader and the connection
                // are closed after the list is built.
                return listOfCsvZuordnungen;
            }
            catch (Exception e)
            {
                Log.getInstance()
                    .error("CsvZuordnung",
                        "Exception bei Methode: GetListeOfCsvZuordnungenFor():\n",
                        e);

                throw;
            }
            finally
            {
                // The reader is closed before its connection, the order ADO.NET expects when both
                // are released.
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }

                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }
    }
}
