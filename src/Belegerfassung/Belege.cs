/*
 * Loads the Beleg rows of one ApoIK, Belegart and TypeOfFormat into a DataView, newest CreateDate
 * first. Amount columns, stored as cents, are converted to MONEY in SQL and then divided by 100
 * row by row; an Abgerechnet equal to Constants.DEFAULT_DATUM_01_01_1800 is blanked to DBNull.
 * Errors are logged and swallowed, and the method then returns null.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Belegerfassung
{
    public class Belege
    {
        public static DataView GetDataView(int apoIK, BelegerfassungCommons.Belegart belegart, Beleg.TypeOfFormat typeOfFormat)
        {
            DataView dataView = null;
            SqlConnection connection = null;

            try
            {
                connection = DBWork.getConnectionForCatalogBELEGERFASSUNG();

                // The three filters are ints formatted into the text, with both enums cast to
                // their numbers. Convert(MONEY, ...) gives the amount columns a decimal type, so
                // they can hold the fractional values written back below.
                string strSQL = string.Format("SELECT  [BelegID]" +
                    ", [Belegart]" +
                    ", [ApoIK]" +
                    ", [FuerMonat]" +
                    ", [Anzahl1]" +
                    "    , Convert(MONEY, [Gesamtbetrag1]) AS[Gesamtbetrag1]" +
                    "    , [Anzahl2]" +
                    "    , Convert(MONEY, [Gesamtbetrag2]) AS[Gesamtbetrag2]" +
                    "    , [HinweisGelesen]" +
                    ", [Abgerechnet]" +
                    ", [Ausgezahlt]" +
                    ", [GesendetAm]" +
                    ", [Status]" +
                    ", [Workstation]" +
                    ", [UserName]" +
                    ", [CreateDate]" +
                    "    , Anzahl3Laien" +
                    ", Convert(MONEY, Betrag3Laien) AS Betrag3Laien" +
                    ", Anzahl4UeberSelbst, Convert(MONEY, Betrag4UeberSelbst) AS Betrag4UeberSelbst" +
                    ", Anzahl5ManuelleGenesZert, Convert(MONEY, Betrag5ManuelleGenesZert) AS Betrag5ManuelleGenesZert" +
                    ", Anzahl6AutoGenesZert, Convert(MONEY, Betrag6AutoGenesZert) AS Betrag6AutoGenesZert" +
                    "   , Anzahl16" +
                    "    , Anzahl17" +
                    "    , Anzahl18" +
                    "    , Anzahl19" +
                    "    , Anzahl20" +
                    "    , Anzahl21" +
                    "    , Anzahl22" +
                    "    , Anzahl23" +
                    "    , Anzahl24" +
                    "    , Anzahl25" +
                    "    , Anzahl26" +
                    "    , Anzahl27" +
                    "   FROM Belegerfassung..Belege " +
                    " WHERE ApoIK = {0} AND Belegart = {1} AND TypeOfFormat = {2} ORDER BY CreateDate DESC",
                   apoIK, (int)belegart, (int)typeOfFormat);

                DataSet dataSet = new DataSet();
                // SqlDataAdapter.Fill opens a closed connection itself and closes it again, which
                // is why no Open call is made.
                SqlDataAdapter adapter = new SqlDataAdapter(strSQL, connection);
                adapter.Fill(dataSet, "Belege");
                using (DataViewManager manager = new DataViewManager(dataSet))
                {
                    DataTable dataTable = dataSet.Tables["Belege"];
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // Each amount is parsed, divided by 100 and written back, so 1234 becomes
                        // 12.34. A zero stays as it is, and a NULL (empty text) fails the parse
                        // and is left untouched.
                        if (double.TryParse(dataRow["Gesamtbetrag1"].ToString(), out var tmp))
                        {
                            if (tmp != 0)
                                dataRow["Gesamtbetrag1"] = tmp / 100;
                        }
                        if (double.TryParse(dataRow["Gesamtbetrag2"].ToString(), out tmp))
                        {
                            if (tmp != 0)
                                dataRow["Gesamtbetrag2"] = tmp / 100;
                        }
                        if (double.TryParse(dataRow["Betrag3Laien"].ToString(), out tmp))
                        {
                            if (tmp != 0)
                                dataRow["Betrag3Laien"] = tmp / 100;
                        }
                        if (double.TryParse(dataRow["Betrag4UeberSelbst"].ToString(), out tmp))
                        {
                            if (tmp != 0)
                                dataRow["Betrag4UeberSelbst"] = tmp / 100;
                        }
                        if (double.TryParse(dataRow["Betrag5ManuelleGenesZert"].ToString(), out tmp))
                        {
                            if (tmp != 0)
                                dataRow["Betrag5ManuelleGenesZert"] = tmp / 100;
                        }
                        if (double.TryParse(dataRow["Betrag6AutoGenesZert"].ToString(), out tmp))
                        {
                            if (tmp != 0)
                                dataRow["Betrag6AutoGenesZert"] = tmp / 100;
                        }
                        // An Abgerechnet equal to Constants.DEFAULT_DATUM_01_01_1800 becomes
                        // DBNull so the view shows no settlement time; a NULL fails the parse and
                        // stays NULL.
                        if (DateTime.TryParse(dataRow["Abgerechnet"].ToString(), out var tmpDate))
                        {
                            if (tmpDate == Constants.DEFAULT_DATUM_01_01_1800)
                                dataRow["Abgerechnet"] = DBNull.Value;
                        }
                    }
                    // This view over the adjusted table is the only result; dataView stays null if
                    // anything above threw.
                    dataView = manager.CreateDataView(dataTable);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, not rethrown, so callers get null and must check
                // for it.
                Tools.doFehlerLog("Belege", "", ex);
            }
            finally
            {
                if (connection != null)
                {
                    connection.Close();
                    connection.Dispose();
                }
            }
            return dataView;
        }
    }
}
