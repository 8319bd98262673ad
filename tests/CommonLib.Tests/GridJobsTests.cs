/*
 * Builds the analysis grids from result objects and DTOs and checks column values, row order,
 * filters, and the null returned for unknown keys. Money arrives as cents or doubles and is
 * expected back as euro values, and missing values are expected to become DBNull. Tests that parse
 * numbers or dates from strings run under a fixed culture set by mitKultur.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using De.BradeFen.CommonLib.Objects.App;
using De.BradeFen.CommonLib.Objects.Belegerfassung;
using De.BradeFen.CommonLib.Objects.Herstellerrabatte;
using De.BradeFen.CommonLib.Objects.Herstellerrabatte.DTOs;
using De.BradeFen.CommonLib.Objects.Hochpreis;
using De.BradeFen.CommonLib.Objects.ImportAnalyse;
using De.BradeFen.CommonLib.Objects.MedCheck;
using De.BradeFen.CommonLib.Objects.Mehrkosten;
using De.BradeFen.CommonLib.Objects.MwSt;
using De.BradeFen.CommonLib.Objects.MwSt.DTOs;
using De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse;
using De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities;
using De.BradeFen.CommonLib.Objects.Online.DTOs;
using De.BradeFen.CommonLib.Objects.Rabattdaten;
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>The analysis grids built from the service's result objects.</summary>
    public class GridJobsTests
    {
        /// <summary>
        /// Sets the thread culture for the action only and restores the previous one in finally, so
        /// parsing in later tests is not affected.
        /// </summary>
        private static void mitKultur(string name, Action action)
        {
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(name);
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = kultur; }
        }

        [Fact]
        public void Nvv_analysis_table_shows_states_and_blanks_missing_insurer_values()
        {
            // The result starts with no pharmacies; the rows added to its lists below are what the
            // resource reads.
            NvvFaktorAnalyseResult result = new NvvFaktorAnalyseResult(2401, 2403, new List<De.BradeFen.CommonLib.Objects.Online.ApothekenIK>());
            result.ListOfAuswertungsDatensaetze.Add(new AuswertungsDatensatz { typeOfValueId = 1, identifier = 5, name = "Land X", f7PackungenAbsolut = 3 });
            result.ListOfKostentraegerAuswertungsDatensaetze.Add(new KostentraegerAuswertungsDatensatz
            {
                typeOfValueId = 4, bundeslandId = 5, nameDesKostentraegers = "AOK", f2PackungenAbsolut = 2,
                f2AnteilAnGesamtRxPackungen = 0.5, f2Differenz = 999999d, f3Differenz = 0.25,
            });
            result.ListOfKostentraegerAuswertungsDatensaetze.Add(new KostentraegerAuswertungsDatensatz { typeOfValueId = 4, bundeslandId = 5, nameDesKostentraegers = "BKK" });

            NvvFaktorAnalyseResource resource = new NvvFaktorAnalyseResource(result);

            // State-level rows carry ApoIK 0 and take the name, state id and factor-7 package
            // count from the record.
            DataRow land = Assert.Single(resource.Tabelle1().Rows.Cast<DataRow>());
            Assert.Equal("Land X", land["Name"]);
            Assert.Equal(5, land["BundeslandId"]);
            Assert.Equal(0, land["ApoIK"]);
            Assert.Equal(3, land["PackungenF7"]);
            // AnteilF7 maps to factor 7, while a column name without a factor number, AnteilFx,
            // gives 0.
            Assert.Equal(7, new NvvHelper().GetTeilFaktorFromColumnName("AnteilF7"));
            Assert.Equal(0, new NvvHelper().GetTeilFaktorFromColumnName("AnteilFx"));

            // Arguments 4 and 5 match the typeOfValueId and bundeslandId of both insurer records,
            // so both rows come back. f2Differenz 999999 is expected as DBNull while f3Differenz
            // 0.25 stays, and the unset share for factor 3 is also blank.
            DataTable kassen = resource.GetKostentraegerDataTable2For(4, 0, 5, false);
            Assert.Equal(2, kassen.Rows.Count);
            Assert.Equal(DBNull.Value, kassen.Rows[0]["DiffF2"]);
            Assert.Equal(0.25, kassen.Rows[0]["DiffF3"]);
            Assert.Equal(DBNull.Value, kassen.Rows[0]["AnteilF3"]);
            // the filter drops the insurer without packages of factor 2 to 9
            Assert.Equal("AOK", Assert.Single(resource.GetKostentraegerDataTable2For(4, 0, 5, true).Rows.Cast<DataRow>())["Name"]);
        }

        [Fact]
        public void Import_quota_grid_per_type_and_pharmacy()
        {
            ImportKassenDaten kasse = new ImportKassenDaten
            {
                typ = "R", apoIK = 301234561, theoretischerUmsatz = 10000, wertOriginale = 5000, importUmsatz = 4700, guthabenAlt = 500, guthabenNeu = 0
            };
            ImportAnalyseResult result = new ImportAnalyseResult();
            result.ListOfMandanten.Add(new De.BradeFen.CommonLib.Objects.ImportAnalyse.Mandant { apothekenIK = 301234561, jjmm = 2403 });
            result.ListOfImportKassenDaten.Add(kasse);

            ImportResource resource = new ImportResource(result);

            // The table is looked up by type and pharmacy. With a theoretical turnover of 10000,
            // the expected target saving is 200 (2 %). The achieved saving of 300 and the
            // effective cut of 500 are the values this input must produce.
            DataRow row = Assert.Single(((DataTable)resource.getKassenDataTableFor(new TypApoIK("R", 301234561))).Rows.Cast<DataRow>());
            Assert.Equal(200.0, row["ZuErzieltendeEinsparung"]);
            Assert.Equal(300.0, row["ErzielteEinsparung"]);
            Assert.Equal(500.0, row["EffektiveKuerzung"]);
            // A type with no data for this pharmacy, here F, gives null rather than an empty
            // table.
            Assert.Null(resource.getKassenDataTableFor(new TypApoIK("F", 301234561)));

            // only the last month of a quarter cuts; 2 % of 50.25 (as double a little less than 1.005) rounds commercially
            Assert.Equal(0.0, kasse.getEffektiveKuerzung(202404));
            kasse.theoretischerUmsatz = 50.25;
            Assert.Equal(1.01, kasse.getZuErzielendeEinsparung());
        }

        [Fact]
        public void PoC_receipt_reads_euros_as_cents()
        {
            mitKultur("en-US", () =>
            {
                DataTable dt = new DataTable();
                // All columns are strings, as in the receipt table: the named list plus Anzahl16
                // to Anzahl27, produced by Enumerable.Range(16, 12).
                foreach (string spalte in "BelegID Belegart ApoIK FuerMonat Anzahl1 Gesamtbetrag1 Anzahl2 Gesamtbetrag2 Abgerechnet GesendetAm Status HinweisGelesen CreateDate Anzahl3Laien Betrag3Laien Anzahl4UeberSelbst Betrag4UeberSelbst Anzahl5ManuelleGenesZert Betrag5ManuelleGenesZert Anzahl6AutoGenesZert Betrag6AutoGenesZert".Split(' ')
                         .Concat(Enumerable.Range(16, 12).Select(i => "Anzahl" + i)))
                    dt.Columns.Add(spalte);
                DataRow row = dt.NewRow();
                row["BelegID"] = "42";
                row["Gesamtbetrag1"] = "12.34";
                // Under en-US, the amount 12.34 uses a decimal point and the time is month-first,
                // meaning 5 March 2024 10:00.
                row["GesendetAm"] = "3/5/2024 10:00:00 AM";
                dt.Rows.Add(row);

                Beleg beleg = new Beleg(row);
                Assert.Equal(42, beleg.BelegID);
                Assert.Equal(1234, beleg.Gesamtbetrag1InCent);
                // Gesamtbetrag2 is left as DBNull in the row and must read as 0 cents.
                Assert.Equal(0, beleg.Gesamtbetrag2InCent);
                Assert.Equal(new DateTime(2024, 3, 5, 10, 0, 0), beleg.GesendetAm);
            });
            Assert.Equal(BelegerfassungCommons.Belegart.BA_PoC_Antigentest, BelegerfassungCommons.GetBelegartFor("PoC-Antigen-Tests"));
            // The Belegart lookup matches the exact display text, and a lower-case variant throws
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => BelegerfassungCommons.GetBelegartFor("poc-antigen-tests"));
        }

        [Fact]
        public void App_device_name_is_registered_when_a_later_device_of_that_name_has_the_pharmacy()
        {
            // The pharmacy's device D2 comes after another pharmacy's D1 with the same name,
            // Handy. The check must still find it.
            AppTokenDevicePlain fremd = new AppTokenDevicePlain("t1", 301234562, "Apo B", "D1", "Handy", false, "PC1", "anna", "15.03.2024 10:00:00", "15.03.2024 10:00:00");
            AppTokenDevicePlain eigen = new AppTokenDevicePlain("t2", 301234561, "Apo A", "D2", "Handy", false, "PC2", "bert", "16.03.2024 10:00:00", "16.03.2024 10:00:00");
            DeviceDataSource quelle = new DeviceDataSource(new List<AppTokenDevicePlain> { fremd, eigen });

            Assert.True(quelle.isApoIKWithDeviceNameRegistriert(301234561, "Handy"));
        }

        [Fact]
        public void App_device_grid_reads_the_stored_dates()
        {
            AppTokenDevicePlain geloescht = new AppTokenDevicePlain("t1", 301234561, "Apo", "D1", "Handy", true, "PC1", "anna", "15.03.2024 10:00:00", "16.03.2024 08:30:00");
            AppTokenDevicePlain aktiv = new AppTokenDevicePlain("t2", 301234561, "Apo", "D1", "Handy", false, "PC1", "anna", "17.03.2024 09:00:00", "17.03.2024 09:00:00");
            DeviceDataSource quelle = new DeviceDataSource(new List<AppTokenDevicePlain> { geloescht, aktiv });

            // Both tokens share device D1, so the list holds one device. Its grid lists the tokens
            // in input order, with the deleted one marked Gelöscht.
            Device d1 = Assert.Single(quelle.getListOfDevices(false));
            DataTable dt = quelle.GetDataTableForDevice(d1, true);
            Assert.Equal("Gelöscht", dt.Rows[0]["Status"]);
            Assert.Equal("Aktiviert", dt.Rows[1]["Status"]);
            // LastChangeDate comes from the stored day-first string, not from the create date.
            Assert.Equal(new DateTime(2024, 3, 16, 8, 30, 0), dt.Rows[0]["LastChangeDate"]);

            // renaming stamps lastChangeDate, which the grid has to read back
            DateTime vorher = DateTime.Now.AddSeconds(-1);
            quelle.RenameDeviceId(new RenameDeviceId("D1", "Tablet"), "Handy");
            DateTime geaendert = (DateTime)quelle.GetDataTableForDevice(new Device("D1", "Tablet"), true).Rows[1]["LastChangeDate"];
            Assert.InRange(geaendert, vorher, DateTime.Now);
        }

        [Fact]
        public void High_price_pool_from_dtos_gives_cumulated_and_detail_rows_and_orders()
        {
            HochpreiserDTO dto = new HochpreiserDTO
            {
                pzn = 1234567, kurzname = "X", form = "TAB", menge = "20", einheit = "St", apoEK = 100.50m, packungen = 2,
                listOfHochpreiserDetailDTO = new List<HochpreiserDetailDTO>
                {
                    new HochpreiserDetailDTO { packungen = 1, jjmm = 2403, pic = 4711, abgabedatum = new DateTime(2024, 3, 5) },
                    new HochpreiserDetailDTO { packungen = 1, jjmm = 2403, pic = 4712, abgabedatum = new DateTime(2024, 3, 6) },
                },
            };
            // Builds one cumulated row per PZN plus detail rows, which are reached through the key
            // that getKeyFromRow takes from a cumulated row.
            DataPool pool = new DataPool(new List<HochpreiserDTO> { dto }, 2);

            // There is one cumulated row for the single PZN, and PZN is stored as long.
            DataRow kumuliert = Assert.Single(pool.DataTableKumuliert.Rows.Cast<DataRow>());
            Assert.Equal(1234567L, kumuliert["PZN"]);
            DataTable detail = pool.getDataTableDetailForPznFromDic(pool.getKeyFromRow(kumuliert));
            Assert.Equal(2, detail.Rows.Count);
            // Detail rows without patient data show an empty surname and repeat the form of the
            // cumulated entry.
            Assert.Equal("", detail.Rows[0]["Nachname"]);
            Assert.Equal("TAB", detail.Rows[1]["Form"]);

            kumuliert["IsOrdered"] = true;
            kumuliert["CntOrdered"] = 3;
            // With IsOrdered set, the row enters the order table, and Bestellwert is expected as 3
            // × 100.50 = 301.5.
            Assert.Equal(301.5, Assert.Single(pool.getBestellungDataTable(pool.DataTableKumuliert).Rows.Cast<DataRow>())["Bestellwert"]);

            // Pipe-separated PZNs skip empty and non-numeric parts, so 123|abc||456 gives 123 and
            // 456.
            Assert.Equal(new List<long> { 123, 456 }, new HochpreisArzneiListe { pipeSepariertePZNs = "123|abc||456" }.getPZNListe());
        }

        [Fact]
        public void Manufacturer_discounts_split_by_position_code()
        {
            List<HerstellerrabatteKumuliert> kumuliert = new List<HerstellerrabatteKumuliert>
            {
                new HerstellerrabatteKumuliert { rowNr = 1, positionsKennzeichen = "N", herstellerNr = 0, groupId = 3, groupText = "Summe", originalRabattInEuro = 12.5 },
                new HerstellerrabatteKumuliert { rowNr = 2, positionsKennzeichen = "J", herstellerNr = 815, groupId = 1, groupText = "Hersteller" },
            };
            HerstellerrabattResource resource = new HerstellerrabattResource(
                new ResultOfHerstellerrabattData(301234561, 202403, new List<Herstellerrabatt>(), kumuliert, new List<HerstellerrabattNachBetrStKumulDTO>()));

            // Every row appears in DataTableAlle, while the split tables take rows by
            // positionsKennzeichen N, J or A.
            Assert.Equal(2, resource.DataTableAlle.Rows.Count);
            DataRow n = Assert.Single(resource.DataTablePositionskennzeichenN.Rows.Cast<DataRow>());
            // HerstellerNr 0 is expected blank, the group text with groupId 3 gains a euro sign,
            // and the unset generic discount is blank while 12.5 is kept.
            Assert.Equal(DBNull.Value, n["HerstellerNr"]);
            Assert.Equal("Summe€", n["GroupText"]);
            Assert.Equal(12.5, n["OriginalRabattInEuro"]);
            Assert.Equal(DBNull.Value, n["GenerikaRabattInEuro"]);
            Assert.Equal(815, Assert.Single(resource.DataTablePositionskennzeichenJ.Rows.Cast<DataRow>())["HerstellerNr"]);
            Assert.Empty(resource.DataTablePositionskennzeichenA.Rows);
        }

        [Fact]
        public void MedCheck_groups_medication_per_insured()
        {
            MedCheckResource resource = new MedCheckResource(new MedCheckResult
            {
                ListOfVersichertendaten = new List<Versichertendaten>(),
                ListOfImageAccess = new List<ImageAccess>(),
                ListOfMedikamentdatenKumuliert = new List<MedikamentdatenKumuliert>
                {
                    new MedikamentdatenKumuliert { versichertenNr = "A1", pzn = 1234567, menge = "20", einheit = "St", packungen = 2 },
                    new MedikamentdatenKumuliert { versichertenNr = "A1", pzn = 7654321, menge = "100", einheit = "" },
                },
            });

            DataTable dt = resource.getKumulierteMedikamentenDataTableForVersNr("A1");
            // The table is named after the insured number. Quantity and unit are joined with a
            // space, and an empty unit leaves just the quantity, 100.
            Assert.Equal("MedikamenteKumuliert-A1", dt.TableName);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("20 St", dt.Rows[0]["Menge"]);
            Assert.Equal("100", dt.Rows[1]["Menge"]);
            // An insured number without medication gives null.
            Assert.Null(resource.getKumulierteMedikamentenDataTableForVersNr("B2"));
        }

        [Fact]
        public void Vat_overview_converts_cents_and_blanks_pzn_zero()
        {
            MwStUebersichtResource resource = new MwStUebersichtResource(new List<MwstUebersichtDTO>
            {
                new MwstUebersichtDTO { bezeichnung = "19 %", listOfMwstDetailDataDTO = new List<MwstDetailDataDTO>
                {
                    new MwstDetailDataDTO { pzn = 0, taxeInCent = 1234, apothekenrabatt = -250 },
                } },
            });

            DataRow row = Assert.Single(resource.GetDataTableForMwStBez("19 %").Rows.Cast<DataRow>());
            // PZN 0 is expected as an empty cell. Cent amounts become decimal euros: 1234 gives
            // 12.34 and -250 gives -2.5.
            Assert.Equal(DBNull.Value, row["PZN"]);
            Assert.Equal(12.34m, row["Taxe"]);
            Assert.Equal(-2.5m, row["Apothekenrabatt"]);
            // A rate label that is not in the overview gives null.
            Assert.Null(resource.GetDataTableForMwStBez("7 %"));
        }

        [Fact]
        public void Discount_data_shows_factor_without_needless_decimals()
        {
            mitKultur("de-DE", () =>
            {
                RabattdatenResource resource = new RabattdatenResource(new List<RabattdatenDTO>
                {
                    new RabattdatenDTO { pic = 4711, apoIK = 301234561, jjmm = 2403, listOfRabattdatenDetailData = new List<RabattdatenDetailDataDTO>
                    {
                        new RabattdatenDetailDataDTO { stelle = 1, faktor = 2.00, taxeInCent = 1234, originaleInCent = 0, menge = "20", einheit = "St" },
                        new RabattdatenDetailDataDTO { stelle = 2, faktor = 1.5, originaleInCent = 150 },
                    } },
                });

                DataTable dt = resource.GetRabattdatenDatensatzFor(4711, 301234561, 2403);
                // Faktor is a decimal without trailing zeros, so 2.00 prints as 2 and 1.5 as 1.5
                // in invariant culture.
                Assert.Equal("2", ((decimal)dt.Rows[0]["Faktor"]).ToString(CultureInfo.InvariantCulture));
                Assert.Equal("1.5", ((decimal)dt.Rows[1]["Faktor"]).ToString(CultureInfo.InvariantCulture));
                Assert.Equal(12.34m, dt.Rows[0]["Taxe"]);
                // originaleInCent 0 is expected blank, 150 becomes 1.5, and taxeInCent 1234 gives
                // 12.34.
                Assert.Equal(DBNull.Value, dt.Rows[0]["Originale"]);
                Assert.Equal(1.5m, dt.Rows[1]["Originale"]);
                // The lookup needs pic, pharmacy and month to match, so month 2402 finds nothing.
                Assert.Null(resource.GetRabattdatenDatensatzFor(4711, 301234561, 2402));
            });
        }

        [Fact]
        public void Additional_cost_table_reads_german_dates()
        {
            mitKultur("de-DE", () =>
            {
                DataRow row = Assert.Single(new MehrkostenResource(new List<MehrkostenPrint>
                {
                    new MehrkostenPrint(1, 2024, 202403, 301234561, 104212505, 104212505, "05.03.2024", "01.03.2024", 1, 1234567, 1234, "März", "X", "TAB", "20", "St"),
                }).Dt.Rows.Cast<DataRow>());
                // The amount of 1234 cents is expected as the double 12.34, and both day-first
                // date strings are parsed under de-DE.
                Assert.Equal(12.34, row["BetragInEuro"]);
                Assert.Equal(new DateTime(2024, 3, 5), row["Abgabedatum"]);
                Assert.Equal(new DateTime(2024, 3, 1), row["Ausstellungsdatum"]);
            });
        }
    }
}
