/*
 * Builds the data for a co-payment receipt report in SQL Server temporary tables and reads it back
 * as DataViews. The create methods define the tables; fillMediList or fillMediListOnLine copy the
 * selected prescription positions into #MEDILIST; fillQuittungen_Pos reads #MEDILIST row by row,
 * adjusts amounts, adds per-position Aufzahlung and fiktive Zuzahlung and writes #QUITTUNGEN_POS;
 * fillQuittungen_Ueber then sums those positions per receipt. InsertZusatzdatenForOnline depends
 * on a per-thread key list that fillQuittungen_Pos fills, so it must run after it on the same
 * thread. Single-# temp tables live only in the session that created them, so each table has to be
 * created, filled and read on that session.
 */
using de.bradefen.commonlib.De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Online.DTOs;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Stateless apart from one thread-static key list, so all members are static. Each method
    /// opens its own SqlCommand on the connection it is given and sets a 240-second timeout, so
    /// long report queries do not hit the 30-second default.
    /// </summary>
    public class ZuzahlungsquittungData
    {
        /// <summary>
        /// Line break used when building the #ZUSATZDATEN DDL; the other statements embed "\n"
        /// directly. It only formats the SQL text and has no effect on the result.
        /// </summary>
        private const string NL = "\n";

        /// <summary>
        /// Legt temporäre für FormularDaten an
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>true, wenn erfolgreich erstellt</returns>
        public static bool createFormularDaten(SqlConnection con)
        {
            // Creates the session temp table #FormularDaten for header text, footer text, the note
            // for the insured and two logos, one row per FormularIndex. Calling it twice on the
            // same session fails with a SqlException because the table already exists.
            SqlCommand cmd = con.CreateCommand();
            // Value in seconds; 240 gives slow servers four minutes before a timeout exception.
            cmd.CommandTimeout = 240;

            cmd.CommandText =
            "CREATE TABLE \n" +
            "#FormularDaten (\n" +
            "   FormularIndex SmallInt\n" +
            " , Kopftext Text\n" +
            " , Fusstext Text\n" +
            " , ZusatztextQuittungen Text\n" +
            " , Kopflogo Image\n" +
            " , Fusslogo Image\n" +
            ")";
            // ExecuteNonQuery reports -1 for a CREATE TABLE, so this comparison does not carry
            // success; a failed statement surfaces as a thrown SqlException instead.
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Legt temporäre Tabelle für Quittungen (Übersicht, je Monat) an.
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>true, wenn erfolgreich erstellt</returns>
        public static bool createQuittungen_Ueber(SqlConnection con)
        {
            // Creates #QUITTUNGEN_UEBER, which holds one row per receipt with summed amounts;
            // fillQuittungen_Ueber is the method that fills it.
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            // ApoIK and PIC exist here but fillQuittungen_Ueber does not write them, so they stay
            // NULL in every row it inserts. Jahr, MonatMM and Monat carry the dispensing year,
            // two-digit month and month name used for sorting and display.
            cmd.CommandText =
            "CREATE TABLE \n" +
            "#QUITTUNGEN_UEBER (\n" +
            "   JJMM SmallInt\n" +
            " , ApoIK Int\n" +
            " , PIC Int\n" +
            " , TA1LfdNr Int\n" +
            " , Ausstellungsdatum   SmallDateTime\n" +
            " , GesamtZuzahlungEUR  Money\n" +
            " , GesamtAufzahlungEUR Money\n" +
            " , GesamtFiktiveZuzahlungEUR Money\n" +
            " , Jahr SmallInt\n" +
            " , MonatMM SmallInt\n" +
            " , Monat VarChar(9)\n" +
            ")";

            // As with the other DDL, a failure shows up as an exception, not as the returned
            // value.
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Legt temporäre Tabelle für MedikamentenListe (im Anhang des Berichts) an.
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>true, wenn erfolgreich erstellt</returns>
        public static bool createMediList(SqlConnection con)
        {
            // Creates #MEDILIST, the staging table that fillMediList or fillMediListOnLine fill
            // and that fillQuittungen_Pos and getDataViewMediList read.
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            // Money columns receive euro values: the fill methods divide the source cent amounts
            // by 100 before inserting. Packungen receives the source position's Faktor column.
            cmd.CommandText =
            "CREATE TABLE \n" +
            "#MEDILIST (\n" +
            "   FormularIndex SmallInt\n" +
            " , JJMM SmallInt\n" +
            " , ApoIK Int\n" +
            " , PIC Int\n" +
            " , TA1LfdNr Int\n" +
            " , Ausstellungsdatum SmallDateTime\n" +
            " , KostentraegerIK Int\n" +
            " , Stelle TinyInt\n" +
            " , PZN BigInt\n" +
            " , Packungen SmallInt\n" +
            " , TaxeAusgewiesen Money\n" +
            " , TaxeBerechnet Money\n" +
            " , ZuzahlungBerechnet Money\n" +
            " , MwSt TinyInt\n" +
            " , ApoVK Money\n" +
            " , ApoEK Money\n" +
            " , Kurzname VarChar(130)\n" +
            " , Menge VarChar(7)\n" +
            " , Einheit VarChar(3)\n" +
            " , Form VarChar(3)\n" +
            " , Rezeptpflicht TinyInt\n" +
            " , BedingteErstattung TinyInt\n" +
            " , Jahr SmallInt\n" +
            " , MonatMM SmallInt\n" +
            " , Monat VarChar(9)\n" +
            ")";

            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Creates #ZUSATZDATEN for extra item details per prescription position, filled by
        /// InsertZusatzdatenForOnline and read by GetDataViewZusatzdaten.
        /// </summary>
        public static bool CreateZusatzdatenList(SqlConnection con)
        {
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            // Column order matters: InsertZusatzdatenForOnline inserts with a VALUES list and no
            // column list, so its nine values map to these nine columns by position. Reordering or
            // adding a column here requires changing that INSERT too.
            cmd.CommandText =
                "CREATE TABLE " + NL +
                "#ZUSATZDATEN (" + NL +
                "   JJMM Int" + NL +
                " , PIC Int" + NL +
                " , Pzn1 Int" + NL +
                " , Position Int" + NL +
                " , Pzn Int" + NL +
                " , ZusatzdatenPosition Int" + NL +
                " , Faktor DECIMAL(12,6)" + NL +
                " , Taxe Money" + NL +
                " , Artikelbezeichnung VarChar(256)" + NL +
                ")";

            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Legt temporäre Tabelle für Quittungen (Positionen) an.
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>true, wenn erfolgreich erstellt</returns>
        public static bool createQuittungen_Pos(SqlConnection con)
        {
            // Creates #QUITTUNGEN_POS, the per-position table that fillQuittungen_Pos writes and
            // fillQuittungen_Ueber aggregates. It must exist in the session of the connection
            // passed to fillQuittungen_Pos as conInsert.
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            // Compared with #MEDILIST this adds AufzahlungEUR and FiktiveZuzahlungEUR and has no
            // KostentraegerIK column.
            cmd.CommandText =
            "CREATE TABLE \n" +
            "#QUITTUNGEN_POS (\n" +
            "   FormularIndex SmallInt\n" +
            " , JJMM SmallInt\n" +
            " , ApoIK Int\n" +
            " , PIC Int\n" +
            " , TA1LfdNr Int\n" +
            " , Ausstellungsdatum SmallDateTime\n" +
            " , Stelle TinyInt\n" +
            " , PZN BigInt\n" +
            " , Packungen SmallInt\n" +
            " , TaxeAusgewiesen     Money\n" +
            " , TaxeBerechnet       Money\n" +
            " , ZuzahlungBerechnet  Money\n" +
            " , AufzahlungEUR       Money\n" +
            " , FiktiveZuzahlungEUR Money\n" +
            " , MwSt TinyInt\n" +
            " , ApoVK Money\n" +
            " , ApoEK Money\n" +
            " , Kurzname VarChar(130)\n" +
            " , Menge VarChar(7)\n" +
            " , Einheit VarChar(3)\n" +
            " , Form VarChar(3)\n" +
            " , Rezeptpflicht TinyInt\n" +
            " , BedingteErstattung TinyInt\n" +
            " , Jahr SmallInt\n" +
            " , MonatMM SmallInt\n" +
            " , Monat VarChar(9)\n" +
            ")";

            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Fügt Datensätze in temporäre Tabelle #FormularDaten ein.
        /// </summary>
        /// <param name="formularIndex">Kopftext-Index</param>
        /// <param name="kopftext">Überschrift über aufgeführter oder pauschaler Zuzahlung</param>
        /// <param name="fusstext">Fußtext (Apotheke ...)</param>
        /// <param name="zusatztextQuittungen">Mitteilung an Versicherten: Die Quittungen sollten ... aufbewahrt werden</param>
        /// <param name="kopflogo">Kopf-Logo</param>
        /// <param name="fusslogo">Fuß-Logo</param>
        /// <param name="con">Connection</param>
        /// <returns>true, wenn Erfolg vorhanden</returns>
        public static bool fillFormularDaten(SqlConnection con
                                           , int          formularIndex
                                           , string       kopftext
                                           , string       fusstext
                                           , string       zusatztextQuittungen
                                           , byte[]       kopflogo
                                           , byte[]       fusslogo
                                             )
        {
            // Inserts one row into #FormularDaten with all values passed as typed parameters, so
            // texts with quotes need no escaping.
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            cmd.CommandText =
            "INSERT INTO #FormularDaten ( \n" +
            "   FormularIndex\n" +
            " , Kopftext\n" +
            " , Fusstext\n" +
            " , ZusatztextQuittungen\n" +
            " , Kopflogo\n" +
            " , Fusslogo\n" +
            "  ) \n" +
            "VALUES (\n" +
            "   @FormularIndex\n" +
            " , @Kopftext\n" +
            " , @Fusstext\n" +
            " , @ZusatztextQuittungen\n" +
            " , @Kopflogo\n" +
            " , @Fusslogo\n" +
            ")";

            cmd.Parameters.Add("@FormularIndex", SqlDbType.SmallInt);
            cmd.Parameters.Add("@Kopftext",      SqlDbType.Text);
            cmd.Parameters.Add("@Fusstext",      SqlDbType.Text);
            cmd.Parameters.Add("@ZusatztextQuittungen", SqlDbType.Text);
            // For image parameters the size is set to the byte count of the logo when there is
            // one; without a logo no size is given and the value becomes NULL below.
            if (kopflogo != null)
                cmd.Parameters.Add("@Kopflogo",  SqlDbType.Image, kopflogo.Length);
            else
                cmd.Parameters.Add("@Kopflogo",  SqlDbType.Image);
            if (fusslogo != null)
                cmd.Parameters.Add("@Fusslogo",  SqlDbType.Image, fusslogo.Length);
            else
                cmd.Parameters.Add("@Fusslogo",  SqlDbType.Image);

            // FormularIndex is a SmallInt parameter, so values outside -32768..32767 fail when the
            // command executes.
            cmd.Parameters["@FormularIndex"].Value        = formularIndex;
            cmd.Parameters["@Kopftext"].Value             = kopftext;
            cmd.Parameters["@Fusstext"].Value             = fusstext;
            cmd.Parameters["@ZusatztextQuittungen"].Value = zusatztextQuittungen;
            // A null logo array is written as a database NULL, so reports can test the column for
            // NULL to skip the picture.
            if (kopflogo != null)    
                cmd.Parameters["@Kopflogo"].Value = kopflogo;
            else
                cmd.Parameters["@Kopflogo"].Value = System.Data.SqlTypes.SqlMoney.Null;
            if (fusslogo != null)
                cmd.Parameters["@Fusslogo"].Value = fusslogo;
            else
                cmd.Parameters["@Fusslogo"].Value = System.Data.SqlTypes.SqlMoney.Null;

            // For a successful INSERT ExecuteNonQuery returns 1, so the result is true; an error
            // throws before the comparison.
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Füllt Daten in Tabelle #QUITTUNGEN_UEBER (Übersicht im Abrechnungsmonat)
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>true, wenn Erfolg vorhanden</returns>
        public static bool fillQuittungen_Ueber(SqlConnection con)
        {
            // Aggregates #QUITTUNGEN_POS into #QUITTUNGEN_UEBER, so it must run after
            // fillQuittungen_Pos on the session that holds #QUITTUNGEN_POS.
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            // One output row per distinct JJMM, TA1LfdNr, Ausstellungsdatum, Jahr, MonatMM and
            // Monat; for example two positions of one receipt with ZuzahlungBerechnet 5.00 and
            // 2.50 give GesamtZuzahlungEUR 7.50. INSERT ... SELECT maps by position, so the alias
            // FiktiveZuzahlungEUR on the third sum does not matter; it lands in
            // GesamtFiktiveZuzahlungEUR.
            cmd.CommandText =
            "INSERT INTO \n" +
            "#QUITTUNGEN_UEBER \n" +
            "( \n" +
            "   JJMM\n" +
            " , TA1LfdNr\n" +
            " , Ausstellungsdatum\n" +
            " , GesamtZuzahlungEUR\n" +
            " , GesamtAufzahlungEUR\n" +
            " , GesamtFiktiveZuzahlungEUR\n" +
            " , Jahr\n" +
            " , MonatMM\n" +
            " , Monat\n" +
            ") \n" +
            "SELECT \n" +
            "   Pos.JJMM\n" +
            " , Pos.TA1LfdNr\n" +
            " , Pos.Ausstellungsdatum\n" +
            " , Sum(Pos.ZuzahlungBerechnet)  AS GesamtZuzahlungEUR\n" +
            " , Sum(Pos.AufzahlungEUR)       AS GesamtAufzahlungEUR\n" +
            " , Sum(Pos.FiktiveZuzahlungEUR) AS FiktiveZuzahlungEUR\n" +
            " , Pos.Jahr\n" +
            " , Pos.MonatMM\n" +
            " , Pos.Monat\n" +
            "FROM \n" +
            "   #QUITTUNGEN_POS AS Pos\n" +
            "GROUP BY\n" +
            "   Pos.JJMM\n" +
            " , Pos.TA1LfdNr\n" +
            " , Pos.Ausstellungsdatum\n" +
            " , Pos.Jahr\n" +
            " , Pos.MonatMM\n" +
            " , Pos.Monat";

            // Returns true when at least one group was inserted; an empty #QUITTUNGEN_POS inserts
            // nothing and yields false.
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Füllt temporäre Tabelle #MEDILIST.
        /// Die Liste der Medikamente wird im Anhang zum Bericht ausgegeben.
        /// </summary>
        /// <param name="con">Connection</param>
        /// <param name="monatVon">Monat (von)</param>
        /// <param name="monatBis">Monat (bis)</param>
        /// <param name="apoIKs">Auswahl der ausgewählten Apos (die ggf. Zuzahlungsquittung verschicken)</param>
        public static bool fillMediList(SqlConnection con
                                     , int            jahrJJJJ
                                     , int            monatVon
                                     , int            monatBis
                                     , int            abgabedatumVon
                                     , int            abgabedatumBis
                                     , string         apoIKs
                                     , string         versNr
                                     , string         vorname
                                     , string         nachname
                                      )
        {
            // Copies the positions of the selected prescriptions from the yearly APO database into
            // #MEDILIST with one INSERT ... SELECT. Rows are kept when the billing month JJMM lies
            // in the month range, the dispensing date lies in the day range, the pharmacy is in
            // apoIKs (when given), the PIC is not listed in WiederEinreicher for that month range
            // and pharmacies, and the insured number or name matches. Filtering happens on the
            // server; no rows pass through the client.
            SqlCommand cmd = con.CreateCommand();
            cmd.CommandTimeout = 240;

            // With an empty or null apoIKs no parameters are added and both pharmacy IN filters
            // are left out, so every pharmacy passes. The same @ApoIK parameter names are reused
            // in the main WHERE and in the WiederEinreicher subquery.
            string apoIKParams = string.IsNullOrEmpty(apoIKs) ? "" : addApoIKParameters(cmd, apoIKs);

            // The source database name is built from jahrJJJJ, e.g. 2021 reads
            // APO2021..Rezeptdaten, so one call only sees one year. Cent amounts become euros by
            // dividing by 100 (1234 becomes 12.34). Kurzname falls back to 'k. A.' when a PZN
            // above 0 has no drug record valid on the dispensing date, and to an empty string
            // otherwise. Jahr and MonatMM are cut from the yyyymmdd dispensing date: 20210315
            // gives 2021 and 03. Because the WHERE tests POS columns, prescriptions without a
            // matching position row are dropped despite the LEFT OUTER JOIN; a fixed list of PZNs
            // also passes the last filter.
            cmd.CommandText =
            "INSERT INTO #MEDILIST ( \n" +
            "   FormularIndex\n" +
            " , JJMM\n" +
            " , ApoIK\n" +
            " , PIC\n" +
            " , TA1LfdNr\n" +
            " , Ausstellungsdatum\n" +
            " , KostentraegerIK\n" +
            " , Stelle\n" +
            " , PZN\n" +
            " , Packungen\n" +
            " , TaxeAusgewiesen\n" +
            " , TaxeBerechnet\n" +
            " , ZuzahlungBerechnet\n" +
            " , MwSt\n" +
            " , ApoVK\n" +
            " , ApoEK\n" +
            " , Kurzname\n" +
            " , Menge\n" +
            " , Einheit\n" +
            " , Form\n" +
            " , Rezeptpflicht\n" +
            " , BedingteErstattung\n" +
            " , Jahr\n" +
            " , MonatMM\n" +
            " , Monat\n" +
            "  ) \n" +
            "SELECT \n" +
            "   1 AS FormularIndex\n" +
            " , RZPT.JJMM\n" +
            " , RZPT.ApoIK\n" +
            " , RZPT.PIC\n" +
            " , RZPT.TA1LfdNr\n" +
            " , RZPT.Ausstellungsdatum\n" +
            " , RZPT.KostentraegerIK\n" +
            " , POS.Stelle\n" +
            " , POS.PZN\n" +
            " , POS.Faktor\n" +
            " , Convert(Money,POS.TaxeAusgewiesen)/100\n" +
            " , Convert(Money,POS.TaxeBerechnet)/100\n" +
            " , Convert(Money,POS.ZuzahlungBerechnet)/100\n" +
            " , POS.MwSt\n" +
            " , Convert(Money,POS.ApoVK)/100\n" +
            " , Convert(Money,POS.ApoEK)/100\n" +
            " , CASE WHEN POS.PZN > 0 THEN IsNull(ARZ.Kurzname, 'k. A.') ELSE IsNull(ARZ.Kurzname, '') END  AS Kurzname\n" +
            " , ARZ.Menge\n" +
            " , ARZ.Einheit\n" +
            " , ARZ.Form\n" +
            " , ARZ.Rezeptpflicht\n" +
            " , ARZ.BedingteErstattung\n" +
            " , LEFT(RZPT.Abgabedatum,4)                                AS Jahr\n" +
            " , RIGHT(LEFT(RZPT.Abgabedatum,6),2)                       AS MonatMM \n" +
            " , MBEZ.MonatLongName                                      AS Monat\n" +
            "FROM \n" +
            "   APO" + jahrJJJJ.ToString() + "..Rezeptdaten RZPT \n" +
            "LEFT OUTER JOIN\n" +
            "   APO" + jahrJJJJ.ToString() + "..Positionsdaten POS ON\n" +
            "       RZPT.JJMM = POS.JJMM \n" +
            "   AND RZPT.PIC = POS.PIC \n" +
            "LEFT OUTER JOIN\n" +
            "   ARZNEI..Arzneidaten ARZ ON\n" +
            "   POS.PZN = ARZ.PZN\n" +
            "   AND RZPT.Abgabedatum BETWEEN ARZ.Gueltig AND ARZ.UnGueltig\n" +
            "LEFT OUTER JOIN\n" +
            "   STAMM..MonatsBez MBEZ ON\n" +
            "   RIGHT(LEFT(RZPT.Abgabedatum,6),2) = MBEZ.Monat\n" +
            "WHERE\n" +
            "   RZPT.JJMM BETWEEN @VonJJMM AND @BisJJMM\n" +
            (string.IsNullOrEmpty(apoIKs) ? "" : "   AND RZPT.ApoIK in (" + apoIKParams + ")\n") +
            "   AND RZPT.Abgabedatum BETWEEN @VonJJJJMMTT AND @BisJJJJMMTT\n" +
            "   AND RZPT.PIC NOT IN (SELECT PIC FROM APO" + jahrJJJJ.ToString() + "..WiederEinreicher WHERE JJMM BETWEEN @VonJJMM AND @BisJJMM \n" +
                                    (string.IsNullOrEmpty(apoIKs) ? "" : "   AND ApoIK in (" + apoIKParams + ")\n") + 
           ")" +
            "   AND POS.IsAuswertungsRelevant = 1\n" +
            "   AND (POS.IsPackungsStatistikRelevant = 1\n" +
            "   OR ARZ.IsHilfsmittel = 1\n" +
            "   OR POS.PZN IN (9999063,9999637,9999643,2567099,2567053))";

            // The insured-person filter is built separately because its shape depends on whether a
            // first and last name were passed.
            StringBuilder versNrConditions = new StringBuilder();
            // Adds @VersNr0, @VersNr1, ... for each comma-separated number and returns their names
            // for the IN list; versNr must not be null, since Replace is called on it.
            string versNrParams = addVersNrParameters(cmd, versNr);

            // Only when both names are non-empty does the filter also accept rows whose
            // VersichertenNr is '0' or '1' and whose lower-cased first and last names equal the
            // trimmed, lower-cased arguments.
            if(!string.IsNullOrEmpty(vorname) && !string.IsNullOrEmpty(nachname))
            {
                // The parenthesized group keeps the OR alternatives from escaping the preceding
                // AND conditions; each line from getSQLFor10StelligeVersNrn starts with OR so it
                // slots into this group.
                versNrConditions.AppendLine("   AND (");
                versNrConditions.AppendLine("           VersichertenNr in (" + versNrParams + ")");
                versNrConditions.AppendLine(getSQLFor10StelligeVersNrn(versNr));
                versNrConditions.AppendLine("       OR ( VersichertenNr in ('0','1') AND Lower(VersichertenVorname) = @Vorname AND Lower(VersichertenNachname) = @Nachname)");
                versNrConditions.AppendLine("       )");

                // NVarChar with an explicit size of 256 is needed because Prepare is called later
                // and requires a non-zero size for variable-length parameters.
                cmd.Parameters.Add("@Vorname",  SqlDbType.NVarChar, 256).Value = vorname.Trim().ToLower();
                cmd.Parameters.Add("@Nachname", SqlDbType.NVarChar, 256).Value = nachname.Trim().ToLower();
            }
            else
                versNrConditions.AppendLine("   AND (VersichertenNr in (" + versNrParams + ") " + getSQLFor10StelligeVersNrn(versNr) + "  )");

            // The fixed WHERE text ends with the closing parenthesis of the PZN OR group, so these
            // conditions start with AND and are appended after it.
            cmd.CommandText += versNrConditions.ToString();

            // Month bounds are SmallInt to match the two-digit-year JJMM column; day bounds are
            // Int in yyyymmdd form.
            cmd.Parameters.Add("@VonJJMM",      SqlDbType.SmallInt);
            cmd.Parameters.Add("@BisJJMM",      SqlDbType.SmallInt);
            cmd.Parameters.Add("@VonJJJJMMTT",  SqlDbType.Int);
            cmd.Parameters.Add("@BisJJJJMMTT",  SqlDbType.Int);

            // Builds yyyymm and subtracts 200000 to get yymm: jahrJJJJ 2021 and monatVon 3 give
            // "202103", 202103 − 200000 = 2103. monatBis 12 gives 2112. Months are padded to two
            // digits, so 3 and 03 give the same result.
            cmd.Parameters["@VonJJMM"].Value     = Convert.ToInt32(jahrJJJJ.ToString() + monatVon.ToString().PadLeft(2, '0'))-200000;
            cmd.Parameters["@BisJJMM"].Value     = Convert.ToInt32(jahrJJJJ.ToString() + monatBis.ToString().PadLeft(2, '0'))-200000;
            // abgabedatumVon and abgabedatumBis are compared with Abgabedatum as integers, so they
            // must use the same yyyymmdd form, e.g. 20210301 to 20210331 for March.
            cmd.Parameters["@VonJJJJMMTT"].Value = abgabedatumVon;
            cmd.Parameters["@BisJJJJMMTT"].Value = abgabedatumBis;

            // Prepare needs every variable-length parameter to carry a non-zero size, which is why
            // the VarChar and NVarChar parameters above set one.
            cmd.Prepare();
            // Returns true when at least one position row was inserted; no matching rows gives
            // false.
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Gibt SQL der Versichertennummern für 10-stelligen Versichertennummern zurück.
        /// </summary>
        /// <param name="versichertenNummern"></param>
        /// <returns>SQL zu 10-stelligen Versichertennummern</returns>
        private static string getSQLFor10StelligeVersNrn(string versichertenNummern)
        {
            // Returns extra OR lines for each 10-character insured number, matching it by its last
            // nine characters. The index i must follow the same split and order as
            // addVersNrParameters so that @VersNrOhneErste{i} refers to a parameter that method
            // created.
            StringBuilder sb = new StringBuilder();

            // Single quotes are removed before splitting, so "'A123456789','B12345678'" and
            // "A123456789,B12345678" give the same entries.
            string[] versNrs = versichertenNummern.Replace("'", "").Split(',');

            for (int i = 0; i < versNrs.Length; i++)
            {
                string trimedVersNr = versNrs[i].Trim();

                // Entries of other lengths add nothing here; they are matched only by the IN list.
                if(trimedVersNr.Length == 10)
                {
                    // The LIKE pattern '_' plus nine characters matches any one leading character
                    // followed by those nine, e.g. "A123456789" also matches "X123456789"; the
                    // second alternative matches the bare nine-character form "123456789".
                    sb.AppendLine("   OR ( VersichertenNr LIKE '_' + @VersNrOhneErste" + i + " )" +
                                  "   OR ( VersichertenNr = @VersNrOhneErste" + i + " )");
                }
            }

            // With no 10-character entries this is an empty string and the filter reduces to the
            // IN list.
            return sb.ToString();
        }

        /// <summary>
        /// Creates one VarChar parameter per comma-separated insured number and, for 10-character
        /// numbers, an extra nine-character parameter without the first character. It returns the
        /// comma-joined parameter names for use inside IN (...).
        /// </summary>
        private static string addVersNrParameters(SqlCommand cmd, string versichertenNummern)
        {
            List<string> names = new List<string>();
            // Same quote removal and split as getSQLFor10StelligeVersNrn; both must stay identical
            // or the parameter indexes no longer line up.
            string[] versNrs = versichertenNummern.Replace("'", "").Split(',');

            for (int i = 0; i < versNrs.Length; i++)
            {
                string trimedVersNr = versNrs[i].Trim();
                string name = "@VersNr" + i;

                // Math.Max(1, ...) keeps the size non-zero for an empty entry, as Prepare
                // requires; an empty versNr yields one parameter @VersNr0 holding "".
                cmd.Parameters.Add(name, SqlDbType.VarChar, Math.Max(1, trimedVersNr.Length)).Value = trimedVersNr;
                // Example: "A123456789" gives @VersNr0 = "A123456789" and @VersNrOhneErste0 =
                // "123456789"; a nine-character entry gets only @VersNr0.
                if (trimedVersNr.Length == 10)
                    cmd.Parameters.Add("@VersNrOhneErste" + i, SqlDbType.VarChar, 9).Value = trimedVersNr.Substring(1);

                names.Add(name);
            }

            // Example result for three entries: "@VersNr0, @VersNr1, @VersNr2".
            return string.Join(", ", names);
        }

        private static string addApoIKParameters(SqlCommand cmd, string apoIKs)
        {
            List<string> names = new List<string>();

            // Quotes are stripped first, so both "1,2" and "'1','2'" work.
            foreach (string apoIK in apoIKs.Replace("'", "").Split(','))
            {
                string name = "@ApoIK" + names.Count;
                // int.Parse throws FormatException for a non-numeric entry, including an empty one
                // from input like "1,,2", and OverflowException for values beyond Int32.
                cmd.Parameters.Add(name, SqlDbType.Int).Value = int.Parse(apoIK.Trim());
                names.Add(name);
            }

            // The names are inserted into the SQL text; the values travel only as parameters.
            return string.Join(", ", names);
        }

        /// <summary>
        /// Online variant of fillMediList: same column mapping into #MEDILIST, but the source table
        /// names come from data, and the only filter besides the relevance flags is the
        /// dispensing-date range. There is no month, pharmacy, insured-number or WiederEinreicher
        /// filter, so the source tables must already hold just the wanted prescriptions.
        /// </summary>
        public static bool fillMediListOnLine(OnlineZuzahlungsquittungRawData data
                                            , int                              abgabedatumVon
                                            , int                              abgabedatumBis
                                             )
        {
            // #MEDILIST must have been created on data.SqlConnection, since a temp table is
            // visible only in its own session.
            SqlCommand cmd = data.SqlConnection.CreateCommand();
            cmd.CommandTimeout = 240;

            // The SELECT matches fillMediList line for line apart from FROM and WHERE; a column
            // change in one usually has to be mirrored in the other and in the #MEDILIST DDL.
            cmd.CommandText =
            "INSERT INTO #MEDILIST ( \n" +
            "   FormularIndex\n" +
            " , JJMM\n" +
            " , ApoIK\n" +
            " , PIC\n" +
            " , TA1LfdNr\n" +
            " , Ausstellungsdatum\n" +
            " , KostentraegerIK\n" +
            " , Stelle\n" +
            " , PZN\n" +
            " , Packungen\n" +
            " , TaxeAusgewiesen\n" +
            " , TaxeBerechnet\n" +
            " , ZuzahlungBerechnet\n" +
            " , MwSt\n" +
            " , ApoVK\n" +
            " , ApoEK\n" +
            " , Kurzname\n" +
            " , Menge\n" +
            " , Einheit\n" +
            " , Form\n" +
            " , Rezeptpflicht\n" +
            " , BedingteErstattung\n" +
            " , Jahr\n" +
            " , MonatMM\n" +
            " , Monat\n" +
            "  ) \n" +
            "SELECT \n" +
            "   1 AS FormularIndex\n" +
            " , RZPT.JJMM\n" +
            " , RZPT.ApoIK\n" +
            " , RZPT.PIC\n" +
            " , RZPT.TA1LfdNr\n" +
            " , RZPT.Ausstellungsdatum\n" +
            " , RZPT.KostentraegerIK\n" +
            " , POS.Stelle\n" +
            " , POS.PZN\n" +
            " , POS.Faktor\n" +
            " , Convert(Money,POS.TaxeAusgewiesen)/100\n" +
            " , Convert(Money,POS.TaxeBerechnet)/100\n" +
            " , Convert(Money,POS.ZuzahlungBerechnet)/100\n" +
            " , POS.MwSt\n" +
            " , Convert(Money,POS.ApoVK)/100\n" +
            " , Convert(Money,POS.ApoEK)/100\n" +
            " , CASE WHEN POS.PZN > 0 THEN IsNull(ARZ.Kurzname, 'k. A.') ELSE IsNull(ARZ.Kurzname, '') END  AS Kurzname\n" +
            " , ARZ.Menge\n" +
            " , ARZ.Einheit\n" +
            " , ARZ.Form\n" +
            " , ARZ.Rezeptpflicht\n" +
            " , ARZ.BedingteErstattung\n" +
            " , LEFT(RZPT.Abgabedatum,4)                                AS Jahr\n" +
            " , RIGHT(LEFT(RZPT.Abgabedatum,6),2)                       AS MonatMM \n" +
            " , MBEZ.MonatLongName                                      AS Monat\n" +
            "FROM \n" +
            "   " + data.getTableNameRezeptdaten() + " RZPT \n" +
            "LEFT OUTER JOIN\n" +
            "   " + data.getTableNamePositionsdaten() + " POS ON\n" +
            "       RZPT.JJMM = POS.JJMM \n" +
            "   AND RZPT.PIC = POS.PIC \n" +
            "LEFT OUTER JOIN\n" +
            "   " + data.getTableNameArzneidaten() + " ARZ ON\n" +
            "   POS.PZN = ARZ.PZN\n" +
            "   AND RZPT.Abgabedatum BETWEEN ARZ.Gueltig AND ARZ.UnGueltig\n" +
            "LEFT OUTER JOIN\n" +
            "   STAMM..MonatsBez MBEZ ON\n" +
            "   RIGHT(LEFT(RZPT.Abgabedatum,6),2) = MBEZ.Monat\n" +
            "WHERE\n" +
            "   RZPT.Abgabedatum BETWEEN @VonJJJJMMTT AND @BisJJJJMMTT\n" +
            "   AND POS.IsAuswertungsRelevant = 1\n" +
            "   AND (POS.IsPackungsStatistikRelevant = 1\n" +
            "   OR ARZ.IsHilfsmittel = 1\n" +
            "   OR POS.PZN IN (9999063,9999637,9999643,2567099,2567053))";

            // Int parameters holding yyyymmdd values, compared with RZPT.Abgabedatum.
            cmd.Parameters.Add("@VonJJJJMMTT", SqlDbType.Int);
            cmd.Parameters.Add("@BisJJJJMMTT", SqlDbType.Int);

            cmd.Parameters["@VonJJJJMMTT"].Value = abgabedatumVon;
            cmd.Parameters["@BisJJJJMMTT"].Value = abgabedatumBis;

            // Prepare then execute; the result is true only when rows were inserted.
            cmd.Prepare();
            return cmd.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Writes one #ZUSATZDATEN row for each extra-detail entry whose prescription also appears
        /// among the positions that fillQuittungen_Pos wrote. Each insert uses a new command; an
        /// error is logged and rethrown, leaving rows inserted so far in place.
        /// </summary>
        public static void InsertZusatzdatenForOnline(OnlineZuzahlungsquittungRawData data)
        {
            foreach (ZuzahlungZusatzdaten zusatzdaten in data.ListOfZuzahlungenZusatzdaten)
            {
                // Key text such as "4711-2103" for PIC 4711 and JJMM 2103; it is compared by exact
                // string equality.
                string picAndJjmm = string.Format("{0}-{1}", zusatzdaten.Pic, zusatzdaten.Jjmm);

                // Extra details are inserted only for prescriptions that fillQuittungen_Pos has
                // already written on this thread. If that method has not run, nothing is inserted here.
                if(listOfPicAndJjmmInPositionsdaten != null && listOfPicAndJjmmInPositionsdaten.Contains(picAndJjmm))
                {
                    // Each Contains is a linear scan over all keys recorded by fillQuittungen_Pos.
                    try
                    {
                        SqlCommand cmd = data.SqlConnection.CreateCommand();
                        cmd.CommandTimeout = 240;

                        // No column list, so the values map to #ZUSATZDATEN columns in their
                        // created order (JJMM, PIC, Pzn1, Position, Pzn, ZusatzdatenPosition,
                        // Faktor, Taxe, Artikelbezeichnung).
                        cmd.CommandText = "INSERT INTO #ZUSATZDATEN VALUES (@JJMM, @Pic, @Pzn1, @Position, @Pzn, @ZusatzdatenPosition, @Faktor, @Taxe, @Artikelbezeichnung)";

                        cmd.Parameters.Add("@JJMM", SqlDbType.Int);
                        cmd.Parameters.Add("@Pic", SqlDbType.Int);
                        cmd.Parameters.Add("@Pzn1", SqlDbType.Int);
                        cmd.Parameters.Add("@Position", SqlDbType.Int);
                        cmd.Parameters.Add("@Pzn", SqlDbType.Int);
                        cmd.Parameters.Add("@ZusatzdatenPosition", SqlDbType.Int);
                        // Precision 12 and scale 6 match the DECIMAL(12,6) column and give Prepare
                        // the fixed decimal shape it needs.
                        SqlParameter param = new SqlParameter { ParameterName = "@Faktor",SqlDbType = SqlDbType.Decimal,Precision = 12,Scale = 6,Value = zusatzdaten.Faktor };
                        cmd.Parameters.Add(param);
                        cmd.Parameters.Add("@Taxe", SqlDbType.Money);
                        cmd.Parameters.Add("@Artikelbezeichnung", SqlDbType.VarChar, 256);

                        cmd.Parameters["@JJMM"].Value = zusatzdaten.Jjmm;
                        cmd.Parameters["@Pic"].Value = zusatzdaten.Pic;
                        cmd.Parameters["@Pzn1"].Value = zusatzdaten.Pzn1;
                        cmd.Parameters["@Position"].Value = zusatzdaten.Position;
                        cmd.Parameters["@Pzn"].Value = zusatzdaten.Pzn;
                        cmd.Parameters["@ZusatzdatenPosition"].Value = zusatzdaten.ZusatzdatenPosition;
                        // The cast to decimal before dividing avoids integer division: a Taxe of
                        // 250 cents becomes 2.50 rather than 2.
                        cmd.Parameters["@Taxe"].Value = (decimal)zusatzdaten.Taxe / 100;
                        cmd.Parameters["@Artikelbezeichnung"].Value = zusatzdaten.Artikelbezeichnung;

                        cmd.Prepare();
                        // The affected-row count is ignored here; a failed insert is detected only
                        // through the exception.
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // throw; rethrows the same exception with its original stack trace after
                        // logging it.
                        Log.getInstance().error("ZuzahlungsquittungData", "Fehler beim INSERT STAMM..#ZUSATZDATEN.", ex);
                        throw;
                    }
                }
            }
        }

        #region Aufzahlung / Fiktiven Zuzahlung je Position

        /// <summary>
        /// Returns the Aufzahlung in cent for the position identified by billing month, PIC and
        /// Stelle, or 0 when the list is null, empty or has no match. With duplicate entries for
        /// one position only the first is used.
        /// </summary>
        private static int GetAufzahlungInCentFor(int jjmm, int pic, int stelle, List<Aufzahlung> listOfAufzahlungen)
        {
            // Lets callers pass null when no Aufzahlungen exist.
            if (listOfAufzahlungen == null || listOfAufzahlungen.Count == 0)
                return 0;

            // Linear scan; each position in fillQuittungen_Pos triggers one full pass in the worst
            // case.
            foreach(Aufzahlung aufzahlung in listOfAufzahlungen)
            {
                if (aufzahlung.jjmm == jjmm &&
                    aufzahlung.pic == pic &&
                    aufzahlung.stelle == stelle)
                    return aufzahlung.aufzahlungInCent;
            }

            // A missing entry counts as no Aufzahlung, so the stored AufzahlungEUR is 0 rather
            // than NULL.
            return 0;
        }

        /// <summary>
        /// Same lookup as GetAufzahlungInCentFor for the fiktive Zuzahlung: first match on JJMM,
        /// PIC and Stelle, otherwise 0, also for a null or empty list.
        /// </summary>
        private static int GetFiktiveZuzahlungInCentFor(int jjmm, int pic, int stelle, List<FiktiveZuzahlung> listOfFiktiveZuzahlungen)
        {
            if (listOfFiktiveZuzahlungen == null || listOfFiktiveZuzahlungen.Count == 0)
                return 0;

            // Entries are matched in list order, so an earlier duplicate hides later ones.
            foreach (FiktiveZuzahlung fiktiveZuzahlung in listOfFiktiveZuzahlungen)
            {
                if (fiktiveZuzahlung.jjmm == jjmm &&
                    fiktiveZuzahlung.pic == pic &&
                    fiktiveZuzahlung.stelle == stelle)
                    return fiktiveZuzahlung.fiktiveZuzahlungInCent;
            }

            return 0;
        }

        #endregion

        /// <summary>
        /// Füllt Daten in Tabelle #QUITTUNGEN_POS (Daten pro Position im Abrechnungsmonat)
        /// </summary>
        /// <param name="con">Connection für das Lesen der #MEDILIST Daten</param>
        /// <param name="conInsert">Connection für das Schreiben der #QUITTUNGEN_POS Daten"</param>
        /// <returns>true, wenn Erfolg vorhanden</returns>
        public static bool fillQuittungen_Pos(SqlConnection con, 
                                              SqlConnection conInsert,
                                              ref int lastKostentraegerIK,
                                              List<Aufzahlung> listOfAufzahlungen,
                                              List<FiktiveZuzahlung> listOfFiktiveZuzahlungen
                                             )
        {
            // Reads #MEDILIST through con while writing #QUITTUNGEN_POS through conInsert; an open
            // SqlDataReader blocks further commands on its connection unless MARS is enabled, so
            // the writes need a second connection. #MEDILIST must live in con's session and
            // #QUITTUNGEN_POS in conInsert's.
            SqlCommand        cmdRead     = con.CreateCommand();
            // One insert command is prepared with all parameters once and only its values change
            // per row.
            SqlCommand        cmdInsert   = conInsert.CreateCommand();
            SqlDataReader     rd          = null;

            cmdRead.CommandTimeout = 240;
            // Replacing the list before the try means a run that fails midway leaves the keys of
            // the rows read up to that point.
            listOfPicAndJjmmInPositionsdaten = new List<string>();
            try
            {

                //--------------
                // Daten lesen
                //--------------
                cmdRead.CommandText =
                "SELECT \n" +
                "   FormularIndex\n" +
                " , JJMM\n" +
                " , ApoIK\n" +
                " , PIC\n" +
                " , TA1LfdNr\n" +
                " , Ausstellungsdatum\n" +
                " , KostentraegerIK\n" +
                " , Stelle\n" +
                " , PZN\n" +
                " , Packungen\n" +
                " , TaxeAusgewiesen\n" +
                " , TaxeBerechnet\n" +
                " , ZuzahlungBerechnet\n" +
                " , MwSt\n" +
                " , ApoVK\n" +
                " , ApoEK\n" +
                " , Kurzname\n" +
                " , Menge\n" +
                " , Einheit\n" +
                " , Form\n" +
                " , Rezeptpflicht\n" +
                " , BedingteErstattung\n" +
                " , Jahr\n" +
                " , MonatMM \n" +
                " , Monat\n" +
                "FROM \n" +
                "   #MEDILIST";
                // The reader stays open for the whole loop and is closed in finally so con can be
                // used again.
                rd = cmdRead.ExecuteReader();

                // The column list mirrors #QUITTUNGEN_POS; KostentraegerIK is not stored but
                // handed back through lastKostentraegerIK.
                cmdInsert.CommandText =
                "INSERT INTO #QUITTUNGEN_POS ( \n" +
                "   FormularIndex\n" +
                " , JJMM\n" +
                " , ApoIK\n" +
                " , PIC\n" +
                " , TA1LfdNr\n" +
                " , Ausstellungsdatum\n" +
                " , Stelle\n" +
                " , PZN\n" +
                " , Packungen\n" +
                " , TaxeAusgewiesen\n" +
                " , TaxeBerechnet\n" +
                " , ZuzahlungBerechnet\n" +
                " , AufzahlungEUR\n" +
                " , FiktiveZuzahlungEUR\n" +
                " , MwSt\n" +
                " , ApoVK\n" +
                " , ApoEK\n" +
                " , Kurzname\n" +
                " , Menge\n" +
                " , Einheit\n" +
                " , Form\n" +
                " , Rezeptpflicht\n" +
                " , BedingteErstattung\n" +
                " , Jahr\n" +
                " , MonatMM\n" +
                " , Monat\n" +
                "  ) \n" +
                "Values ( \n" +
                "   @FormularIndex\n" +
                " , @JJMM\n" +
                " , @ApoIK\n" +
                " , @PIC\n" +
                " , @TA1LfdNr\n" +
                " , @Ausstellungsdatum\n" +
                " , @Stelle\n" +
                " , @PZN\n" +
                " , @Packungen\n" +
                " , @TaxeAusgewiesen\n" +
                " , @TaxeBerechnet\n" +
                " , @ZuzahlungBerechnet\n" +
                " , @AufzahlungEUR\n" +
                " , @FiktiveZuzahlungEUR\n" +
                " , @MwSt\n" +
                " , @ApoVK\n" +
                " , @ApoEK\n" +
                " , @Kurzname\n" +
                " , @Menge\n" +
                " , @Einheit\n" +
                " , @Form\n" +
                " , @Rezeptpflicht\n" +
                " , @BedingteErstattung\n" +
                " , @Jahr\n" +
                " , @MonatMM\n" +
                " , @Monat\n" +
                "  ) ";

                // Types and sizes follow the #QUITTUNGEN_POS DDL, e.g. Kurzname 130 and Monat 9.
                cmdInsert.Parameters.Add(new SqlParameter("@FormularIndex",       SqlDbType.SmallInt));
                cmdInsert.Parameters.Add(new SqlParameter("@JJMM",                SqlDbType.SmallInt));
                cmdInsert.Parameters.Add(new SqlParameter("@ApoIK",               SqlDbType.Int));
                cmdInsert.Parameters.Add(new SqlParameter("@PIC",                 SqlDbType.Int));
                cmdInsert.Parameters.Add(new SqlParameter("@TA1LfdNr",            SqlDbType.Int));
                cmdInsert.Parameters.Add(new SqlParameter("@Ausstellungsdatum",   SqlDbType.SmallDateTime));
                cmdInsert.Parameters.Add(new SqlParameter("@Stelle",              SqlDbType.TinyInt));
                cmdInsert.Parameters.Add(new SqlParameter("@PZN",                 SqlDbType.BigInt));
                cmdInsert.Parameters.Add(new SqlParameter("@Packungen",           SqlDbType.SmallInt));
                cmdInsert.Parameters.Add(new SqlParameter("@TaxeAusgewiesen",     SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@TaxeBerechnet",       SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@ZuzahlungBerechnet",  SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@AufzahlungEUR",       SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@FiktiveZuzahlungEUR", SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@MwSt",                SqlDbType.TinyInt));
                cmdInsert.Parameters.Add(new SqlParameter("@ApoVK",               SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@ApoEK",               SqlDbType.Money));
                cmdInsert.Parameters.Add(new SqlParameter("@Kurzname",            SqlDbType.NVarChar, 130));
                cmdInsert.Parameters.Add(new SqlParameter("@Menge",               SqlDbType.NVarChar, 7));
                cmdInsert.Parameters.Add(new SqlParameter("@Einheit",             SqlDbType.NVarChar, 3));
                cmdInsert.Parameters.Add(new SqlParameter("@Form",                SqlDbType.NVarChar, 3));
                cmdInsert.Parameters.Add(new SqlParameter("@Rezeptpflicht",       SqlDbType.TinyInt));
                cmdInsert.Parameters.Add(new SqlParameter("@BedingteErstattung",  SqlDbType.TinyInt));
                cmdInsert.Parameters.Add(new SqlParameter("@Jahr",                SqlDbType.SmallInt));
                cmdInsert.Parameters.Add(new SqlParameter("@MonatMM",             SqlDbType.SmallInt));
                cmdInsert.Parameters.Add(new SqlParameter("@Monat",               SqlDbType.NVarChar, 9));

                // Each #MEDILIST row produces exactly one #QUITTUNGEN_POS row; an empty #MEDILIST
                // writes nothing and still returns true.
                while(rd.Read())
                {
                    // Values are read by column name through the Tools helpers; the C# types must
                    // suit the #MEDILIST column types.
                    Int16    formularIndex         = Tools.getInt16Field(  rd, "FormularIndex");
                    Int16    jjmm                  = Tools.getInt16Field(  rd, "JJMM");
                    int      apoIK                 = Tools.getIntField(    rd, "ApoIK");
                    int      pIC                   = Tools.getIntField(    rd, "PIC");
                    int      ta1LfdNr              = Tools.getIntField(    rd, "TA1LfdNr");
                    // A date at or before 1753-01-01, such as default(DateTime), is turned into
                    // NULL further down instead of being sent.
                    DateTime ausstellungsdatum     = Tools.getDateTimeField(rd, "ausstellungsdatum");
                    byte     stelle                = Tools.getByteField(   rd, "Stelle");
                    Int64    pZN                   = Tools.getInt64Field(  rd, "PZN");
                    Int16    packungen             = Tools.getInt16Field(  rd, "Packungen");
                    decimal  taxeAusgewiesen       = Tools.getDecimalField(rd, "TaxeAusgewiesen");
                    decimal  taxeBerechnet         = Tools.getDecimalField(rd, "TaxeBerechnet");
                    decimal  zuzahlungBerechnet    = Tools.getDecimalField(rd, "ZuzahlungBerechnet");
                    byte     mwSt                  = Tools.getByteField(   rd, "MwSt");
                    decimal  apoVK                 = Tools.getDecimalField(rd, "ApoVK");
                    decimal  apoEK                 = Tools.getDecimalField(rd, "ApoEK");
                    string   kurzname              = Tools.getStringField( rd, "Kurzname");
                    string   menge                 = Tools.getStringField( rd, "Menge");
                    string   einheit               = Tools.getStringField( rd, "Einheit");
                    string   form                  = Tools.getStringField( rd, "Form");
                    byte     rezeptpflicht         = Tools.getByteField(   rd, "Rezeptpflicht");
                    byte     bedingteErstattung    = Tools.getByteField(   rd, "BedingteErstattung");
                    Int16    jahr                  = Tools.getInt16Field(  rd, "Jahr");
                    Int16    monatMM               = Tools.getInt16Field(  rd, "MonatMM");
                    string   monat                 = Tools.getStringField( rd, "Monat");

                    // Overwritten on every row, so after the loop the caller holds the payer IK of
                    // the last row read; #MEDILIST is read without ORDER BY, so which row is last
                    // is up to the server. With no rows the caller's value stays unchanged.
                    lastKostentraegerIK = Tools.getIntField(    rd, "KostentraegerIK");

                    // When no printed price exists, the computed price takes its place and the
                    // co-payment is recalculated below.
                    if (taxeAusgewiesen == 0)
                    {
                        taxeAusgewiesen = taxeBerechnet;

                        // The co-payment becomes co-payment plus computed price, capped at 5 per
                        // pack: with 2 packs, 3.00 and 4.00 give min(10, 7.00) = 7.00; with 1 pack
                        // the same amounts give 5.00. When the sum is 0 the co-payment is left
                        // unchanged.
                        if (zuzahlungBerechnet + taxeBerechnet != decimal.Zero)
                            zuzahlungBerechnet = Math.Min(5 * packungen, zuzahlungBerechnet + taxeBerechnet);
                    }

                    //--------------
                    // Insert
                    //--------------
                    cmdInsert.Parameters["@FormularIndex"].Value      = formularIndex;
                    // The Int16 JJMM also feeds the lookups and the key below, so all use the same
                    // yymm value.
                    cmdInsert.Parameters["@JJMM"].Value               = jjmm;
                    cmdInsert.Parameters["@ApoIK"].Value              = apoIK;
                    cmdInsert.Parameters["@PIC"].Value                = pIC;
                    cmdInsert.Parameters["@TA1LfdNr"].Value           = ta1LfdNr;
                    // SqlDateTime.MinValue is 1753-01-01; values at or before it are stored as
                    // NULL.
                    if (ausstellungsdatum <= System.Data.SqlTypes.SqlDateTime.MinValue.Value)
                        cmdInsert.Parameters["@Ausstellungsdatum"].Value = System.Data.SqlTypes.SqlDateTime.Null;
                    else
                        cmdInsert.Parameters["@Ausstellungsdatum"].Value = ausstellungsdatum;
                    cmdInsert.Parameters["@Stelle"].Value             = stelle;
                    cmdInsert.Parameters["@PZN"].Value                = pZN;
                    cmdInsert.Parameters["@Packungen"].Value          = packungen;
                    cmdInsert.Parameters["@TaxeAusgewiesen"].Value    = taxeAusgewiesen;
                    cmdInsert.Parameters["@TaxeBerechnet"].Value      = taxeBerechnet;
                    cmdInsert.Parameters["@ZuzahlungBerechnet"].Value = zuzahlungBerechnet;
                    // Amounts come in cents and are passed through Tools.getEuroFromCent before
                    // storing; a position without an entry gets 0.
                    int aufzahlungInCent = GetAufzahlungInCentFor(jjmm, pIC, stelle, listOfAufzahlungen);
                    cmdInsert.Parameters["@AufzahlungEUR"].Value      = Tools.getEuroFromCent(aufzahlungInCent);
                    // Looked up per position the same way as the Aufzahlung above.
                    int fiktiveZuzahlungInCent = GetFiktiveZuzahlungInCentFor(jjmm, pIC, stelle, listOfFiktiveZuzahlungen);
                    cmdInsert.Parameters["@FiktiveZuzahlungEUR"].Value = Tools.getEuroFromCent(fiktiveZuzahlungInCent);
                    cmdInsert.Parameters["@MwSt"].Value               = mwSt;
                    cmdInsert.Parameters["@ApoVK"].Value              = apoVK;
                    cmdInsert.Parameters["@ApoEK"].Value              = apoEK;
                    cmdInsert.Parameters["@Kurzname"].Value           = kurzname;
                    cmdInsert.Parameters["@Menge"].Value              = menge;
                    cmdInsert.Parameters["@Einheit"].Value            = einheit;
                    cmdInsert.Parameters["@Form"].Value               = form;
                    cmdInsert.Parameters["@Rezeptpflicht"].Value      = rezeptpflicht;
                    cmdInsert.Parameters["@BedingteErstattung"].Value = bedingteErstattung;
                    cmdInsert.Parameters["@Jahr"].Value               = jahr;
                    cmdInsert.Parameters["@MonatMM"].Value            = monatMM;
                    cmdInsert.Parameters["@Monat"].Value              = monat;

                    // Records "PIC-JJMM" for InsertZusatzdatenForOnline; the key is added before
                    // the insert runs, and several positions of one prescription add the same key
                    // again.
                    listOfPicAndJjmmInPositionsdaten.Add(string.Format("{0}-{1}", pIC, jjmm));

                    // Executes once per row; the row count is not checked.
                    cmdInsert.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged, then throw; passes the original exception on
                // to the caller.
                Log.getInstance().error("ZuzahlungsquittungsData", @"Exception bei Methode: fillQuittungen_Pos-1():

" + ex.ToString());
                throw;
            }
            finally
            {
                // Closing the reader frees con for further commands, also when an exception is on
                // its way out.
                if (rd != null)
                    rd.Close();
            }

            // Reached only when no exception occurred, so true here means the loop completed, not
            // that rows were written.
            return true;
        }

        /// <summary>
        /// Daten aus tempTabelle FormularDaten als DataView
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>DataView</returns>
        public static DataView getDataViewFormularDaten(SqlConnection con, ref DataSet dataSet)
        {
            // Loads all #FormularDaten rows, ordered by FormularIndex, into a new DataSet handed
            // back through dataSet.
            SqlDataAdapter da = new SqlDataAdapter(
                "SELECT * \n" +
                "FROM \n" +
                "#FormularDaten \n" +
                "ORDER BY \n" +
                "FormularIndex", con);

            // The caller receives the new DataSet so the table behind the returned view stays
            // reachable and usable.
            dataSet = new DataSet();
            da.Fill(dataSet, "FormularDaten");

            // CreateDataView returns a view over the named table; the table name given to Fill
            // must match the one looked up here.
            DataViewManager dvm = new DataViewManager(dataSet);

            // Returns a view of table "FormularDaten".
            return dvm.CreateDataView(dataSet.Tables["FormularDaten"]);
        }

        /// <summary>
        /// Daten aus tempTabelle #QUITTUNGEN_UEBER als DataView
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>DataView</returns>
        public static DataView getDataViewUeber(SqlConnection con, ref DataSet dataSet)
        {
            // Sorted by dispensing year and month; within a month the order is left to the server.
            // The table is named "Zuzahlquittung", as in getDataViewPos.
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM #QUITTUNGEN_UEBER ORDER BY Jahr, MonatMM", con);

            dataSet = new DataSet();
            da.Fill(dataSet, "Zuzahlquittung");

            DataViewManager dvm = new DataViewManager(dataSet);

            return dvm.CreateDataView(dataSet.Tables["Zuzahlquittung"]);
        }

        /// <summary>
        /// Daten aus tempTabelle #MEDILIST als DataView
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>DataView</returns>
        public static DataView getDataViewMediList(SqlConnection con, ref DataSet dataSet)
        {
            // The first column replaces a zero printed price with the computed one and keeps the
            // name TaxeAusgewiesen; the * then brings the raw column again. Fill renames that
            // duplicate to TaxeAusgewiesen1, so reports reading TaxeAusgewiesen get the
            // substituted value.
            SqlDataAdapter da = new SqlDataAdapter(
                  "SELECT  \n" +
                  "  CASE WHEN TaxeAusgewiesen <> 0 THEN TaxeAusgewiesen ELSE TaxeBerechnet END AS TaxeAusgewiesen\n" +
                  " ,*\n" +
                  "FROM \n" +
                  "#MEDILIST \n" +
                  "ORDER BY \n" +
                  "Jahr, MonatMM", con);

            // A new DataSet with table "MediList" replaces whatever the caller passed in.
            dataSet = new DataSet();
            da.Fill(dataSet, "MediList");

            DataViewManager dvm = new DataViewManager(dataSet);

            return dvm.CreateDataView(dataSet.Tables["MediList"]);
        }

        /// <summary>
        /// Daten aus tempTabelle #QUITTUNGEN_POS als DataView
        /// </summary>
        /// <param name="con">Connection</param>
        /// <returns>DataView</returns>
        public static DataView getDataViewPos(SqlConnection con, ref DataSet dataSet)
        {
            // Loads #QUITTUNGEN_POS sorted by year and month into table "Zuzahlquittung" of a new
            // DataSet.
            SqlDataAdapter da = new SqlDataAdapter(
                "SELECT * \n" +
                "FROM \n" +
                "#QUITTUNGEN_POS \n" +
                "ORDER BY \n" +
                "Jahr, MonatMM", con);

            dataSet = new DataSet();
            // Same table name as in getDataViewUeber; each call uses its own DataSet, so the two
            // do not collide.
            da.Fill(dataSet, "Zuzahlquittung");

            DataViewManager dvm = new DataViewManager(dataSet);

            return dvm.CreateDataView(dataSet.Tables["Zuzahlquittung"]);
        }

        public static DataView GetDataViewZusatzdaten(SqlConnection con, ref DataSet dataSet)
        {
            // Rows are sorted by PIC and then Position, so all extra details of one prescription
            // stay together in item order.
            SqlDataAdapter da = new SqlDataAdapter("SELECT * FROM #ZUSATZDATEN ORDER BY Pic, Position", con);

            dataSet = new DataSet();
            da.Fill(dataSet, "Zusatzdaten");

            DataViewManager dvm = new DataViewManager(dataSet);

            return dvm.CreateDataView(dataSet.Tables["Zusatzdaten"]);
        }

        #region private

        /// <summary>
        /// This list is kept per thread and is replaced at the start of each fillQuittungen_Pos run,
        /// so it holds only the entries of the current report. The format is "PIC-JJMM", and it
        /// must match the one built in InsertZusatzdatenForOnline.
        /// </summary>
        [ThreadStatic]
        private static List<string> listOfPicAndJjmmInPositionsdaten;

        #endregion
    }
}
