/*
 * Collects the reconciliation helpers for recipes, which work on FlatRezept lists, FiveRx records,
 * ArztVerordZeilen and cached Arzneimitteldatensatz records. Lookups match FiveRx records on
 * muster16Id and ArztVerordZeilen and images on imageId, using linear scans that return the first
 * match. The Generate… methods fill a caller-supplied list of drug records, and the DataTable
 * builders then turn that list into grid rows numbered by position. SaveStatistischeDaten is the
 * main write path: it either deletes the Auftrag or sets its status, counts, sums and
 * traffic-light counts from the four recipe lists, and calls update() last.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {
    public class ApoabgleichHelper {
        /// <summary>
        /// GetAvzInfoText returns this text when the recipe's Arztverordnungszeile is null or
        /// empty.
        /// </summary>
        public const String ARZTVERORDNUNGSZEILE_KONNTE_NICHT_GELESEN_WERDEN = "Die Arztverordnungszeile konnte NICHT gelesen werden.";

        /// <summary>
        /// Adds to the counters already in ampelStatistik instead of resetting them, so
        /// OtherStatistiksForAuftrag can call it once per list and get one combined result. One
        /// recipe adds to every bucket whose isX check returns true.
        /// </summary>
        public void ErmittleAmpelVerteilung(AmpelStatistik ampelStatistik, ListOfFlatRezepten listOfFlatRezepten) {
            foreach (FlatRezept fr in listOfFlatRezepten.getListOfFlatRezepten()) {
                if (fr.isGruen()) {
                    // A recipe counts only when its gross is zero or at least the threshold. With
                    // a threshold of 500 cents, gross values of 0 and 700 count, but 300 does not.
                    if (fr.gesamtBrutto == 0 || fr.gesamtBrutto >= ApoKonfig.GesamtBruttoInCentSchwellwertGruenBeiApoabgleich) {
                        ampelStatistik.cntGruen++;
                    }
                }

                if (fr.isGelb()) {
                    if (fr.gesamtBrutto == 0 || fr.gesamtBrutto >= ApoKonfig.GesamtBruttoInCentSchwellwertGelbBeiApoabgleich) {
                        ampelStatistik.cntGelb++;
                    }
                }

                if (fr.isRot()) {
                    // A recipe in category NOCTU_ROT counts as red whatever its amount.
                    if (fr.plausiKategorieId == (short)COKategorienErg.NOCTU_ROT || fr.gesamtBrutto == 0 || fr.gesamtBrutto >= ApoKonfig.GesamtBruttoInCentSchwellwertRotBeiApoabgleich) {
                        ampelStatistik.cntRot++;
                    }
                }

                if (fr.isNotAbrechnungsfaehig()) {
                    // The not-billable bucket uses the red threshold and the same NOCTU_ROT
                    // exception as the red bucket.
                    if (fr.plausiKategorieId == (short)COKategorienErg.NOCTU_ROT || fr.gesamtBrutto == 0 || fr.gesamtBrutto >= ApoKonfig.GesamtBruttoInCentSchwellwertRotBeiApoabgleich) {
                        ampelStatistik.cntAnzahlNichtAbrechenbar++;
                    }
                }
            }
        }

        /// <summary>
        /// Sums into locals first and then adds them onto apoabgleichSummen, so repeated calls
        /// accumulate. With a limit of 500 and gross values 300, 700 and 500, GesamtBrutto rises by
        /// 1500, GesamtBrutto500er by 1200 and Anzahl500er by 2.
        /// </summary>
        public void AddApoabgleichSummen(ApoabgleichSummen apoabgleichSummen, ListOfFlatRezepten listOfFlatRezepte) {
            int gesamtBrutto = 0;
            int gesamtQuittung = 0;
            int soGrossBrutto = 0;
            int soVielMal = 0;
            foreach (FlatRezept fr in listOfFlatRezepte.getListOfFlatRezepten()) {
                gesamtBrutto += fr.gesamtBrutto;
                gesamtQuittung += fr.gesamtZuzahlung;
                soGrossBrutto += fr.gesamtBrutto >= ApoKonfig.apoabgleichFilterGrenzBetragInCent ? fr.gesamtBrutto : 0;
                if (fr.gesamtBrutto >= ApoKonfig.apoabgleichFilterGrenzBetragInCent) {
                    soVielMal++;
                }
            }
            apoabgleichSummen.GesamtBrutto += gesamtBrutto;
            apoabgleichSummen.GesamtZuzahlung += gesamtQuittung;
            apoabgleichSummen.GesamtBrutto500er += soGrossBrutto;
            apoabgleichSummen.Anzahl500er += soVielMal;
        }

        /// <summary>
        /// Builds "Kurzname - pack size - Form - Menge Einheit", with the pack size rendered by
        /// PackungsGroesse. A null record gives "unbek." instead.
        /// </summary>
        public String GetArzneiInfo(Arzneimitteldatensatz arzneiPZN) {
            if (arzneiPZN == null) {
                return "unbek.";
            }
            PackungsGroesse MengeGroesse = new PackungsGroesse(arzneiPZN.PackungsGroesse);

            return arzneiPZN.Kurzname + " - " + MengeGroesse.ToString() + " - " + arzneiPZN.Form
               + " - " + arzneiPZN.Menge + " " + arzneiPZN.Einheit;
        }

        /// <summary>
        /// Linear search by muster16Id, so each call costs one pass over the FiveRx list.
        /// </summary>
        public bool IsFiveRxDataAvailable(List<FiveRxData> listOfFiveRxData, FlatRezept flatRezept) {
            foreach (FiveRxData fiveRxData in listOfFiveRxData) {
                if (fiveRxData.muster16Id == flatRezept.muster16Id) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts the recipes that have no FiveRx record with the same muster16Id. Because each
        /// recipe triggers a full scan, the cost grows with recipes times FiveRx records.
        /// </summary>
        public int GetCountOfUnkownM16Id(List<FiveRxData> listOfFiveRxData, ListOfFlatRezepten listOfFlatRezepten) {
            int counter = 0;
            foreach (FlatRezept flatRezept in listOfFlatRezepten.getListOfFlatRezepten()) {
                if (!IsFiveRxDataAvailable(listOfFiveRxData, flatRezept)) {
                    counter++;
                }
            }
            return counter;
        }

        /// <summary>
        /// A muster16Id of 0 returns null at once, so a FiveRx record whose id is 0 is never
        /// returned. Otherwise the first match is returned, or null if there is none.
        /// </summary>
        public FiveRxData GetFiveRxDataForAbgleich(List<FiveRxData> listOfFiveRxData, int muster16Id) {
            if (muster16Id == 0) {
                return null;
            }
            foreach (FiveRxData fiveRxData in listOfFiveRxData) {
                if (fiveRxData.muster16Id == muster16Id) {
                    return fiveRxData;
                }
            }
            return null;
        }

        /// <summary>
        /// Every lookup uses today's date as the validity date, unlike the FiveRx and FlatRezept
        /// variants. All seven position lists of every line go through addArzneiData, so the target
        /// list gains no duplicate records. A null input list leaves the target list unchanged.
        /// </summary>
        public void GenerateListOfArzneiDataForArztVerordZeilen(List<ArztVerordZeilen> listOfArztVerordZeilen, List<Arzneimitteldatensatz> listOfArzneiDataArztZeilen) {
            if (listOfArztVerordZeilen == null) return;
            int abgabedatumAsYYYYMMDD = Tools.getDateNowYYYYMMTTAsInt();
            foreach (ArztVerordZeilen currentArztVerordZeilen in listOfArztVerordZeilen) {
                addPznPositonen(currentArztVerordZeilen.listOfPznPos1, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
                addPznPositonen(currentArztVerordZeilen.listOfPznPos2, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
                addPznPositonen(currentArztVerordZeilen.listOfPznPos3, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
                addPznPositonen(currentArztVerordZeilen.listOfPznPos4, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
                addPznPositonen(currentArztVerordZeilen.listOfPznPos5, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
                addPznPositonen(currentArztVerordZeilen.listOfPznPos6, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
                addPznPositonen(currentArztVerordZeilen.listOfPznPos7, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
            }
        }

        private void addPznPositonen(List<PznPosition> listOfPznPositionen, int abgabedatumAsYYYYMMDD, List<Arzneimitteldatensatz> listOfArzneiDataArztZeilen) {
            // Position lists may be null, and a null list is skipped.
            if (listOfPznPositionen == null) return;
            foreach (PznPosition currentPznPos in listOfPznPositionen) {
                addArzneiData(currentPznPos.pzn, abgabedatumAsYYYYMMDD, listOfArzneiDataArztZeilen);
            }
        }

        /// <summary>
        /// Treats imageId 0 as "no image" and returns null without scanning.
        /// </summary>
        public ArztVerordZeilen GetArztVerordZeilenForImageId(List<ArztVerordZeilen> listOfArztVerordZeilen, long imageId) {
            if (imageId == 0) {
                return null;
            }
            foreach (ArztVerordZeilen avz in listOfArztVerordZeilen) {
                if (avz.imageId == imageId) {
                    return avz;
                }
            }
            return null;
        }

        /// <summary>
        /// Each FiveRx record supplies its own dispensing date to the lookups. A date below the
        /// fixed cutoff is replaced with today's date before the lookups run.
        /// </summary>
        public void GenerateListOfArzneiDataForFiveRxData(List<FiveRxData> listOfFiveData, List<Arzneimitteldatensatz> listOfArzneiData) {
            foreach (FiveRxData fiveData in listOfFiveData) {
                int abgabedatumAsYYYYMMDD = fiveData.getAbgabedatumAsYYYYMMDD();
                if (abgabedatumAsYYYYMMDD < 20131231) {
                    abgabedatumAsYYYYMMDD = Tools.getDateNowYYYYMMTTAsInt();
                }
                addArzneiData(fiveData.pzn1, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(fiveData.pzn2, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(fiveData.pzn3, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(fiveData.pzn4, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(fiveData.pzn5, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(fiveData.pzn6, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(fiveData.pzn7, abgabedatumAsYYYYMMDD, listOfArzneiData);
            }
        }

        /// <summary>
        /// Works the same way as the FiveRx variant, but takes the dates and the seven PZNs from
        /// FlatRezept.
        /// </summary>
        public void GenerateListOfArzneiDataForFlatRezepte(List<FlatRezept> listOfFlatRezepte, List<Arzneimitteldatensatz> listOfArzneiData) {
            foreach (FlatRezept flatRezept in listOfFlatRezepte) {
                int abgabedatumAsYYYYMMDD = flatRezept.getAbgabedatumAsYYYYMMDD();
                if (abgabedatumAsYYYYMMDD < 20131231) {
                    abgabedatumAsYYYYMMDD = Tools.getDateNowYYYYMMTTAsInt();
                }

                addArzneiData(flatRezept.pzn1, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(flatRezept.pzn2, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(flatRezept.pzn3, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(flatRezept.pzn4, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(flatRezept.pzn5, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(flatRezept.pzn6, abgabedatumAsYYYYMMDD, listOfArzneiData);
                addArzneiData(flatRezept.pzn7, abgabedatumAsYYYYMMDD, listOfArzneiData);
            }
        }

        /// <summary>
        /// Adds nothing when pzn is zero or negative, when the cache has no record valid on that
        /// date, or when Contains already finds the record in the list.
        /// </summary>
        private void addArzneiData(long pzn, int abgabedatumAsYYYYMMDD, List<Arzneimitteldatensatz> listOfArzneiData) {
            if (pzn > 0) {
                Arzneimitteldatensatz arzneimdl = Arzneimitteldatensatz.GetCachedDatensatzForPZNGueltigkeitsDatum(pzn, abgabedatumAsYYYYMMDD);
                if (arzneimdl != null) {
                    if (!listOfArzneiData.Contains(arzneimdl)) {
                        listOfArzneiData.Add(arzneimdl);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list made of Clone() results, so adding or removing entries does not touch
        /// the source list. How deep each copy goes depends on FlatRezept.Clone.
        /// </summary>
        public List<FlatRezept> CloneListOfFlatRezepte(List<FlatRezept> listOfFlatRezepten) {
            List<FlatRezept> cloneListOfFlatRezepte = new List<FlatRezept>();
            foreach (FlatRezept sourceFlatRezept in listOfFlatRezepten) {
                FlatRezept clonedFlatRezept = (FlatRezept)sourceFlatRezept.Clone();
                cloneListOfFlatRezepte.Add(clonedFlatRezept);
            }
            return cloneListOfFlatRezepte;
        }

        /// <summary>
        /// Unlike GetFiveRxDataForAbgleich, this has no zero check, so muster16Id 0 can match a
        /// FiveRx record whose id is 0.
        /// </summary>
        public FiveRxData GetFiveRxDataForFlatRezept(int muster16Id, List<FiveRxData> listOfFiveRxData) {
            foreach (FiveRxData fiveRxData in listOfFiveRxData) {
                if (muster16Id == fiveRxData.muster16Id) {
                    return fiveRxData;
                }
            }
            return null;
        }

        public String GetKassenNameWithIK(int kassenIK) {
            return GetKassenName(kassenIK, true);
        }

        public String GetKassenName(int kassenIK) {
            return GetKassenName(kassenIK, false);
        }

        /// <summary>
        /// Any exception from the cache lookup is swallowed, and an empty string is returned, the
        /// same as when no Kasse is found. The result starts with a space because it is appended to
        /// other text. For IK 123 with isWithIK set, it reads " &lt;name&gt; - IK: '123'".
        /// </summary>
        private String GetKassenName(int kassenIK, bool isWithIK) {
            Kassen kk = null;
            try {
                kk = Kassen.getKasseForKassenIKCached(kassenIK);
            }
            catch (Exception) {
            }
            if (kk == null) {
                return "";
            }
            if (isWithIK) {
                return " " + kk.KassenName + " - IK: '" + kassenIK.ToString() + "'";
            }
            else {
                return " " + kk.KassenName;
            }
        }

        /// <summary>
        /// Returns an empty string when the lookup fails or throws. Otherwise it returns " | " plus
        /// the name, which the grid builders append directly to Kurzname.
        /// </summary>
        public String GetHerstellerName(int herstellerNr) {
            Hersteller hersteller = null;
            try {
                hersteller = Hersteller.getFromCache(herstellerNr);
            }
            catch (Exception) {
            }
            if (hersteller == null) {
                return "";
            }
            return " | " + hersteller.getName();
        }

        /// <summary>
        /// True only for a billable recipe whose gross is above zero and below
        /// GesamtBruttoInCentSchwellwertArztverord. With a threshold of 1000, a gross of 500 gives
        /// true, while 0, a negative value and 1000 give false.
        /// </summary>
        public bool isRezeptFilteredOut(FlatRezept fr) {
            if (fr.isNotAbrechnungsfaehig()) {
                return false;
            }
            if (fr.gesamtBrutto <= 0) {
                return false;
            }
            if (fr.gesamtBrutto < ApoKonfig.GesamtBruttoInCentSchwellwertArztverord) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns LeerDatensatz() rather than null when pzn is 0 or when no record matches both
        /// the PZN and the date range. The first record that satisfies both wins.
        /// </summary>
        public Arzneimitteldatensatz GetArzneiDataForPZNandAbgabedatum(long pzn, int abgabedatumYYYYMMDD, List<Arzneimitteldatensatz> listOfArzneiData) {
            if (pzn == 0) {
                return Arzneimitteldatensatz.LeerDatensatz();
            }
            foreach (Arzneimitteldatensatz arzneimdl in listOfArzneiData) {
                if (arzneimdl.Pzn == pzn && arzneimdl.isAbgabedatumBetween(abgabedatumYYYYMMDD)) {
                    return arzneimdl;
                }
            }
            return Arzneimitteldatensatz.LeerDatensatz();
        }

        /// <summary>
        /// Attaches the first image with the same ImageId to each recipe and removes recipes that
        /// have no image. Unmatched recipes are gathered first and removed after the loop, because
        /// removing inside the foreach over the same list would throw.
        /// </summary>
        public void VerbindeImageMitFlatRezeptUndBereinigeListOfFlatRezeptFuerDieKeineImageMehrVorliegt(List<ImageApoAbgleich> listOfAllAuftragsImages, List<FlatRezept> listOfFlatRezepte) {

            List<FlatRezept> entfernteFlatRezepte = new List<FlatRezept>();
            foreach (FlatRezept flatRezept in listOfFlatRezepte) {
                bool found = false;
                foreach (ImageApoAbgleich image in listOfAllAuftragsImages) {
                    if (flatRezept.imageId == image.ImageId) {
                        flatRezept.setImageApoAbgleich(image);
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    entfernteFlatRezepte.Add(flatRezept);
                }
            }
            foreach (FlatRezept eRezept in entfernteFlatRezepte) {
                // Remove deletes only the first element equal to eRezept, as judged by
                // FlatRezept's equality.
                listOfFlatRezepte.Remove(eRezept);
            }
        }

        /// <summary>
        /// Both grid builders share this nine-column layout. The grid builders never write the
        /// Einheit column, because the unit is joined into Menge.
        /// </summary>
        private void DefineDataStructureForFiveRxDataGrid(DataTable dt) {
            dt.Columns.Add("Position", System.Type.GetType("System.String"));
            dt.Columns.Add("PZN", System.Type.GetType("System.Int64"));
            dt.Columns.Add("Artikelbezeichnung", System.Type.GetType("System.String"));
            dt.Columns.Add("Form", System.Type.GetType("System.String"));
            dt.Columns.Add("Menge", System.Type.GetType("System.String"));
            dt.Columns.Add("Einheit", System.Type.GetType("System.String"));
            dt.Columns.Add("Packungen", System.Type.GetType("System.Int32"));
            dt.Columns.Add("PackungsGroesse", System.Type.GetType("System.String"));
            dt.Columns.Add("Status", System.Type.GetType("System.Int32"));
        }

        /// <summary>
        /// Row numbers follow the position in listOfArzneiDaten, and the counter also advances on
        /// blank rows, so position n always reads packages at index n. The Status column is not
        /// written here, so it stays DBNull.
        /// </summary>
        public DataTable GenerateDataTableArzneidataForFiveRx(List<Arzneimitteldatensatz> listOfArzneiDaten, FiveRxData fiveRxData, bool isHerstellerAnzeigen) {
            DataTable dtArzneidaten = new DataTable("ArzneiDatenFiveRx");
            DefineDataStructureForFiveRxDataGrid(dtArzneidaten);
            int counter = 0;
            foreach (Arzneimitteldatensatz ad in listOfArzneiDaten) {
                counter++;
                DataRow dr = dtArzneidaten.NewRow();
                // A record with Pzn 0, such as the one from LeerDatensatz(), becomes a blank row
                // that still takes up its position.
                if (ad.Pzn == 0) {
                    dr["Position"] = "";
                    dr["PZN"] = DBNull.Value;
                    dr["Artikelbezeichnung"] = "";
                    dr["Form"] = "";
                    dr["Menge"] = "";
                    dr["Packungen"] = DBNull.Value;
                    dr["PackungsGroesse"] = "";
                }
                else {
                    dr["Position"] = counter.ToString() + ". Position";
                    dr["PZN"] = ad.Pzn;
                    if (isHerstellerAnzeigen) {
                        dr["Artikelbezeichnung"] = ad.Kurzname + this.GetHerstellerName(ad.HerstellerNr);
                    }
                    else {
                        dr["Artikelbezeichnung"] = ad.Kurzname;
                    }
                    dr["Form"] = ad.Form;
                    dr["Menge"] = ad.Menge + " " + ad.Einheit;
                    // The 1-based position picks the package count. For example, the third record
                    // reads getPackungenAt(3).
                    dr["Packungen"] = fiveRxData.getPackungenAt(counter);
                    PackungsGroesse pg = new PackungsGroesse(ad.PackungsGroesse);
                    dr["PackungsGroesse"] = pg.ToString();
                }
                dtArzneidaten.Rows.Add(dr);
            }
            return dtArzneidaten;
        }

        public DataTable GenerateDataTableArzneidataForFlatRezept(List<Arzneimitteldatensatz> listOfArzneiDaten, FlatRezept flatRezept, bool isHerstellerAnzeigen) {
            return GenerateDataTableArzneidataForFlatRezept(listOfArzneiDaten, flatRezept, isHerstellerAnzeigen, null);
        }

        /// <summary>
        /// Status comes from the matching stateOfPos field of avz, or is -1 when no avz is given.
        /// Blank rows leave Status unset.
        /// </summary>
        public DataTable GenerateDataTableArzneidataForFlatRezept(List<Arzneimitteldatensatz> listOfArzneiDaten, FlatRezept flatRezept, bool isHerstellerAnzeigen, ArztVerordZeilen avz) {
            DataTable dtArzneidaten = new DataTable("ArzneiDatenFlatRezept");
            DefineDataStructureForFiveRxDataGrid(dtArzneidaten);
            int counter = 0;
            foreach (Arzneimitteldatensatz ad in listOfArzneiDaten) {
                counter++;
                DataRow dr = dtArzneidaten.NewRow();
                if (ad.Pzn == 0) {
                    dr["Position"] = "";
                    dr["PZN"] = DBNull.Value;
                    dr["Artikelbezeichnung"] = "";
                    dr["Form"] = "";
                    dr["Menge"] = "";
                    dr["Packungen"] = DBNull.Value;
                    dr["PackungsGroesse"] = "";
                }
                else {
                    dr["Position"] = counter.ToString() + ". Position";
                    dr["PZN"] = ad.Pzn;
                    if (isHerstellerAnzeigen) {
                        dr["Artikelbezeichnung"] = ad.Kurzname + this.GetHerstellerName(ad.HerstellerNr);
                    }
                    else {
                        dr["Artikelbezeichnung"] = ad.Kurzname;
                    }
                    dr["Form"] = ad.Form;
                    dr["Menge"] = ad.Menge + " " + ad.Einheit;
                    dr["Packungen"] = flatRezept.getPackungsAnzahlAt(counter);
                    PackungsGroesse pg = new PackungsGroesse(ad.PackungsGroesse);
                    dr["PackungsGroesse"] = pg.ToString();
                    if (avz != null) {
                        dr["Status"] = GetStatusForPosition(counter, avz);
                    }
                    else {
                        dr["Status"] = -1;
                    }
                }
                dtArzneidaten.Rows.Add(dr);
            }
            return dtArzneidaten;
        }

        /// <summary>
        /// Positions 1 to 7 map to stateOfPos1 to stateOfPos7, so an eighth or later record gets
        /// -1.
        /// </summary>
        private int GetStatusForPosition(int position, ArztVerordZeilen avz) {
            switch (position) {
                case 1:
                    return avz.stateOfPos1;
                case 2:
                    return avz.stateOfPos2;
                case 3:
                    return avz.stateOfPos3;
                case 4:
                    return avz.stateOfPos4;
                case 5:
                    return avz.stateOfPos5;
                case 6:
                    return avz.stateOfPos6;
                case 7:
                    return avz.stateOfPos7;
                default:
                    return -1;
            }
        }

        public void SaveStatistischeDaten(Auftrag auftrag, ListOfFlatRezepten listOfRezepteUngeprueftSonstige, ListOfFlatRezepten listOfRezepteUngeprueftHimiSonder,
            ListOfFlatRezepten listOfRezepteGeprueftDurchApo, ListOfFlatRezepten listOfRezepteGeprueftDurchDordadexAvn, ListOfFlatRezepten listOfRezepteMitVermerk,
            List<FiveRxData> listOfFiveRxData) {
            // The Auftrag is deleted only when all four recipe lists are empty and the Arztverord
            // threshold is 0. The Vermerk list is not part of this check. Once the Auftrag is
            // deleted, no statistics are written.
            if (listOfRezepteUngeprueftSonstige.Count == 0 && listOfRezepteUngeprueftHimiSonder.Count == 0 && listOfRezepteGeprueftDurchApo.Count == 0 && listOfRezepteGeprueftDurchDordadexAvn.Count == 0
                    && ApoKonfig.GesamtBruttoInCentSchwellwertArztverord == 0) {
                Auftrag.DeleteAuftragAndAllImagesEtc(auftrag);
                return;
            }

            // When nothing is left unchecked, the Auftrag is complete if it is PKV, if
            // Pruefungsauswahl is 0, or if Pruefungsauswahl is 2 and no images are unviewed. In
            // every other case it stays TEILWEISE_GEPRUEFT. For example, a non-PKV Auftrag with
            // setting 2 and 3 unviewed images is only partly checked.
            if (listOfRezepteUngeprueftSonstige.Count + listOfRezepteUngeprueftHimiSonder.Count == 0) {
                if (auftrag.isPKV()) {
                    auftrag.StatusLocal = LocalStatus.PRUEFUNG_ABGESCHLOSSEN;
                }
                else {
                    if (ApoKonfig.ApoabgleichPruefungsauswahl == 0) {
                        auftrag.StatusLocal = LocalStatus.PRUEFUNG_ABGESCHLOSSEN;
                    }
                    else if (ApoKonfig.ApoabgleichPruefungsauswahl == 2 && auftrag.getAnzahlUngesichtet() == 0) {
                        auftrag.StatusLocal = LocalStatus.PRUEFUNG_ABGESCHLOSSEN;
                    }
                    else {
                        auftrag.StatusLocal = LocalStatus.TEILWEISE_GEPRUEFT;
                    }
                }
            }
            else {
                auftrag.StatusLocal = LocalStatus.TEILWEISE_GEPRUEFT;
            }

            auftrag.QueueNr = -1;
            auftrag.StatusRZ = RZStatus.AUFTRAG_DURCH_APOTHEKE_ABGERUFEN;

            auftrag.setAnzahlGeprueft(listOfRezepteGeprueftDurchApo.Count + listOfRezepteGeprueftDurchDordadexAvn.Count);
            auftrag.setAnzahlUngeprueft(listOfRezepteUngeprueftSonstige.Count + listOfRezepteUngeprueftHimiSonder.Count);

            // Counts missing FiveRx data over the four recipe lists only, so recipes in the
            // Vermerk list are not counted.
            int fiveRxFehlt = GetCountOfUnkownM16Id(listOfFiveRxData, listOfRezepteUngeprueftSonstige);
            fiveRxFehlt += GetCountOfUnkownM16Id(listOfFiveRxData, listOfRezepteUngeprueftHimiSonder);
            fiveRxFehlt += GetCountOfUnkownM16Id(listOfFiveRxData, listOfRezepteGeprueftDurchApo);
            fiveRxFehlt += GetCountOfUnkownM16Id(listOfFiveRxData, listOfRezepteGeprueftDurchDordadexAvn);
            auftrag.setAnzahlMissingFiveRx(fiveRxFehlt);

            auftrag.setAnzahlVermerke(listOfRezepteMitVermerk.Count);

            ApoabgleichSummen apoabgleichSummen = GetSummen(listOfRezepteUngeprueftSonstige,
                    listOfRezepteUngeprueftHimiSonder, listOfRezepteGeprueftDurchApo,
                    listOfRezepteGeprueftDurchDordadexAvn);

            auftrag.setGesamtBrutto(apoabgleichSummen.GesamtBrutto);
            auftrag.setGesamtZuzahlung(apoabgleichSummen.GesamtZuzahlung);
            auftrag.Gesamt500 = apoabgleichSummen.GesamtBrutto500er;
            auftrag.Anzahl500 = apoabgleichSummen.Anzahl500er;
            OtherStatistiksForAuftrag(auftrag, listOfRezepteUngeprueftSonstige, listOfRezepteUngeprueftHimiSonder, listOfRezepteGeprueftDurchApo, listOfRezepteGeprueftDurchDordadexAvn);
            // Runs after every field above has been set on auftrag.
            auftrag.update();
        }

        private void OtherStatistiksForAuftrag(Auftrag auftrag, ListOfFlatRezepten listOfRezepteUngeprueftSonstige,
                ListOfFlatRezepten listOfRezepteUngeprueftHimiSonder, ListOfFlatRezepten listOfRezepteGeprueftDurchApo,
                ListOfFlatRezepten listOfRezepteGeprueftDurchDordadexAvn) {
            // A PKV Auftrag gets all traffic-light and unviewed counters set to zero, without
            // evaluating any recipe.
            if (auftrag.isPKV()) {
                auftrag.setCntGruen(0);
                auftrag.setCntGelb(0);
                auftrag.setCntRot(0);
                auftrag.setCntNichtAbrechenbar(0);
                auftrag.setCntUngesichtet(0);
                return;
            }
            // One shared AmpelStatistik gathers the counts from all four lists, because
            // ErmittleAmpelVerteilung only increments.
            AmpelStatistik ampelStatistik = new AmpelStatistik();
            ErmittleAmpelVerteilung(ampelStatistik, listOfRezepteUngeprueftSonstige);
            ErmittleAmpelVerteilung(ampelStatistik, listOfRezepteUngeprueftHimiSonder);
            ErmittleAmpelVerteilung(ampelStatistik, listOfRezepteGeprueftDurchApo);
            ErmittleAmpelVerteilung(ampelStatistik, listOfRezepteGeprueftDurchDordadexAvn);
            auftrag.setCntGruen(ampelStatistik.cntGruen);
            auftrag.setCntGelb(ampelStatistik.cntGelb);
            auftrag.setCntRot(ampelStatistik.cntRot);
            auftrag.setCntNichtAbrechenbar(ampelStatistik.cntAnzahlNichtAbrechenbar);
            // The unviewed count comes from ImageApoAbgleich for this Auftrag's Id, not from the
            // recipe lists.
            auftrag.setCntUngesichtet(ImageApoAbgleich.getAnzahlUngesichtet(auftrag.Id));
        }

        private ApoabgleichSummen GetSummen(
            ListOfFlatRezepten listOfRezepteUngeprueftSonstige,
            ListOfFlatRezepten listOfRezepteUngeprueftHimiSonder,
            ListOfFlatRezepten listOfRezepteGeprueftDurchApo,
            ListOfFlatRezepten listOfRezepteGeprueftDurchDordadexAvn) {

            // Starts from zero totals and adds each list in turn, because AddApoabgleichSummen
            // adds onto the values it is given.
            ApoabgleichSummen apoabgleichSummen = new ApoabgleichSummen(0, 0, 0, 0);

            AddApoabgleichSummen(apoabgleichSummen, listOfRezepteUngeprueftSonstige);
            AddApoabgleichSummen(apoabgleichSummen, listOfRezepteUngeprueftHimiSonder);
            AddApoabgleichSummen(apoabgleichSummen, listOfRezepteGeprueftDurchApo);
            AddApoabgleichSummen(apoabgleichSummen, listOfRezepteGeprueftDurchDordadexAvn);
            return apoabgleichSummen;

        }

        /// <summary>
        /// Matches on imageId and returns the first hit, with no special case for 0.
        /// </summary>
        public ArztVerordZeilen GetArztVerordZeilenForFlatRezept(FlatRezept flatRezept, List<ArztVerordZeilen> listOfArztVerordZeilen) {
            foreach (ArztVerordZeilen avz in listOfArztVerordZeilen) {
                if (flatRezept.imageId == avz.imageId) {
                    return avz;
                }
            }
            return null;
        }

        public void addOrReplaceArztVerordZeilenToList(List<ArztVerordZeilen> listOfArztVerordZeilen, ArztVerordZeilen newAVZ) {
            // Contains relies on ArztVerordZeilen.Equals, which compares imageId only, so an entry
            // with the same imageId is replaced in its old slot. For example, [A(1), B(2)] plus
            // B'(2) gives [A, B'].
            if (listOfArztVerordZeilen.Contains(newAVZ)) {
                int index = -1;
                foreach (ArztVerordZeilen avz in listOfArztVerordZeilen) {
                    index++;
                    if (avz.imageId == newAVZ.imageId) {
                        listOfArztVerordZeilen.RemoveAt(index); // vorhandenen Eintrag entfernen
                        listOfArztVerordZeilen.Insert(index, newAVZ); // an gleicher stelle wieder einfuegen
                        // The break has to follow the in-place change, since moving the enumerator
                        // on after modifying the list would throw.
                        break;
                    }
                }
            }
            else {
                listOfArztVerordZeilen.Add(newAVZ); // nicht vorhanden, also hier anhaengen
            }
        }

        /// <summary>
        /// Checks are made in order: a missing avz, then an empty verordnung line on the recipe,
        /// then the avz's own meldung. If all pass, the result is "". currentFlatRezept is
        /// dereferenced whenever avz is not null.
        /// </summary>
        public String GetAvzInfoText(ArztVerordZeilen avz, FlatRezept currentFlatRezept) {
            //Infofeld zur ArztVerordZeile

            if (avz == null) {
                return "PROBLEM: Es konnte KEIN AVZ-Datensatz ermittelt werden.";
            }

            if (string.IsNullOrEmpty(currentFlatRezept.arztVerordZeile)) {
                return ARZTVERORDNUNGSZEILE_KONNTE_NICHT_GELESEN_WERDEN;
            }

            if (!string.IsNullOrEmpty(avz.meldung)) {
                return avz.meldung;
            }
            return "";
        }
    }
}
