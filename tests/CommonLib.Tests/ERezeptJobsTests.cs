/*
 * Checks the E-Rezept objects that work from in-memory data: history grids keyed by action, XML
 * serialization of the core record, the metadata and revision caches, id-format and counting
 * helpers, and the comparison statistics. The two cache tests use singleton instances shared by
 * every caller. Each one clears its cache in finally, so its entries cannot leak into other tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Objects.ERezept;
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte;
using De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>E-Rezept jobs that run without the EREZEPT catalogs.</summary>
    public class ERezeptJobsTests
    {
        /// <summary>
        /// One prescription id is reused throughout, so cache entries and history rows share a key.
        /// </summary>
        private const string ID = "160.000.000.000.000.01";

        [Fact]
        public void Auge_history_grid_lists_the_marks()
        {
            DateTime am = new DateTime(2024, 3, 5, 14, 30, 0);
            EManagerHistorieResource resource = new EManagerHistorieResource(new List<AugeHistorie>
            {
                new AugeHistorie(ID, true, "anna", am),
                new AugeHistorie(ID, false, "bernd", am.AddHours(1)),
            });

            // Rows keep the input order. The table returned depends on the action passed; here it
            // is the one matching the mark history the resource was built from.
            DataTable dt = resource.GetDataTable(Aktion.ERezeptAngehakt);
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(true, dt.Rows[0]["IsAuge"]);
            Assert.Equal("bernd", dt.Rows[1]["CreateUser"]);
            Assert.Equal(am, dt.Rows[0]["CreateDate"]);
            // only the table of the history it was built from exists
            Assert.Null(resource.GetDataTable(Aktion.EigenerZustandAktualisiert));
        }

        [Fact]
        public void Own_state_history_groups_equal_positions_under_one_id()
        {
            DataTable dt = new EManagerHistorieResource(new List<EigeneZustandsHistorie>
            {
                new EigeneZustandsHistorie(ID, 7, "Rückfrage Arzt", "anna"),
                new EigeneZustandsHistorie(ID, 3, "offen", "anna"),
                new EigeneZustandsHistorie(ID, 3, "erledigt", "bernd"),
            }).GetDataTable(Aktion.EigenerZustandAktualisiert);

            // Positions 7, 3, 3 come out sorted ascending as 3, 3, 7. Equal positions share a
            // running Id (1, 1, then 2), and rows with the same position keep their input order,
            // offen before erledigt.
            Assert.Equal(new[] { 1, 1, 2 }, dt.Rows.Cast<DataRow>().Select(r => (int)r["Id"]));
            Assert.Equal(new[] { "offen", "erledigt", "Rückfrage Arzt" }, dt.Rows.Cast<DataRow>().Select(r => (string)r["ZustandsText"]));
        }

        [Fact]
        public void ERezeptCore_xml_round_trip_keeps_dates_in_fixed_format()
        {
            ERezeptCore core = new ERezeptCore
            {
                eRezeptId = ID, apoIK = 301234561, jjmm = 2403, pic = 4711,
                quittungsDatum = new DateTime(2024, 3, 5, 14, 30, 15, 123),
                geburtsdatum = new DateTime(1980, 5, 17, 8, 0, 0),
                listOfMeldungen = new List<Meldung> { new Meldung("Titel", "Text", "Fehler", "F01", true) },
            };
            XmlSerializer serializer = new XmlSerializer(typeof(ERezeptCore));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, core);
            string xml = writer.ToString();

            // Serialization writes the receipt time without its 123 milliseconds and the birth
            // date without its 08:00 time. The round trip below therefore compares against these
            // truncated values.
            Assert.Contains("<quittungsDatum>2024-03-05 14:30:15</quittungsDatum>", xml);
            Assert.Contains("<geburtsdatum>1980-05-17</geburtsdatum>", xml);

            ERezeptCore zurueck = (ERezeptCore)serializer.Deserialize(new StringReader(xml));
            Assert.Equal(new DateTime(2024, 3, 5, 14, 30, 15), zurueck.quittungsDatum);
            Assert.Equal(new DateTime(1980, 5, 17), zurueck.geburtsdatum);
            Assert.Equal(2403, zurueck.jjmm);
            Assert.Equal("F01", Assert.Single(zurueck.listOfMeldungen).fehlercode);

            // Amounts in the position XML are read from plain element text, so 120 and 500 come
            // back unchanged.
            EPositionsdaten position = (EPositionsdaten)new XmlSerializer(typeof(EPositionsdaten)).Deserialize(new StringReader(
                "<EPositionsdaten><abgabedatum>2024-03-05</abgabedatum><mehrkosten>120</mehrkosten><kostenVersicherter>500</kostenVersicherter></EPositionsdaten>"));
            Assert.Equal(120, position.mehrkosten);
            Assert.Equal(500, position.kostenVersicherter);
        }

        [Fact]
        public void Viewer_cache_finds_html_and_messages_by_pic_and_month()
        {
            ERezeptMetaDataCache cache = ERezeptMetaDataCache.getInstance();
            try
            {
                // The HTML is stored Base64-encoded, and the lookup is expected to return it
                // decoded.
                string html = Convert.ToBase64String(Encoding.UTF8.GetBytes("<html>A</html>"));
                cache.AddHtmlEAbgabedaten(new List<HtmlEAbgabedaten> { new HtmlEAbgabedaten(ID, html) });
                // Maps the id to pic 4711, month 2403 and the pharmacy. The lookup below passes
                // the four-digit-year month 202403 and finds this entry, while 202402 finds none.
                cache.AddPicJJMMApoIK(new List<ERezeptIdToPicJJMM> { new ERezeptIdToPicJJMM(ID, 4711, 2403, 301234561) });
                cache.AddMeldungen(new List<Meldungen> { new Meldungen { eRezeptId = ID, listOfMeldungen = new List<Meldung>
                {
                    new Meldung("T1", "Text 1", "Hinweis", "H01", false),
                    new Meldung("T2", "Text 2", "Fehler", "F02", true),
                } } });
                // a later partial update without HTML keeps the stored HTML
                cache.Add(new List<ERezeptMetaData> { new ERezeptMetaData(ID, "", null, null) });

                ERezeptMetaData meta = cache.GetERezeptMetaDataByPicJJJJMM(4711, 202403);
                Assert.Equal("<html>A</html>", meta.eAbgabedatenAsHTML);
                Assert.Equal(301234561, meta.apoIK);
                Assert.Null(cache.GetERezeptMetaDataByPicJJJJMM(4711, 202402));

                // Messages are numbered from 1 in list order, and Nr is stored as short.
                DataTable meldungen = new MeldungResource().GetDataTableForMeldungen(meta.listOfMeldungen, ID);
                Assert.Equal(new short[] { 1, 2 }, meldungen.Rows.Cast<DataRow>().Select(r => (short)r["Nr"]));
                Assert.Equal("F02", meldungen.Rows[1]["Fehlercode"]);
            }
            finally
            {
                cache.ClearCache();
            }
        }

        [Fact]
        public void Revision_history_keeps_the_first_entry_per_id()
        {
            ERezeptRevisionsHistorie historie = ERezeptRevisionsHistorie.Instance();
            try
            {
                RevisionsData data = new RevisionsData { zeitpunkt = new DateTime(2024, 3, 5, 9, 0, 0), fiveRxStatusText = "abgerechnet", revisionsId = 17 };
                historie.Add(new RevisionsHistorie { eRezeptId = ID, listOfRevisionsData = new List<RevisionsData> { data } });
                // A second Add for the same id is ignored even though it carries two data entries,
                // so the grid keeps the single row from the first list.
                historie.Add(new RevisionsHistorie { eRezeptId = ID, listOfRevisionsData = new List<RevisionsData> { data, data } });

                DataTable dt = new RevisionsHistorieResource(historie.GetRevisionsHistorie(ID)).DataTable;
                DataRow row = Assert.Single(dt.Rows.Cast<DataRow>());
                Assert.Equal("abgerechnet", row["FiveRxStatusText"]);
                // RevisionsId lands in the table as long, so the expected value must be 17L; an
                // int 17 would not compare equal.
                Assert.Equal(17L, row["RevisionsId"]);
                Assert.Null(historie.GetRevisionsHistorie("160.000.000.000.000.99"));
            }
            finally
            {
                historie.ClearCache();
            }
        }

        [Fact]
        public void ERezeptId_format_and_missing_prescriptions_per_month()
        {
            Assert.True(ERezeptHelper.IsCorrektFormat("160.000.000.000.000.00"));
            // The id must contain the dotted groups; the same digits without dots fail the check.
            Assert.False(ERezeptHelper.IsCorrektFormat("160000000000000000"));

            Dictionary<int, int> proMonat = new ERezeptHelper().GetDictionaryOfAnzahlAndJJMMNichtVorhandenerERezepte(new List<NichtVorhandenesERezeptDTO>
            {
                new NichtVorhandenesERezeptDTO { eRezeptId = "a", jjmm = 2403 },
                new NichtVorhandenesERezeptDTO { eRezeptId = "b", jjmm = 2403 },
                new NichtVorhandenesERezeptDTO { eRezeptId = "c", jjmm = 2402 },
            });
            // Entries are counted per jjmm: two for 2403 and one for 2402. The ids themselves are
            // not checked.
            Assert.Equal(new Dictionary<int, int> { { 2403, 2 }, { 2402, 1 } }, proMonat);
        }

        [Fact]
        public void DateTime_overflow_check_uses_the_sql_server_range()
        {
            // 1753-01-01 is the lowest value of the SQL Server datetime type and passes.
            // DateTime.MinValue anywhere in the list counts as overflow, and an empty list reports
            // none.
            Assert.False(ERezeptHelper.CheckIsDateTimeUeberlauf(new List<DateTime> { new DateTime(1753, 1, 1), new DateTime(2024, 3, 5) }));
            Assert.True(ERezeptHelper.CheckIsDateTimeUeberlauf(new List<DateTime> { new DateTime(2024, 3, 5), DateTime.MinValue }));
            Assert.False(ERezeptHelper.CheckIsDateTimeUeberlauf(new List<DateTime>()));
        }

        [Fact]
        public void Statistics_table_runs_newest_first_and_charts_oldest_first()
        {
            StatistikVergleichRessource ressource = new StatistikVergleichRessource(new List<StatistikDTO>
            {
                new StatistikDTO { jjmm = 2401, zeitraum = "Jan 2024", anzahlM16 = 10 },
                new StatistikDTO { jjmm = 2403, zeitraum = "Mrz 2024", anzahlM16 = 30, taxeERezeptInEuro = 12.34m },
                new StatistikDTO { jjmm = 2402, zeitraum = "Feb 2024", anzahlM16 = 20 },
            });

            // Table rows run from newest to oldest jjmm, while the chart series runs oldest first.
            // VonJJMM and BisJJMM take the smallest and largest month.
            Assert.Equal(new[] { 2403, 2402, 2401 }, ressource.StatistikDataTable.Rows.Cast<DataRow>().Select(r => (int)r["JJMM"]));
            Assert.Equal(12.34m, ressource.StatistikDataTable.Rows[0]["TaxeERezepte"]);
            Assert.Equal(new[] { "Jan 2024", "Feb 2024", "Mrz 2024" }, ressource.ListOfAnzahlChartSerie.Select(s => s.Zeitraum));
            Assert.Equal(2401, ressource.VonJJMM);
            Assert.Equal(2403, ressource.BisJJMM);

            // An empty list has no month range, and construction is expected to throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new StatistikVergleichRessource(new List<StatistikDTO>()));
        }
    }
}
