/*
 * Holds one ApoRadar status row per apoIK and funktionsName and moves it between XML and the
 * AporadarData table of the STAMM catalog. A row carries up to five counts, five info texts, a
 * retrieval time in milliseconds and a limit flag. The instance method Insert writes the current
 * field values, while the static methods read, count, delete or pick a time across the rows of one
 * apoIK. Every database method opens its own connection from DBWork, logs and rethrows any
 * exception, and closes and disposes the connection in finally. The XmlRoot and XmlElement
 * attributes fix the element names XmlSerializer uses.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ApoRadar.DTOs {

    [XmlRoot("AporadarData")]
    public class AporadarData {

        [XmlElement("funktionsName")]
        public string funktionsName;
        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("jjmm")]
        public int jjmm;
        [XmlElement("anzahl1")]
        public int anzahl1;
        [XmlElement("anzahl2")]
        public int anzahl2;
        [XmlElement("anzahl3")]
        public int anzahl3;
        [XmlElement("anzahl4")]
        public int anzahl4;
        /// <summary>
        /// Without an XmlElement attribute, XmlSerializer still writes and reads this public field
        /// under its own name.
        /// </summary>
        public int anzahl5;
        [XmlElement("abrufZeitpunktInMS")]
        public long abrufZeitpunktInMS;
        [XmlElement("isLimited")]
        public bool isLimited;
        /// <summary>
        /// The text fields start as empty strings, so an instance made by the parameterless
        /// constructor, or deserialized from XML without these elements, carries "" rather than
        /// null.
        /// </summary>
        [XmlElement("infoText1")]
        public string infoText1 = "";
        [XmlElement("infoText2")]
        public string infoText2 = "";
        [XmlElement("infoText3")]
        public string infoText3 = "";
        [XmlElement("infoText4")]
        public string infoText4 = "";
        public string infoText5 = "";


        /// <summary>
        /// XmlSerializer needs this constructor: it creates the instance this way and then fills in
        /// the fields.
        /// </summary>
        public AporadarData() {
        }

        /// <summary>
        /// Leaves anzahl5 at 0 and infoText5 at its "" initializer, so Insert writes those values
        /// for the fifth slot.
        /// </summary>
        public AporadarData(string funktionsName, int apoIK, 
            int jjmm, int anzahl1, int anzahl2, int anzahl3, int anzahl4, 
            string infoText1, string infoText2, string infoText3, string infoText4,
            long abrufZeitpunktInMS, bool isLimited) {
            this.funktionsName = funktionsName;
            this.apoIK = apoIK;
            this.jjmm = jjmm;
            this.anzahl1 = anzahl1;
            this.anzahl2 = anzahl2;
            this.anzahl3 = anzahl3;
            this.anzahl4 = anzahl4;
            this.infoText1 = infoText1;
            this.infoText2 = infoText2;
            this.infoText3 = infoText3;
            this.infoText4 = infoText4;
            this.abrufZeitpunktInMS = abrufZeitpunktInMS;
            this.isLimited = isLimited;
        }
        /// <summary>
        /// GetAporadarDataFor uses this overload, so rows read from the table keep their fifth
        /// count and text.
        /// </summary>
        public AporadarData(string funktionsName, int apoIK,
            int jjmm, int anzahl1, int anzahl2, int anzahl3, int anzahl4, int anzahl5,
            string infoText1, string infoText2, string infoText3, string infoText4, string infoText5,
            long abrufZeitpunktInMS, bool isLimited) {
            this.funktionsName = funktionsName;
            this.apoIK = apoIK;
            this.jjmm = jjmm;
            this.anzahl1 = anzahl1;
            this.anzahl2 = anzahl2;
            this.anzahl3 = anzahl3;
            this.anzahl4 = anzahl4;
            this.anzahl5 = anzahl5;
            this.infoText1 = infoText1;
            this.infoText2 = infoText2;
            this.infoText3 = infoText3;
            this.infoText4 = infoText4;
            this.infoText5 = infoText5;
            this.abrufZeitpunktInMS = abrufZeitpunktInMS;
            this.isLimited = isLimited;
        }

        public override string ToString() {
            return "AporadarData [" +
                "funktionsName=" + funktionsName +
                ", apoIK=" + apoIK +
                ", jjmm=" + jjmm +
                ", anzahl1=" + anzahl1 +
                ", anzahl2=" + anzahl2 +
                ", anzahl3=" + anzahl3 +
                ", anzahl4=" + anzahl4 +
                ", anzahl5=" + anzahl5 +
                ", infoText1=" + infoText1 +
                ", infoText2=" + infoText2 +
                ", infoText3=" + infoText3 +
                ", infoText4=" + infoText4 +
                ", infoText5=" + infoText5 +
                ", abrufZeitpunktInMS=" + abrufZeitpunktInMS +
                ", isLimited=" + isLimited +
                "]";
        }

        /// <summary>
        /// Removes every row of this apoIK across all Funktionen; an IK with no rows is not an
        /// error, because ExecuteNonQuery then simply affects zero rows.
        /// </summary>
        public static void Delete(int apoIK) { 
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "DELETE FROM AporadarData WHERE ApoIK = @apoIK";
                // Prepare needs each parameter's type set up front, and variable-length types such
                // as VarChar also need the explicit size given in the other methods.
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error("AporadarData", "Exception bei Methode: Delete()", e);
                // throw; rethrows the original exception with its stack trace after the log entry,
                // so callers still see the failure.
                throw;
            }
            finally {
                // Runs on success and on failure alike; myConnection is null here only when
                // DBWork.getConnectionForCatalogSTAMM itself threw.
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }
        /// <summary>
        /// Narrower delete that removes only the rows of this apoIK whose Funktionsname equals the
        /// bound value.
        /// </summary>
        public static void Delete(int apoIK, string funktionsName) {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "DELETE FROM AporadarData WHERE ApoIK = @apoIK AND Funktionsname = @funktionsname";
                cmd.Parameters.Add("@apoIK", System.Data.SqlDbType.Int);
                // Size 32 matches the binding of the same column in Insert.
                cmd.Parameters.Add("@funktionsname", System.Data.SqlDbType.VarChar, 32);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Parameters["@funktionsname"].Value = funktionsName;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            }
            catch (Exception e) {
                Log.getInstance().error("AporadarData", "Exception bei Methode: Delete()", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }
        /// <summary>
        /// Writes the current fields as one new row without looking for an existing row of the same
        /// apoIK and Funktion, so replacing a row takes a Delete first.
        /// </summary>
        public void Insert() {
            SqlConnection myConnection = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                myConnection.Open();
                SqlCommand cmd = myConnection.CreateCommand();
                // Allows 240 seconds instead of the provider's default of 30.
                cmd.CommandTimeout = 240;
                // VALUES has no column list, so values bind by position and their order must
                // follow the table's column order: getDate() fills the column after isLimited, and
                // InfoText5 and Anzahl5 come last.
                cmd.CommandText = "INSERT INTO AporadarData " +
                    "VALUES (@Funktionsname, @ApoIK, @JJMM, @Anzahl1, @Anzahl2, @Anzahl3, @Anzahl4, @InfoText1, @InfoText2, @InfoText3, @InfoText4, @AbrufZeitpunktInMS, @isLimited,  getDate(), @InfoText5, @Anzahl5)";
                cmd.Parameters.Add("@Funktionsname", System.Data.SqlDbType.VarChar, 32);
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@JJMM", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@Anzahl1", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@Anzahl2", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@Anzahl3", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@Anzahl4", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@Anzahl5", System.Data.SqlDbType.Int);
                cmd.Parameters.Add("@InfoText1", System.Data.SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@InfoText2", System.Data.SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@InfoText3", System.Data.SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@InfoText4", System.Data.SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@InfoText5", System.Data.SqlDbType.VarChar, 128);
                cmd.Parameters.Add("@AbrufZeitpunktInMS", System.Data.SqlDbType.BigInt);
                cmd.Parameters.Add("@isLimited", System.Data.SqlDbType.Bit);
                cmd.Parameters["@Funktionsname"].Value = funktionsName;
                cmd.Parameters["@ApoIK"].Value = apoIK;
                cmd.Parameters["@JJMM"].Value = jjmm;
                cmd.Parameters["@Anzahl1"].Value = anzahl1;
                cmd.Parameters["@Anzahl2"].Value = anzahl2;
                cmd.Parameters["@Anzahl3"].Value = anzahl3;
                cmd.Parameters["@Anzahl4"].Value = anzahl4;
                cmd.Parameters["@Anzahl5"].Value = anzahl5;
                cmd.Parameters["@InfoText1"].Value = infoText1;
                cmd.Parameters["@InfoText2"].Value = infoText2;
                cmd.Parameters["@InfoText3"].Value = infoText3;
                cmd.Parameters["@InfoText4"].Value = infoText4;
                cmd.Parameters["@InfoText5"].Value = infoText5;
                cmd.Parameters["@AbrufZeitpunktInMS"].Value = abrufZeitpunktInMS;
                cmd.Parameters["@isLimited"].Value = isLimited;
                cmd.Prepare();
                cmd.ExecuteNonQuery();
            } catch (Exception e) {
                Log.getInstance().error(this, "Fehler beim INSERT STAMM..AporadarData.", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }
        
        /// <summary>
        /// Returns all rows of this apoIK, one object per row, in whatever order the server
        /// delivers them; an IK with no rows gives an empty list, not null.
        /// </summary>
        public static List<AporadarData> GetAporadarDataFor(int apoIK) {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            SqlDataReader dataReader = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "SELECT * FROM AporadarData WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                dataReader = cmd.ExecuteReader();
                // The ordinal is looked up once, outside the loop; GetBoolean throws if a row
                // holds NULL in isLimited.
                int ordIsLimited = dataReader.GetOrdinal("isLimited");
                List<AporadarData> result = new List<AporadarData>();
                while (dataReader.Read()) {

                    bool isLimited = dataReader.GetBoolean(ordIsLimited);

                    AporadarData aporadarData = new AporadarData(
                        Tools.getStringField(dataReader, "Funktionsname"),
                        Tools.getIntField(dataReader, "ApoIK"),
                        Tools.getIntField(dataReader, "JJMM"),
                        Tools.getIntField(dataReader, "Anzahl1"),
                        Tools.getIntField(dataReader, "Anzahl2"),
                        Tools.getIntField(dataReader, "Anzahl3"), 
                        Tools.getIntField(dataReader, "Anzahl4"),
                        Tools.getIntField(dataReader, "Anzahl5"),
                        Tools.getStringField(dataReader, "InfoText1"),
                        Tools.getStringField(dataReader, "InfoText2"),
                        Tools.getStringField(dataReader, "InfoText3"),
                        Tools.getStringField(dataReader, "InfoText4"),
                        Tools.getStringField(dataReader, "InfoText5"),
                        Tools.getInt64Field(dataReader, "AbrufZeitpunktInMS"), isLimited);
                    result.Add(aporadarData);
                }
                return result;

            } 
            catch (Exception e) {
                Log.getInstance().error("AporadarData", "Exception bei Methode: GetAporadarDataFor()", e);
                throw;
            }
            finally {
                // dataReader is still null when the code failed before ExecuteReader, hence the
                // check before closing it.
                if (dataReader != null) { dataReader.Close(); dataReader.Dispose(); }
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }

        /// <summary>
        /// Returns the smallest positive AbrufZeitpunktInMS among the rows of this IK; rows holding
        /// 0 or less are skipped.
        /// </summary>
        public static long GetAbrufZeitPunktInMSForApoIK(int apoIK) {
            SqlConnection myConnection = null;
            SqlCommand cmd = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                cmd = myConnection.CreateCommand();
                myConnection.Open();
                cmd.CommandText = "SELECT TOP 1 AbrufZeitpunktInMS FROM AporadarData " +
                    "WHERE ApoIK = @apoIK AND AbrufZeitpunktInMS > 0 ORDER BY AbrufZeitpunktInMS ASC";
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                // With no matching row, ExecuteScalar returns null and Convert.ToInt64(null) gives
                // 0, so 0 means no positive time is stored.
                return Convert.ToInt64(cmd.ExecuteScalar());

            } catch (Exception e) {
                Log.getInstance().error("AporadarData", "Exception bei Methode: GetAbrufZeitPunktInMSForApoIK()", e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }

        /// <summary>
        /// COUNT(*) always returns exactly one row, so ExecuteScalar never yields null here, and
        /// any count above zero means true.
        /// </summary>
        public static bool IsAporadarDataForApoIKExisting(int apoIK) {
            SqlConnection myConnection = null;
            try {
                myConnection = DBWork.getConnectionForCatalogSTAMM();
                myConnection.Open();
                SqlCommand cmd = myConnection.CreateCommand();
                cmd.CommandText =
                    "SELECT COUNT(*) AS Anzahl FROM AporadarData WHERE ApoIK = @apoIK";
                cmd.Parameters.Add("@ApoIK", System.Data.SqlDbType.Int);
                cmd.Parameters["@apoIK"].Value = apoIK;
                cmd.Prepare();
                int anzahl = Convert.ToInt32(cmd.ExecuteScalar());
                return anzahl > 0;
            }
            catch (Exception e) {
                Log.getInstance().error("AporadarData",
                    "Fehler bei Methode IsAporadarDataForApoIKExisting() für Apotheken-IK:  " + apoIK,
                    e);
                throw;
            }
            finally {
                if (myConnection != null) { myConnection.Close(); myConnection.Dispose(); }
            }
        }
    }
}
