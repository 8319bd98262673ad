/*
 * Builds SQL Server temporary tables of prescription positions and reads them back as DataTables.
 * A caller first creates #MEDILIST and fills it for one year and month range from that year's
 * prescription database, joined to drug, month, doctor and insurer master data. The cumulative
 * tables are then created and filled by grouping #MEDILIST by product, and optionally also by ATC
 * code. Temporary tables live only in the session that made them, so every step, the reads
 * included, must use the same open connection, and the cumulative fills must run after #MEDILIST
 * is filled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;


namespace De.BradeFen.CommonLib.Objects
{

    /// <summary>
    /// All members are static and hold no state; the temporary tables on the caller's connection
    /// are the only thing the calls share.
    /// </summary>
    public class MedikamentenlisteData
    {

        private const string NL = "\n";

        /// <summary>
        /// Creates the per-product totals table; its columns must match the INSERT list in
        /// fillMediList_Kumu.
        /// </summary>
        public static Boolean createMedilistKumu( SqlConnection con )
        {
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandText = "CREATE TABLE " + NL +
                "#MEDILISTKUMU (" + NL +
                "   PZN BigInt" + NL +
                " , Packungen Int" + NL +
                " , Rohgewinn Money" + NL +
                " , Umsatz Money" + NL +
                " , Anteil Float" + NL +
                " , Kurzname VarChar(130)" + NL +
                " , Form VarChar(3)" + NL +
                " , MengeEinheit VarChar(11)" + NL +
                ")";
            return cmd.ExecuteNonQuery() > 0;
        }
        /// <summary>
        /// Same columns as the product totals table, plus the ATC code and the ATC description
        /// columns filled by fillMediList_KumuATC.
        /// </summary>
        public static Boolean createMedilistKumuATC( SqlConnection con )
        {
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandText = "CREATE TABLE " + NL +
                "#MEDILISTKUMUATC (" + NL +
                "   ATCCode VarChar(7)" + NL +
                " , PZN BigInt" + NL +
                " , Packungen Int" + NL +
                " , Rohgewinn Money" + NL +
                " , Umsatz Money" + NL +
                " , Anteil Float" + NL +
                " , Kurzname VarChar(130)" + NL +
                " , Form VarChar(3)" + NL +
                " , MengeEinheit VarChar(11)" + NL +
                " , BEZEICHNUNG VarChar(80)" + NL +
                " , BEZ1 VarChar(80)" + NL +
                " , BEZ2 VarChar(80)" + NL +
                " , BEZ3 VarChar(80)" + NL +
                " , BEZ4 VarChar(80)" + NL +
                " , BEZ5 VarChar(80)" + NL +
                ")";
            return cmd.ExecuteNonQuery() > 0;
        }
        /// <summary>
        /// Creates the detail table that fillMediList fills with one row per prescription position;
        /// amounts are Money in whole currency units because the fill divides the stored values by
        /// 100.
        /// </summary>
        public static Boolean createMediList( SqlConnection con )
        {
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandText = "CREATE TABLE " + NL +
                "#MEDILIST (" + NL +
                "   JJMM SmallInt" + NL +
                " , VersichertenNr VarChar(12)" + NL +
                " , Geburtstag SmallDateTime" + NL +
                " , KostentraegerIK Int" + NL +
                " , ApoIK Int" + NL +
                " , PIC BigInt" + NL +
                " , TA1LfdNr Int" + NL +
                " , ArztNr VarChar(9)" + NL +
                " , KassenNrVersAusweis Int" + NL +
                " , Ausstellungsdatum SmallDateTime" + NL +
                " , Stelle TinyInt" + NL +
                " , PZN BigInt" + NL +
                " , Packungen SmallInt" + NL +
                " , Rohgewinn Money" + NL +
                " , Taxe Money" + NL +
                " , TaxeAusgewiesen Money" + NL +
                " , TaxeBerechnet Money" + NL +
                " , ZuzahlungBerechnet Money" + NL +
                " , Zuzahlung Money" + NL +
                " , MwSt TinyInt" + NL +
                " , ApoVK Money" + NL +
                " , ApoEK Money" + NL +
                " , Kurzname VarChar(130)" + NL +
                " , Menge VarChar(7)" + NL +
                " , Einheit VarChar(3)" + NL +
                " , MengeEinheit VarChar(11)" + NL +
                " , Form VarChar(3)" + NL +
                " , Rezeptpflicht TinyInt" + NL +
                " , BedingteErstattung TinyInt" + NL +
                " , ATCCode VarChar(7)" + NL +
                " , Gueltig Int" + NL +
                " , UnGueltig Int" + NL +
                " , IsHilfsmittel Bit" + NL +
                " , IsPackungsStatistikRelevant Bit" + NL +
                " , Jahr SmallInt" + NL +
                " , MonatMM SmallInt" + NL +
                " , Monat VarChar(9)" + NL +
                " , ArztNachname VarChar(30)" + NL +
                " , ArztVorname VarChar(30)" + NL +
                " , KassenKurzBez VarChar(3)" + NL +
                " , KassenName VarChar(60)" + NL +
                " , KassenStrasse VarChar(34)" + NL +
                " , KassenPlz VarChar(5)" + NL +
                " , KassenOrt VarChar(30)" + NL +
                ")";
            return cmd.ExecuteNonQuery() > 0;
        }
        /// <summary>
        /// Groups #MEDILIST by product and its descriptive columns, summing packs, gross profit and
        /// Taxe. Anteil is each product's Taxe as a percent of the whole list, e.g. 25 out of a 200
        /// total gives 12.5. Returns true when at least one row was inserted.
        /// </summary>
        public static Boolean fillMediList_Kumu( SqlConnection con, bool isOnlyWithATC_Checked )
        {
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandText = "INSERT INTO #MEDILISTKUMU ( " + NL +
                "   PZN" + NL +
                " , Packungen" + NL +
                " , Rohgewinn" + NL +
                " , Umsatz" + NL +
                " , Anteil" + NL +
                " , Kurzname" + NL +
                " , Form" + NL +
                " , MengeEinheit" + NL +
                "  ) " + NL +
                "SELECT " + NL +
                "   PZN" + NL +
                " , Sum(Packungen)" + NL +
                " , Sum(Rohgewinn)" + NL +
                " , Sum(Taxe) AS Umsatz" + NL +
                " , Sum(Taxe)/(SELECT Sum(Taxe) FROM #MEDILIST)*100 AS Anteil" + NL +
                " , Kurzname" + NL +
                " , Form" + NL +
                " , MengeEinheit" + NL +
                "FROM " + NL +
                "   #MEDILIST MLST" + NL +
                "GROUP BY" + NL +
                "   PZN" + NL +
                " , Kurzname" + NL +
                " , Form" + NL +
                " , MengeEinheit";
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Like fillMediList_Kumu but also grouped by ATC code, with descriptions taken from the
        /// ATC table in ARZNEI; a code with no match there keeps its rows, with empty description
        /// columns.
        /// </summary>
        public static bool fillMediList_KumuATC(SqlConnection con, bool isOnlyWithATC_Checked)
        {
            // Filtermoeglichkeiten: 
            // -> Verordnungen OHNE ATC-Code ignorieren, d.h. nur mit ATC-Code:
            String whereMedilistKumuATC_isOnlyWithATC = "";
            // With the flag set, rows with an empty ATC code are dropped, and a NULL code is
            // dropped too, since NULL <> '' is not true; the clause sits after the join and before
            // GROUP BY.
            if (isOnlyWithATC_Checked)
            {// ATC_Code erforderlich, d.h. ohne ATC-Code ausfiltern:
                whereMedilistKumuATC_isOnlyWithATC =
                      "WHERE MLST.ATCCode <> ''" + NL;
            }

            SqlCommand cmd = con.CreateCommand();


            // Anteil divides by the total over all of #MEDILIST, not only the rows the ATC filter
            // keeps, so with the filter on the shares need not add up to 100.
            cmd.CommandText = "INSERT INTO #MEDILISTKUMUATC ( " + NL +
                "   ATCCode" + NL +
                " , PZN" + NL +
                " , Packungen" + NL +
                " , Rohgewinn" + NL +
                " , Umsatz" + NL +
                " , Anteil" + NL +
                " , Kurzname" + NL +
                " , Form" + NL +
                " , MengeEinheit" + NL +
                " , BEZEICHNUNG" + NL +
                " , BEZ1" + NL +
                " , BEZ2" + NL +
                " , BEZ3" + NL +
                " , BEZ4" + NL +
                " , BEZ5" + NL +
                "  ) " + NL +
                "SELECT " + NL +
                "   MLST.ATCCode" + NL +
                " , PZN" + NL +
                " , Sum(Packungen)" + NL +
                " , Sum(Rohgewinn)" + NL +
                " , Sum(Taxe) AS Umsatz" + NL +
                " , Sum(Taxe)/(SELECT Sum(Taxe) FROM #MEDILIST)*100 AS Anteil" + NL +
                " , Kurzname" + NL +
                " , Form" + NL +
                " , MengeEinheit" + NL +
                " , ATC.BEZEICHNUNG" + NL +
                " , ATC.BEZ1" + NL +
                " , ATC.BEZ2" + NL +
                " , ATC.BEZ3" + NL +
                " , ATC.BEZ4" + NL +
                " , ATC.BEZ5" + NL +
                "FROM " + NL +
                "   #MEDILIST MLST" + NL +
                "LEFT OUTER JOIN" + NL +
                "   ARZNEI..ATC ATC ON" + NL +
                "   MLST.ATCCode = ATC.ATCCode " + NL +
                whereMedilistKumuATC_isOnlyWithATC +
                "GROUP BY" + NL +
                "   MLST.ATCCode" + NL +
                " , PZN" + NL +
                " , Kurzname" + NL +
                " , Form" + NL +
                " , MengeEinheit" + NL +
                " , BEZEICHNUNG" + NL +
                " , BEZ1" + NL +
                " , BEZ2" + NL +
                " , BEZ3" + NL +
                " , BEZ4" + NL +
                " , BEZ5";
            return cmd.ExecuteNonQuery() > 0;
        }
        /// <summary>
        /// Passes an empty insurer selection, which the full overload skips, so no insurer filter
        /// applies.
        /// </summary>
        public static Boolean fillMediList( 
            SqlConnection con, int jahrJJJJ, int monatVon, int monatBis, 
            String apoIKs, String versNrAuswahl, String arztNrAuswahl, String betriebsNrAuswahl)
        {
            return fillMediList( con, jahrJJJJ, monatVon, monatBis, apoIKs, versNrAuswahl, arztNrAuswahl, betriebsNrAuswahl, "" );
        }
        /// <summary>
        /// Fills #MEDILIST with the positions of the given pharmacy IKs in one year, from monatVon
        /// to monatBis. Each selection is a comma list turned into parameters. The four optional
        /// ones become IN filters only when they have text, while apoIKs is always used, so a null
        /// apoIKs throws in buildInList.
        /// </summary>
        public static Boolean fillMediList( 
            SqlConnection con, int jahrJJJJ, int monatVon, int monatBis, 
            String apoIKs, String versNrAuswahl, String arztNrAuswahl, String betriebsNrAuswahl, 
            String kostentraegerAuswahl )
        {
            // The year picks the source database, e.g. 2023 reads APO2023..Rezeptdaten, so one
            // call covers months of a single year only.
            SqlCommand cmd = con.CreateCommand();
            String versNrSql = "";
            String arztNrSql = "";
            String betriebsNrSql = "";
            String kostentraegerSql = "";
            // Every IN list adds its parameters to this one command, with distinct prefixes so
            // names such as @apoIK0 and @versNr0 do not collide.
            String apoIKSql = buildInList( cmd, "apoIK", apoIKs );
            // A null or empty selection leaves its clause empty; each clause that is built starts
            // with AND and follows the pharmacy filter in the WHERE part.
            if( !String.IsNullOrEmpty( versNrAuswahl ) )        { versNrSql        = "   AND VersichertenNr in (" + buildInList( cmd, "versNr", versNrAuswahl ) + ")" + NL; }
            if( !String.IsNullOrEmpty( arztNrAuswahl ) )        { arztNrSql        = "   AND RZPT.ArztNr in (" + buildInList( cmd, "arztNr", arztNrAuswahl ) + ")" + NL; }
            if( !String.IsNullOrEmpty( betriebsNrAuswahl ) )    { betriebsNrSql    = "   AND RZPT.BetriebsstaettenNr in (" + buildInList( cmd, "betriebsNr", betriebsNrAuswahl ) + ")" + NL; }
            if( !String.IsNullOrEmpty( kostentraegerAuswahl ) ) { kostentraegerSql = "   AND RZPT.KostentraegerIK in (" + buildInList( cmd, "kostentraeger", kostentraegerAuswahl ) + ")" + NL; }

            // Stored amounts are divided by 100, e.g. 1999 becomes 19.99. Taxe uses
            // TaxeAusgewiesen unless it is zero, otherwise TaxeBerechnet. Zuzahlung is 0 when
            // BedingteErstattung is 1, and also when no drug row matched, since NULL <> 1 is not
            // true. Kurzname falls back to 'k. A.' for a real PZN and to an empty string
            // otherwise. Jahr for JJMM 2303: STR pads to ten characters, cutting the last two
            // leaves 23, and 2000 + 23 = 2023. MonatMM is 3.
            cmd.CommandText = "INSERT INTO #MEDILIST ( " + NL +
                "   JJMM" + NL +
                " , VersichertenNr" + NL +
                " , Geburtstag" + NL +
                " , KostentraegerIK" + NL +
                " , ApoIK" + NL +
                " , PIC" + NL +
                " , TA1LfdNr" + NL +
                " , ArztNr" + NL +
                " , KassenNrVersAusweis" + NL +
                " , Ausstellungsdatum" + NL +
                " , Stelle" + NL +
                " , PZN" + NL +
                " , Packungen" + NL +
                " , Rohgewinn" + NL +
                " , Taxe" + NL +
                " , TaxeAusgewiesen" + NL +
                " , TaxeBerechnet" + NL +
                " , ZuzahlungBerechnet" + NL +
                " , Zuzahlung" + NL +
                " , MwSt" + NL +
                " , ApoVK" + NL +
                " , ApoEK" + NL +
                " , Kurzname" + NL +
                " , Menge" + NL +
                " , Einheit" + NL +
                " , MengeEinheit" + NL +
                " , Form" + NL +
                " , Rezeptpflicht" + NL +
                " , BedingteErstattung" + NL +
                " , ATCCode" + NL +
                " , Gueltig" + NL +
                " , UnGueltig" + NL +
                " , IsHilfsmittel" + NL +
                " , IsPackungsStatistikRelevant" + NL +
                " , Jahr" + NL +
                " , MonatMM" + NL +
                " , Monat" + NL +
                " , ArztNachname" + NL +
                " , ArztVorname" + NL +
                " , KassenKurzBez" + NL +
                " , KassenName" + NL +
                " , KassenStrasse" + NL +
                " , KassenPlz" + NL +
                " , KassenOrt" + NL +
                "  ) " + NL +
                "SELECT " + NL +
                "   RZPT.JJMM" + NL +
                " , RZPT.VersichertenNr" + NL +
                " , RZPT.Geburtsdatum AS Geburtstag" + NL +
                " , RZPT.KostentraegerIK" + NL +
                " , RZPT.ApoIK" + NL +
                " , RZPT.PIC" + NL +
                " , RZPT.TA1LfdNr" + NL +
                " , RZPT.ArztNr" + NL +
                " , RZPT.KassenNrVersAusweis" + NL +
                " , RZPT.Ausstellungsdatum" + NL +
                " , POS.Stelle" + NL +
                " , POS.PZN" + NL +
                " , POS.Packungen" + NL +
                " , Convert(Money,POS.Rohgewinn)/100" + NL +
                " , CASE WHEN POS.TaxeAusgewiesen <> 0 THEN Convert(Money,POS.TaxeAusgewiesen)/100 ELSE Convert(Money,POS.TaxeBerechnet)/100 END AS Taxe" + NL +
                " , Convert(Money,POS.TaxeAusgewiesen)/100 AS TaxeAusgewiesen" + NL +
                " , Convert(Money,POS.TaxeBerechnet)/100 AS TaxeBerechnet" + NL +
                " , Convert(Money,POS.ZuzahlungBerechnet)/100 AS ZuzahlungBerechnet" + NL +
                " , CASE WHEN ARZ.BedingteErstattung <> 1 THEN Convert(Money,POS.ZuzahlungBerechnet)/100 ELSE 0 END AS Zuzahlung" + NL +
                " , POS.MwSt" + NL +
                " , Convert(Money,POS.ApoVK)/100 AS ApoVK" + NL +
                " , Convert(Money,POS.ApoEK)/100 AS ApoEK" + NL +
                " , CASE WHEN POS.PZN > 0 THEN IsNull(ARZ.Kurzname, 'k. A.') ELSE IsNull(ARZ.Kurzname, '') END  AS Kurzname" + NL +
                " , ARZ.Menge" + NL +
                " , ARZ.Einheit" + NL +
                " , ARZ.Menge + ' ' + ARZ.Einheit" + NL +
                " , ARZ.Form" + NL +
                " , ARZ.Rezeptpflicht" + NL +
                " , ARZ.BedingteErstattung" + NL +
                " , ARZ.ATCCode" + NL +
                " , ARZ.Gueltig" + NL +
                " , ARZ.UnGueltig" + NL +
                " , ARZ.IsHilfsmittel" + NL +
                " , POS.IsPackungsStatistikRelevant" + NL +
                " , 2000+SUBSTRING(STR(RZPT.JJMM),1,LEN(STR(RZPT.JJMM))-2)  AS Jahr" + NL +
                " , RIGHT(RZPT.JJMM,2)                                      AS MonatMM " + NL +
                " , MBEZ.MonatShortName                                     AS Monat" + NL +
                " , ARZT.Nachname" + NL +
                " , ARZT.Vorname" + NL +
                " , KASS.KurzBez" + NL +
                " , KASS.KassenName" + NL +
                " , KASS.Strasse" + NL +
                " , KASS.Plz" + NL +
                " , KASS.Ort" + NL +

                "FROM " + NL +
                "   APO" + jahrJJJJ.ToString() + "..Rezeptdaten RZPT " + NL +
                "LEFT OUTER JOIN" + NL +
                "   APO" + jahrJJJJ.ToString() + "..Positionsdaten POS ON" + NL +
                "       RZPT.JJMM = POS.JJMM " + NL +
                "   AND RZPT.PIC = POS.PIC " + NL +
                "LEFT OUTER JOIN" + NL +
                "   ARZNEI..Arzneidaten ARZ ON" + NL +
                "   POS.PZN = ARZ.PZN" + NL +
                "   AND RZPT.Abgabedatum BETWEEN ARZ.Gueltig AND ARZ.UnGueltig" + NL +
                "LEFT OUTER JOIN" + NL +
                "   STAMM..MonatsBez MBEZ ON" + NL +
                "   RIGHT(RZPT.JJMM,2) = MBEZ.Monat" + NL +
                "LEFT OUTER JOIN" + NL +
                "   STAMM..Arzt ARZT ON" + NL +
                "   RZPT.ArztNr = ARZT.ArztNr" + NL +
                "LEFT OUTER JOIN" + NL +
                "   STAMM..Kassen KASS ON" + NL +
                "   RZPT.KassenNrVersAusweis = KASS.KassenIK" + NL +
                "WHERE" + NL +
                "   RZPT.JJMM BETWEEN @VonJJMM AND @BisJJMM" + NL +
                "   AND RZPT.ApoIK in (" + apoIKSql + ")" + NL +
                     versNrSql +
                     arztNrSql +
                     betriebsNrSql +
                     kostentraegerSql +
                "   AND POS.IsAuswertungsRelevant = 1" + NL +
                "   AND (POS.IsPackungsStatistikRelevant = 1" + NL +
                "   OR ARZ.IsHilfsmittel = 1)";

            cmd.Parameters.Add( "@VonJJMM", SqlDbType.SmallInt );
            cmd.Parameters.Add( "@BisJJMM", SqlDbType.SmallInt );
            // JJMM is the last two digits of the year followed by the month: 2023 and month 3 give
            // 202303 - 200000 = 2303.
            cmd.Parameters["@VonJJMM"].Value = Convert.ToInt32(jahrJJJJ.ToString() + monatVon.ToString().PadLeft( 2, '0' ) ) - 200000;
            cmd.Parameters["@BisJJMM"].Value = Convert.ToInt32(jahrJJJJ.ToString() + monatBis.ToString().PadLeft( 2, '0' ) ) - 200000;
            cmd.Prepare();

            // Returns true when at least one position was inserted. Drug data joins only for the
            // period valid on the dispensing date. Prescriptions without a position row fail the
            // position filters, and positions that are neither relevant for pack statistics nor
            // medical aids also insert nothing.
            return cmd.ExecuteNonQuery() > 0;
        }

        private static String buildInList( SqlCommand cmd, String prefix, String liste )
        {
            String[] werte = liste.Split( ',' );
            String[] namen = new String[werte.Length];
            for (int i = 0; i < werte.Length; i++)
            {
                String wert = werte[i].Trim();
                if (wert.Length >= 2 && wert.StartsWith( "'" ) && wert.EndsWith( "'" ))
                {
                    wert = wert.Substring( 1, wert.Length - 2 ).Replace( "''", "'" );
                }
                namen[i] = "@" + prefix + i.ToString();
                // The size is at least 1, so an empty item, e.g. from an empty list or a trailing
                // comma, still gets a valid VarChar parameter with an empty value.
                cmd.Parameters.Add( namen[i], SqlDbType.VarChar, Math.Max( wert.Length, 1 ) ).Value = wert;
            }
            return String.Join( ", ", namen );
        }

        /// <summary>
        /// Reads #MEDILIST sorted by year and month, and must run on the connection that created
        /// and filled it. The new DataSet holds only this one filled table, so Tables[0] is that
        /// table.
        /// </summary>
        public static DataTable getDataTableMediList( SqlConnection con )
        {
            SqlDataAdapter adapter = new SqlDataAdapter( "SELECT * " + NL +
                "FROM " + NL +
                "#MEDILIST " + NL +
                "ORDER BY " + NL +
                "Jahr, MonatMM", con );
            DataSet dataSet = new DataSet();
            adapter.Fill( dataSet, "MediList" );
            return dataSet.Tables[0];
        }
        /// <summary>
        /// Product totals from #MEDILISTKUMU, largest turnover first; the same connection rule
        /// applies.
        /// </summary>
        public static DataTable getDataTableMediListKumu( SqlConnection con )
        {
            SqlDataAdapter adapter = new SqlDataAdapter( "SELECT * " + NL +
                "FROM " + NL +
                "#MEDILISTKUMU " + NL +
                "ORDER BY " + NL +
                "Umsatz DESC", con );
            DataSet dataSet = new DataSet();
            adapter.Fill( dataSet, "MediListKumu" );
            return dataSet.Tables[0];
        }
        /// <summary>
        /// ATC totals, largest turnover first; one product can appear in several rows if its
        /// positions carried different ATC codes.
        /// </summary>
        public static DataTable getDataTableMediListKumuATC( SqlConnection con )
        {
            SqlDataAdapter adapter = new SqlDataAdapter( "SELECT * " + NL +
                "FROM " + NL +
                "#MEDILISTKUMUATC " + NL +
                "ORDER BY " + NL +
                "Umsatz DESC", con );
            DataSet dataSet = new DataSet();
            adapter.Fill( dataSet, "MediListKumuATC" );
            return dataSet.Tables[0];
        }
    }
}
