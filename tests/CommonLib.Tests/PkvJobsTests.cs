/*
 * Checks the PKV text lookups for insured status, order status and salutation. It also checks the
 * hints that PkvAuftragResource derives from an order's issue date, dispense date and PZNs.
 */
using System;
using CommonLib.Objects.PKVManager;
using De.BradeFen.CommonLib.Objects.PKVManager;
using Xunit;

namespace CommonLib.Tests
{
    public class PkvJobsTests
    {
        [Fact]
        public void Pkv_texts_for_status_and_anrede()
        {
            // The share of 80 is formatted into the status text, while unknown codes (status 0,
            // order status 12) fall back to the UNBEKANNT constants.
            Assert.Equal("Beihilfeberechtigt mit PKV Anteil von 80 %", Versichertenstatus.VersichertenStatusAsText(1, 80));
            Assert.Equal(Versichertenstatus.UNBEKANNTER_VERSICHERTENSTATUS, Versichertenstatus.VersichertenStatusAsText(0));
            Assert.Equal("Storniert", PkvConstants.AuftragsStatusAsText((int)PkvConstants.AuftragsStatus.STORNIERT));
            Assert.Equal(PkvConstants.UNBEKANNTER_AUFTRAGSSTATUS, PkvConstants.AuftragsStatusAsText(12));
            Assert.Equal("Herrn", PkvConstants.ConvertAnredeForBrief("Herr"));
        }

        /// <summary>Issued on the 1st, dispensed on the 9th: too late for a BTM prescription only.</summary>
        [Fact]
        public void PkvAuftrag_hints_on_missed_delivery_deadlines()
        {
            // Eight days lie between issue and dispense, so an order with only an ordinary PZN
            // gets no hint.
            PkvAuftrag auftrag = new PkvAuftrag { AustellungsDatum = new DateTime(2024, 3, 1), AbgabeDatum = new DateTime(2024, 3, 9), Pzn1 = 1234567 };
            Assert.Empty(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag));

            // With this PZN in Pzn3 the 7-day limit applies, and the order yields exactly one
            // hint.
            auftrag.Pzn3 = 2567001;
            Assert.Contains("7 Tagen", Assert.Single(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag)));

            auftrag.Pzn3 = 0;
            // 1 March to 1 June is 31 + 30 + 31 = 92 days, which is past the 90-day limit.
            auftrag.AbgabeDatum = new DateTime(2024, 6, 1);
            Assert.Contains("90 Tagen", Assert.Single(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag)));

            // When the dispense date is earlier than the issue date, only the date-order hint is
            // returned.
            auftrag.AbgabeDatum = new DateTime(2024, 2, 29);
            Assert.Equal("Das Abgabedatum liegt vor dem Ausstellungsdatum!", Assert.Single(PkvAuftragResource.CheckPkvAuftragAndGetListOfHinweise(auftrag)));
        }
    }
}
