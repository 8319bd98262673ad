/*
 * Pins down the arithmetic of PflegeUtils and the article table of ResendUtils. PflegeUtils is
 * built for a reference date and splits a PG51 value between the insured person, the allowance
 * office and the care insurer. It also computes the total price of a position. ResendUtils is
 * built for one YYMM month, looks up the name, net cent price, position index, quantity and unit
 * of an article, and rejects months it has no table for.
 */
using System;
using De.BradeFen.CommonLib.Objects.P105;
using De.BradeFen.CommonLib.Objects.P105.Anlage3;
using Xunit;

namespace CommonLib.Tests
{
    public class PflegeJobsTests
    {
        [Fact]
        public void PG51_split_between_insured_allowance_office_and_care_insurer()
        {
            PflegeUtils utils = new PflegeUtils(new DateTime(2024, 3, 1));

            // Without allowance, 10 % of 25.50 is 2.55 for the insured and 22.95 is left for the
            // insurer; that value is compared to ten decimals because it comes from floating-point
            // subtraction.
            Assert.Equal(2.55, utils.GetEigenanteilPatientPG51(25.50, false, false));
            Assert.Equal(22.95, utils.GetZahlbetragKassePG51(25.50, false, false), 10);
            Assert.Equal(2.55, utils.GetZuLeistendeZahlungVersicherterPG51(25.50, false, false));

            // with allowance (Beihilfe) the 10 % are taken from the insurer's half only
            Assert.Equal(1.28, utils.GetEigenanteilPatientPG51(25.50, true, false));
            Assert.Equal(12.75, utils.GetZahlbetragBeihilfePG51(25.50, true));
            Assert.Equal(11.47, utils.GetZahlbetragKassePG51(25.50, true, false), 10);

            // exempt: no co-payment, the insurer carries the whole value
            Assert.Equal(0.0, utils.GetEigenanteilPatientPG51(25.50, false, true));
            Assert.Equal(25.50, utils.GetZahlbetragKassePG51(25.50, false, true));

            // A half is rounded up, so 2.345 gives 2.35.
            Assert.Equal(2.35, utils.KaufmaenischRunden(2.345));
        }

        [Fact]
        public void Position_price_is_halved_and_rounded_down_only_for_printed_allowance_cases()
        {
            PflegeUtils utils = new PflegeUtils(new DateTime(2024, 3, 1));
            DateTime abgabe = new DateTime(2024, 3, 15);

            // 100 units priced 10.05 per 50 give 2 × 10.05 = 20.1.
            Assert.Equal(20.1, utils.GetGesamtPreisForPosition(100, 10.05, 50, false, false, false, false, abgabe), 10);
            Assert.Equal(10.05, utils.GetGesamtPreisForPosition(100, 10.05, 50, false, true, true, false, abgabe));
            // The result is half of 10.05, which is 5.025, and it is cut down to 5.02 instead of
            // being rounded up.
            Assert.Equal(5.02, utils.GetGesamtPreisForPosition(3, 10.05, 1, true, true, true, false, abgabe));
            // A zero divisor and a zero quantity both yield 0.0 instead of failing.
            Assert.Equal(0.0, utils.GetGesamtPreisForPosition(100, 10.05, 0, false, false, false, false, abgabe));
            Assert.Equal(0.0, utils.GetGesamtPreisForPosition(0, 10.05, 1, true, false, false, false, abgabe));
        }

        [Fact]
        public void Resend_of_October_and_November_2025_maps_articles()
        {
            ResendUtils resend = new ResendUtils(2510);

            Assert.Equal("Medizinische Gesichtsmasken", resend.GetNameForArtikelNummer("54.99.01.2001"));
            Assert.Equal(14, resend.GetEinzelPreisNettoInCentForArtikelNummer("54.99.01.2001"));
            Assert.Equal(4, resend.GetPosIndexForArtikelNummer("54.99.01.2001"));

            Assert.Equal(425, resend.GetBelieferteMenge("54.99.02.0001", 42507));
            Assert.Equal("ml", resend.GetMengenEinheit("54.99.02.0001"));

            // An unknown article gets a name built from "Ubk." plus its number and the index −1,
            // instead of an exception.
            Assert.Equal("Ubk. 99.99.99.9999", resend.GetNameForArtikelNummer("99.99.99.9999"));
            Assert.Equal(-1, resend.GetPosIndexForArtikelNummer("99.99.99.9999"));

            // No table exists for 2512, so the constructor throws.
            Assert.Throws<ArgumentException>(() => new ResendUtils(2512));
        }
    }
}
