/*
 * Holds the comparison data for one pharmacy IK (FiveRx entries, Apoabgleich entries and article
 * names) and turns it into views for display. The constructor puts empty lists in place of null
 * inputs and sorts the FiveRx list. It then builds three DataTables (all, checked, unchecked),
 * each wrapped in its own DataSet, and splits the Apoabgleich entries into checked and unchecked
 * lists from each entry's IsCheckedSQL result. A cursor walks one of the three Apoabgleich lists
 * at a time, and switching lists resets it to 0. Later state changes reach the tables through
 * addAndRemovedRowFromDataTable and reach the lists through add2Erledigt and add2Unerledigt, each
 * of which updates only its own side.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using De.BradeFen.CommonLib.Objects;
using De.BradeFen.CommonLib.Objects.Online;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    public class DiffListenContainer
    {
        /// <summary>
        /// ApoIK für die das rx-Liste entstanden ist
        /// </summary>
        private int apoIK;
        /// <summary>
        /// Liste der FiveRx Rezepteinträgen
        /// </summary>
        private List<FiveRxDiffData> listOfFiveRxDiffData;
        /// <summary>
        /// Liste der Apotheekenabgleich Daten
        /// </summary>
        private List<ApoabgleichDiffData> currentlistOfApoabgleichDiffData;
        /// <summary>
        /// The list passed to the constructor, or an empty list when it was null;
        /// setCheckedApoabgleichDaten splits it into the two lists below, and
        /// changeToALLApoabgleichDiffData makes it current again.
        /// </summary>
        private List<ApoabgleichDiffData> listOfALLApoabgleichDiffData;

        /// <summary>
        /// Created here so that setCheckedApoabgleichDaten and add2Erledigt can append without a
        /// null check. currentlistOfApoabgleichDiffData always refers to one of these three list
        /// objects, not a copy, so adding or removing here changes what the cursor sees at once.
        /// </summary>
        private List<ApoabgleichDiffData> listOfCheckedApoabgleichDiffData = new List<ApoabgleichDiffData>();
        /// <summary>
        /// add2Erledigt and add2Unerledigt move entries between this list and the checked list but
        /// never touch listOfALLApoabgleichDiffData.
        /// </summary>
        private List<ApoabgleichDiffData> listOfUncheckedApoabgleichDiffData = new List<ApoabgleichDiffData>();

        /// <summary>
        /// Infos zum Artikel
        /// </summary>
        private List<SimpleArzneiData> listOfSimpleArzneiData;
        /// <summary>
        /// status Meldung für die Apotheke
        /// </summary>
        private string statusText;
        /// <summary>
        /// aktuelle Position (ApoAbgleich) in der Liste der aktuellen AA - Anzahl
        /// </summary>
        private int currentPositionOfApoabgleichImage;
        /// <summary>
        /// Zwischenspeicher für Bitmaps zum PDRezept
        /// </summary>
        private Dictionary<long, Bitmap> dicOfBitmaps = new Dictionary<long, Bitmap>();
        /// <summary>
        /// Datensätze der 5Rezepte (alle)
        /// </summary>
        private DataSet dsWaWiAll;
        /// <summary>
        /// Datensätze der 5Rezepte erledigt
        /// </summary>
        private DataSet dsWaWiChecked;
        /// <summary>
        /// Datensätze der 5Rezepte unerledigt
        /// </summary>
        private DataSet dsWaWiUnchecked;

        /// <summary>
        /// Built by generateWaWiTables with identical columns; at construction dtWaWiAll holds one
        /// row per FiveRx entry, and each entry also gets a row in exactly one of the other two
        /// tables.
        /// </summary>
        private DataTable dtWaWiAll;
        private DataTable dtWaWiChecked;
        private DataTable dtWaWiUnchecked;

        public int ApoIK
        {
            get { return apoIK; }
        }

        public List<FiveRxDiffData> ListOfFiveRxDiffData
        {
            get { return listOfFiveRxDiffData; }
        }

        /// <summary>
        /// Returns the stored list itself, so changes a caller makes to it also change what
        /// hasNotData and hasApoabgleichData report.
        /// </summary>
        public List<ApoabgleichDiffData> ListOfALLApoabgleichDiffData
        {
            get { return listOfALLApoabgleichDiffData; }
        }

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        /// <param name="apoIK">die ApokIk</param>
        public DiffListenContainer(int apoIK, List<FiveRxDiffData> listOfFiveRxDiffData, List<ApoabgleichDiffData> listOfApoabgleichDiffData, List<SimpleArzneiData> listOfSimpleArzneiData, string statusText)
        {
            
            this.apoIK = apoIK;
            this.listOfFiveRxDiffData = listOfFiveRxDiffData;
            this.listOfALLApoabgleichDiffData = listOfApoabgleichDiffData;
            this.listOfSimpleArzneiData = listOfSimpleArzneiData;

            // Sort runs on the caller's list object, which is the same one stored in the field, so
            // the caller sees its order change too; the order comes from FiveRxDiffData's own
            // comparison.
            if (this.listOfFiveRxDiffData == null)
                this.listOfFiveRxDiffData = new List<FiveRxDiffData>();
            else
                listOfFiveRxDiffData.Sort();

            if (this.listOfALLApoabgleichDiffData == null)
                this.listOfALLApoabgleichDiffData = new List<ApoabgleichDiffData>();

            if (this.listOfSimpleArzneiData == null)
                this.listOfSimpleArzneiData = new List<SimpleArzneiData>();
            
            this.statusText = statusText;

            // The cursor starts on the full list at position 0, the default int value.
            this.currentlistOfApoabgleichDiffData = this.listOfALLApoabgleichDiffData;
            // The null replacements above must run first, because generateWaWiTables walks
            // listOfFiveRxDiffData and setCheckedApoabgleichDaten walks
            // listOfALLApoabgleichDiffData.
            this.generateWaWiTables();
            this.setCheckedApoabgleichDaten();
           
        }

        /// <summary>
        /// Ermittelt zu einer rx die Rezepte
        /// </summary>
        /// <param name="muster16Id">Muster16Id</param>
        /// <param name="abgabedatumYYYYMMDD">Abgabedatum</param>
        /// <returns>energebunsdatensatz - null fehlt</returns>
        public FiveRxDiffData getFiveRxDiffData(long muster16Id, int abgabedatumYYYYMMDD)
        {
            // Linear search that returns the first entry matching both the Muster16Id and the
            // YYYYMMDD delivery date; the same Muster16Id with another date does not match, and no
            // match gives null.
            foreach (FiveRxDiffData rx in listOfFiveRxDiffData)
            {
                if (rx.muster16Id == muster16Id && rx.abgabedatumYYYYMMDD == abgabedatumYYYYMMDD)
                    return rx;
            }
            return null;
        }

        public bool hasNotData()
        {
            // True only when both the FiveRx list and the full Apoabgleich list are empty; article
            // data is not taken into account.
            return listOfFiveRxDiffData.Count == 0 && listOfALLApoabgleichDiffData.Count == 0;
        }

        public bool hasFiveRxData()
        {
            return listOfFiveRxDiffData.Count > 0;
        }

        public bool hasApoabgleichData()
        {
            return listOfALLApoabgleichDiffData.Count > 0;
        }

        /// <summary>
        /// Each call returns the same DataSet built in the constructor, so row changes made later
        /// by addAndRemovedRowFromDataTable show up without fetching it again.
        /// </summary>
        public DataSet getDataSetWaWiALL()
        {
            return this.dsWaWiAll;
        }

        public DataSet getDataSetWaWiChecked()
        {
            return this.dsWaWiChecked;
        }

        public DataSet getDataSetWaWiUnchecked()
        {
            return this.dsWaWiUnchecked;
        }

        /// <summary>
        /// legt die Spalten der WaWi-Tabellen (alle, erledigt, unerledigt) an
        /// </summary>
        private void defineDataStructureWaWiFiveRx()
        {
            // All three tables get the same ten columns under the same names. The row-writing
            // methods set cells by these names, and removeRowFromDataTable and updateDataTableALL
            // read Muster16Id, so a renamed column must be changed in all of them. The tables must
            // already exist, which generateWaWiTables ensures.
            this.dtWaWiAll.Columns.Add("Muster16Id", System.Type.GetType("System.Int64"));
            this.dtWaWiAll.Columns.Add("RequestId", System.Type.GetType("System.Int32"));
            this.dtWaWiAll.Columns.Add("LieferId", System.Type.GetType("System.Int32"));
            this.dtWaWiAll.Columns.Add("Eingangsdatum", System.Type.GetType("System.DateTime"));
            this.dtWaWiAll.Columns.Add("Abgabedatum", System.Type.GetType("System.DateTime"));
            this.dtWaWiAll.Columns.Add("KassenIK", System.Type.GetType("System.Int32"));
            this.dtWaWiAll.Columns.Add("VersNr", System.Type.GetType("System.String"));
            this.dtWaWiAll.Columns.Add("Brutto", System.Type.GetType("System.Double"));
            this.dtWaWiAll.Columns.Add("Zuzahlung", System.Type.GetType("System.Double"));
            this.dtWaWiAll.Columns.Add("IsChecked", System.Type.GetType("System.Boolean"));

            this.dtWaWiChecked.Columns.Add("Muster16Id", System.Type.GetType("System.Int64"));
            this.dtWaWiChecked.Columns.Add("RequestId", System.Type.GetType("System.Int32"));
            this.dtWaWiChecked.Columns.Add("LieferId", System.Type.GetType("System.Int32"));
            this.dtWaWiChecked.Columns.Add("Eingangsdatum", System.Type.GetType("System.DateTime"));
            this.dtWaWiChecked.Columns.Add("Abgabedatum", System.Type.GetType("System.DateTime"));
            this.dtWaWiChecked.Columns.Add("KassenIK", System.Type.GetType("System.Int32"));
            this.dtWaWiChecked.Columns.Add("VersNr", System.Type.GetType("System.String"));
            this.dtWaWiChecked.Columns.Add("Brutto", System.Type.GetType("System.Double"));
            this.dtWaWiChecked.Columns.Add("Zuzahlung", System.Type.GetType("System.Double"));
            this.dtWaWiChecked.Columns.Add("IsChecked", System.Type.GetType("System.Boolean"));

            this.dtWaWiUnchecked.Columns.Add("Muster16Id", System.Type.GetType("System.Int64"));
            this.dtWaWiUnchecked.Columns.Add("RequestId", System.Type.GetType("System.Int32"));
            this.dtWaWiUnchecked.Columns.Add("LieferId", System.Type.GetType("System.Int32"));
            this.dtWaWiUnchecked.Columns.Add("Eingangsdatum", System.Type.GetType("System.DateTime"));
            this.dtWaWiUnchecked.Columns.Add("Abgabedatum", System.Type.GetType("System.DateTime"));
            this.dtWaWiUnchecked.Columns.Add("KassenIK", System.Type.GetType("System.Int32"));
            this.dtWaWiUnchecked.Columns.Add("VersNr", System.Type.GetType("System.String"));
            this.dtWaWiUnchecked.Columns.Add("Brutto", System.Type.GetType("System.Double"));
            this.dtWaWiUnchecked.Columns.Add("Zuzahlung", System.Type.GetType("System.Double"));
            this.dtWaWiUnchecked.Columns.Add("IsChecked", System.Type.GetType("System.Boolean"));
        }

        private void generateWaWiTables()
        {
            // Tables are created and given their columns before any row is added, since NewRow
            // takes its columns from the table.
            this.dtWaWiAll = new DataTable("WaWiAll");
            this.dtWaWiChecked = new DataTable("WaWiChecked");
            this.dtWaWiUnchecked = new DataTable("WaWiUnchecked");
            this.defineDataStructureWaWiFiveRx();

            foreach (FiveRxDiffData rx in this.listOfFiveRxDiffData)
            {
                this.addRowToWaWiFiveRx(rx);
            }
            
            // Each table goes into its own DataSet, because a DataTable can belong to only one
            // DataSet at a time.
            this.dsWaWiAll = new DataSet("WaWiALL");
            this.dsWaWiAll.Tables.Add(this.dtWaWiAll);

            this.dsWaWiChecked = new DataSet("WaWiChecked");
            this.dsWaWiChecked.Tables.Add(this.dtWaWiChecked);

            this.dsWaWiUnchecked = new DataSet("WaWiUncheck");
            this.dsWaWiUnchecked.Tables.Add(this.dtWaWiUnchecked);
        }

        private void addRowToWaWiFiveRx(FiveRxDiffData rx)
        {
            // IsChecked is refreshed from IsCheckedSQL before the rows are written, so the
            // IsChecked column holds that result; the choice of checked or unchecked table below
            // reads the field isChecked.
            rx.IsChecked = rx.IsCheckedSQL();

            // Every entry gets a row in the full table, with the amounts written as Euro values
            // from getBruttoAsEuro and getZuzahlungAsEuro.
            DataRow drAll = this.dtWaWiAll.NewRow();
            drAll["Muster16Id"] = rx.muster16Id;
            drAll["RequestId"] = rx.requestId;
            drAll["LieferId"] = rx.lieferId;
            drAll["Eingangsdatum"] = rx.getEingangsdatum();
            drAll["Abgabedatum"] = rx.getAbgabedatum();
            drAll["KassenIK"] = rx.kassenIK;
            drAll["VersNr"] = rx.versNr;
            drAll["Brutto"] = rx.getBruttoAsEuro();
            drAll["Zuzahlung"] = rx.getZuzahlungAsEuro();
            drAll["IsChecked"] = rx.IsChecked;
            this.dtWaWiAll.Rows.Add(drAll);

            // Each entry lands in exactly one of the checked and unchecked tables.
            if (rx.isChecked)
            {
                DataRow drChecked = this.dtWaWiChecked.NewRow();
                drChecked["Muster16Id"] = rx.muster16Id;
                drChecked["RequestId"] = rx.requestId;
                drChecked["LieferId"] = rx.lieferId;
                drChecked["Eingangsdatum"] = rx.getEingangsdatum();
                drChecked["Abgabedatum"] = rx.getAbgabedatum();
                drChecked["KassenIK"] = rx.kassenIK;
                drChecked["VersNr"] = rx.versNr;
                drChecked["Brutto"] = rx.getBruttoAsEuro();
                drChecked["Zuzahlung"] = rx.getZuzahlungAsEuro();
                drChecked["IsChecked"] = rx.IsChecked;
                this.dtWaWiChecked.Rows.Add(drChecked);
            }
            else
            {
                DataRow drUnchecked = this.dtWaWiUnchecked.NewRow();
                drUnchecked["Muster16Id"] = rx.muster16Id;
                drUnchecked["RequestId"] = rx.requestId;
                drUnchecked["LieferId"] = rx.lieferId;
                drUnchecked["Eingangsdatum"] = rx.getEingangsdatum();
                drUnchecked["Abgabedatum"] = rx.getAbgabedatum();
                drUnchecked["KassenIK"] = rx.kassenIK;
                drUnchecked["VersNr"] = rx.versNr;
                drUnchecked["Brutto"] = rx.getBruttoAsEuro();
                drUnchecked["Zuzahlung"] = rx.getZuzahlungAsEuro();
                drUnchecked["IsChecked"] = rx.IsChecked;
                this.dtWaWiUnchecked.Rows.Add(drUnchecked);
            }
        }

        /// <summary>
        /// Moves an entry's row according to its isChecked flag. A fresh row is added to the
        /// matching table and the row with the same Muster16Id is removed from the other table;
        /// then the full table's IsChecked cell is updated. The target table is not searched first,
        /// so calling this twice with the same flag adds a second row there.
        /// </summary>
        public void addAndRemovedRowFromDataTable(FiveRxDiffData rx)
        {
            if (rx.isChecked)
            {
                DataRow drChecked = this.dtWaWiChecked.NewRow();
                drChecked["Muster16Id"] = rx.muster16Id;
                drChecked["RequestId"] = rx.requestId;
                drChecked["LieferId"] = rx.lieferId;
                drChecked["Eingangsdatum"] = rx.getEingangsdatum();
                drChecked["Abgabedatum"] = rx.getAbgabedatum();
                drChecked["KassenIK"] = rx.kassenIK;
                drChecked["VersNr"] = rx.versNr;
                drChecked["Brutto"] = rx.getBruttoAsEuro();
                drChecked["Zuzahlung"] = rx.getZuzahlungAsEuro();
                drChecked["IsChecked"] = rx.IsChecked;
                this.dtWaWiChecked.Rows.Add(drChecked);

                removeRowFromDataTable(rx, this.dtWaWiUnchecked);
            }
            else
            {
                DataRow dr = this.dtWaWiUnchecked.NewRow();
                dr["Muster16Id"] = rx.muster16Id;
                dr["RequestId"] = rx.requestId;
                dr["LieferId"] = rx.lieferId;
                dr["Eingangsdatum"] = rx.getEingangsdatum();
                dr["Abgabedatum"] = rx.getAbgabedatum();
                dr["KassenIK"] = rx.kassenIK;
                dr["VersNr"] = rx.versNr;
                dr["Brutto"] = rx.getBruttoAsEuro();
                dr["Zuzahlung"] = rx.getZuzahlungAsEuro();
                dr["IsChecked"] = rx.IsChecked;
                this.dtWaWiUnchecked.Rows.Add(dr);
                removeRowFromDataTable(rx, this.dtWaWiChecked);
            }

            // Runs in both branches, so the full table keeps one row per entry and only its
            // IsChecked cell changes.
            this.updateDataTableALL(rx);
        }

        /// <summary>
        /// The matching row is remembered and removed after the loop, because removing from Rows
        /// while enumerating it would invalidate the enumerator. Only the first row with that
        /// Muster16Id goes, and with no match the table is left unchanged.
        /// </summary>
        private void removeRowFromDataTable(FiveRxDiffData rx, DataTable dt)
        {
            DataRow drRemove = null;
            foreach(DataRow dr in dt.Rows)
            {
                if (Convert.ToInt64(dr["Muster16Id"].ToString()) == rx.muster16Id)
                {
                    drRemove = dr;
                    break;
                }
            }

            if (drRemove != null)
                dt.Rows.Remove(drRemove);
        }

        /// <summary>
        /// Changing a cell inside the loop is allowed because the row collection itself is not
        /// modified. Only the first row with that Muster16Id is updated, and a missing id changes
        /// nothing.
        /// </summary>
        private void updateDataTableALL(FiveRxDiffData rx)
        {
            foreach (DataRow dr in this.dtWaWiAll.Rows)
            {
                if (Convert.ToInt64(dr["Muster16Id"].ToString()) == rx.muster16Id)
                {
                    dr["IsChecked"] = rx.IsChecked;
                    break;
                }
            }
        }

        /// <summary>
        /// Picks one of rx.pzn1 to rx.pzn7 by posPZN (1 to 7) and returns the name of the first
        /// article with that PZN and the same YYYYMMDD delivery date as rx. Example: with posPZN 3
        /// and rx.pzn3 = 4711, the first article with pzn 4711 and a matching abgabeDatum wins; if
        /// there is none, the result is "unbk.".
        /// </summary>
        public string getArzneiText(int posPZN, FiveRxDiffData rx)
        {
            foreach(SimpleArzneiData arznei in this.listOfSimpleArzneiData)
            {
                // The PZN is chosen again on every pass, with the same result each time. Any
                // posPZN outside 1 to 7 leaves it at 0, so only an article stored with PZN 0 can
                // match.
                long pzn = 0;
                if (posPZN == 1)
                    pzn = rx.pzn1;
                if (posPZN == 2)
                    pzn = rx.pzn2;
                if (posPZN == 3)
                    pzn = rx.pzn3;
                if (posPZN == 4)
                    pzn = rx.pzn4;
                if (posPZN == 5)
                    pzn = rx.pzn5;
                if (posPZN == 6)
                    pzn = rx.pzn6;
                if (posPZN == 7)
                    pzn = rx.pzn7;

                if (arznei.pzn == pzn && arznei.abgabeDatum == rx.abgabedatumYYYYMMDD)
                    return arznei.artikelName;

            }
            return "unbk.";
        }


        /// <summary>
        /// Returns the entry at the cursor in whichever list is current, or null when that list is
        /// empty.
        /// </summary>
        public ApoabgleichDiffData getCurrentApoabgleichDiffData()
        {
            if (this.currentlistOfApoabgleichDiffData.Count<1)
                return null;

            // The catch covers a cursor beyond the list end. That can happen when add2Erledigt or
            // add2Unerledigt shrink the current list, e.g. cursor 4 on the unchecked list after it
            // drops from 5 to 4 entries; the result is then null rather than an exception.
            try
            {
                return this.currentlistOfApoabgleichDiffData[this.currentPositionOfApoabgleichImage];

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks in the bitmap cache first and falls back to the local store. A bitmap loaded from
        /// the store is not cached here; that is left to addImageToDic. aa must not be null.
        /// </summary>
        public Bitmap getCurrentApoabgleichImage(ApoabgleichDiffData aa)
        {
            Bitmap bmp = null;
            bmp = this.getBitmapFromDic(aa.imageId);
            if (bmp != null)
                return bmp;
            
            bmp = this.getImageFromLokalDB(aa);
            return bmp;
        }



        /// <summary>
        /// TryGetValue leaves bmp null when the id is not cached.
        /// </summary>
        private Bitmap getBitmapFromDic(long imageId)
        {
            Bitmap bmp = null;
            this.dicOfBitmaps.TryGetValue(imageId, out bmp);
            return bmp;
        }

        private Bitmap getImageFromLokalDB(ApoabgleichDiffData aa)
        {
            // The key is held as Base64 text and decoded to bytes first; text that is not valid
            // Base64 makes Convert.FromBase64String throw a FormatException before any lookup.
            ImageApoAbgleich img = ImageApoAbgleich.FromImageId(aa.imageId, Convert.FromBase64String(aa.aesKeyBase64));

            // No stored image for this id yields null.
            if (img == null)
                return null;

            return img.getTiffImageAsBitmap();

        }

        /// <summary>
        /// The first bitmap stored for an id is kept; a later call with the same id leaves the
        /// cache unchanged, and the bitmap passed then is not stored.
        /// </summary>
        public void addImageToDic(long imageId, Bitmap bmp)
        {
            if (!this.dicOfBitmaps.ContainsKey(imageId))
                this.dicOfBitmaps.Add(imageId, bmp);
        }

        /// <summary>
        /// Shows the cursor 1-based: cursor 0 on a list of 5 entries gives "Rezept 1 von 5".
        /// </summary>
        public string getRezeptVonBis()
        {
            if (this.currentlistOfApoabgleichDiffData.Count < 1)
                return "Keine Rezepte vorhanden";

            return "Rezept " + (this.currentPositionOfApoabgleichImage + 1).ToString() + " von " + this.currentlistOfApoabgleichDiffData.Count.ToString();
        }

        /// <summary>
        /// Moves one entry forward and clamps at the last index, so calling it on the last entry
        /// leaves the cursor where it is.
        /// </summary>
        public void incCurrentPosition()
        {
            this.currentPositionOfApoabgleichImage++;
            this.checkCurrentPositionApoabgleich();
        }

        /// <summary>
        /// Moves one entry back and clamps at 0.
        /// </summary>
        public void decCurrentPosition()
        {
            this.currentPositionOfApoabgleichImage--;
            this.checkCurrentPositionApoabgleich();
        }

        public void setToFirstPosition()
        {
            this.currentPositionOfApoabgleichImage = 0;
        }

        /// <summary>
        /// Not clamped: on an empty current list the cursor becomes -1, which the Count &lt; 1
        /// checks in getCurrentApoabgleichDiffData and getRezeptVonBis keep from being used.
        /// </summary>
        public void setToLastPosition()
        {
            this.currentPositionOfApoabgleichImage = this.currentlistOfApoabgleichDiffData.Count - 1;
        }

        /// <summary>
        /// Clamps the cursor to the range 0 to Count - 1, testing the lower bound first. With 3
        /// entries, cursor 3 after an increment becomes 2, and cursor -1 after a decrement becomes
        /// 0. On an empty list the upper bound is -1, so an increment from 0 ends at -1.
        /// </summary>
        private void checkCurrentPositionApoabgleich()
        {
            if (this.currentPositionOfApoabgleichImage < 0)
            {
                this.currentPositionOfApoabgleichImage = 0;
                return;
            }

            if (this.currentPositionOfApoabgleichImage > this.currentlistOfApoabgleichDiffData.Count - 1)
            {
                this.currentPositionOfApoabgleichImage = this.currentlistOfApoabgleichDiffData.Count - 1;
                return;
            }
        }

        /// <summary>
        /// A null status gives an empty string without a key lookup; otherwise the pharmacy name
        /// from the key found for apoIK heads the text. Example: status "A|B" gives the name, " -
        /// IK: " and the IK, then A and B on separate lines, since the first line break is added
        /// here and each "|" becomes CR LF.
        /// </summary>
        public string getStatusText()
        {
            if (this.statusText == null)
                return "";

            PrivatePublicOnlineKey ppok = PrivatePublicOnlineKey.GetPPOKforApoIK(this.apoIK);

            return ppok.ApoName + " - IK: " + this.apoIK.ToString() + "\r\n" + this.statusText.Replace("|", "\r\n");
        }

        /// <summary>
        /// Writes each entry's IsCheckedSQL result into its isChecked field and appends the entry
        /// to the checked or unchecked list. The two lists are not cleared first, so a second call
        /// would add every entry again.
        /// </summary>
        private void setCheckedApoabgleichDaten()
        {
            foreach(ApoabgleichDiffData aa in this.listOfALLApoabgleichDiffData)
            {
                bool isChecked = aa.IsCheckedSQL();
                aa.isChecked = isChecked;
                if (aa.isChecked)
                {   this.listOfCheckedApoabgleichDiffData.Add(aa);
                }
                else
                {   this.listOfUncheckedApoabgleichDiffData.Add(aa);
                }
            }
        }

        /// <summary>
        /// Points the current list at the stored list object and restarts at position 0; this and
        /// the two methods below keep no separate cursor for each view.
        /// </summary>
        public void changeToALLApoabgleichDiffData()
        {
            this.currentlistOfApoabgleichDiffData = this.listOfALLApoabgleichDiffData;
            this.currentPositionOfApoabgleichImage = 0;
        }

        public void changeToCheckedApoabgleichDiffData()
        {
            this.currentlistOfApoabgleichDiffData = this.listOfCheckedApoabgleichDiffData;
            this.currentPositionOfApoabgleichImage = 0;
        }

        public void changeToUncheckedApoabgleichDiffData()
        {
            this.currentlistOfApoabgleichDiffData = this.listOfUncheckedApoabgleichDiffData;
            this.currentPositionOfApoabgleichImage = 0;
        }

        /// <summary>
        /// Acts only when aa.isChecked is already true, so the caller must set the flag first;
        /// otherwise nothing changes. Add does not check whether aa is already in the checked list,
        /// and Remove drops the first occurrence or does nothing if aa is absent. The full list and
        /// the DataTables are not updated here.
        /// </summary>
        public void add2Erledigt(ApoabgleichDiffData aa)
        {
            if (aa.isChecked)
            {
                this.listOfCheckedApoabgleichDiffData.Add(aa);
                this.listOfUncheckedApoabgleichDiffData.Remove(aa);
            }
        }

        /// <summary>
        /// Works like add2Erledigt for a false isChecked flag: aa leaves the checked list and is
        /// appended to the unchecked list.
        /// </summary>
        public void add2Unerledigt(ApoabgleichDiffData aa)
        {
            if (!aa.isChecked)
            {
                this.listOfCheckedApoabgleichDiffData.Remove(aa);
                this.listOfUncheckedApoabgleichDiffData.Add(aa);
            }
        }

        

    }
}
