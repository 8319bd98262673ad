/*
 * xUnit tests that build master-data objects in memory (pharmacies, doctors, business sites, drug
 * price lines, ATC codes, form templates, saved searches) and check the values they derive and the
 * input they reject. The Apo factory fixes every constructor argument except IK, name, place,
 * main/branch flags, postcode and state id, so each test varies only those. The read-only
 * InfoZeilen array is the only state the tests share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using De.BradeFen.CommonLib.Exceptions;
using De.BradeFen.CommonLib.Objects;
using Xunit;
using Pzn = De.BradeFen.CommonLib.Objects.NutzerDefinierteRecherche.NutzerDefinierteRecherchePzn;

namespace CommonLib.Tests
{
    public class StammdatenJobsTests
    {
        /// <summary>
        /// The defaults are postcode "30159" and state id 1, which the region test below expects to
        /// yield "30-1" and "Niedersachsen".
        /// </summary>
        private static Apotheke Apo(int ik, string name, string ort, bool isHaupt, int hauptIK, bool isFiliale, string plz = "30159", byte land = 1)
        {
            return new Apotheke(ik, 202403, "NDT", "", "Inhaber", name, "Hauptstr. 5", plz, ort, "D", land,
                isHaupt, hauptIK, isFiliale, true, false, false, false, false, "");
        }

        [Fact]
        public void Apotheke_region_code_and_state_names()
        {
            Apotheke apo = Apo(301234561, "Stadt-Apotheke", "Hannover", false, 0, false);
            // The region code is the first two postcode digits, a dash and the state id: "30159"
            // with state 1 gives "30-1".
            Assert.Equal("30-1", apo.getRegionCode());
            Assert.Equal("Niedersachsen", apo.BundeslandName);
            Assert.Equal("Berlin", apo.getBundlandNameForId(7));
            // Id 17 is not mapped to a state, so the lookup returns a placeholder text instead of
            // throwing.
            Assert.Equal("unbekanntes Bundesland", apo.getBundlandNameForId(17));
            // A one-character postcode "3" yields "00" as the prefix, so with state 7 the code is
            // "00-7".
            Assert.Equal("00-7", Apo(301234561, "X", "Y", false, 0, false, "3", 7).getRegionCode());
        }

        /// <summary>The consolidation deletes a pharmacy that has no prescription data, so an unreadable catalog must not count as none.</summary>
        [Fact]
        public void Apotheke_prescription_check_fails_instead_of_answering_none_without_database()
        {
            Apotheke apo = Apo(301234561, "Stadt-Apotheke", "Hannover", false, 0, false);
            // ThrowsAny accepts any exception type, so this pins only that the check fails rather
            // than returning false, not which exception it raises.
            OhneSqlServer.Ausfuehren(() => Assert.ThrowsAny<Exception>(() => apo.hasRezeptdaten()));
        }

        /// <summary>
        /// Twenty "Key: value" lines, one per field the info-file parser expects; the last one
        /// lists the branch IKs.
        /// </summary>
        private static readonly string[] InfoZeilen =
        {
            "JJJJMM: 202403", "ApoIK: 301234561", "InterneNr: 12", "SubMandant: NDT", "isHauptApotheke: true",
            "isFilialApotheke: false", "isApotheke: true", "isKrankenhausApotheke: false", "isSanitaetshaus: false",
            "isVersandApotheke: false", "isUmschreiber: false", "ApoName: Stadt-Apotheke", "Inhaber: Eva Muster",
            "Strasse: Hauptstr. 5", "Plz: 10115", "Ort: Berlin", "Bundesland_Id: 7", "HauptApoIK: 0", "Nation: D",
            "Filial-Apotheke(n): 301234562",
        };

        [Fact]
        public void Apotheke_info_file_needs_all_twenty_fields()
        {
            // The lines are joined with CRLF and encoded with Encoding.Default before being parsed
            // from bytes.
            Apotheke apo = Apotheke.getApothekenDatensatzFromByteData(Encoding.Default.GetBytes(string.Join("\r\n", InfoZeilen)));
            Assert.Equal(301234561, apo.ApoIK);
            Assert.Equal(202403, apo.AbrechnungsMonatJJJJMM);
            Assert.Equal("Stadt-Apotheke", apo.ApoName);
            // Bundesland_Id 7 in the data resolves to "Berlin", matching getBundlandNameForId(7)
            // above.
            Assert.Equal("Berlin", apo.BundeslandName);
            Assert.True(apo.IsHauptApo);
            Assert.False(apo.IsFilialApo);

            // Dropping the "Ort:" line leaves 19 fields; these lines are joined with a bare "\n".
            byte[] ohneOrt = Encoding.Default.GetBytes(string.Join("\n", InfoZeilen.Where(z => !z.StartsWith("Ort:"))));
            Assert.Throws<ApothekenInfoException>(() => Apotheke.getApothekenDatensatzFromByteData(ohneOrt));
        }

        [Fact]
        public void Arzt_and_Betriebsstaette_stamps_skip_empty_outer_lines()
        {
            Arzt arzt = new Arzt("123456789", Arzt.SEX_FRAU, "Dr.", "Anna", "Meier", "Hauptstr. 5", "28195", "Ort",
                "123", "", "", DateTime.MinValue, "", "", "", "", "Fachgebiet", DateTime.MinValue, 0, DateTime.MinValue, 0);
            // The stamp starts with the specialty, then title and name, street, postcode with
            // place, and "Tel. " plus the phone number; the empty arguments add no lines.
            Assert.Equal("Fachgebiet\nDr. Anna Meier\nHauptstr. 5\n28195 Ort\nTel. 123", arzt.getStempel());

            Betriebsstaetten betrieb = new Betriebsstaetten("123456700", "Muster GmbH", "Hauptweg 1", "12345", "Musterort", "",
                "", "", "", DateTime.MinValue, 0, DateTime.MinValue, 0);
            // Only name, street, and postcode with place appear, so the empty trailing fields
            // produce no blank lines.
            Assert.Equal("Muster GmbH\nHauptweg 1\n12345 Musterort", betrieb.getStempel());
        }

        [Fact]
        public void Pseudo_insured_numbers_and_care_insurers_without_generated_numbers()
        {
            Dictionary<string, string> pseudo = VersichertenNr.getPseudoVersichertenNrDIC();
            // The pseudo-number table is expected to hold exactly nine keys, including "0" and
            // "999999999".
            Assert.Equal(9, pseudo.Count);
            Assert.True(pseudo.ContainsKey("0") && pseudo.ContainsKey("999999999"));

            Dictionary<int, int> pflegeKassen = PflVersichertenNr.getKassenPG_einzelnDIC();
            // Exactly twelve care-insurer IKs are expected in this table.
            Assert.Equal(12, pflegeKassen.Count);
            Assert.True(pflegeKassen.ContainsKey(180696012));
        }

        /// <summary>
        /// Builds a semicolon line of `felder` zeros with PZN, validity dates, a name containing an
        /// apostrophe, and "1" at index 45; `felder` must be at least 46 or the index 45 write
        /// throws.
        /// </summary>
        private static string ArzneiZeile(int felder)
        {
            string[] f = Enumerable.Repeat("0", felder).ToArray();
            f[0] = "1234567";
            f[1] = "20080101";
            f[2] = "20080131";
            f[3] = "Dr. O'Neil Salbe";
            f[45] = "1";
            return string.Join(";", f.Take(felder));
        }

        [Fact]
        public void Arzneimitteldatensatz_from_price_file_line()
        {
            Arzneimitteldatensatz satz = new Arzneimitteldatensatz(ArzneiZeile(46), 202401, 20240115);
            Assert.Equal(1234567, satz.Pzn);
            // The apostrophe in the name is doubled inside the SQL string literal.
            Assert.StartsWith("INSERT INTO Arzneidaten VALUES ( 1234567, 20080101, 20080131, 'Dr. O''Neil Salbe', '0', ", satz.getSQLInsertStatement());
            // The statement ends with the last field ("1") followed by the day passed to the
            // constructor (20240115).
            Assert.EndsWith(", 0, 1, 20240115)", satz.getSQLInsertStatement());
            // Both bounds of the validity range are inclusive: 20080101 and 20080131 match,
            // 20080201 does not.
            Assert.True(satz.isAbgabedatumBetween(20080131));
            Assert.True(satz.isAbgabedatumBetween(20080101));
            Assert.False(satz.isAbgabedatumBetween(20080201));

            // One extra field (47 instead of 46) makes the line invalid.
            Assert.Throws<UngueltigeArzneimitteldatenDateiException>(() => new Arzneimitteldatensatz(ArzneiZeile(46) + ";0", 202401, 20240115));
            // The same 46-field line is rejected when the period is 200712 instead of 202401.
            Assert.Throws<UngueltigeArzneimitteldatenDateiException>(() => new Arzneimitteldatensatz(ArzneiZeile(46), 200712, 20071215));
        }

        [Fact]
        public void ATC_code_is_joined_from_its_five_levels()
        {
            ATCDatensatz atc = new ATCDatensatz("N", "02", "B", "E", "01", "Nervensystem", "Analgetika", "Andere", "Anilide", "Paracetamol");
            // The code is the five level parts concatenated without separators:
            // "N"+"02"+"B"+"E"+"01".
            Assert.Equal("N02BE01", atc.ATCCode);
            Assert.True(ATCDatensatz.getLeerDatensatz().Atc5.isEmpty());
        }

        [Fact]
        public void FormularTexte_give_main_pharmacy_and_single_templates()
        {
            Apotheke haupt = Apo(301234561, "Stadt-Apotheke", "Hannover", true, 0, false);
            Apotheke filiale = Apo(301234562, "Filial-Apotheke", "Celle", false, 301234561, true);
            // One main pharmacy and one branch yield three templates: the main one gets both a
            // "Hpt. Standard" and a plain "Standard" entry.
            FormularTexte[] texte = FormularTexte.getFormularTextStandard(new[] { haupt, filiale });

            Assert.Equal(new[] { "Hpt. Standard - Stadt-Apotheke, Hannover", "Standard - Stadt-Apotheke, Hannover", "Standard - Filial-Apotheke, Celle" },
                texte.Select(t => t.Bezeichnung));
            // The main template's footer names the main pharmacy and its branch, separated by a
            // comma.
            Assert.Contains("Stadt-Apotheke, Filial-Apotheke", texte[0].Fusstext);
            // The letter-window text joins name, street, postcode and place with " · ".
            Assert.Equal("Stadt-Apotheke · Hauptstr. 5 · 30159 · Hannover", texte[0].Brieffenstertext);
        }

        [Fact]
        public void Saved_search_lists_its_pzns_comma_separated()
        {
            // PZNs are joined with ", " in list order; an empty list gives an empty string.
            Assert.Equal("1234, 5678", new NutzerDefinierteRecherche("Meine", new List<Pzn> { new Pzn(1234, "A", 1), new Pzn(5678, "B", 2) }).getPZNsKommaList());
            Assert.Equal("", new NutzerDefinierteRecherche("Leer", new List<Pzn>()).getPZNsKommaList());
        }
    }
}
