using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.ApokorrekturPlus;
using De.BradeFen.CommonLib.Objects.ApoRadar;
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.CommonLib.Objects.Online.OnlineKey;
using De.BradeFen.CommonLib.Objects.Online.Recherche;
using De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer;
using Xunit;
using Abrechnungsmonat = De.BradeFen.CommonLib.Objects.Online.Recherche.Abrechnungsmonat;

namespace CommonLib.Tests
{
    public class OnlineJobsTests
    {
        private const int IK = 301234561;

        /// <summary>One XML document per line, zipped and base64 coded, as the online service sends it.</summary>
        internal static string Payload(params string[] zeilen)
        {
            // Lines are joined with "\n", so a document that itself contains a line break would be
            // read back as two lines.
            return Convert.ToBase64String(De.BradeFen.CryptoLib.Tools.ZIP(Encoding.Default.GetBytes(string.Join("\n", zeilen))));
        }

        private static RuecklaeuferDaten Ruecklaeufer(string uebersicht, string ruecklaeufer, string wiedereinreicher)
        {
            // Empty key list and a false last flag: no pharmacy is unlocked here. The unlock test
            // shows that the flag alone decides this.
            return new RuecklaeuferDaten(uebersicht, ruecklaeufer, null, null, wiedereinreicher, null, 202404, true,
                new List<PrivatePublicOnlineKey>(), false);
        }

        /// <summary>
        /// Referenz month and PIC 0/0 give a record with no reference, which is what the booking
        /// test starts from.
        /// </summary>
        private static string Details(int jjmm, int pic, int referenzJJMM, int referenzPIC, bool isHarteReferenz)
        {
            return "<DetailsData><jjmm>" + jjmm + "</jjmm><apoIK>" + IK + "</apoIK><pic>" + pic + "</pic>"
                + "<referenzJJMM>" + referenzJJMM + "</referenzJJMM><referenzPIC>" + referenzPIC + "</referenzPIC>"
                + "<isHarteReferenz>" + (isHarteReferenz ? "true" : "false") + "</isHarteReferenz></DetailsData>";
        }

        [Fact]
        public void Ruecklaeufer_overview_from_zipped_payload()
        {
            string payload = Payload(
                "<UebersichtsData><jjmm>2403</jjmm><apoIK>301234561</apoIK><ruecklaeufer>3</ruecklaeufer><gesamtBruttoRL>12345</gesamtBruttoRL></UebersichtsData>",
                "<UebersichtsData><jjmm>2402</jjmm><apoIK>301234561</apoIK><gesamtBruttoRL>500</gesamtBruttoRL></UebersichtsData>",
                "<UebersichtsData><jjmm>2403</jjmm><apoIK>309999999</apoIK><ruecklaeufer>1</ruecklaeufer></UebersichtsData>");

            // Rows are filtered by IK, so the line for 309999999 never shows up.
            DataTable dt = Ruecklaeufer(payload, null, null).getDataTableUebersicht(IK);

            // 2402 has neither returns nor following-month prescriptions, the third line is another pharmacy
            DataRow row = Assert.Single(dt.Rows.Cast<DataRow>());
            // JJMM comes back as short, so an int 2403 would not compare equal.
            Assert.Equal((short)2403, row["JJMM"]);
            Assert.Equal(3, row["AnzahlRL"]);
            // Amounts arrive in cent: 12345 becomes 123.45.
            Assert.Equal(123.45, row["GesamtBruttoRL"]);
            // The total is returns plus following-month prescriptions: 123.45 + 0.0.
            Assert.Equal(123.45, row["GesamtBrutto"]);
            Assert.Equal(0.0, row["GesamtBruttoFolge"]);
        }

        [Fact]
        public void Ruecklaeufer_booking_links_return_and_resubmission_and_cancel_undoes_it()
        {
            RuecklaeuferDaten daten = Ruecklaeufer(
                Payload("<UebersichtsData><jjmm>2403</jjmm><apoIK>301234561</apoIK><ruecklaeufer>3</ruecklaeufer>"
                    + "<offeneRuecklaeufer>3</offeneRuecklaeufer></UebersichtsData>"),
                Payload(Details(2403, 11, 0, 0, false)),
                Payload(Details(2404, 22, 0, 0, false)));

            // Links the return 2403/PIC 11 to the resubmission 2404/PIC 22. One call updates both
            // records and the overview counters.
            daten.aktualisiereReferenz(new Referenz(2403, 11, 1, IK, 7, 2404, 22, 2, 8, "anna", false, true, false));

            DetailsData rl = daten.getListOfRuecklaeuferForJJMMApoIK(2403, IK)[0];
            Assert.Equal(22, rl.referenzPIC);
            Assert.True(rl.isHarteReferenz);
            DetailsData wieder = daten.getListOfWiedereinreicherForJJMMApoIK(2404, IK)[0];
            Assert.Equal(11, wieder.originalPIC);
            Assert.True(wieder.isAnderemRezeptZugeordnet);
            DataRow uebersicht = daten.getDataTableUebersicht(IK).Rows[0];
            // Three returns open, one now linked: 3 - 1 = 2.
            Assert.Equal(2, uebersicht["OffenRL"]);
            Assert.Equal(1, uebersicht["WiedereingereichtRL"]);
            // Queried with false, the reasons table leaves the linked return out. Queried with
            // true, it shows it marked as hard.
            Assert.Empty(daten.getDataTableGruende(IK, false).Rows.Cast<DataRow>());
            Assert.Equal(RuecklaeuferDaten.JA, daten.getDataTableGruende(IK, true).Rows[0]["HartZugeordnet"]);

            // The same Referenz as above except the first flag, which turns the booking into its
            // cancellation.
            daten.aktualisiereReferenz(new Referenz(2403, 11, 1, IK, 7, 2404, 22, 2, 8, "anna", true, true, false));

            Assert.False(rl.hasReferenz());
            Assert.False(wieder.isAnderemRezeptZugeordnet);
            // Cancelling restores the open count to its value before the booking.
            Assert.Equal(3, daten.getDataTableUebersicht(IK).Rows[0]["OffenRL"]);
            // The one return record of 2403 can be assigned again.
            Assert.Equal(1, daten.getAnzahlZuordnungsfaehige(2403, IK));
        }

        /// <summary>SlipsTests takes soft references; a hard one is never assigned automatically.</summary>
        [Fact]
        public void Ruecklaeufer_search_result_is_not_marked_for_a_hard_reference()
        {
            RuecklaeuferDaten daten = Ruecklaeufer(null, Payload(Details(2403, 12, 2404, 33, true)), null);
            // The same month, IK and PIC as the hard reference target of the return loaded above.
            DetailsData hart = new DetailsData { jjmm = 2404, apoIK = IK, pic = 33 };

            daten.checkForAutomatischeZuordnung(new List<DetailsData> { hart });

            Assert.False(hart.isAnderemRezeptZugeordnet);
        }

        [Fact]
        public void Ruecklaeufer_unlock_the_pharmacies_with_a_key_only_for_the_super_user()
        {
            var keys = new List<PrivatePublicOnlineKey> { new PrivatePublicOnlineKey(IK, 20240301, "AQID", "BAUG", "Apotheke", "0000", 4) };
            // The last constructor flag grants super-user rights. Only IKs with a key in the list
            // are unlocked.
            ManagementDaten superUser = new RuecklaeuferDaten(null, null, null, null, null, null, 2403, true, keys, true).ManagementDaten;

            Assert.True(superUser.isFreigeschaltet(IK));
            // An IK without a key stays locked, even for the super user.
            Assert.False(superUser.isFreigeschaltet(301234562));
            Assert.False(new RuecklaeuferDaten(null, null, null, null, null, null, 2403, true, keys, false).ManagementDaten.isFreigeschaltet(IK));
        }

        [Fact]
        public void Parenteralia_counts_only_errors_whose_reason_sends_the_prescription_back()
        {
            // {0} is the parenteraliaId and {1} the PIC. Both records have status 2, so both count
            // under "Fehler".
            string satz = "<ParenteraliaAktuellDatensatz><parenteraliaId>{0}</parenteraliaId><apoIK>301234561</apoIK>"
                + "<fiverxStatus>2</fiverxStatus><pic>{1}</pic><jjmm>2403</jjmm><rTypName>GKV</rTypName></ParenteraliaAktuellDatensatz>";
            try
            {
                var daten = new ParenteraliaAktuelledaten(
                    Payload(string.Format(satz, 5, 11), string.Format(satz, 6, 12)),
                    null,
                    Payload("<Begruendungen><nr>7</nr><begruendungsText>Rezept fehlt</begruendungsText><ruecklaeufer>J</ruecklaeufer></Begruendungen>",
                        "<Begruendungen><nr>8</nr><begruendungsText>Charge fehlt</begruendungsText><ruecklaeufer>N</ruecklaeufer></Begruendungen>"),
                    Payload("<ParenteraliaStati><nr>2</nr><statusText>Fehler</statusText></ParenteraliaStati>"),
                    null,
                    Payload("<ParenteraliaError><parenteraliaId>5</parenteraliaId><begruendungsNummer>7</begruendungsNummer></ParenteraliaError>",
                        "<ParenteraliaError><parenteraliaId>6</parenteraliaId><begruendungsNummer>8</begruendungsNummer></ParenteraliaError>"),
                    null, 202403, IK, "Apotheke", true);

                // Only reason 7 has ruecklaeufer J. Reason 8 (N) is an error that stays with the
                // data centre.
                Assert.Equal(1, daten.getAnzahlRezeptRuecklaeufer());
                DataTable alle = daten.getDataTableAlle();
                Assert.Equal("zurück an Apotheke", alle.Rows[0]["IsRuecklaeufer"]);
                // ErrorId numbers the rows 1, 2 rather than repeating the reason numbers 7 and 8.
                Assert.Equal((byte)1, alle.Rows[0]["ErrorId"]);
                Assert.Equal((byte)2, alle.Rows[1]["ErrorId"]);
                // Each reason text carries a trailing newline.
                Assert.Equal("Charge fehlt" + Environment.NewLine, alle.Rows[1]["BegruendungsText"]);
                DataRow fehler = daten.getDataTableUebersicht().Rows.Cast<DataRow>().Single(r => "Fehler".Equals(r["Zustand"]));
                Assert.Equal(2, fehler["AnzahlRezepte"]);
                Assert.Equal((byte)20, fehler["RowId"]);
            }
            finally
            {
                // the status and reason texts are process-wide caches
                ParenteraliaStatusdaten.getDicOfParenteraliaStatus().Remove(2);
                // The reason cache is reached through its private static field. If that field is
                // renamed, GetField returns null and this cleanup fails with a
                // NullReferenceException.
                var begruendungen = (Dictionary<int, Begruendung>)typeof(Begruendungsdaten)
                    .GetField("dicOfBegruendungen", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                begruendungen.Remove(7);
                begruendungen.Remove(8);
            }
        }

        [Fact]
        public void ParenteraliaVerwurf_last_record_with_new_PIC_and_batch_gets_its_own_row()
        {
            string ok = "<ParenteraliaVerwurfsDatensatz><transactionNr>1</transactionNr><pic>{0}</pic><nummer>{1}</nummer></ParenteraliaVerwurfsDatensatz>";
            string nvk = "<ParenteraliaVerwurfsDatensatz><transactionNr>1</transactionNr><pic>{0}</pic><nummer>{1}</nummer>"
                + "<verwurfVertragsKonform>N</verwurfVertragsKonform><fehlerText>Charge fehlt</fehlerText></ParenteraliaVerwurfsDatensatz>";
            // Private static manufacturer cache, reached by reflection like the reason cache
            // above.
            var hersteller = (Dictionary<int, Hersteller>)typeof(Hersteller)
                .GetField("dicOfHersteller", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // An entry that already exists is left in place and not removed afterwards, so other
            // tests keep it.
            bool neu = !hersteller.ContainsKey(0);
            if (neu)
                hersteller.Add(0, new Hersteller(0, "Hersteller", "", "", ""));
            try
            {
                // Two identical records for PIC 5 / batch 1, then a last record with a new PIC and
                // batch that is not contract-conform.
                var daten = new De.BradeFen.CommonLib.Online.ParenteraliaVerwurfsdaten(
                    Payload(string.Format(ok, 5, 1), string.Format(ok, 5, 1), string.Format(nvk, 7, 2)), IK, "Apotheke", 202403, 1, true, true);

                DataTable rezepte = daten.getDataTableRezepte();
                // The duplicate PIC 5 records collapse into one row. The last record still gets
                // its own row.
                Assert.Equal(new[] { 5, 7 }, rezepte.Rows.Cast<DataRow>().Select(r => (int)r["PIC"]));
                // Records without verwurfVertragsKonform get a blank char, not 'N'.
                Assert.Equal(' ', rezepte.Rows[0]["VerwurfVertragsKonform"]);
                Assert.Equal("Charge fehlt", rezepte.Rows[1]["FehlerText"]);
                Assert.Equal(new[] { 1, 2 }, daten.getDataTableChargen().Rows.Cast<DataRow>().Select(r => (int)r["Nummer"]));
            }
            finally
            {
                // the manufacturer cache is process-wide
                if (neu)
                    hersteller.Remove(0);
            }
        }

        [Fact]
        public void AKPStatus_allows_reversal_only_in_current_month_of_sub_client()
        {
            // Zustand 101 is the current billing month. Reversal is expected only for that month
            // and for an IK listed as sub client.
            string xml = "<Abrechnungsmonat><jjmm>2403</jjmm><zustand><zustandId>101</zustandId></zustand>"
                + "<mandantbereich>2</mandantbereich></Abrechnungsmonat>";
            var monat = (Abrechnungsmonat)new XmlSerializer(typeof(Abrechnungsmonat)).Deserialize(new StringReader(xml));
            var status = new AKPStatus(new List<Abrechnungsmonat> { monat }, new List<ApoIkSubMandant> { new ApoIkSubMandant { apoIK = IK, subMandant = "NRW" } });

            Assert.True(status.isRueckforderungVonRZMoeglich(IK, 2403));
            // Another month with the same IK is refused.
            Assert.False(status.isRueckforderungVonRZMoeglich(IK, 2402));
            // An IK with no sub-client entry is refused even in the current month.
            Assert.False(status.isRueckforderungVonRZMoeglich(309999999, 2403));
        }

        [Fact]
        public void Aporadar_info_text_names_the_month()
        {
            AporadarHelper helper = new AporadarHelper();
            // JJMM 2403 becomes "Mrz 2024": the year is 2000 + JJ, with German month
            // abbreviations.
            Assert.Equal("Mrz 2024 steht zum Abruf bereit", helper.getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(0, true, true, 2403));
            Assert.Equal("Dez 2023 bereits abgerufen", helper.getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(1, true, true, 2312));
            Assert.Equal("Mrz 2024 noch nicht verfügbar", helper.getInfoTextForAbrechnungsdatenTransferAndDigitaleAbrechung(0, false, true, 2403));
        }

        [Fact]
        public void ApokorrekturPlus_month_state_and_counters()
        {
            var key = new PrivatePublicOnlineKey(IK, 20240301, "AQID", "BAUG", "Apotheke", "0000", 4);
            // An unknown state id gives a fallback text and is never editable.
            OverviewData unbekannt = new OverviewData(key, 202403, 0, 999);
            Assert.Equal("unbekannte Zustand_ID: 999", unbekannt.getZustandAsText());
            Assert.False(unbekannt.isBearbeitbar());

            OverviewData aktuell = new OverviewData(key, 202403, 0, Zustand.ID_AktuellAbrechnungsmonat_101);
            Assert.True(aktuell.isBearbeitbar());
            aktuell.addZustand(Zustand.ID_FaxAnRzDruckenKorrekturvorgang_304, 2);
            aktuell.addZustand(Zustand.ID_PositionAngelegtKorrekturvorgang_310, 3);
            aktuell.addZustand(Zustand.ID_BriefAnKasseKorrekturvorgang_303, 4);

            aktuell.setFaxeAnRZDruckenToNull();
            aktuell.substractAnzahlBaKUnerledigt(5);
            aktuell.addAnzahlBaKErledigt(5);

            Assert.Equal(2, aktuell.AnzahlZuDruckenFaxen());
            Assert.Equal(2, aktuell.AnzahlFaxeAnRZ());
            Assert.Equal(0, aktuell.AnzahlPositionAngelegt());
            Assert.Equal(2, aktuell.AnzahlBriefAnKasse());
            Assert.Equal(5, aktuell.AnzahlErledigt());
        }

        [Fact]
        public void RZ_public_keys_are_DER_RSA_keys_of_2048_and_4096_bit()
        {
            byte[] schluessel2K = RZPublicKey.getDatenRZPublicKeyByteData(false);
            byte[] schluessel4K = RZPublicKey.getDatenRZPublicKeyByteData(true);
            // These are the DER lengths of a SubjectPublicKeyInfo for 2048-bit and 4096-bit RSA.
            Assert.Equal(294, schluessel2K.Length);
            Assert.Equal(550, schluessel4K.Length);

            // one RSA block is as long as the modulus
            byte[] daten = Encoding.ASCII.GetBytes("abc");
            // Even 3 bytes of input give a full block: 2048 / 8 = 256 bytes, 4096 / 8 = 512 bytes.
            Assert.Equal(256, new De.BradeFen.CryptoLib.Cipher().verschluesselByteData(daten, schluessel2K, false).Length);
            Assert.Equal(512, new De.BradeFen.CryptoLib.Cipher().verschluesselByteData(daten, schluessel4K, false).Length);
        }

        [Fact]
        public void AES_round_trip_of_EnCryptedAESData_and_DeCryptedAESData()
        {
            byte[] aesKey = De.BradeFen.CryptoLib.Cipher.createAESKey256Bit();
            // Starts with the little-endian TIFF signature and is longer than 16 bytes, so the
            // data spans several AES blocks.
            byte[] bild = Encoding.ASCII.GetBytes("II*\0 ein Tiff-Bild mit mehr als einem AES-Block");

            EnCryptedAESData enCrypted = new EnCryptedAESData(bild, aesKey);
            Assert.NotEqual(bild, enCrypted.getEnCryptedData());

            Assert.Equal(bild, new DeCryptedAESData(enCrypted.getEnCryptedData(), aesKey).getDeCryptedData());
        }

        [Fact]
        public void RSA_round_trip_with_the_online_key_pair()
        {
            var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var paar = generator.GenerateKeyPair();
            // The public key goes in as base64 DER SubjectPublicKeyInfo and the private key as
            // base64 DER PKCS#8, in this order.
            var key = new PrivatePublicOnlineKey(IK, 20240301,
                Convert.ToBase64String(Org.BouncyCastle.X509.SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(paar.Public).GetDerEncoded()),
                Convert.ToBase64String(Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(paar.Private).GetDerEncoded()),
                "Apotheke", "0000", 2);
            byte[] aesKey = De.BradeFen.CryptoLib.Cipher.createAESKey256Bit();

            EnCryptedRSAData verschluesselt = new EnCryptedRSAData(aesKey, key);

            // The 32-byte AES key encrypts to one 256-byte block of the 2048-bit modulus.
            Assert.Equal(256, verschluesselt.length());
            Assert.Equal(aesKey, new DeCryptedRSAData(verschluesselt.getEnCryptedData(), key).getDeCryptedData());
        }

        [Fact]
        public void Entities_become_one_xml_line_each_zipped()
        {
            var entity2XML = new Entity2XML<SimpleArzneiData>(new List<SimpleArzneiData>
            {
                new SimpleArzneiData(4711, 20240301, "X", 1),
                new SimpleArzneiData(4712, 20240302, "Y", 2),
                new SimpleArzneiData(4713, 20240303, "Z1\r\nZ2", 3),
            });

            // the serializer indents; only its line breaks are taken out
            string erwartet = "<SimpleArzneiData>  <pzn>4711</pzn>  <abgabeDatum>20240301</abgabeDatum>  <artikelName>X</artikelName>"
                + "  <herstellerNr>1</herstellerNr></SimpleArzneiData>";
            // Split on Environment.NewLine, three entities give four parts: every line, the last
            // included, ends in a newline.
            string[] zeilen = Encoding.Default.GetString(De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(entity2XML.getBase64ZipXML())))
                .Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(4, zeilen.Length);
            Assert.Equal(erwartet, zeilen[0]);
            Assert.StartsWith("<SimpleArzneiData>  <pzn>4712</pzn>", zeilen[1]);
            // The serializer escapes CR and LF as character references, so a multi-line name stays
            // on one line.
            Assert.Contains("<artikelName>Z1&#xD;&#xA;Z2</artikelName>", zeilen[2]);
        }

        [Fact]
        public void Key_protocols_become_rows_with_both_keys_flag()
        {
            DateTime am = new DateTime(2024, 3, 15, 10, 0, 0);
            var resource = new KeyProtokollResource(new List<KeyProtokoll>
            {
                new KeyProtokoll(1, IK, "t1", "Apotheke", "PC1", "anna", "admin", "neu", am, true),
                new KeyProtokoll(2, IK, "t2", "Apotheke", "PC1", "anna", "admin", "Tausch", am, false),
            });

            Assert.Equal(2, resource.DataTable.Rows.Count);
            // A true last argument gives "JA".
            Assert.Equal("JA", resource.DataTable.Rows[0]["IsBothKeys"]);
            // A false last argument gives DBNull, not a "NEIN" text.
            Assert.Equal(DBNull.Value, resource.DataTable.Rows[1]["IsBothKeys"]);
        }
    }
}
