using System.Collections.Generic;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Objects.Online.DTOs;

namespace de.bradefen.commonlib.De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Die Rohdaten der Zuzahlungsquittung aus dem Online-Portal: die Verbindung, auf der die
    /// Rezept-, Positions- und Arzneimitteldaten in temporäre Tabellen geladen wurden (z.B. über
    /// OnlineRezeptdaten, OnlinePositionsdaten, OnlineArzneimitteldaten), deren Tabellennamen und die
    /// Zusatzdaten. ZuzahlungsquittungData legt seine #-Tabellen auf derselben Verbindung an.
    /// </summary>
    public class OnlineZuzahlungsquittungRawData
    {
        private readonly SqlConnection sqlConnection;
        private readonly string tableNameRezeptdaten;
        private readonly string tableNamePositionsdaten;
        private readonly string tableNameArzneidaten;
        private readonly List<ZuzahlungZusatzdaten> listOfZuzahlungenZusatzdaten;

        public OnlineZuzahlungsquittungRawData(SqlConnection sqlConnection, string tableNameRezeptdaten, string tableNamePositionsdaten, string tableNameArzneidaten, List<ZuzahlungZusatzdaten> listOfZuzahlungenZusatzdaten)
        {
            this.sqlConnection = sqlConnection;
            this.tableNameRezeptdaten = tableNameRezeptdaten;
            this.tableNamePositionsdaten = tableNamePositionsdaten;
            this.tableNameArzneidaten = tableNameArzneidaten;
            this.listOfZuzahlungenZusatzdaten = listOfZuzahlungenZusatzdaten;
        }

        public SqlConnection SqlConnection { get { return this.sqlConnection; } }

        public List<ZuzahlungZusatzdaten> ListOfZuzahlungenZusatzdaten { get { return this.listOfZuzahlungenZusatzdaten; } }

        public string getTableNameRezeptdaten()
        {
            return this.tableNameRezeptdaten;
        }

        public string getTableNamePositionsdaten()
        {
            return this.tableNamePositionsdaten;
        }

        public string getTableNameArzneidaten()
        {
            return this.tableNameArzneidaten;
        }
    }
}
