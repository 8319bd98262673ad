/*
 * Reads co-payment receipt rows from the RezepteZuzahlungenAvPDaten table or view for a range of
 * dispensing dates and for lists of pharmacy IKs and insured numbers. Both DataView readers first
 * check that the table or view exists, then build a parameterized query through
 * getInParameterList. Each replaces the caller's DataSet through the ref argument, adds derived
 * columns and returns a view on that table. Only the position reader fills the derived columns,
 * numbering each row and setting the payment to 0 on every row after the first in a run of rows
 * with the same RezeptNr. GetKostentraegerByVersNr lists the distinct fund names for one insured
 * number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using De.BradeFen.DBCoreLib;

namespace De.BradeFen.CommonLib.Objects.Datenuebernahme
{
    /// <summary>
    /// Klasse für das Auslesen der VTA-Belegdaten aus der RezepteZuzahlungenAvPDaten-Tabelle
    /// </summary>
    public class ZuzahlungsquittungAvpDaten
    {
        /// <summary>
        /// Liefert eine DataView mit den VTA-Positionen, geordnet nach Abgabedatum.
        /// Des weiteren wird jeder Position eine TA1-Rezeptnummer mit Pruefziffer vergeben.
        /// </summary>
        public static DataView getDataViewPos(SqlConnection con, int abgabedatumVon, int abgabedatumBis, string apoIKs, string versNr, ref DataSet dataSet)
        {
            // Returns null only when neither a table nor a view of that name exists, so callers
            // must handle a null view.
            if (!DBWork.isTableExistingInCatalog("RezepteZuzahlungenAvPDaten", RezeptAvpDaten.getCatalogName())
                && !DBWork.isViewExistingInCatalog("RezepteZuzahlungenAvPDaten", RezeptAvpDaten.getCatalogName()))
            {
                return null;
            }
            DataView myDataView = null;

            // The IN-list parameters are added while the command text is formatted, so they come
            // before the two date parameters in the collection.
            using (SqlCommand com = con.CreateCommand())
            {
                try
                {
                    // The placeholders hold only generated parameter names such as "@ApoIK0,
                    // @ApoIK1", so list values never become part of the SQL text.
                    com.CommandText = String.Format(@"SELECT ApoIK, REZEPTNR as RezeptNr, NR as lfdNr, VERORDNUNGDATUM as Ausstellungsdatum, REZEPTE_ZUZAHLUNG as ZuzahlungBerechnet, ABGABEDATUM as Abgabedatum, PZN, NAME as Kurzname FROM RezepteZuzahlungenAvPDaten 
WHERE ApoIK in ({0})
    AND Abgabedatum BETWEEN @VonJJJJMMTT AND @BisJJJJMMTT 
    AND VERSICHERTEN_NR in ({1}) ORDER BY Abgabedatum, REZEPTNR, lfdNr",
                        getInParameterList(com, "ApoIK", apoIKs), getInParameterList(com, "VersNr", versNr));

                    com.Parameters.Add("@VonJJJJMMTT", System.Data.SqlDbType.Date);
                    // The int date goes through Tools as text and is parsed with the current
                    // culture, so that text must be readable in the culture the process runs
                    // under.
                    string sDate = Tools.getTagMonatJahrTextForJJJJMMTT(abgabedatumVon);
                    com.Parameters["@VonJJJJMMTT"].Value =
                        DateTime.Parse(sDate, System.Globalization.CultureInfo.CurrentCulture);

                    sDate = Tools.getTagMonatJahrTextForJJJJMMTT(abgabedatumBis);
                    com.Parameters.Add("@BisJJJJMMTT", System.Data.SqlDbType.Date);
                    com.Parameters["@BisJJJJMMTT"].Value =
                        DateTime.Parse(sDate, CultureInfo.CurrentCulture);

                    SqlDataAdapter da = new SqlDataAdapter(com);
                    // The caller's DataSet is replaced, not refilled, so any earlier contents
                    // passed in by ref are dropped.
                    dataSet = new System.Data.DataSet();
                    da.Fill(dataSet, "Zuzahlquittung");

                    DataViewManager dsViewManager = new DataViewManager(dataSet);
                    DataTable mDataTable = dataSet.Tables["Zuzahlquittung"];

                    // Spalten erstellen
                    mDataTable.Columns.Add("TA1lfdNr", typeof(string));
                    // These columns start empty and are filled in the loop below.
                    mDataTable.Columns.Add("JJMM", typeof(string));
                    mDataTable.Columns.Add("Monat", typeof(string));
                    mDataTable.Columns.Add("Jahr", typeof(Int16));

                    // Spalten und Inhalte zuweisen/berechnen
                    int lastID = -1;
                    foreach (DataRow dr in mDataTable.Rows)
                    {
                        DateTime abgabedatum = (DateTime)dr["Abgabedatum"];
                        // Two-digit year and month, e.g. 15 April 2023 gives "2304".
                        dr["JJMM"] = String.Format("{0:D2}{1:D2}", abgabedatum.Year % 100, abgabedatum.Month);
                        // The culture's month-day pattern is split at the first space, e.g. under
                        // de-DE "15. April" gives "April"; the result depends on the culture
                        // putting the month after a space.
                        dr["Monat"] = abgabedatum.ToString("m").Split(' ')[1];
                        dr["Jahr"] = abgabedatum.Year;
                        // The cast requires REZEPTNR to come back as an int.
                        int id = (int)dr["RezeptNr"];
                        dr["TA1lfdNr"] = getTA1lfdNrfromRezeptNr(id);
                        // Nur die 1. Position eines Rezepts behaelt die
                        // gespeicherte Summe, bei den restlichen steht 0
                        if (id != lastID)
                        {
                            // The first row of each new RezeptNr keeps the stored total; the ORDER
                            // BY on Abgabedatum, REZEPTNR, lfdNr makes a prescription's positions
                            // consecutive when they share a date.
                            lastID = id;
                        }
                        else
                        {
                            // Example: RezeptNr 101, 101, 102 gives totals kept, 0, kept, so
                            // summing the column counts each prescription once.
                            dr["ZuzahlungBerechnet"] = 0;
                        }
                    }

                    myDataView = dsViewManager.CreateDataView(mDataTable);
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("ZuzahlungsquittungAvpDaten", "Fehler beim Lesen aus RezepteZuzahlungenAvPDaten", ex);
                    // The bare throw keeps the original stack trace after logging.
                    throw;
                }
            }
            return myDataView;
        }

        /// <summary>
        /// Legt fuer jeden Wert einer kommagetrennten Liste einen Parameter an
        /// und liefert die Parameternamen fuer eine IN-Klausel.
        /// </summary>
        private static string getInParameterList(SqlCommand com, string prefix, string values)
        {
            // A null list becomes one empty string, giving one parameter, so the IN clause is
            // never empty and the SQL stays valid.
            string[] parts = (values ?? String.Empty).Split(',');
            List<string> names = new List<string>();
            for (int i = 0; i < parts.Length; i++)
            {
                // The prefix keeps the ApoIK and VersNr parameters of the same command apart.
                string name = String.Format("@{0}{1}", prefix, i);
                // Surrounding spaces and single quotes are stripped, so "'123', '456'" yields the
                // values 123 and 456.
                com.Parameters.AddWithValue(name, parts[i].Trim().Trim('\''));
                names.Add(name);
            }
            return String.Join(", ", names);
        }

        /// <summary>
        /// berechnet die TA1-Rezeptnummer aus der internen Id.
        /// Die TA1lfdNr besteht aus der RezeptNr und einer angehaengten Pruefziffer,
        /// mit fuehrenden 0 auf 9 Stellen aufgefuellt.
        /// </summary>
        private static string getTA1lfdNrfromRezeptNr(int rezeptId)
        {
          // Weights 3 and 1 alternate from the lowest digit upwards; only the lowest eight digits
          // take part.
          int[] mult = { 3, 1, 3, 1, 3, 1, 3, 1 };        
          int stellenwert = 1;
          int pruefzi = 0;

          for (int j = 0; j < mult.Length; j++)
          {
            // Example: 1234 has digits 4,3,2,1 from the right, giving 4*3 + 3*1 + 2*3 + 1*1 = 22.
            pruefzi = pruefzi + rezeptId / stellenwert % 10 * mult[j];
            stellenwert = stellenwert * 10;
          }
              
          // The check digit is the weighted sum mod 10 appended to the id, so 1234 becomes 12342
          // and is padded to "000012342"; D9 pads but does not cut longer values.
          return String.Format("{0:D9}", rezeptId * 10 + pruefzi % 10);
        }


        /// <summary>
        /// Liefert die DataView für die Monatsummen-Beleg-Positionen
        /// </summary>
        public static DataView getDataViewUeber(SqlConnection con, int abgabedatumVon, int abgabedatumBis, string apoIKs, string versNr, ref DataSet dataSet)
        {
            if (!DBWork.isTableExistingInCatalog("RezepteZuzahlungenAvPDaten", RezeptAvpDaten.getCatalogName())
                && !DBWork.isViewExistingInCatalog("RezepteZuzahlungenAvPDaten", RezeptAvpDaten.getCatalogName()))
            {
                return null;
            }
            DataView myDataView = null;

            using (SqlCommand com = con.CreateCommand())
            {
                try
                {
                    // DISTINCT covers the whole selected row, not just REZEPTNR, so a prescription
                    // yields one row only where ApoIK, dates and payment also match.
                    com.CommandText = String.Format(@"SELECT DISTINCT(REZEPTNR) as PIC, ApoIK, VERORDNUNGDATUM as Ausstellungsdatum, REZEPTE_ZUZAHLUNG as GesamtZuzahlungEUR, ABGABEDATUM as Abgabedatum FROM RezepteZuzahlungenAvPDaten 
WHERE ApoIK in ({0})
    AND Abgabedatum BETWEEN @VonJJJJMMTT AND @BisJJJJMMTT 
    AND VERSICHERTEN_NR in ({1}) ORDER BY Abgabedatum, RezeptNr",
                        getInParameterList(com, "ApoIK", apoIKs), getInParameterList(com, "VersNr", versNr));

                    com.Parameters.Add("@VonJJJJMMTT", System.Data.SqlDbType.Date);
                    string sDate = Tools.getTagMonatJahrTextForJJJJMMTT(abgabedatumVon);
                    com.Parameters["@VonJJJJMMTT"].Value =
                        DateTime.Parse(sDate, System.Globalization.CultureInfo.CurrentCulture);

                    sDate = Tools.getTagMonatJahrTextForJJJJMMTT(abgabedatumBis);
                    com.Parameters.Add("@BisJJJJMMTT", System.Data.SqlDbType.Date);
                    com.Parameters["@BisJJJJMMTT"].Value =
                        DateTime.Parse(sDate, CultureInfo.CurrentCulture);

                    SqlDataAdapter da = new SqlDataAdapter(com);
                    dataSet = new System.Data.DataSet();
                    da.Fill(dataSet, "Zuzahlquittung");

                    DataViewManager dsViewManager = new DataViewManager(dataSet);
                    DataTable mDataTable = dataSet.Tables["Zuzahlquittung"];

                    // Spalten erstellen
                    mDataTable.Columns.Add("TA1lfdNr", typeof(string));
                    // These columns are added for the caller's layout but stay DBNull here.
                    mDataTable.Columns.Add("JJMM", typeof(string));
                    mDataTable.Columns.Add("Monat", typeof(string));
                    mDataTable.Columns.Add("Jahr", typeof(Int16));


                    // The view works on the same table that the caller receives through dataSet.
                    myDataView = dsViewManager.CreateDataView(mDataTable);
                }
                catch (Exception ex)
                {
                    Log.getInstance().error("ZuzahlungsquittungAvpDaten", "Fehler beim Lesen aus RezepteZuzahlungenAvPDaten", ex);
                    throw;
                }
            }
            return myDataView;
        }

        /// <summary>
        /// Liefert eine Liste der Krankenkassennamen, die in einem Abrechnungszeitraum für eine bestimmte Versichertennummer auf Rezepten vorhanden sind
        /// </summary>
        public static List<string> GetKostentraegerByVersNr(SqlConnection con, int abgabedatumVon, int abgabedatumBis, string versNr)
        {
            // An empty list is returned when no row matches.
            List<string> kostentraegerNamen = new List<string>();
            using (SqlCommand com = con.CreateCommand())
            {
                // Unlike the readers above, this neither checks that the table exists nor logs
                // errors; exceptions reach the caller directly.
                com.CommandText = "SELECT DISTINCT(KASSENNAME)FROM RezepteZuzahlungenAvPDaten " +
                    "WHERE ABGABEDATUM BETWEEN @VonJJJJMMTT AND @BisJJJJMMTT" +
                    "    AND VERSICHERTEN_NR = @Versnr";

                com.Parameters.Add("@VonJJJJMMTT", System.Data.SqlDbType.Date);
                string sDate = Tools.getTagMonatJahrTextForJJJJMMTT(abgabedatumVon);
                com.Parameters["@VonJJJJMMTT"].Value =
                    DateTime.Parse(sDate, System.Globalization.CultureInfo.CurrentCulture);

                sDate = Tools.getTagMonatJahrTextForJJJJMMTT(abgabedatumBis);
                com.Parameters.Add("@BisJJJJMMTT", System.Data.SqlDbType.Date);
                com.Parameters["@BisJJJJMMTT"].Value =
                    DateTime.Parse(sDate, CultureInfo.CurrentCulture);

                // A single insured number is matched by equality, with quotes and spaces stripped
                // as in the IN lists; null becomes an empty string.
                com.Parameters.AddWithValue("@Versnr", (versNr ?? String.Empty).Trim().Trim('\''));

                using (SqlDataReader rd = com.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        // GetString throws on a NULL KASSENNAME, so every matching row needs a
                        // fund name.
                        kostentraegerNamen.Add(rd.GetString(0));
                    }
                }
            }
            return kostentraegerNamen;
        }
    }
}
