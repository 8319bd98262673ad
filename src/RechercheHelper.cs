using System;
using System.Data;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Gemeinsame Hilfen der Recherchen (ApoabgleichRecherche, OnlineRecherche).
    /// </summary>
    public class RechercheHelper
    {
        public const string SPALTE_BETRIEBSSTAETTEN_NR = "BetriebsstaettenNr";
        public const string SPALTE_BETRIEBSSTAETTEN_BEZEICHNUNG = "BetrStBez";

        /// <summary>
        /// Setzt in der Tabelle tableName des DataSets je Zeile die Spalte BetrStBez auf die
        /// Bezeichnung der Betriebsstätte aus Stamm..Betriebsstaetten, deren BetriebsNr in der Spalte
        /// BetriebsstaettenNr steht. Die Betriebsstätten kommen aus dem Cache von Betriebsstaetten,
        /// der beim ersten Aufruf gefüllt wird; unbekannte Nummern lassen die Spalte leer.
        /// </summary>
        public void FillBetriebsstaettenBezeichnung(DataSet dataSet, string tableName)
        {
            DataTable dataTable = dataSet.Tables[tableName];
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return;
            }

            if (!Betriebsstaetten.isBetriebsstaettenCacheFilled)
            {
                Betriebsstaetten.fillBetriebsstaettenCache();
            }

            foreach (DataRow row in dataTable.Rows)
            {
                if (row[SPALTE_BETRIEBSSTAETTEN_NR] == DBNull.Value)
                {
                    continue;
                }

                Betriebsstaetten.BetriebsstaettenSatz betriebsstaettenSatz;
                if (Betriebsstaetten.betriebsstaettenCacheDIC.TryGetValue(row[SPALTE_BETRIEBSSTAETTEN_NR].ToString().Trim(), out betriebsstaettenSatz))
                {
                    row[SPALTE_BETRIEBSSTAETTEN_BEZEICHNUNG] = betriebsstaettenSatz.Bezeichnung;
                }
            }
        }
    }
}
