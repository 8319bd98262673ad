/*
 * Exercises the online retax objects. BerichtigungsDaten turns a base64 zipped XML payload into a
 * grid. RetaxV5 exposes its objection text and test-centre fields only under set conditions, and
 * RetaxHelper finds collective retaxes, receipts and objections. The resources remove entries
 * without renumbering, zipped objection text is unpacked, and cases are filtered by a comparison
 * date. Resources that load extra data are built inside OhneSqlServer.Ausfuehren.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Online.AnlageDerBerichtigungen;
using De.BradeFen.CommonLib.Objects.Online.Retax;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;
using Xunit;

namespace CommonLib.Tests
{
    public class RetaxJobsTests
    {
        [Fact]
        public void Berichtigungen_grid_is_built_from_base64_zipped_payload()
        {
            string xml = "<AnlageDerBerichtigungenData><kassenIK>101575519</kassenIK><apoIK>301234561</apoIK>"
                + "<abrechJJMM>2403</abrechJJMM><jjmm>2403</jjmm><ta1>0</ta1><gutschrift>12.5</gutschrift>"
                + "<belastung>0</belastung></AnlageDerBerichtigungenData>";
            // The payload is built in the shape the constructor reads: Encoding.Default bytes,
            // zipped, then base64.
            string payload = Convert.ToBase64String(De.BradeFen.CryptoLib.Tools.ZIP(Encoding.Default.GetBytes(xml)));

            var daten = new BerichtigungsDaten(payload, true, new List<PrivatePublicOnlineKey>(), null);

            DataRow row = Assert.Single(daten.getDataTableAlleApotheken().Rows.Cast<DataRow>());
            Assert.Equal(301234561, row["ApoIK"]);
            // The gutschrift shows up as VerrechneterBetrag, while a Belastung and a TA1 of 0
            // become DBNull instead of zero.
            Assert.Equal(12.5, row["VerrechneterBetrag"]);
            Assert.Equal(DBNull.Value, row["Belastung"]);
            Assert.Equal(DBNull.Value, row["TA1"]);
        }

        [Fact]
        public void Retax_objection_keeps_subject_and_letter_and_reads_the_test_centre()
        {
            RetaxV5 retax = new RetaxV5(301234561, 202403, 12345678, 11, 42, 101575519, "AOK", 7);
            retax.setAnschreibenTextPlusBetreff("e1xydGY=", "Widerspruch");
            // The name starts with nine digits, so "000000012Zentrum" yields id 12 and the name
            // "Zentrum".
            retax.pruefZentrumName = "000000012Zentrum";

            // without an objection neither subject nor letter is read
            Assert.Equal("", retax.getBetreff());
            Assert.Null(retax.getAnschreibenAsRTFByteArray());

            retax.isEinspruch = true;
            Assert.Equal("Widerspruch", retax.getBetreff());
            // Once isEinspruch is set, the stored base64 letter is returned as bytes.
            Assert.Equal("{\\rtf", Encoding.ASCII.GetString(retax.getAnschreibenAsRTFByteArray()));
            Assert.Equal(12, retax.getPruefZentrumsId());
            Assert.Equal("Zentrum", retax.getPruefZentrumsName());

            // Without the numeric prefix, the id is 0 and the name is empty.
            retax.pruefZentrumName = "Zentrum";
            Assert.Equal(0, retax.getPruefZentrumsId());
            Assert.Equal("", retax.getPruefZentrumsName());
        }

        [Fact]
        public void Collective_retax_finds_receipt_and_newest_objection()
        {
            RetaxBeleg beleg = new RetaxBeleg { id = 5, jjjjmm = 202403, ta1 = 12345678 };
            SammelRetax ohne = new SammelRetax { id = 1, setOfRetaxBelege = new List<RetaxBeleg>(), setOfRetaxEinsprueche = new List<RetaxEinspruch>() };
            SammelRetax mit = new SammelRetax
            {
                id = 2,
                setOfRetaxBelege = new List<RetaxBeleg> { beleg },
                setOfRetaxEinsprueche = new List<RetaxEinspruch> { new RetaxEinspruch { id = 7 }, new RetaxEinspruch { id = 9 }, new RetaxEinspruch { id = 8 } },
            };
            RetaxHelper helper = new RetaxHelper();

            // The month 202403 and TA1 pick the collective retax that holds the matching receipt;
            // for 202402 nothing matches and null is returned.
            Assert.Same(mit, helper.GetSammelRetaxFor(new List<SammelRetax> { ohne, mit }, 202403, 12345678));
            Assert.Null(helper.GetSammelRetaxFor(new List<SammelRetax> { ohne, mit }, 202402, 12345678));
            Assert.Same(beleg, helper.GetRetaxBelegFor(mit, 202403, 12345678));
            // The newest objection is the one with the highest id, 9, whatever the list order (7,
            // 9, 8).
            Assert.Equal(9, helper.GetAktuellstenRetaxEinspruchFrom(mit).id);
            // An empty objection list gives null.
            Assert.Null(helper.GetAktuellstenRetaxEinspruchFrom(ohne));
        }

        [Fact]
        public void Removing_an_objection_keeps_the_numbers_of_the_others()
        {
            var resource = new RetaxEinspruchResource(new List<RetaxEinspruch>
            {
                new RetaxEinspruch { id = 10, betreff = "a" },
                new RetaxEinspruch { id = 11, betreff = "b" },
                new RetaxEinspruch { id = 12, betreff = "c" },
            });

            // Nr 2 is the second objection (id 11).
            DataTable dt = resource.RemoveRetaxEinspruchByNr(2);

            // The remaining rows keep Nr 1 and 3 and are not renumbered, so Nr 3 still finds id
            // 12.
            Assert.Equal(new[] { 1, 3 }, dt.Rows.Cast<DataRow>().Select(r => (int)r["Nr"]));
            Assert.Null(resource.GetRetaxBelegByNr(2));
            Assert.Equal(12, resource.GetRetaxBelegByNr(3).id);
        }

        [Fact]
        public void Collective_objection_text_is_unzipped()
        {
            byte[] gezippt = Zipping.KomprimiereDaten(Encoding.UTF8.GetBytes("Hallo"));
            var text = new SammelEinspruchsText(1, "Vorlage", gezippt, gezippt.Length, DateTime.Now);

            Assert.Equal("Hallo", text.EinspruchsTextAsPlainString());
            // Null text data gives an empty string and an empty byte array instead of an
            // exception.
            Assert.Equal("", new SammelEinspruchsText(2, "leer", null, 0, DateTime.Now).EinspruchsTextAsPlainString());
            Assert.Empty(new SammelEinspruchsText(2, "leer", null, 0, DateTime.Now).EinspruchsTextAsRtfByteDataUnzipped());
        }

        [Fact]
        public void Date_filter_keeps_cases_up_to_the_comparison_date()
        {
            SammelRetax sammelRetax = new SammelRetax { id = 1, apoIK = 301234561, retaxVom = new DateTime(2024, 3, 10, 15, 0, 0), setOfRetaxBelege = new List<RetaxBeleg>(), setOfRetaxEinsprueche = new List<RetaxEinspruch>() };
            OhneSqlServer.Ausfuehren(() =>
            {
                SammelRetaxResource resource = new SammelRetaxResource(new List<SammelRetax> { sammelRetax });
                // retaxVom at 15:00 on 10 March passes the filter for 10 March at midnight, so
                // only the day is compared; 1 March excludes it.
                Assert.Single(resource.DataTableForApoIkAndFilterIndex(0, SammelRetaxResource.FILTER_INDEX_KEIN_FILTER_ALLE, new DateTime(2024, 3, 10)).Rows);
                Assert.Empty(resource.DataTableForApoIkAndFilterIndex(0, SammelRetaxResource.FILTER_INDEX_KEIN_FILTER_ALLE, new DateTime(2024, 3, 1)).Rows);
            });

            RetaxV5 retax = new RetaxV5(301234561, 202403, 12345678, 11, 42, 101575519, "AOK", 7);
            // RetaxV5 keeps retaxVom as Unix seconds, while SammelRetax holds a DateTime.
            retax.retaxVom = Tools.getUnixTimestampFromDateTimeInSekunden(new DateTime(2024, 3, 10, 15, 0, 0));
            Assert.True(retax.IsRetaxVomEqualsOrBefore(new DateTime(2024, 3, 20)));
            Assert.False(retax.IsRetaxVomEqualsOrBefore(new DateTime(2024, 3, 1)));
        }

        [Fact]
        public void Deduction_resource_removes_by_long_id_and_accepts_no_list()
        {
            // A null list is accepted: lookups return null and removal returns an empty table.
            var leer = new RetaxBelegResource(null);
            Assert.Null(leer.GetRetaxBelegByID(5));
            Assert.Empty(leer.RemoveRetaxBelegByID(5).Rows);

            OhneSqlServer.Ausfuehren(() =>
            {
                var resource = new RetaxBelegResource(new List<RetaxBeleg>
                {
                    new RetaxBeleg { id = 3000000000L, apoIK = 301234561 },
                    new RetaxBeleg { id = 5, apoIK = 301234561 },
                });
                DataTable dt = resource.RemoveRetaxBelegByID(5);
                Assert.Equal(new[] { 3000000000L }, dt.Rows.Cast<DataRow>().Select(r => (long)r["ID"]));
                Assert.Null(resource.GetRetaxBelegByID(5));
            });
        }

        /// <summary>Without SQL Server no pharmacy has an online key: the overview still lists the cases.</summary>
        [Fact]
        public void Collective_retax_overview_keeps_only_the_newest_version_of_a_case()
        {
            OhneSqlServer.Ausfuehren(() =>
            {
                // Two versions of case 1 differ only in angelegtAm, and the overview keeps the row
                // of the later one, from 1 February.
                SammelRetaxResource resource = new SammelRetaxResource(new List<SammelRetax> {
                    new SammelRetax { id = 1, apoIK = 301234561, angelegtAm = new DateTime(2024, 1, 1), setOfRetaxBelege = new List<RetaxBeleg>(), setOfRetaxEinsprueche = new List<RetaxEinspruch>() },
                    new SammelRetax { id = 1, apoIK = 301234561, angelegtAm = new DateTime(2024, 2, 1), setOfRetaxBelege = new List<RetaxBeleg>(), setOfRetaxEinsprueche = new List<RetaxEinspruch>() } });
                DataRow row = Assert.Single(resource.DataTableSammelRetaxeForAllApoIKs.Rows.Cast<DataRow>());
                Assert.Equal(new DateTime(2024, 2, 1), row["AngelegtAm"]);
                // The pharmacy appears in the list of IKs without an online key, and its case is
                // still shown.
                Assert.Equal(new List<int> { 301234561 }, resource.listOfApoIKsWithFehlendePPOKs);
            });
        }
    }
}
