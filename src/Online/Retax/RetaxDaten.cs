/*
 * Keeps the retax cases of all permitted pharmacy keys in memory and renders them as filtered
 * DataTables. The constructor loads every case once through RetaxV5, then builds one key per
 * distinct apoIK and a dictionary from apoIK to that pharmacy's cases; the dictionary lists hold
 * the same RetaxV5 objects as the full list. getDataTableFor chooses the full list or one
 * pharmacy's list, builds the columns, and passes each case that passes the filter to addRow,
 * which also counts finished and open cases. The update, add and delete methods change the full
 * list and the dictionary together, so later tables reflect edits without a reload.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.Online.Retax
{
    public class RetaxDaten
    {

        /// <summary>
        /// These are the filter indexes accepted by getDataTableFor; any other value yields a table
        /// with columns but no rows.
        /// </summary>
        public const int FILTER_INDEX_KEIN_FILTER_ALLE = 0;

        public const int FILTER_INDEX_MIT_EINSPRUCH = 1;

        public const int FILTER_INDEX_OHNE_EINSPRUCH = 2;

        public const int FILTER_INDEX_BEARBEITUNGS_ABGESCHLOSSEN = 3;

        public const int FILTER_INDEX_BEARBEITUNG_NICHT_ABGESCHLOSSEN = 4;

        public const int FILTER_INDEX_REKLA_VORGANG_VON_DORDADEX_AVN = 5;

        public const int FILTER_INDEX_REKLA_VORGANG_VON_APOTHEKE_SELBST = 6;

        private List<RetaxV5> listOfRetax;

        private List<PrivatePublicOnlineKey> listOfBerechtigtePPOKs;

        /// <summary>
        /// Maps each apoIK to that pharmacy's cases. It is filled in setupDictionary and kept in
        /// step by the add, update and delete methods.
        /// </summary>
        private Dictionary<int, List<RetaxV5>> dic = new Dictionary<int, List<RetaxV5>>();

        /// <summary>
        /// Both counters are reset by defineDataStructure and raised by addRow, so they describe
        /// the rows of the last table built.
        /// </summary>
        private int countOfRetaxAbgeschlossen;

        private int countOfRetaxNichtAbgeschlossen;

        /// <summary>
        /// Holds one key per distinct apoIK among the loaded cases.
        /// getListOfPrivatePublicOnlineKeysWithEinzelRetaxData returns this same list object.
        /// </summary>
        private List<PrivatePublicOnlineKey> listOfPPOKsWithEinzelRetaxData = new List<PrivatePublicOnlineKey>();

        public int CountOfRetaxAbgeschlossen
        {
            get
            {
                return countOfRetaxAbgeschlossen;
            }
        }

        public int CountOfRetaxNichtAbgeschlossen
        {
            get
            {
                return countOfRetaxNichtAbgeschlossen;
            }
        }

        /// <summary>
        /// Order matters here: the distinct key list must exist before setupDictionary runs,
        /// because it builds one dictionary entry per key.
        /// </summary>
        public RetaxDaten(List<PrivatePublicOnlineKey> listOfBerechtigtePPOKs)
        {
            this.listOfBerechtigtePPOKs = listOfBerechtigtePPOKs;
            this.listOfRetax = RetaxV5.GetAlleRetaxVorgaengeForBerechtigtePPOKs(listOfBerechtigtePPOKs);
            setupDistinctPrivatePublicOnlineKey();
            setupDictionary();
        }

        public List<PrivatePublicOnlineKey> getListOfPrivatePublicOnlineKeysWithEinzelRetaxData()
        {
            return this.listOfPPOKsWithEinzelRetaxData;
        }

        /// <summary>
        /// Walks the loaded cases in order and fetches one key pair from the database the first
        /// time each apoIK appears. The key list therefore follows first-appearance order and
        /// repeats no apoIK.
        /// </summary>
        private void setupDistinctPrivatePublicOnlineKey()
        {
            List<int> distinctApoIKs = new List<int>();
            this.listOfPPOKsWithEinzelRetaxData.Clear();
            foreach (RetaxV5 retax in this.listOfRetax)
            {
                if (!distinctApoIKs.Contains(retax.apoIK))
                {
                    distinctApoIKs.Add(retax.apoIK);
                    listOfPPOKsWithEinzelRetaxData.Add(PrivatePublicOnlineKey.getKeyPairFromDB(retax.apoIK));
                }
            }
        }

        /// <summary>
        /// Each key's list holds the cases whose apoIK equals the key's ApoIK, in loaded order.
        /// Dictionary.Add throws if two keys report the same ApoIK.
        /// </summary>
        private void setupDictionary()
        {
            foreach (PrivatePublicOnlineKey pppok in this.listOfPPOKsWithEinzelRetaxData)
            {
                List<RetaxV5> retaxList = new List<RetaxV5>();
                foreach (RetaxV5 retax in this.listOfRetax)
                {
                    if (retax.apoIK == pppok.ApoIK)
                    {
                        retaxList.Add(retax);
                    }
                }
                this.dic.Add(pppok.ApoIK, retaxList);
            }
        }

        /// <summary>
        /// Called once for each new table; resetting both counters here restarts the count for the
        /// rows that follow.
        /// </summary>
        private void defineDataStructure(DataTable dt)
        {
            countOfRetaxAbgeschlossen = 0;
            countOfRetaxNichtAbgeschlossen = 0;
            dt.Columns.Add("VorgangsId", typeof(long));
            dt.Columns.Add("IsChecked", typeof(string));
            dt.Columns.Add("Monat", typeof(string));
            dt.Columns.Add("ApoName", typeof(string));
            dt.Columns.Add("KostentraegerName", typeof(string));
            dt.Columns.Add("Kategorie", typeof(string));
            dt.Columns.Add("RueckforderungKasse", typeof(double));
            dt.Columns.Add("AkzeptierterBetragApo", typeof(double));
            dt.Columns.Add("IsTransmited", typeof(string));
            dt.Columns.Add("BelegNummer", typeof(string));
            dt.Columns.Add("PIC", typeof(int));
            dt.Columns.Add("IsEinspruch", typeof(string));
            dt.Columns.Add("EinspruchVom", typeof(DateTime));
            dt.Columns.Add("RetaxVom", typeof(DateTime));
            dt.Columns.Add("PruefZentrum", typeof(string));
            dt.Columns.Add("LastChange", typeof(DateTime));
            dt.Columns.Add("MemoText", typeof(string));
            dt.Columns.Add("EinspruchText", typeof(string));
            dt.Columns.Add("ApoIK", typeof(int));
            dt.Columns.Add("StapelId", typeof(long));
            dt.Columns.Add("TA1", typeof(string));
            dt.Columns.Add("JJJJMM", typeof(int));
            //  Reihenfolge wichtig für neue Spalten die gehen!!
            dt.Columns.Add("UserNameErledigt", typeof(string));
            dt.Columns.Add("GutschriftStatus", typeof(string));
            dt.Columns.Add("EinspruchStatus", typeof(string));
            dt.Columns.Add("BuchungsBetrag", typeof(double));
            dt.Columns.Add("BuchungAmJJMM", typeof(string));
            dt.Columns.Add("RetaxGrund", typeof(string));
            dt.Columns.Add("RetaxStatus", typeof(string));
            dt.Columns.Add("Sachbearbeiter", typeof(string));
            dt.Columns.Add("TypeOfRetax", typeof(string));
        }

        /// <summary>
        /// This method is public, so a caller can append a single case to an existing table. Each
        /// call raises exactly one of the two counters.
        /// </summary>
        public void addRow(RetaxV5 retax, DataTable dt)
        {
            countOfRetaxAbgeschlossen += (retax.isChecked != false ? 1 : 0);
            countOfRetaxNichtAbgeschlossen += (!retax.isChecked ? 1 : 0);
            DataRow nr = dt.NewRow();
            // A true flag becomes "JA"; false gives an empty string.
            nr["IsChecked"] = (retax.isChecked ? "JA" : "");
            nr["Monat"] = retax.getJJJJsMM();
            // The pharmacy name is looked up separately for every row.
            nr["ApoName"] = PrivatePublicOnlineKey.GetApothekenName(retax.apoIK);
            nr["KostentraegerName"] = retax.kostentraegerName;
            nr["Kategorie"] = retax.kategorie;
            nr["RueckforderungKasse"] = retax.getRueckforderungsBetragKasseAsDouble();
            nr["AkzeptierterBetragApo"] = retax.getAkzeptierterBetragApothekeAsDouble();
            nr["IsTransmited"] = (retax.isTransmited ? "JA" : "");
            // The Beleg number is padded with leading zeros to 18 digits, e.g. 12345 becomes
            // 000000000000012345.
            nr["BelegNummer"] = retax.belegNummer.ToString("000000000000000000");
            nr["PIC"] = retax.pic;
            nr["IsEinspruch"] = (retax.isEinspruch ? "JA" : "");

            // Zero means no objection date and becomes DBNull, which leaves the DateTime cell
            // empty. Other values are converted by Tools.getDateTimeFromUnixFromSekunden.
            if (retax.einspruchVom == 0)
            {
                nr["EinspruchVom"] = System.DBNull.Value;
            }
            else
            {
                nr["EinspruchVom"] = Tools.getDateTimeFromUnixFromSekunden(retax.einspruchVom);
            }
            // retaxVom has no zero check, so it is always converted.
            nr["RetaxVom"] = Tools.getDateTimeFromUnixFromSekunden(retax.retaxVom);
            nr["PruefZentrum"] = retax.getPruefZentrumsName();
            nr["MemoText"] = retax.memoText;
            nr["EinspruchText"] = retax.getAnschreibenAsBase64();
            nr["ApoIK"] = retax.apoIK;
            nr["StapelId"] = retax.stapelId;
            // TA1 is padded to eight digits, e.g. 123 becomes 00000123.
            nr["TA1"] = retax.ta1.ToString("00000000");
            nr["JJJJMM"] = retax.jjjjmm;
            nr["VorgangsId"] = retax.vorgangsId;
            nr["LastChange"] = retax.getLastChange();
            nr["UserNameErledigt"] = retax.userNameErledigt;
            nr["GutschriftStatus"] = retax.gutschriftStatus;
            nr["EinspruchStatus"] = retax.einspruchStatus;
            // A zero amount is stored as DBNull, so the cell is null rather than 0.
            if (retax.buchungsBetrag == 0)
            {
                nr["BuchungsBetrag"] = System.DBNull.Value;
            }
            else
            {
                nr["BuchungsBetrag"] = retax.getBuchungsBetragAsDouble();
            }

            // Values below 1112, including 0, leave the booking month empty; larger values are
            // formatted by getBuchungAmAsJJJJ_MM.
            if (retax.buchungAmJJMM < 1112)
            {
                nr["BuchungAmJJMM"] = System.DBNull.Value;
            }
            else
            {
                nr["BuchungAmJJMM"] = retax.getBuchungAmAsJJJJ_MM();
            }

            nr["RetaxGrund"] = retax.retaxGrund;
            nr["RetaxStatus"] = retax.retaxStatus;
            nr["Sachbearbeiter"] = retax.sachbearbeiter;
            nr["TypeOfRetax"] = retax.getTypeOfRetaxAsText();
            dt.Rows.Add(nr);
        }

        /// <summary>
        /// Copies the editable fields onto the stored case with the same Beleg number, first in the
        /// full list and then in that pharmacy's dictionary list. Fields that updateList does not
        /// copy, such as apoIK, isDeleted or typeOfRetax, keep their old values.
        /// </summary>
        public void updateRetaxInList(RetaxV5 retaxNew)
        {
            updateList(retaxNew, this.listOfRetax);
            List<RetaxV5> specListOfRetax = null;
            dic.TryGetValue(retaxNew.apoIK, out specListOfRetax);
            if (specListOfRetax != null)
            {
                updateList(retaxNew, specListOfRetax);
            }
        }

        /// <summary>
        /// Matches on belegNummer and stops after the first hit; if nothing matches, the list is
        /// left unchanged.
        /// </summary>
        private void updateList(RetaxV5 retaxNew, List<RetaxV5> updateListOfRetax)
        {
            foreach (RetaxV5 rv5 in updateListOfRetax)
            {
                if (rv5.belegNummer == retaxNew.belegNummer)
                {
                    rv5.memoText = retaxNew.memoText;
                    rv5.kategorie = retaxNew.kategorie;
                    rv5.rueckforderungsbetragKasse = retaxNew.rueckforderungsbetragKasse;
                    rv5.akzeptierterBetragApo = retaxNew.akzeptierterBetragApo;
                    rv5.retaxVom = retaxNew.retaxVom;
                    rv5.isChecked = retaxNew.isChecked;
                    rv5.checkedAm = retaxNew.checkedAm;
                    rv5.einspruchVom = retaxNew.einspruchVom;
                    rv5.pruefZentrumName = retaxNew.pruefZentrumName;
                    rv5.strasse = retaxNew.strasse;
                    rv5.plz = retaxNew.plz;
                    rv5.ort = retaxNew.ort;
                    rv5.einspruchText = retaxNew.einspruchText;
                    rv5.userNameErledigt = retaxNew.userNameErledigt;
                    rv5.optionalTextPruefzentrum = retaxNew.optionalTextPruefzentrum;
                    rv5.optionalBetreff = retaxNew.optionalBetreff;
                    rv5.gutschriftStatus = retaxNew.gutschriftStatus;
                    rv5.einspruchStatus = retaxNew.einspruchStatus;
                    rv5.buchungsBetrag = retaxNew.buchungsBetrag;
                    rv5.buchungAmJJMM = retaxNew.buchungAmJJMM;
                    rv5.retaxGrund = retaxNew.retaxGrund;
                    rv5.retaxStatus = retaxNew.retaxStatus;
                    rv5.sachbearbeiter = retaxNew.sachbearbeiter;
                    return;
                }
            }
        }

        /// <summary>
        /// An apoIK that is not yet in the dictionary gets a new list, so a later getDataTableFor
        /// for that pharmacy finds the case.
        /// </summary>
        public void addRetaxToList(RetaxV5 retaxNew)
        {
            this.listOfRetax.Add(retaxNew);
            List<RetaxV5> specListOfRetax = null;
            dic.TryGetValue(retaxNew.apoIK, out specListOfRetax);
            if (specListOfRetax == null)
            {
                List<RetaxV5> newList = new List<RetaxV5>();
                newList.Add(retaxNew);
                dic.Add(retaxNew.apoIK, newList);
            }
            else
            {
                specListOfRetax.Add(retaxNew);
            }
        }

        /// <summary>
        /// List.Remove drops the first element equal to the argument and does nothing if none
        /// matches. The dictionary list is handled the same way.
        /// </summary>
        public void deleteRetaxFromList(RetaxV5 retaxToDelete)
        {
            this.listOfRetax.Remove(retaxToDelete);
            List<RetaxV5> specListOfRetax = null;
            dic.TryGetValue(retaxToDelete.apoIK, out specListOfRetax);
            if (specListOfRetax != null)
            {
                specListOfRetax.Remove(retaxToDelete);
            }
        }

        /// <summary>
        /// apothekenIK 0 selects every case. An IK without a dictionary entry gives an empty list,
        /// and so a table with columns only. The table is named IK-filter, e.g. "0-2" for all
        /// pharmacies with filter index 2.
        /// </summary>
        public DataTable getDataTableFor(int apothekenIK, int filterIndex, DateTime filterVergleichsDatum)
        {
            List<RetaxV5> filterListOfRetax = null;
            if (apothekenIK == 0)
            {
                filterListOfRetax = this.listOfRetax;
            }
            else
            {
                dic.TryGetValue(apothekenIK, out filterListOfRetax);
                if (filterListOfRetax == null)
                {
                    filterListOfRetax = new List<RetaxV5>();
                }
            }

            DataTable dt = new DataTable(apothekenIK.ToString() + "-" + filterIndex.ToString());
            defineDataStructure(dt);

            foreach (RetaxV5 retax in filterListOfRetax)
            {
                // Deleted cases, and cases whose retax date is after filterVergleichsDatum, are
                // skipped before any filter index is applied.
                if (!retax.isDeleted && retax.IsRetaxVomEqualsOrBefore(filterVergleichsDatum))
                {
                    if (filterIndex == FILTER_INDEX_KEIN_FILTER_ALLE)
                    {
                        addRow(retax, dt);
                    }
                    else if (filterIndex == FILTER_INDEX_MIT_EINSPRUCH && retax.isEinspruch)
                    {
                        addRow(retax, dt);
                    }
                    else if (filterIndex == FILTER_INDEX_OHNE_EINSPRUCH && !retax.isEinspruch)
                    {
                        addRow(retax, dt);
                    }
                    else if (filterIndex == FILTER_INDEX_BEARBEITUNGS_ABGESCHLOSSEN && retax.isChecked)
                    {
                        addRow(retax, dt);
                    }
                    else if (filterIndex == FILTER_INDEX_BEARBEITUNG_NICHT_ABGESCHLOSSEN && !retax.isChecked)
                    {
                        addRow(retax, dt);
                    }
                    else if (filterIndex == FILTER_INDEX_REKLA_VORGANG_VON_DORDADEX_AVN && retax.typeOfRetax == (int)RetaxV5.TypeOfRetax.DORDADEX_AVN)
                    {
                        addRow(retax, dt);
                    }
                    else if (filterIndex == FILTER_INDEX_REKLA_VORGANG_VON_APOTHEKE_SELBST && retax.typeOfRetax == (int)RetaxV5.TypeOfRetax.APOTHEKE_SELBST)
                    {
                        addRow(retax, dt);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// Reflects the counter from the last table built; before any table exists it reports that
        /// there are none.
        /// </summary>
        public string CountOfAbgeschlosseneAsText()
        {
            if (this.countOfRetaxAbgeschlossen == 0)
            {
                return "Keine abgeschlossenen Vorgänge.";
            }
            else if (this.countOfRetaxAbgeschlossen == 1)
            {
                return "1 abgeschlossener Vorgang.";
            }
            else
            {
                return string.Format("{0} abgeschlossene Vorgänge.", this.countOfRetaxAbgeschlossen);
            }
        }

        /// <summary>
        /// Uses the same singular and plural choice as above, here for the open cases.
        /// </summary>
        public string CountOfNichtAbgeschlosseneAsText()
        {
            if (this.countOfRetaxNichtAbgeschlossen == 0)
            {
                return "Keine nicht abgeschlossenen Vorgänge.";
            }
            else if (this.countOfRetaxNichtAbgeschlossen == 1)
            {
                return "1 nicht abgeschlossener Vorgang.";
            }
            else
            {
                return string.Format("{0} nicht abgeschlossene Vorgänge.", this.countOfRetaxNichtAbgeschlossen);
            }
        }
    }
}
