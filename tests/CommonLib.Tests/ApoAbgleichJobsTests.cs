/*
 * Exercises the prescription-matching objects purely in memory: image ids and check states,
 * traffic-light tallies and totals over flat prescription lists, list navigation, the drug grid,
 * FiveRx XML, diff containers, pixel filters on bitmaps, paging of scan files, config
 * serialisation, status texts, registrations and counters. The helpers Image, Rezept and Flaeche
 * build the fixtures that the tests share. One test changes the static ApoKonfig thresholds and
 * puts them back in finally. The FilterBitmap test reads the static lastRedPixelCounter right
 * after the call that sets it, so its statement order matters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using De.BradeFen.CommonLib;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.ApoAbgleich;
using Xunit;

namespace CommonLib.Tests
{
    /// <summary>
    /// ApoAbgleich jobs that run without SQL Server.
    /// </summary>
    public class ApoAbgleichJobsTests
    {
        /// <summary>
        /// Builds an image with a one-byte data array, choosing only the order id, the running
        /// number and the two back-side states; every other argument is zero or null.
        /// </summary>
        private static ImageApoAbgleich Image(int auftragsId, int lfdNr, byte backSignaturState, byte backDatumState)
        {
            return new ImageApoAbgleich(auftragsId, lfdNr, new byte[] { 1 }, null, 0, null, backSignaturState, backDatumState);
        }

        /// <summary>
        /// Sets just the three fields that the traffic-light and totals code reads, leaving all
        /// others at their defaults.
        /// </summary>
        private static FlatRezept Rezept(long imageId, byte kategorie, int gesamtBrutto)
        {
            return new FlatRezept { imageId = imageId, plausiKategorieId = kategorie, gesamtBrutto = gesamtBrutto };
        }

        /// <summary>
        /// Returns a single-colour 32-bit ARGB bitmap; the Graphics is disposed here, while the
        /// caller owns and disposes the bitmap.
        /// </summary>
        private static Bitmap Flaeche(int width, int height, Color farbe)
        {
            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(farbe);
            return bmp;
        }

        [Fact]
        public void ImageApoAbgleich_packs_order_and_running_number_into_the_image_id()
        {
            // Order 123 and running number 7 give 1230007, which is 123 × 10000 + 7; getRezeptNr
            // recovers the 7, and StorageImage.getAuftragsId recovers the 123 further down.
            ImageApoAbgleich image = Image(123, 7, 0, 0);

            Assert.Equal(1230007L, image.ImageId);
            Assert.Equal(7, image.getRezeptNr());
        }

        [Fact]
        public void ImageApoAbgleich_remark_switches_check_state_and_back_side_text_follows_date_and_signature()
        {
            ImageApoAbgleich image = Image(123, 1, ImageApoAbgleich.BACK_SIGNATUR_NICHT_VORHANDEN, ImageApoAbgleich.BACK_DATUM_VORHANDEN);
            // A non-empty remark on an unchecked image switches it to the with-remark state, and
            // the empty string switches it back.
            image.Bemerkung = "x";
            Assert.Equal(ImageApoAbgleich.CHECKSTATE_UNGEPRUEFT_MIT_VERMERK, image.CheckState);
            image.Bemerkung = "";
            Assert.Equal(ImageApoAbgleich.CHECKSTATE_UNGEPRUEFT, image.CheckState);
            // With the signature missing and the date present, the text names only the signature
            // and the colour is red.
            Assert.Equal("Rückseite: Unterschrift fehlt!", image.getBacksideStateAsText());
            Assert.Equal(Color.Red, image.getColorForBacksideInfo());

            image.CheckState = ImageApoAbgleich.CHECKSTATE_GEPRUEFT;
            image.Bemerkung = "y";
            Assert.Equal(ImageApoAbgleich.CHECKSTATE_GEPRUEFT_MIT_VERMERK, image.CheckState);
            // A remark turns checked into checked-with-remark, but an automatically checked image
            // keeps its state whatever remark is set.
            image.CheckState = ImageApoAbgleich.CHECKSTATE_GEPRUEFT_AUTO;
            image.Bemerkung = "z";
            Assert.Equal(ImageApoAbgleich.CHECKSTATE_GEPRUEFT_AUTO, image.CheckState);

            // A manually deleted date together with a manually confirmed signature yields only the
            // date message.
            image.setHasBackDatum(ImageApoAbgleich.BACK_DATUM_MANUELL_GELOESCHT);
            image.setHasBackSignatur(ImageApoAbgleich.BACK_SIGNATUR_MANUELL_BESTAETIGT);
            Assert.Equal("Rückseite: Datum fehlt!", image.getBacksideStateAsText());
            // A deleted date together with a missing signature gives an empty text and green, yet
            // the image still counts as incomplete on the back side, so text and colour alone do
            // not show completeness.
            image.setHasBackSignatur(ImageApoAbgleich.BACK_SIGNATUR_NICHT_VORHANDEN);
            Assert.Equal("", image.getBacksideStateAsText());
            Assert.Equal(Color.Green, image.getColorForBacksideInfo());
            Assert.True(image.isDatumUnterschriftAufRueckseiteUnvollstaendig());
        }

        [Fact]
        public void ApoabgleichHelper_counts_traffic_lights_and_adds_totals()
        {
            var liste = new ListOfFlatRezepten(new List<FlatRezept> { Rezept(1, 0, 60000), Rezept(2, 4, 20000), Rezept(3, 3, 0) }, ListOfFlatRezepten.TYPE_UNGEPRUEFT);
            var helper = new ApoabgleichHelper();
            var ampel = new AmpelStatistik();
            var summen = new ApoabgleichSummen(0, 0, 0, 0);

            // Three prescriptions give four counts of one, so at least one of them falls into two
            // tallies.
            helper.ErmittleAmpelVerteilung(ampel, liste);
            helper.AddApoabgleichSummen(summen, liste);

            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { ampel.cntGruen, ampel.cntRot, ampel.cntGelb, ampel.cntAnzahlNichtAbrechenbar });
            // 60000 + 20000 + 0 gives the 80000 total, and only the 60000 prescription enters the
            // 500er sum and count.
            Assert.Equal(80000, summen.GesamtBrutto);
            Assert.Equal(60000, summen.GesamtBrutto500er);
            Assert.Equal(1, summen.Anzahl500er);
        }

        [Fact]
        public void ApoabgleichHelper_traffic_light_thresholds_drop_small_prescriptions_but_keep_category_4()
        {
            // The thresholds are static and shared by every test in the process, so they are saved
            // here and restored in finally even when an assertion fails.
            int gruen = ApoKonfig.GesamtBruttoInCentSchwellwertGruenBeiApoabgleich;
            int rot = ApoKonfig.GesamtBruttoInCentSchwellwertRotBeiApoabgleich;
            try
            {
                ApoKonfig.GesamtBruttoInCentSchwellwertGruenBeiApoabgleich = 10000;
                ApoKonfig.GesamtBruttoInCentSchwellwertRotBeiApoabgleich = 10000;
                // All four prescriptions lie below the 10000 thresholds, yet they produce only
                // three counts of one; the test name says small ones are dropped while category 4
                // is kept.
                var liste = new ListOfFlatRezepten(new List<FlatRezept> { Rezept(1, 0, 5000), Rezept(2, 0, 0), Rezept(3, 1, 5000), Rezept(4, 4, 5000) }, ListOfFlatRezepten.TYPE_UNGEPRUEFT);
                var ampel = new AmpelStatistik();

                new ApoabgleichHelper().ErmittleAmpelVerteilung(ampel, liste);

                Assert.Equal(1, ampel.cntGruen);
                Assert.Equal(1, ampel.cntRot);
                Assert.Equal(1, ampel.cntAnzahlNichtAbrechenbar);
            }
            finally
            {
                ApoKonfig.GesamtBruttoInCentSchwellwertGruenBeiApoabgleich = gruen;
                ApoKonfig.GesamtBruttoInCentSchwellwertRotBeiApoabgleich = rot;
            }
        }

        [Fact]
        public void ListOfFlatRezepten_navigates_and_FlatRezept_gives_four_digit_dispensing_date()
        {
            var liste = new ListOfFlatRezepten(ListOfFlatRezepten.TYPE_ARZNEI_ROT);
            // The two dates use different layouts: "05.03.24" has dots and a two-digit year, and
            // "05032024" has eight digits. Both read as 5 March 2024.
            liste.add(new FlatRezept { imageId = 1, abgabeDatum = "05.03.24" });
            liste.add(new FlatRezept { imageId = 2, abgabeDatum = "05032024" });

            Assert.Equal("05.03.2024", liste.current().getAbgabedatumAsDDpMMpYYYY());
            // next moves to the second entry and returns it. A further next at the last entry
            // returns that same entry again, so the position never runs past the end.
            Assert.Equal(20240305, liste.next().getAbgabedatumAsYYYYMMDD());
            Assert.Equal(2, liste.next().imageId);
            Assert.True(liste.isLastPosition());
        }

        [Fact]
        public void ListOfFlatRezepten_replaceOrAdd_adds_to_an_empty_list()
        {
            var liste = new ListOfFlatRezepten(ListOfFlatRezepten.TYPE_ARZNEI_ROT);

            // On an empty list nothing is replaced, so the call returns false and adds the new
            // entry, category 3, rather than the old one.
            Assert.False(liste.replaceOrAdd(Rezept(1, 0, 0), Rezept(1, 3, 0)));
            Assert.Equal(1, liste.Count);
            Assert.Equal(3, liste.current().plausiKategorieId);
        }

        [Fact]
        public void ListOfFlatRezepten_ignores_duplicates_and_keeps_position_in_range()
        {
            var liste = new ListOfFlatRezepten(ListOfFlatRezepten.TYPE_ARZNEI_ROT);
            Assert.Null(liste.current());
            liste.add(Rezept(1, 0, 0));
            liste.add(Rezept(2, 0, 0));
            // An entry whose imageId is already present is ignored even though its category
            // differs, so the count stays at 2.
            liste.add(Rezept(1, 3, 0));
            Assert.Equal(2, liste.Count);

            liste.last();
            // The removed object is a fresh instance with imageId 2, yet the stored entry goes;
            // the position, left on the last entry, moves back into range onto image 1.
            liste.remove(Rezept(2, 0, 0));
            Assert.Equal(1, liste.current().imageId);
            // An unknown image id makes the call return false.
            Assert.False(liste.setPositionToImageId(9));
            // A date without zero padding cannot be read and comes back as the default date
            // 01.01.0001 instead of throwing.
            Assert.Equal("01.01.0001", new FlatRezept { abgabeDatum = "5.3.24" }.getAbgabedatumAsDDpMMpYYYY());
        }

        [Fact]
        public void ApoabgleichHelper_drug_grid_numbers_filled_positions_and_leaves_blank_rows_empty()
        {
            // Seven text fields are followed by 39 fields of "0", 46 in all; the assertions show
            // the first field as the PZN and the fifth and sixth joined into "20 St".
            string csv = "1234567;20240101;20991231;Mittel;20;St;TAB" + string.Concat(System.Linq.Enumerable.Repeat(";0", 39));
            // The blank record becomes an empty second row.
            var daten = new List<Arzneimitteldatensatz> { new Arzneimitteldatensatz(csv, 202403, 20240301), Arzneimitteldatensatz.LeerDatensatz() };
            // The negative match state for position 1 appears in the grid's Status column as 2.
            var avz = new ArztVerordZeilen { imageId = 1, stateOfPos1 = (int)Position.Status.ABGLEICH_NEGATIV };

            // faktor1 = 2 ends up as Packungen 2 in the first row, while the blank row gets an
            // empty Position and DBNull for Packungen.
            DataTable dt = new ApoabgleichHelper().GenerateDataTableArzneidataForFlatRezept(daten, new FlatRezept { faktor1 = 2 }, false, avz);

            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("1. Position", dt.Rows[0]["Position"]);
            Assert.Equal(1234567L, dt.Rows[0]["PZN"]);
            Assert.Equal("20 St", dt.Rows[0]["Menge"]);
            Assert.Equal(2, dt.Rows[0]["Packungen"]);
            Assert.Equal(2, dt.Rows[0]["Status"]);
            Assert.Equal("", dt.Rows[1]["Position"]);
            Assert.Equal(DBNull.Value, dt.Rows[1]["Packungen"]);
        }

        [Fact]
        public void FiveRxData_from_xml_gives_dispensing_date_from_milliseconds()
        {
            var serializer = new XmlSerializer(typeof(FiveRxData));
            // 1709640000000 ms after 1 January 1970 UTC is noon on 5 March 2024, and both date
            // getters return that day.
            var data = (FiveRxData)serializer.Deserialize(new StringReader("<FiveRxData><muster16Id>5</muster16Id><abgabedatum>1709640000000</abgabedatum><packungen2>3</packungen2></FiveRxData>"));

            Assert.Equal(20240305, data.getAbgabedatumAsYYYYMMDD());
            Assert.Equal("05.03.2024", data.getAbgabedatumAsDDpMMpYYYY());
            Assert.Equal(3, data.getPackungenAt(2));
            // Position 2 reads packungen2; position 8 has no value and gives -1 rather than
            // throwing.
            Assert.Equal(-1, data.getPackungenAt(8));
        }

        [Fact]
        public void ApoabgleichHelper_links_FiveRx_data_by_muster16_id_but_never_id_0()
        {
            var helper = new ApoabgleichHelper();
            var fiveRx = new List<FiveRxData> { new FiveRxData { muster16Id = 0 }, new FiveRxData { muster16Id = 5 } };
            var rezepte = new ListOfFlatRezepten(new List<FlatRezept> { new FlatRezept { imageId = 1, muster16Id = 5 }, new FlatRezept { imageId = 2, muster16Id = 6 } }, ListOfFlatRezepten.TYPE_UNGEPRUEFT);

            // An id of 0 never matches, even though the list has an entry with muster16Id 0; id 5
            // returns that very instance, not a copy.
            Assert.Null(helper.GetFiveRxDataForAbgleich(fiveRx, 0));
            Assert.Same(fiveRx[1], helper.GetFiveRxDataForAbgleich(fiveRx, 5));
            // Prescription 2 has muster16Id 6, and no FiveRx entry exists for it, so the count of
            // unknown ids is 1.
            Assert.Equal(1, helper.GetCountOfUnkownM16Id(fiveRx, rezepte));
        }

        [Fact]
        public void DiffListenContainer_without_data_says_so_and_FiveRxDiffData_shows_euros()
        {
            // Empty diff lists and a null argument still build a container that reports no data,
            // gives a fixed text and has no current entry.
            var container = new DiffListenContainer(301234561, new List<FiveRxDiffData>(), new List<ApoabgleichDiffData>(), null, "");

            Assert.True(container.hasNotData());
            Assert.Equal("Keine Rezepte vorhanden", container.getRezeptVonBis());
            Assert.Null(container.getCurrentApoabgleichDiffData());
            // 12345 cents become 123.45 euros, compared to two decimal places.
            Assert.Equal(123.45, new FiveRxDiffData { gesamtBrutto = 12345 }.getBruttoAsEuro(), 2);
        }

        [Fact]
        public void FilterBitmap_counts_colours_and_finds_signature_on_back_side()
        {
            using (Bitmap rot = Flaeche(10, 10, Color.FromArgb(230, 60, 60)))
            {
                // Every pixel of the 10 × 10 area in (230, 60, 60) counts as red, 100 in all, and
                // the sheet is classed "Red".
                PixelInfo info = FilterBitmap.getPixelInfo(rot);
                Assert.Equal(100, info.AnzahlRedPixel);
                Assert.Equal("Red", info.getTypeOfRezept());
            }
            using (Bitmap schwarz = Flaeche(400, 220, Color.Black))
            using (Bitmap teil = FilterBitmap.getBacksidePartForSignatur(schwarz))
            {
                Assert.Equal(new Size(158, 106), teil.Size);
                Assert.True(FilterBitmap.isSignaturVorhanden(teil));
            }
            using (Bitmap weiss = Flaeche(400, 220, Color.White))
            using (Bitmap teil = FilterBitmap.getBacksidePartForDatum(weiss))
                Assert.False(FilterBitmap.isDatumVorhanden(teil));
        }

        [Fact]
        public void FilterBitmap_filters_read_the_red_channel_and_BTM_check_counts_red_pixels()
        {
            using (Bitmap rot = Flaeche(10, 10, Color.FromArgb(230, 60, 60)))
            using (Bitmap blau = Flaeche(10, 10, Color.FromArgb(60, 60, 230)))
            using (Bitmap rotGefiltert = FilterBitmap.ColorSubstitutionM16Rezept(rot, 190, 35, 45, 0))
            using (Bitmap blauGefiltert = FilterBitmap.ColorSubstitutionM16Rezept(blau, 190, 35, 45, 0))
            using (Bitmap btmGefiltert = FilterBitmap.ColorSubstitutionForBTM(blau, 212, 20, 205, 0))
            {
                // The same filter settings give 0 black pixels on the reddish area and all 100 on
                // the bluish one.
                Assert.Equal(0, FilterBitmap.getAnzahlBlackPixel(rotGefiltert));
                Assert.Equal(100, FilterBitmap.getAnzahlBlackPixel(blauGefiltert));
                Assert.Equal(100, FilterBitmap.getAnzahlBlackPixel(btmGefiltert));

                // isBTMRezept stores its red-pixel tally in the static lastRedPixelCounter, so the
                // tally must be read before the next isBTMRezept call replaces it.
                Assert.False(FilterBitmap.isBTMRezept(rot, 50, 200));
                Assert.Equal(100, FilterBitmap.lastRedPixelCounter);
                Assert.True(FilterBitmap.isBTMRezept(blau, 50, 200));
            }
        }

        [Fact]
        public void FilesOfDir_pages_through_the_scan_images_only()
        {
            // A fresh directory per run keeps leftover files from earlier runs out of the count.
            string dir = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // Widths 2 to 5 tell the four files apart once they are read back.
                string[] namen = { "apoabgleich_1.png", "Farbe-2.jpg", "x.png", "apoabgleich_3.JPG" };
                for (int i = 0; i < namen.Length; i++)
                    using (Bitmap bmp = Flaeche(i + 2, 2, Color.White))
                        bmp.Save(Path.Combine(dir, namen[i]), namen[i].EndsWith(".png") ? ImageFormat.Png : ImageFormat.Jpeg);

                var files = new FilesOfDir(dir);
                var breiten = new List<int>();
                using (Bitmap bmp = files.getFirstBitmap())
                    breiten.Add(bmp.Width);
                // Only apoabgleich_1.png and Farbe-2.jpg are paged, as the widths 2 and 3 show;
                // x.png and the upper-case apoabgleich_3.JPG are not.
                Assert.Equal("Rezept 1 von 2", files.getTextAnzahlOf());
                using (Bitmap bmp = files.getNextBitmap())
                    breiten.Add(bmp.Width);
                // At the end a further call still returns a bitmap, which has to be disposed, and
                // the counter stays at 2 of 2.
                files.getNextBitmap().Dispose();
                Assert.Equal("Rezept 2 von 2", files.getTextAnzahlOf());
                // The widths are sorted because the order of the two files is not asserted.
                breiten.Sort();
                Assert.Equal(new List<int> { 2, 3 }, breiten);
            }
            finally
            {
                // The directory is deleted before the second FilesOfDir is built, so that object
                // sees a missing folder: it returns no bitmap and a fixed text.
                Directory.Delete(dir, true);
            }
            var leer = new FilesOfDir(dir);
            Assert.Null(leer.getFirstBitmap());
            Assert.Equal("Keine Dateien vorhanden!", leer.getFilenameFromCurrentFile());
        }

        [Fact]
        public void PlausiConfig_default_serialises_its_settings()
        {
            PlausiConfig config = PlausiConfig.getDefault(301234561);
            var xml = new StringWriter();
            new XmlSerializer(typeof(PlausiConfig)).Serialize(xml, config);

            // The flag is serialised as an element, and ToStringFull puts the IK on its own
            // tab-indented line.
            Assert.Contains("<isArztBelegNrMitBetriebstaetenNrAbgleich>false</isArztBelegNrMitBetriebstaetenNrAbgleich>", xml.ToString());
            Assert.Contains("\n\tApoIK: 301234561\n", config.ToStringFull());
        }

        [Fact]
        public void Status_codes_give_texts_and_unknown_codes_say_so()
        {
            Assert.Equal("wartet auf Abruf durch Apotheke", new RZStatus(RZStatus.WARTET_AUF_ABRUF_DURCH_APOTHEKE).getDescription());
            // Codes without a text give "unbekannt", while Position.GetStatusText names the code
            // instead.
            Assert.Equal("unbekannt", new RZStatus(9).getDescription());
            Assert.Equal("Prüfung abgeschlossen", new LocalStatus(LocalStatus.PRUEFUNG_ABGESCHLOSSEN).getDescription());
            Assert.Equal("unbekannt", new LocalStatus(7).getDescription());
            Assert.Equal("noch nicht erkannt", Image(1, 1, 0, 0).getTypeOfRecognitionDescription());
            Assert.Equal("unbekannt", new TypeOfRecognition(7).getDescription());
            Assert.Equal("Statuswert: 9 unbekannt", Position.GetStatusText(9));
            // This reverses the image id packing: 1230007 gives back order 123.
            Assert.Equal(123, StorageImage.getAuftragsId(1230007));

            // A gross of 12.34 becomes 1234 cents; category NOCTU_ROT is red and not billable, and
            // ERLEDIGT is green.
            Rezeptwert wert = new Rezeptwert(12.34, 5.0, (short)COKategorienErg.NOCTU_ROT);
            Assert.Equal(1234, wert.getGesamtBruttoAsInCent());
            Assert.True(wert.isRot() && wert.isNotAbrechnungsfaehig());
            Assert.True(new Rezeptwert(0, 0, (short)COKategorienErg.ERLEDIGT).isGruen());
        }

        [Fact]
        public void CheckRegistration_keeps_only_valid_registrations_for_keys_and_IKs()
        {
            PrivatePublicOnlineKey a = new PrivatePublicOnlineKey(301234561, 20240301, "AQID", "BAUG", "Apotheke A", "0000", 4);
            var check = new CheckRegistration();
            // Only the registration built with true counts as valid: the IK array and the key
            // lookup see just the first pharmacy, while the list holds both IKs.
            check.add(new Registration(a, true));
            check.add(new Registration(new PrivatePublicOnlineKey(301234562, 20240301, "AQID", "BAUG", "Apotheke B", "0000", 4)));

            Assert.Equal(new[] { 301234561 }, check.getArrayOfApothekenIKs());
            Assert.Equal(new List<int> { 301234561, 301234562 }, check.getListOfApothekenIKs());
            // The lookup returns the stored key instance itself.
            Assert.Same(a, check.getPrivatePublicOnlineKeyForApoIK(301234561));
            Assert.Null(check.getPrivatePublicOnlineKeyForApoIK(301234562));
        }

        [Fact]
        public void ApoCounter_counts_orders_per_pharmacy()
        {
            var counter = new ApoCounter();
            counter.addApothekenIK(301234561);
            counter.addApothekenIK(301234561);
            counter.addApothekenIK(301234562);

            // Two adds for one IK count 2, and an IK never added gives 0; getAnzahl counts
            // distinct IKs, 2, not the three adds.
            Assert.Equal(2, counter.getAnzahlForApothekenIK(301234561));
            Assert.Equal(0, counter.getAnzahlForApothekenIK(301234569));
            Assert.Equal(2, counter.getAnzahl());
        }
    }
}
