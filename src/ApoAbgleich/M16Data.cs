/*
 * Carries the Muster-16 recognition results of one image, serialised to XML under the root M16Data
 * with one element per field. update writes them into the matching row of apoabgleich..Images. It
 * opens its own connection, sets the five result columns for the row whose ImageId equals imageId,
 * and closes the connection in finally.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Daten für Muster-16-Felder im Image
    /// </summary>
    [XmlRootAttribute("M16Data")]
    public class M16Data
    {
        [XmlElement("imageId")]
        public Int64 imageId;
        [XmlElement("muster16Id")]
        public Int32 muster16Id;
        [XmlElement("typeOfRecognition")]
        public Int16 typeOfRecognition;
        [XmlElement("isFiveRxDataAvailable")]
        public bool isFiveRxDataAvailable;
        [XmlElement("plausiText")]
        public string plausiText;
        [XmlElement("plausiState")]
        public Int16 plausiState;

        /// <summary>
        /// XmlSerializer requires a public parameterless constructor, which it uses to create the
        /// object before filling the fields.
        /// </summary>
        public M16Data() { }

        public M16Data(Int64 imageId, Int32 muster16Id, Int16 typeOfRecognition, bool isFiveRxDataAvailable, string plausiText, Int16 plausiState)
        {
            this.imageId = imageId;
            this.muster16Id = muster16Id;
            this.typeOfRecognition = typeOfRecognition;
            this.isFiveRxDataAvailable = isFiveRxDataAvailable;
            this.plausiText = plausiText;
            this.plausiState = plausiState;
        }
        /// <summary>
        /// plausiText and plausiState are left out of this text.
        /// </summary>
        public override string ToString()
        {
            return "M16Data [imageId=" + imageId + ", muster16Id=" + muster16Id +
                    ", typeOfRecognition=" + typeOfRecognition + ", isFiveRxDataAvailable=" + isFiveRxDataAvailable + "]";
        }

        /// <summary>
        /// Aktualisiert einen in Image vorhandenen Datensatz.
        /// </summary>
        public void update()
        {
            SqlConnection conn = null;
            SqlCommand command = null;
            try
            {
                // ApoAbgleich Verbindung erzeugen
                conn = De.BradeFen.DBCoreLib.DBWork.getConnectionForCatalogAPOABGLEICH();
                command = conn.CreateCommand();

                conn.Open();
                // Only updates; if no row has this ImageId, zero rows change and no error is
                // raised, so nothing is stored for that image.
                command.CommandText = "UPDATE apoabgleich..Images SET " +
                        "  Muster16Id            = @muster16Id " +
                        "  , TypeOfRecognition     = @typeOfRecognition " +
                        "  , IsFiveRxDataAvailable = @isFiveRxDataAvailable " +
                        "  , PlausiText            = @plausiText " +
                        "  , PlausiState           = @plausiState " +
                        "WHERE ImageId = @imageId";
                command.Parameters.Add("@imageId", System.Data.SqlDbType.BigInt);
                command.Parameters.Add("@muster16Id", System.Data.SqlDbType.Int);
                // TinyInt holds 0 to 255, so typeOfRecognition and plausiState, though Int16 here,
                // must stay in that range for the update to succeed.
                command.Parameters.Add("@typeOfRecognition", System.Data.SqlDbType.TinyInt);
                command.Parameters.Add("@isFiveRxDataAvailable", System.Data.SqlDbType.Bit);
                // An explicit size is needed because Prepare requires one for variable-length
                // parameters; 1600 is the largest length passed for plausiText.
                command.Parameters.Add("@plausiText", System.Data.SqlDbType.VarChar, 1600);
                command.Parameters.Add("@plausiState", System.Data.SqlDbType.TinyInt);
                command.Parameters["@imageId"].Value = imageId;
                command.Parameters["@muster16Id"].Value = muster16Id;
                command.Parameters["@typeOfRecognition"].Value = typeOfRecognition;
                command.Parameters["@isFiveRxDataAvailable"].Value = isFiveRxDataAvailable;
                // A null plausiText is stored as an empty string instead of being passed as a null
                // parameter value.
                command.Parameters["@plausiText"].Value = (plausiText == null) ? "" : plausiText;
                command.Parameters["@plausiState"].Value = plausiState;
                command.Prepare();
                command.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: M16Data.update() von apoabgleich..Images:\n\n"
                                              + e.ToString());
                // Logged with the full exception text and rethrown, so the caller decides how to
                // react to a failed update.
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
    }
}
