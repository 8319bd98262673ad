namespace De.BradeFen.CommonLib.Objects {
    using System;
    using System.Configuration;
    using System.Data;
    using System.Data.OracleClient;
    using System.Data.SqlClient;
    using De.BradeFen.CommonLib.Exceptions;

    /// <date>2013-05-23</date>
    /// <summary>  
    /// Erzeugt die Online-Schlüssel aus der Oracle Datenbank und insertet sie in die MSSQL Datenbank
    /// </summary>

    public class Oracle {

        private const string PIN = "<pin>";

        /// <summary>
        /// The query joins the key pairs with the pharmacy name from the most recent month and
        /// keeps only the row(s) with the highest Ungueltig value for that IK. Callers replace
        /// ###APOIK### and append " 1" (online key) or " 0" (data exchange key) after the trailing
        /// "IsOnlineKey =".
        /// </summary>
        static string sqlStmRAW = "SELECT" +
        "          Trim(a.cd_zusatzname || ' ' || a.ApoName) AS ApoName" +
        "       , k.*" +
        "  FROM" +
        "        APOCD_CRYPT_RSAKEYPAIRS k," +
        "       st_dordadex_apotheken_jjmm  a" +
        " WHERE " +
        "           a.INST  = k.apoik" +
        "       AND k.ApoIK = ###APOIK###" +
        "       AND a.Monat =" +
        "     (SELECT max(Monat) FROM st_dordadex_apotheken_jjmm WHERE INST = ###APOIK###)" +
        "       AND k.Ungueltig = (SELECT max(x.Ungueltig) FROM APOCD_CRYPT_RSAKEYPAIRS x WHERE ApoIK = ###APOIK###)" +
        "       AND IsOnlineKey = ";


        /// <summary>
        /// Variant with no join on st_dordadex_apotheken_jjmm, for an IK that has no row there; the
        /// name column is set to a fixed text. The placeholder and trailing "IsOnlineKey =" work
        /// the same as in sqlStmRAW.
        /// </summary>
        static string sqlStmDORDADEX_IRRLAEUFER_IK = "SELECT" +
        "          'apoabgleich Apotheke' AS ApoName" +
        "      , k.*" +
        "  FROM" +
        "        APOCD_CRYPT_RSAKEYPAIRS k" +
        " WHERE " +
             "       k.ApoIK = ###APOIK###" +
             "       AND k.Ungueltig = (SELECT max(x.Ungueltig) FROM APOCD_CRYPT_RSAKEYPAIRS x WHERE ApoIK = ###APOIK###)" +
             "       AND IsOnlineKey = ";


        /// <summary>
        /// Fetches the online key pair for the IK, saves it locally, refreshes the online pharmacy
        /// list and, if needed, creates a single-pharmacy group. Returns the stored pharmacy name.
        /// Throws NoDataFoundException if there is no row.
        /// </summary>
        public static string GetOnlineKeyFuerApoIK(string apoIK) {

            // Convert.ToInt32 throws on anything that is not an integer, so only digits reach the
            // SQL text. A leading zero is dropped, e.g. "012" becomes "12".
            string sqlStm = sqlStmRAW.Replace("###APOIK###", Convert.ToInt32(apoIK).ToString()) + " 1"; // Ermittlung des Online-Schlüssels
            // This IK is the only one that uses the query without the month join.
            if (apoIK.Equals("303100245")) { // Zentrale Prüfungsstelle Setzen
                sqlStm = sqlStmDORDADEX_IRRLAEUFER_IK.Replace("###APOIK###", Convert.ToInt32(apoIK).ToString()) + " 1"; // Ermittlung des Online-Schlüssels für Konto Narzisse Apoabgleich
            }

            OracleDataReader readerDatenKey = null;
            OracleConnection cn = null;

            try {

                /**
                * OracleConnect wird ab .Net 4.0 nicht mehr unterstützt aber noch auf den Maschinen, die das .Net 4.0 Framework installiert haben verfügbar.
                * Die Verbindung steht in der app.config des Aufrufers unter connectionStrings "Oracle"; fehlt sie, wirft Open.
                */
                cn = new OracleConnection(ConfigurationManager.ConnectionStrings["Oracle"]?.ConnectionString);
                cn.Open();
                OracleCommand cmd = cn.CreateCommand();
                cmd.CommandText = sqlStm;
                cmd.Prepare();
                cmd.CommandType = CommandType.Text;
                readerDatenKey = cmd.ExecuteReader();
                // Column ordinals are looked up before Read(), so a missing column throws even
                // when the result is empty.
                int ixApoName = readerDatenKey.GetOrdinal("ApoName");
                int ixPublicKey = readerDatenKey.GetOrdinal("PUBLICKEYBASE64");
                int ixPrivateKey = readerDatenKey.GetOrdinal("PRIVATEKEYBASE64");
                // Only the first row is used; any further rows that match are ignored.
                if (readerDatenKey.Read()) {
                    // Commas in the name become " -", e.g. "Apo, Nord" becomes "Apo - Nord".
                    PrivatePublicOnlineKey ppok = new PrivatePublicOnlineKey(Convert.ToInt32(apoIK), Convert.ToInt32(Tools.getDateNowYYYYMMTT()), readerDatenKey.GetString(ixPublicKey), readerDatenKey.GetString(ixPrivateKey), readerDatenKey.GetString(ixApoName).Replace(",", " -"), PIN, 4);
                    ppok.SaveToDB();
                    // Called after SaveToDB so that the list built with the true flag already
                    // includes the new key.
                    PrivatePublicOnlineKey.GetOnlineApothekenAsStringArray(true);
                    // The group is created only once per IK; later calls do not add a second one.
                    if (!Apothekengruppe.isPseudoGruppeExisting(Convert.ToInt32(apoIK))) {
                        // The group takes the raw name, with commas left in, unlike ppok.ApoName.
                        Apothekengruppe apothekengruppe = Apothekengruppe.createNewUserApothekengruppeInDerDatenbank(readerDatenKey.GetString(ixApoName), "Einzelapotheke", true, Convert.ToInt32(apoIK));
                        apothekengruppe.addApothekenMitglied(Convert.ToInt32(apoIK));
                    }
                    return ppok.ApoName;
                } else {
                    throw new NoDataFoundException("Für das Apotheken-IK: '" + apoIK + "' konnten KEINE Daten gefunden werden!");
                }
            } finally {
                // Always close the DataReader
                if (readerDatenKey != null) {
                    readerDatenKey.Close();
                    readerDatenKey.Dispose();
                }
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }

        /// <summary>
        /// Fetches the data exchange key pair (IsOnlineKey = 0) and replaces every stored key of
        /// the IK with it. Throws NoDataFoundException if there is no row.
        /// </summary>
        public static void GetDatenKeyFuerApoIK(string apoIK) {

            string sqlStm = sqlStmRAW.Replace("###APOIK###", Convert.ToInt32(apoIK).ToString()) + " 0"; // Datenaustausch-Schlüssel ermitteln

            OracleDataReader readerDatenKey = null;
            OracleConnection cn = null;

            try {

                /**
                * OracleConnect wird ab .Net 4.0 nicht mehr unterstützt aber noch auf den Maschinen, die das .Net 4.0 Framework installiert haben verfügbar.
                * Die Verbindung steht in der app.config des Aufrufers unter connectionStrings "Oracle"; fehlt sie, wirft Open.
                */
                cn = new OracleConnection(ConfigurationManager.ConnectionStrings["Oracle"]?.ConnectionString);
                cn.Open();
                OracleCommand cmd = cn.CreateCommand();
                cmd.CommandText = sqlStm;
                cmd.Prepare();
                cmd.CommandType = CommandType.Text;
                readerDatenKey = cmd.ExecuteReader();
                int ixApoName = readerDatenKey.GetOrdinal("ApoName");
                int ixPublicKey = readerDatenKey.GetOrdinal("PUBLICKEYBASE64");
                int ixPrivateKey = readerDatenKey.GetOrdinal("PRIVATEKEYBASE64");

                if (readerDatenKey.Read()) {
                    // Old keys are deleted only after a row has been found, so an IK with no data
                    // keeps its keys.
                    PrivatePublicKey.DeleteAllKeysFromDBFor(Convert.ToInt32(apoIK));
                    // The key is stored as valid from 20080101 to 99991231, so it has no practical
                    // end date.
                    PrivatePublicKey ppk = new PrivatePublicKey(Convert.ToInt32(apoIK), 20080101, 99991231, readerDatenKey.GetString(ixPublicKey), readerDatenKey.GetString(ixPrivateKey), 4);
                    ppk.SaveToDB();
                } else {
                    throw new NoDataFoundException("Für das Apotheken-IK: '" + apoIK + "' konnten KEINE Daten gefunden werden!");
                }
            } finally {
                // Always close the DataReader
                if (readerDatenKey != null) {
                    readerDatenKey.Close();
                    readerDatenKey.Dispose();
                }
                if (cn != null) {
                    cn.Close();
                    cn.Dispose();
                }
            }
        }
    }
}
