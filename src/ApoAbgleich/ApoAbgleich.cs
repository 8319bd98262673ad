/*
 * Holds the data that the apoabgleich side works with. AdhocResponse bundles three caller-supplied
 * lists with an Arzneimitteldaten object built from a CSV array, and AmpelStatistik carries four
 * counters. ApoabgleichDiffData is an XML-serialized record per image whose checked state is
 * mirrored in the apoabgleich..ApoAbgleichChecked table. The checked flag itself is excluded from
 * XML, so the stored state is read through IsCheckedSQL, which counts rows for the record's
 * imageId. setChecked and setUnchecked first change the in-memory flag and then insert or delete
 * the row. Each database method opens its own connection, logs and rethrows any exception, and
 * closes the connection in finally.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Objects.apoarchiv;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class AdhocResponse
    {
        /// <summary>
        /// Stays null unless the four-argument constructor received a non-null CSV array.
        /// </summary>
        private Arzneimitteldaten arzneimitteldaten;
        private List<FlatRezept> listOfFlatRezepte = new List<FlatRezept>();
        private List<FiveRxData> listOfFiveRxData = new List<FiveRxData>();
        private List<ArztVerordZeilen> listOfArztVerordZeilen = new List<ArztVerordZeilen>();
        /// <summary>
        /// True only when verarbeiteArzneiData saw at least one CSV entry; the parameterless
        /// constructor leaves it false.
        /// </summary>
        private bool hasData;

        public bool HasArzneiData
        {
            get { return hasData; }
        }

        public List<FiveRxData> ListOfFiveRxData
        {
            get { return listOfFiveRxData; }
        }

        public Arzneimitteldaten Arzneimitteldaten
        {
            get { return arzneimitteldaten; }
        }

        public List<FlatRezept> ListOfFlatRezepte
        {
            get { return listOfFlatRezepte; }
        }

        public List<ArztVerordZeilen> ListOfArztVerordZeilen
        {
            get { return listOfArztVerordZeilen; }
            set { this.listOfArztVerordZeilen = value; }
        }

        public AdhocResponse()
        {
        }

        /// <summary>
        /// The three lists are stored as given, not copied, so later changes by the caller show
        /// through the getters. A null list argument replaces the empty default with null.
        /// </summary>
        public AdhocResponse(List<FlatRezept> listOfFlatRezepte, List<FiveRxData> listOfFiveRxData, List<ArztVerordZeilen> listOfArztVerordZeilen,
            string[] csvArrayArzneiData)
        {
            this.listOfFlatRezepte = listOfFlatRezepte;
            this.listOfFiveRxData = listOfFiveRxData;
            this.listOfArztVerordZeilen = listOfArztVerordZeilen;
            if (csvArrayArzneiData != null)
            {
                verarbeiteArzneiData(csvArrayArzneiData);
            }
        }

        private void verarbeiteArzneiData(string[] csvArrayArzneiData)
        {
            // Both date values come from the current clock and are converted to int, so the
            // resulting object depends on when the response is built.
            arzneimitteldaten = new Arzneimitteldaten(Convert.ToInt32(Tools.getDateNowYYYYMM()),
                Convert.ToInt32(Tools.getDateNowYYYYMMTT()), csvArrayArzneiData);
            // The null test repeats the constructor's guard. With an empty array the
            // Arzneimitteldaten object is still created, but HasArzneiData reports false.
            hasData = csvArrayArzneiData != null && csvArrayArzneiData.Length > 0;
        }
    }

    /// <summary>
    /// Four settable counters with no logic of their own; each starts at zero.
    /// </summary>
    public class AmpelStatistik
    {
        public int cntGruen  { get; set; }
        public int cntGelb  { get; set; }
        public int cntRot  { get; set; }
        public int cntAnzahlNichtAbrechenbar  { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes every public field as an XML element of the given name and needs the
    /// parameterless constructor to rebuild the object on the receiving side.
    /// </summary>
    [XmlRoot("ApoabgleichDiffData")]
    public class ApoabgleichDiffData
    {
        [XmlElement("muster16Id")] public long muster16Id;

        [XmlElement("apoIK")] public int apoIK;

        [XmlElement("auftragsId")] public int auftragsId;

        [XmlElement("imageId")] public long imageId;

        [XmlElement("fkz")] public int fkz;

        [XmlElement("plausiState")] public byte plausiState;

        [XmlElement("typeOfRecognition")] public byte typeOfRecognition;

        [XmlElement("eingangsDatum")] public string eingangsDatum;

        [XmlElement("aesKeyBase64")] public string aesKeyBase64;

        [XmlElement("versNr")] public string versNr;

        [XmlElement("kassenIK")] public int kassenIK;

        [XmlElement("brutto")] public int brutto;

        [XmlElement("zuzahlung")] public int zuzahlung;

        [XmlElement("abgabedatumYYYYMMDD")] public int abgabedatumYYYYMMDD;

        [XmlElement("pzn1")] public long pzn1;

        [XmlElement("pzn2")] public long pzn2;

        [XmlElement("pzn3")] public long pzn3;

        [XmlElement("pzn4")] public long pzn4;

        [XmlElement("faktor1")] public int faktor1;

        [XmlElement("faktor2")] public int faktor2;

        [XmlElement("faktor3")] public int faktor3;

        [XmlElement("faktor4")] public int faktor4;

        [XmlElement("tax1")] public int tax1;

        [XmlElement("tax2")] public int tax2;

        [XmlElement("tax3")] public int tax3;

        [XmlElement("tax4")] public int tax4;

        [XmlElement("hasFiveRxData")] public bool hasFiveRxData;

        /// <summary>
        /// Marked XmlIgnore, so it never travels in XML. After deserialization it is false until
        /// set locally; IsCheckedSQL is the way to read the stored state.
        /// </summary>
        [XmlIgnore] public bool isChecked;

        [XmlIgnore]
        public bool IsChecked
        {
            get => isChecked;
            set => isChecked = value;
        }

        public ApoabgleichDiffData()
        {
        }

        /// <summary>
        /// Uses the same Tools parser as SyncData.getLastChangeDateAsDateTime, so eingangsDatum
        /// must be in the string format that helper expects.
        /// </summary>
        public DateTime getEingangsdatum()
        {
            return Tools.getApoarchivDateTimeFromString(eingangsDatum);
        }

        /// <summary>
        /// Checkt, ob der Record in der apoabgleich-DB als checked gekennzeichnet ist.
        /// </summary>
        /// <returns></returns>
        public bool IsCheckedSQL()
        {
            SqlConnection conn = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                // Counting instead of reading a row makes the result true for one or several rows
                // with this imageId and false for none.
                cmd.CommandText = "SELECT COUNT(*) AS Anzahl FROM apoabgleich..ApoAbgleichChecked WHERE ImageId = @ImageId";
                cmd.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@ImageId"].Value = imageId;

                cmd.Prepare();
                return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler bei Methode IsCheckedSQL()", e);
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

        /// <summary>
        /// Löscht den ggf in der DB vorhandenen SyncAbgle Record.
        /// </summary>
        public void setUnchecked()
        {
            // The flag is cleared before the database call, so it stays false even when the delete
            // throws. Deleting when no row exists affects zero rows and raises no error.
            isChecked = false;
            SqlConnection conn = null;
            SqlCommand cmd = null;

            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                cmd = conn.CreateCommand();
                conn.Open();

                cmd.CommandText = "DELETE FROM apoabgleich..ApoAbgleichChecked WHERE ImageId = @ImageId";
                cmd.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@ImageId"].Value = imageId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Exception bei Methode: setUnchecked():\n\n" + e.ToString());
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


        // Erstellt den AbgleichSynch Record in der apoabgleich DB
        public void setChecked()
        {
            isChecked = true;
            // The existence check opens its own connection and returns early, so repeated calls
            // for the same imageId do not add a second row.
            if (IsCheckedSQL())
            {
                return;
            }

            SqlConnection conn = null;
            try
            {
                conn = DBWork.getConnectionForCatalogAPOABGLEICH();
                conn.Open();
                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandTimeout = 240;
                // The new row holds the image id and the server's current time from getDate(). The
                // value list relies on the table's column order.
                cmd.CommandText = "INSERT INTO apoabgleich..ApoAbgleichChecked VALUES (@ImageId, getDate())";
                cmd.Parameters.Add("@ImageId", System.Data.SqlDbType.BigInt);
                cmd.Parameters["@ImageId"].Value = imageId;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Fehler beim setChecked() apoabgleich..ApoAbgleichChecked", e);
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
