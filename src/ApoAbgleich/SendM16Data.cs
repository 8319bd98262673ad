/*
 * Represents one image's SendM16Data record, made up of order id, pharmacy IK, new muster16 id and
 * recognition type, and persists it in the SendM16Data table of the apoabgleich catalog. The
 * public XmlElement fields let XmlSerializer carry it as XML. The instance methods insert, update
 * or delete the row for its imageId, and the static methods read one row, count or list all rows,
 * or empty the table. Every method opens its own connection from DBWork, closes and disposes it in
 * finally, and logs any exception before rethrowing it, so callers still see the failure.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    [XmlRoot("SendM16Data")]
    public class SendM16Data {

        /// <summary>
        /// Row key: update, delete, GetFromDBbyImageId and insertOrUpdate all select the row by
        /// this value.
        /// </summary>
        [XmlElement("imageId")]
        public long imageId;

        [XmlElement("auftragsId")]
        public int auftragsId;
        
        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("muster16Id")]
        public int muster16Id;

        /// <summary>
        /// Stored in a TinyInt column, so only values 0 to 255 can be written; it is read back as a
        /// byte and widened to short.
        /// </summary>
        [XmlElement("typeOfRecognition")]
        public short typeOfRecognition;

        /// <summary>
        /// Parameterless constructor for XmlSerializer; all fields start at zero.
        /// </summary>
        public SendM16Data() { }

        /// <summary>
        /// Argument order imageId, auftragsId, apoIK, muster16Id, typeOfRecognition matches the
        /// INSERT's value order, and the read methods pass reader columns in this order.
        /// </summary>
        public SendM16Data(long imageId, int auftragsId, int apoIK, int muster16Id, short typeOfRecognition) {
            this.imageId = imageId;
            this.auftragsId = auftragsId;
            this.apoIK = apoIK;
            this.muster16Id = muster16Id;
            this.typeOfRecognition = typeOfRecognition;
        }

        public override String ToString() {
            return "SendM16Data [imageId=" + imageId + ", auftragsId=" + auftragsId +
                ", apoIK=" + apoIK + ", muster16Id=" + muster16Id + ", typeOfRecognition=" + typeOfRecognition + "]";
        }


        /// <summary>
        /// Writes a new row without looking for an existing one; use insertOrUpdate when the image
        /// may already be stored.
        /// </summary>
        public void insert() {
            SqlConnection conn = null;
           SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();

                cmd = conn.CreateCommand();
                // Allows two minutes for the insert; the other commands keep the SqlCommand
                // default of 30 seconds.
                cmd.CommandTimeout = 120;
                // VALUES without a column list depends on the table's column order: ImageId,
                // AuftragsId, ApoIK, NewMuster16Id, TypeOfRecognition, then the insert time from
                // getDate().
                cmd.CommandText = "INSERT INTO apoabgleich..SendM16Data VALUES (@imageId, @auftragsId, @apoIK, @newMuster16Id, @typeOfRecognition, getDate() )";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@auftragsId", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@newMuster16Id", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@typeOfRecognition", System.Data.SqlDbType.TinyInt);

                cmd.Parameters["@imageId"].Value = this.imageId;
                cmd.Parameters["@auftragsId"].Value = this.auftragsId;
                cmd.Parameters["@apoIK"].Value = this.apoIK;
                cmd.Parameters["@newMuster16Id"].Value = this.muster16Id;
                cmd.Parameters["@typeOfRecognition"].Value = this.typeOfRecognition;

                // All parameters carry fixed-size types, which lets Prepare compile the statement
                // without explicit sizes.
                cmd.Prepare();

                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                // Logs with the order context and rethrows the exception unchanged, so the caller
                // decides how to recover.
                Log.getInstance().error("Auftrag", "Fehler beim INSERT apoabgleich..SendM16Data.", ex);
                throw;
            } finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Overwrites order id, muster16 id, pharmacy and recognition type of every row with this
        /// imageId but leaves the insert timestamp untouched; if no row matches, nothing changes
        /// and no error is raised.
        /// </summary>
        public void update() {
            SqlConnection conn = null;
           SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "UPDATE apoabgleich..SendM16Data " +
                    "SET          AuftragsId        = @auftragsId       " +
                    ", NewMuster16Id     = @newMuster16Id       " +
                    ", ApoIK             = @apoIK       " +
                    ", TypeOfRecognition = @typeOfRecognition  " +
                    "WHERE ImageId = @imageId";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@auftragsId", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@newMuster16Id", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@typeOfRecognition", System.Data.SqlDbType.TinyInt);

                cmd.Parameters["@imageId"].Value = this.imageId;
                cmd.Parameters["@auftragsId"].Value = this.auftragsId;
                cmd.Parameters["@newMuster16Id"].Value = this.muster16Id;
                cmd.Parameters["@apoIK"].Value = this.apoIK;
                cmd.Parameters["@typeOfRecognition"].Value = this.typeOfRecognition;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                // Passes the instance itself as log context, unlike insert, which passes a fixed
                // label.
                Log.getInstance().error(this, "Exception bei Methode: UPDATE apoabgleich..SendM16Data():\n\n" + ex.ToString());
                throw;
            } finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Chooses the write by a prior lookup: a null result from GetFromDBbyImageId leads to
        /// insert, and any found row leads to update. Each step opens its own connection, so this
        /// costs two round trips.
        /// </summary>
        public void insertOrUpdate() {
            if (SendM16Data.GetFromDBbyImageId(this.imageId) == null) {
                this.insert();
            } else {
                this.update();
            }
        }

        /// <summary>
        /// Returns null when no row has the id, and with several matches only the first row read is
        /// used. The imageId argument is placed in the result rather than read from the row.
        /// </summary>
        public static SendM16Data GetFromDBbyImageId(long imageId) {
            SqlConnection conn = null;
           SqlCommand cmd = null;
            SendM16Data sendM16Data = null;
            SqlDataReader dataReader = null;
            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT * FROM apoabgleich..SendM16Data WHERE ImageId = @imageId";

                cmd.Prepare();

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@imageId"].Value = imageId;

                dataReader = cmd.ExecuteReader();

                // Column positions are resolved from the result schema before Read, so they are
                // available even when the result has no rows.
                int IDX_OF_ApoIK = dataReader.GetOrdinal("ApoIK");
                int IDX_OF_AuftragsId = dataReader.GetOrdinal("AuftragsId");
                int IDX_OF_NewMuster16Id = dataReader.GetOrdinal("NewMuster16Id");
                int IDX_OF_TypeOfRecognition = dataReader.GetOrdinal("TypeOfRecognition");

                if (dataReader.Read()) {
                    // TypeOfRecognition is fetched with GetByte to match its TinyInt column.
                    sendM16Data = new SendM16Data(imageId, dataReader.GetInt32(IDX_OF_AuftragsId), dataReader.GetInt32(IDX_OF_ApoIK),
                                                               dataReader.GetInt32(IDX_OF_NewMuster16Id), dataReader.GetByte(IDX_OF_TypeOfRecognition));
                }

                return sendM16Data;
            } catch (Exception ex) {
                Log.getInstance().error("SendM16Data", "Exception bei Methode: GetFromDBbyImageId():\n\n" + ex.ToString());
                throw;
            } finally {
                // The reader is closed before its connection, since an open reader keeps the
                // connection busy.
                if (dataReader != null) {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Counts all rows with count(*); ExecuteScalar returns the first column of the first row,
        /// converted to int, so an empty table yields 0.
        /// </summary>
        public static int GetCountOfSendM16DataFromDB() {
            List<SendM16Data> list = new List<SendM16Data>();

            SqlConnection conn = null;
           SqlCommand cmd = null;
            SqlDataReader dataReader = null;
            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT count(*) AS Anzahl FROM apoabgleich..SendM16Data";

                cmd.Prepare();

                return Convert.ToInt32(cmd.ExecuteScalar());
            } catch (Exception ex) {
                Log.getInstance().error("SendM16Data", "Exception bei Methode: GetCountOfSendM16DataFromDB():\n\n" + ex.ToString());
                throw;
            } finally {
                if (dataReader != null) {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Loads every row into a new list, which is empty when the table is; without ORDER BY the
        /// rows come in whatever order the database returns.
        /// </summary>
        public static List<SendM16Data> GetAllSendM16DataFromDB() {
            List<SendM16Data> list = new List<SendM16Data>();

            SqlConnection conn = null;
           SqlCommand cmd = null;
            SqlDataReader dataReader = null;
            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "SELECT * FROM apoabgleich..SendM16Data";

                cmd.Prepare();

                dataReader = cmd.ExecuteReader();

                // Ordinals are looked up once outside the loop, so each row is read by position
                // instead of by name.
                int IDX_OF_ImageId = dataReader.GetOrdinal("ImageId");
                int IDX_OF_ApoIK = dataReader.GetOrdinal("ApoIK");
                int IDX_OF_AuftragsId = dataReader.GetOrdinal("AuftragsId");
                int IDX_OF_NewMuster16Id = dataReader.GetOrdinal("NewMuster16Id");
                int IDX_OF_TypeOfRecognition = dataReader.GetOrdinal("TypeOfRecognition");

                while (dataReader.Read()) {

                    SendM16Data sendM16Data = new SendM16Data(dataReader.GetInt64(IDX_OF_ImageId), dataReader.GetInt32(IDX_OF_AuftragsId),
                        dataReader.GetInt32(IDX_OF_ApoIK), dataReader.GetInt32(IDX_OF_NewMuster16Id), dataReader.GetByte(IDX_OF_TypeOfRecognition));

                    list.Add(sendM16Data);

                }

                return list;
            } catch (Exception ex) {
                Log.getInstance().error("SendM16Data", "Exception bei Methode: GetAllSendM16DataFromDB():\n\n" + ex.ToString());
                throw;
            } finally {
                if (dataReader != null) {
                    dataReader.Close();
                    dataReader.Dispose();
                }
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Empties the whole table for every image and pharmacy, unlike delete, which removes only
        /// one image's rows.
        /// </summary>
        public static void TruncateTableSendM16Data() {
            SqlConnection conn = null;
           SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "TRUNCATE TABLE apoabgleich..SendM16Data";

                cmd.Prepare();

                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                Log.getInstance().error("SendM16Data", "Exception bei Methode: TruncateTableSendM16Data():\n\n" + ex.ToString());
                throw;
            } finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Removes every row whose ImageId equals this instance's imageId; other fields are not
        /// compared, and finding no matching row is not an error.
        /// </summary>
        public void delete() {
            SqlConnection conn = null;
           SqlCommand cmd = null;

            try {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "DELETE FROM apoabgleich..SendM16Data WHERE ImageId = @imageId\n";

                cmd.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@imageId"].Value = this.imageId;

                cmd.Prepare();

                cmd.ExecuteNonQuery();
            } catch (Exception ex) {
                Log.getInstance().error(this, "Exception bei Methode: delete():\n\n" + ex.ToString());
                throw;
            } finally {
                if (conn != null) {
                    conn.Close();
                    conn.Dispose();
                }
            }
        }
    }
}
