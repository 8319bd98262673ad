/*
 * Represents one row of stamm..SammelEinspruchsTexte: an id, a Beschreibung, a compressed byte
 * array with its stored length, and the last change time. The text stays zipped in memory and in
 * the database, and is unpacked through Zipping only when asked for as a string or as raw bytes.
 * Insert, Update, Delete and GetAlleSammelEinspruchsTexte each open their own STAMM connection,
 * run one statement, log and rethrow failures, and close the connection in finally. SizeOfData
 * travels with the blob and sizes the reader's buffer, so it must match the byte array's length.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;
using De.BradeFen.DBCoreLib;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class SammelEinspruchsText
    {
        /// <summary>
        /// Identifies the row for Delete and Update and is fixed at construction. Insert never sets
        /// it, since that method is static and creates no object.
        /// </summary>
        private readonly int id;
        private string beschreibung;
        private byte[] einspruchsTextAsZippedByteArray;
        /// <summary>
        /// Update rewrites this from the array's length before saving, while Insert takes the value
        /// from the caller.
        /// </summary>
        private int sizeOfData;
        /// <summary>
        /// Set only by the constructor. Update stamps the database with getDate() but does not
        /// refresh this field.
        /// </summary>
        private DateTime lastChange;

        public int Id
        {
            get { return id; }
        }

        public byte[] EinspruchsTextAsZippedByteArray
        {
            get { return einspruchsTextAsZippedByteArray; }
            set { einspruchsTextAsZippedByteArray = value; }
        }

        public string Beschreibung
        {
            get { return beschreibung; }
            set { beschreibung = value; }
        }

        /// <summary>
        /// Decompresses the stored bytes and returns them decoded as UTF-8 text.
        /// </summary>
        public string EinspruchsTextAsPlainString()
        {
            return Zipping.DekomprimiereDatenAsUtf8String(einspruchsTextAsZippedByteArray);
        }

        /// <summary>
        /// A null array yields an empty array without calling Zipping. Otherwise the method returns
        /// what Zipping.DekomprimiereDaten makes of the stored bytes.
        /// </summary>
        public byte[] EinspruchsTextAsRtfByteDataUnzipped()
        {
            if (einspruchsTextAsZippedByteArray == null)
            {
                return new byte[0];
            }

            return Zipping.DekomprimiereDaten(einspruchsTextAsZippedByteArray);
        }

        public SammelEinspruchsText(
           int id,
           string beschreibung,
           byte[] einspruchsTextAsZippedByteArray,
           int sizeOfData,
           DateTime lastChange
        )
        {
            this.id = id;
            this.beschreibung = beschreibung;
            this.einspruchsTextAsZippedByteArray = einspruchsTextAsZippedByteArray;
            this.sizeOfData = sizeOfData;
            this.lastChange = lastChange;
        }

        /// <summary>
        /// Deletes the row with this object's id. The object keeps its data, and a missing row
        /// raises no error.
        /// </summary>
        public void Delete()
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbCommand = dbConnection.CreateCommand();

                dbConnection.Open();

                dbCommand.CommandText =
                    "DELETE FROM stamm..SammelEinspruchsTexte " +
                    "WHERE Id = @id";

                dbCommand.Parameters.Add("@id", System.Data.SqlDbType.Int);
                dbCommand.Parameters["@id"].Value = this.id;

                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                // The failure is logged with this instance as source and then rethrown by a bare
                // throw, which keeps the original stack.
                Log.getInstance().error(this, "Exception bei Methode: Delete():\n\n" + ex.ToString());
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
        /// The caller's sizeOfData becomes both the VarBinary parameter size and the stored
        /// SizeOfData. It must equal the array's length so the full blob is sent and later read
        /// back in full.
        /// </summary>
        public static void Insert(
           string beschreibung,
           byte[] anschreibenTextAsZippedByteArray,
           int sizeOfData
            )
        {
            // Together with the success message after ExecuteNonQuery, this line lets the log show
            // whether an insert that was started completed.
            Log.getInstance().info("SammelEinspruchsText", "stamm..SammelEinspruchsTexte - Insert Into DB ...");

            SqlConnection dbConnection = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbConnection.Open();

                SqlCommand dbCommand = dbConnection.CreateCommand();

                // Gives the insert up to 240 seconds before SqlClient times out.
                dbCommand.CommandTimeout = 240;

                dbCommand.CommandText =
                    "INSERT INTO " +
                    "stamm..SammelEinspruchsTexte (Beschreibung, EinspruchsText, SizeOfData, LastChange) " +
                    "VALUES (@beschreibung, @einspruchsText, @sizeOfData, getDate())";

                // Beschreibung is declared with size 100, so longer descriptions are truncated
                // when sent.
                dbCommand.Parameters.Add("@beschreibung", SqlDbType.VarChar, 100);
                dbCommand.Parameters.Add("@einspruchsText", SqlDbType.VarBinary, sizeOfData);
                dbCommand.Parameters.Add("@sizeOfData", SqlDbType.Int);

                dbCommand.Parameters["@beschreibung"].Value = beschreibung;
                dbCommand.Parameters["@einspruchsText"].Value = anschreibenTextAsZippedByteArray;
                dbCommand.Parameters["@sizeOfData"].Value = sizeOfData;

                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();

                Log.getInstance().info("SammelEinspruchsText", "Insert erfolgreich!");

                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("SammelEinspruchsText", "Fehler beim INSERT stamm..SammelEinspruchsTexte.", ex);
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
        /// Writes the current description and bytes back by Id and stamps LastChange with the
        /// server time.
        /// </summary>
        public void Update()
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbCommand = dbConnection.CreateCommand();

                dbConnection.Open();

                dbCommand.CommandText =
                    "UPDATE stamm..SammelEinspruchsTexte " +
                    "SET " +
                    "Beschreibung   = @beschreibung, " +
                    "EinspruchsText = @einspruchsText, " +
                    "SizeOfData     = @sizeOfData, " +
                    "LastChange     = getDate() " +
                    "WHERE Id = @id";

                // Recomputes the size from the current array before the parameters are built, so
                // the VarBinary size and the stored SizeOfData match what is written. A null array
                // throws here and goes through the catch block.
                this.sizeOfData = this.einspruchsTextAsZippedByteArray.Length;
                dbCommand.Parameters.Add("@id", SqlDbType.Int);
                dbCommand.Parameters.Add("@beschreibung", SqlDbType.VarChar, 100);
                dbCommand.Parameters.Add("@einspruchsText", SqlDbType.VarBinary, sizeOfData);
                dbCommand.Parameters.Add("@sizeOfData", SqlDbType.Int);

                dbCommand.Parameters["@id"].Value = this.id;
                dbCommand.Parameters["@beschreibung"].Value = this.beschreibung;
                dbCommand.Parameters["@einspruchsText"].Value = this.einspruchsTextAsZippedByteArray;
                dbCommand.Parameters["@sizeOfData"].Value = this.sizeOfData;

                dbCommand.Prepare();
                dbCommand.ExecuteNonQuery();
                return;
            }
            catch (Exception ex)
            {
                Log.getInstance().error(this, "Exception bei Methode: update stamm..SammelEinspruchsTexte():\n\n" + ex.ToString());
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

        public static List<SammelEinspruchsText> GetAlleSammelEinspruchsTexte()
        {
            SqlConnection dbConnection = null;
            SqlCommand dbCommand = null;

            List<SammelEinspruchsText> retList = new List<SammelEinspruchsText>();

            SqlDataReader dataReader = null;

            try
            {
                dbConnection = DBWork.getConnectionForCatalogSTAMM();

                dbCommand = dbConnection.CreateCommand();

                dbConnection.Open();

                // Rows come ordered by Beschreibung, and each becomes a new object.
                dbCommand.CommandText =
                    "SELECT * FROM stamm..SammelEinspruchsTexte ORDER BY Beschreibung";

                dbCommand.Prepare();

                dataReader = dbCommand.ExecuteReader();

                int iId = dataReader.GetOrdinal("Id");
                int iBeschreibung = dataReader.GetOrdinal("Beschreibung");
                int iEinspruchsText = dataReader.GetOrdinal("EinspruchsText");
                int iSizeOfData = dataReader.GetOrdinal("SizeOfData");
                int iLastChange = dataReader.GetOrdinal("LastChange");

                while (dataReader.Read())
                {
                    // SizeOfData decides the buffer length; a value of 1,024 gives a 1,024-byte
                    // array. GetBytes then copies into it from offset 0, and its returned count is
                    // not checked, so the array matches the blob only when SizeOfData does.
                    int lengthOfData = dataReader.GetInt32(iSizeOfData);

                    byte[] byteArrayAnschreiben = new byte[lengthOfData];

                    dataReader.GetBytes(iEinspruchsText, 0L, byteArrayAnschreiben, 0, lengthOfData);

                    // GetString and GetDateTime throw on NULL, so a NULL Beschreibung or
                    // LastChange aborts the whole read.
                    SammelEinspruchsText einspruchsText = new SammelEinspruchsText(
                        dataReader.GetInt32(iId),
                        dataReader.GetString(iBeschreibung),
                        byteArrayAnschreiben,
                        lengthOfData,
                        dataReader.GetDateTime(iLastChange)
                        );

                    retList.Add(einspruchsText);
                }

                return retList;
            }
            catch (Exception ex)
            {
                Log.getInstance().error("SammelEinspruchsText", "Exception bei Methode: GetAlleSammelEinspruchsTexte():\n\n" + ex.ToString());
                throw;
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                    dataReader.Dispose();
                }

                if (dbConnection != null)
                {
                    dbConnection.Close();
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns Beschreibung, so displays built on ToString show the description.
        /// </summary>
        public override string ToString()
        {
            return beschreibung;
        }
    }
}
