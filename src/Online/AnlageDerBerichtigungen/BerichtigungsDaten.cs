/*
 * Turns two base64 zipped XML payloads into in-memory objects: correction entries for several
 * pharmacies and collective retax records. From these it builds DataTables once, in the
 * constructor: one combined table keyed "Alle" and one table per pharmacy that has at least one
 * entry. Each row is linked by billing month and TA1 to a single retax record ("E"), a document
 * inside a collective retax record ("S"), or an ADBChecked marker. Later calls only read the
 * cached tables or change the in-memory objects. Changed collective records are gathered in
 * HashSetOfSammelRetaxeToTransmit for the caller to pick up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using De.BradeFen.CommonLib.Objects.Online.Retax;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;

namespace De.BradeFen.CommonLib.Objects.Online.AnlageDerBerichtigungen
{
    /// <summary>
    /// Holds the parsed entries, the queried pharmacy keys and the generated tables for one query
    /// result; every public method works on this state.
    /// </summary>
    public class BerichtigungsDaten
    {
        /// <summary>
        /// Sentinel IK passed to GenerateDataTableForApothekenIK: the row filter treats it as
        /// matching every entry, so the table built with it holds all pharmacies.
        /// </summary>
        public const int APOIK_FUER_ALLE_APOTHEKEN = 999999999;

        /// <summary>
        /// Correction entries. The list stays empty when hasDaten is false or the payload is null,
        /// and then hasApoIKData returns false for every IK.
        /// </summary>
        private List<AnlageDerBerichtigungenData> listOfADB = new List<AnlageDerBerichtigungenData>();
        /// <summary>
        /// Collective retax records, searched by month and TA1 through retaxHelper. The list stays
        /// empty unless hasDaten is true and the collective retax payload is non-null.
        /// </summary>
        List<SammelRetax> listOfSammelRetaxe = new List<SammelRetax>();

        /// <summary>
        /// The queried pharmacies. The loops in the get methods and in GenerateAllDataTables
        /// iterate it without a null check, so the constructor must receive a list.
        /// </summary>
        private List<PrivatePublicOnlineKey> listOfPrivatePublicOnlineKey;

        /// <summary>
        /// Returns the live set rather than a copy, so a caller can read and clear it after
        /// handling the queued records.
        /// </summary>
        public HashSet<SammelRetax> HashSetOfSammelRetaxeToTransmit
        {
            get
            {
                return hashSetOfSammelRetaxeToTransmit;
            }
        }

        /// <summary>
        /// Filled by SetErledigtAbgeschlossen for "S" rows and by AddSammelRetaxToTransmit; adding
        /// the same record twice keeps one entry.
        /// </summary>
        HashSet<SammelRetax> hashSetOfSammelRetaxeToTransmit = new HashSet<SammelRetax>();
        /// <summary>
        /// When false, the constructor loads nothing and builds no tables, so every getDataTable
        /// method returns null.
        /// </summary>
        private bool hasDaten;

        /// <summary>
        /// Key "Alle" holds the combined table; the decimal string of an IK holds that pharmacy's
        /// table, for example "123456789". It is filled only by GenerateAllDataTables.
        /// </summary>
        private Dictionary<string, System.Data.DataTable> dicOfDataTable = new Dictionary<string, DataTable>();

        private RetaxHelper retaxHelper = new RetaxHelper();

        /// <summary>
        /// Diese Klasse liest Daten zu einer Anlage der Berichtigungen.
        /// Abfrage ist möglich für Apotheken, welche einen gültigen Vertrag OnlineRetax haben.
        /// </summary>
        /// <param name="base64ZippedXMLAnlageDerBerichtigungenData">Die via Web Service ermittelten Daten. Es können leere Kassenlisten geliefert werden.</param>
        /// <param name="hasDaten"></param>
        /// <param name="listOfPrivatePublicOnlineKey"></param>
        public BerichtigungsDaten(string base64ZippedXMLAnlageDerBerichtigungenData, bool hasDaten, List<PrivatePublicOnlineKey> listOfPrivatePublicOnlineKey, string listOfSammelRetaxDataBase64Zip)
        {
            // The keys are stored before the tables are built, because getPPOKWithData and
            // getApoNameForApoIK read them during generation.
            this.listOfPrivatePublicOnlineKey = listOfPrivatePublicOnlineKey;
            this.hasDaten = hasDaten;
            if (hasDaten)
            {
                // The entry list must be loaded before GenerateAllDataTables, since every row is
                // copied from it.
                doAnlageDerBerichtigungenDataToObjects(base64ZippedXMLAnlageDerBerichtigungenData);

                // With a null payload the collective list stays empty, so no row can take the "S"
                // branch.
                if (listOfSammelRetaxDataBase64Zip != null)
                {
                    XML2Entity<SammelRetax> sammelRetaxHelper = new XML2Entity<SammelRetax>(listOfSammelRetaxDataBase64Zip);
                    listOfSammelRetaxe = sammelRetaxHelper.getListOfTypes();
                }


                // Dictionary.Add throws on a duplicate key, so this runs once per instance. An IK
                // that appears twice in the key list and has data would make the second Add throw
                // here.
                GenerateAllDataTables();
            }
        }


        /// <summary>
        /// Collects the name of each queried pharmacy that has no entry, one name per line. The
        /// builder is empty when every pharmacy has data.
        /// </summary>
        public StringBuilder getApothekenNamenWithoutData()
        {
            StringBuilder sb = new StringBuilder();

            foreach (PrivatePublicOnlineKey ppok in listOfPrivatePublicOnlineKey)
            {
                if (!hasApoIKData(ppok.ApoIK))
                {
                    sb.AppendLine(ppok.ApoName);
                }
            }

            return sb;
        }

        /// <summary>
        /// Counts the queried keys as given, duplicates included, whether or not they have data.
        /// </summary>
        public int getAnzahlApothekenAbgefragt()
        {
            return listOfPrivatePublicOnlineKey.Count;
        }

        /// <summary>
        /// Uses the same test as getApothekenNamenWithoutData, so the two results together cover
        /// every queried key.
        /// </summary>
        public int getAnzahlApothekenWithData()
        {
            int count = 0;

            foreach (PrivatePublicOnlineKey ppok in listOfPrivatePublicOnlineKey)
            {
                if (hasApoIKData(ppok.ApoIK))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// The keys are kept in query order. GenerateAllDataTables uses this list to decide which
        /// per-pharmacy tables exist.
        /// </summary>
        public List<PrivatePublicOnlineKey> getPPOKWithData()
        {
            List<PrivatePublicOnlineKey> listOfPPOKWithData = new List<PrivatePublicOnlineKey>();
            foreach (PrivatePublicOnlineKey ppok in listOfPrivatePublicOnlineKey)
            {
                if (hasApoIKData(ppok.ApoIK))
                {
                    listOfPPOKWithData.Add(ppok);
                }
            }

            return listOfPPOKWithData;
        }


        /// <summary>
        /// Linear scan over all entries that stops at the first match. Callers loop over the keys,
        /// so the total cost is keys times entries.
        /// </summary>
        public bool hasApoIKData(int apoIK)
        {
            foreach (AnlageDerBerichtigungenData adb in listOfADB)
            {
                if (adb.apoIK == apoIK)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The first key with a matching IK wins. An unknown IK yields a fallback text that
        /// contains the number, for example "unbek. ApoName für IK: 42" for IK 42.
        /// </summary>
        public string getApoNameForApoIK(int apoIK)
        {
            foreach (PrivatePublicOnlineKey ppok in listOfPrivatePublicOnlineKey)
            {
                if (apoIK == ppok.ApoIK)
                {
                    return ppok.ApoName;
                }
            }
            return "unbek. ApoName für IK: " + apoIK.ToString();
        }

        /// <summary>
        /// A null payload keeps the existing empty list; otherwise the deserialized list replaces
        /// it.
        /// </summary>
        private void doAnlageDerBerichtigungenDataToObjects(string base64ZippedXMLAnlageDerBerichtigungenData)
        {
            if (base64ZippedXMLAnlageDerBerichtigungenData == null)
            {
                return;
            }

            /**
             * Deserializerung der gezippten xml-Entitäten
             */
            XML2Entity<AnlageDerBerichtigungenData> helper4XML2Entity = new XML2Entity<AnlageDerBerichtigungenData>
                                                                    (base64ZippedXMLAnlageDerBerichtigungenData);
            listOfADB = helper4XML2Entity.getListOfTypes();
        }

        /// <summary>
        /// Null when no tables were built, that is when hasDaten was false.
        /// </summary>
        public DataTable getDataTableAlleApotheken()
        {
            DataTable result = null;
            dicOfDataTable.TryGetValue("Alle", out result);
            return result;
        }

        /// <summary>
        /// Also null for a queried pharmacy without entries, because only pharmacies with data get
        /// a table.
        /// </summary>
        public DataTable getDataTableForApothekenIK(int apoIK)
        {
            DataTable result = null;
            dicOfDataTable.TryGetValue(apoIK.ToString(), out result);
            return result;
        }

        /// <summary>
        /// Accepts either "Alle" or an IK string, matching the keys GenerateAllDataTables writes.
        /// </summary>
        public DataTable getDataTableForKey(string key)
        {
            DataTable result = null;
            dicOfDataTable.TryGetValue(key, out result);
            return result;
        }


        /// <summary>
        /// The combined table is added first, then one table per pharmacy with data, in the order
        /// of the key list.
        /// </summary>
        private void GenerateAllDataTables()
        {
            dicOfDataTable.Add("Alle", GenerateDataTableAlleApotheken());
            foreach (PrivatePublicOnlineKey ppok in getPPOKWithData())
            {
                dicOfDataTable.Add(ppok.ApoIK.ToString(), GenerateDataTableForApothekenIK(ppok.ApoIK));
            }
        }


        private System.Data.DataTable GenerateDataTableAlleApotheken()
        {
            return GenerateDataTableForApothekenIK(APOIK_FUER_ALLE_APOTHEKEN);
        }


        /// <summary>
        /// Builds the same column schema for the combined table and for a single pharmacy. Only the
        /// table name differs: "Alle" or "ADB" plus the IK, for example "ADB123".
        /// </summary>
        private System.Data.DataTable GenerateDataTableForApothekenIK(int apoIK)
        {
            DataTable dataTable = null;
            if (apoIK == APOIK_FUER_ALLE_APOTHEKEN)
            {
                dataTable = new DataTable("Alle");
            }
            else
            {
                dataTable = new DataTable("ADB" + apoIK.ToString());
            }
            // The column names are read back by name in FillRowWithSammelRetaxValues,
            // UpdateRetaxBeleg, SetErledigtAbgeschlossen and the IsRowWith predicates, so renaming
            // a column breaks those reads.
            dataTable.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ApoName", System.Type.GetType("System.String"));
            dataTable.Columns.Add("JJMM", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Monat", System.Type.GetType("System.String"));
            dataTable.Columns.Add("PIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("TA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("StapelId", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("Grund", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Text", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Vermerk", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AbrArt", System.Type.GetType("System.String"));
            dataTable.Columns.Add("KassenIK", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("KassenName", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AbrechJJMM", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AbrechMonat", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AnzahlRezepte", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Gutschrift", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Belastung", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("BelegNummer", System.Type.GetType("System.String"));
            dataTable.Columns.Add("ZeilenNummer", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Base64ImageData", System.Type.GetType("System.String"));
            dataTable.Columns.Add("IsSaved", System.Type.GetType("System.Boolean"));
            dataTable.Columns.Add("IsAK", System.Type.GetType("System.String"));
            dataTable.Columns.Add("EinspruchTextAsBase64", System.Type.GetType("System.String"));
            dataTable.Columns.Add("RetaxMemoText", System.Type.GetType("System.String"));
            dataTable.Columns.Add("IsEinspruch", System.Type.GetType("System.String"));
            dataTable.Columns.Add("IsChecked", System.Type.GetType("System.Boolean"));
            dataTable.Columns.Add("RueckforderungsBetragKasse", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("AkzeptierterBetragApo", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("UserNameErledigt", System.Type.GetType("System.String"));
            dataTable.Columns.Add("GutschriftStatus", System.Type.GetType("System.String"));
            dataTable.Columns.Add("EinspruchStatus", System.Type.GetType("System.String"));
            dataTable.Columns.Add("BuchungsBetrag", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("BuchungAmJJMM", System.Type.GetType("System.String"));
            dataTable.Columns.Add("RetaxGrund", System.Type.GetType("System.String"));
            dataTable.Columns.Add("RetaxStatus", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Sachbearbeiter", System.Type.GetType("System.String"));
            dataTable.Columns.Add("TypeOfRetax", System.Type.GetType("System.String"));
            dataTable.Columns.Add("BetrStNr", System.Type.GetType("System.String"));
            dataTable.Columns.Add("BetrStName", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Kategorie", System.Type.GetType("System.String"));
            dataTable.Columns.Add("RechnungsNr", System.Type.GetType("System.String"));
            dataTable.Columns.Add("BearbeitungsNr", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Kontakt", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Zusatztext", System.Type.GetType("System.String"));
            dataTable.Columns.Add("RetaxVom", System.Type.GetType("System.DateTime"));
            dataTable.Columns.Add("Art", System.Type.GetType("System.String"));
            dataTable.Columns.Add("DiffBetrag", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("VerrechneterBetrag", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("HasEinspruch", System.Type.GetType("System.Boolean"));


            // With the sentinel, every entry passes the filter; otherwise only entries whose apoIK
            // equals the argument do.
            foreach (AnlageDerBerichtigungenData adbd in listOfADB)
            {
                if (apoIK == adbd.apoIK || apoIK == APOIK_FUER_ALLE_APOTHEKEN)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["ApoIK"] = adbd.apoIK;
                    newRow["ApoName"] = getApoNameForApoIK(adbd.apoIK);
                    // The two-digit-year month gets 200000 added to form a six-digit year-month,
                    // for example 1105 + 200000 = 201105, passed on as the string "201105".
                    newRow["JJMM"] = Tools.getJJJJ_MMForJJJJMM((200000 + adbd.jjmm).ToString());
                    newRow["Monat"] = Tools.getMonatShortJahrTextForJJJJMM((adbd.jjmm + 200000).ToString());

                    // Zero is treated as "no value" and stored as DBNull so the cell stays empty.
                    // TA1, AnzahlRezepte, Gutschrift and Belastung follow the same rule.
                    if (adbd.pic == 0)
                    {
                        newRow["PIC"] = DBNull.Value;
                    }
                    else
                    {
                        newRow["PIC"] = adbd.pic;
                    }
                    if (adbd.ta1 == 0)
                    {
                        newRow["TA1"] = DBNull.Value;
                    }
                    else
                    {
                        newRow["TA1"] = adbd.ta1;
                    }
                    newRow["StapelId"] = adbd.stapelId;
                    newRow["Grund"] = adbd.grund;
                    newRow["Text"] = adbd.text;
                    newRow["Vermerk"] = adbd.vermerk;
                    newRow["AbrArt"] = adbd.abrechnungsTyp;
                    newRow["KassenIK"] = adbd.kassenIK;
                    newRow["KassenName"] = adbd.kassenName;
                    // AbrechJJMM keeps the short form. SetErledigtAbgeschlossen adds 200000 to
                    // this column again, so it must not be stored already prefixed.
                    newRow["AbrechJJMM"] = adbd.abrechJJMM;
                    newRow["AbrechMonat"] = Tools.getJJJJ_MMForJJJJMM((200000 + adbd.abrechJJMM).ToString());
                    if (adbd.anzahlRezepte == 0)
                    {
                        newRow["AnzahlRezepte"] = DBNull.Value;
                    }
                    else
                    {
                        newRow["AnzahlRezepte"] = adbd.anzahlRezepte;
                    }
                    // The test uses the raw field, while the cell gets the euro value from the
                    // getter.
                    if (adbd.gutschrift == 0.0)
                    {
                        newRow["Gutschrift"] = DBNull.Value;
                    }
                    else
                    {
                        newRow["Gutschrift"] = adbd.getGutschriftAsEuro();
                    }
                    if (adbd.belastung == 0.0)
                    {
                        newRow["Belastung"] = DBNull.Value;
                    }
                    else
                    {
                        newRow["Belastung"] = adbd.getBelastungAsEuro();
                    }
                    newRow["VerrechneterBetrag"] = adbd.getVerrechnetenBetragAsEuro();
                    newRow["BelegNummer"] = adbd.belegNummer;
                    newRow["ZeilenNummer"] = adbd.zeilenNummer;
                    newRow["Base64ImageData"] = adbd.base64Image;
                    // These defaults hold for rows with no linked retax; the "E" and "S" branches
                    // below overwrite them.
                    newRow["IsSaved"] = false;
                    if (adbd.isAK)
                    {
                        newRow["IsAK"] = "JA";
                    }
                    else
                    {
                        newRow["IsAK"] = DBNull.Value;
                    }
                    newRow["EinspruchTextAsBase64"] = "";
                    newRow["RetaxMemoText"] = "";
                    newRow["IsEinspruch"] = DBNull.Value;
                    newRow["IsChecked"] = false;
                    newRow["RueckforderungsBetragKasse"] = DBNull.Value;
                    newRow["AkzeptierterBetragApo"] = DBNull.Value;

                    newRow["BetrStNr"] = adbd.btrStNr;
                    // A null or empty station number skips the lookup and leaves the name empty.
                    if (string.IsNullOrEmpty(adbd.btrStNr))
                    {
                        newRow["BetrStName"] = "";
                    }
                    else
                    {
                        newRow["BetrStName"] = GetBetriebsstaettenBezeichnung(adbd.btrStNr);
                    }
                    newRow["RechnungsNr"] = adbd.rechnungsNr;
                    newRow["BearbeitungsNr"] = adbd.bearbeitungsNr;
                    newRow["Kontakt"] = adbd.kontakt;
                    newRow["Zusatztext"] = adbd.zusatztext;

                    // Defaults to false so IsRowWithEinspruch can always parse the cell; both
                    // retax branches replace it with a real flag.
                    newRow["HasEinspruch"] = false;

                    // Only entries with a TA1 are linked to a retax. Rows without one keep the
                    // defaults, and their Art cell stays DBNull.
                    if (adbd.ta1 > 0)
                    {
                        // The link uses the billing month abrechJJMM, not jjmm, in the six-digit
                        // form; for example 1203 gives 201203.
                        int jjjjmm = adbd.abrechJJMM + 200000;
                        // A single retax record takes precedence: if one exists, the "E" branch
                        // runs even when a matching collective document was also found.
                        RetaxV5 retaxV5Beleg = RetaxV5.FromJJJJMMandTA1(jjjjmm, adbd.ta1);

                        SammelRetax sammelRetax = retaxHelper.GetSammelRetaxFor(listOfSammelRetaxe, jjjjmm, adbd.ta1);
                        RetaxBeleg sammelRetaxBeleg = sammelRetax == null ? null : retaxHelper.GetRetaxBelegFor(sammelRetax, jjjjmm, adbd.ta1);
                        RetaxEinspruch aktuellsterRetaxEinspruch = retaxHelper.GetAktuellstenRetaxEinspruchFrom(sammelRetax);

                        // "E" branch: copies status, amounts and objection data from the single
                        // retax record.
                        if (retaxV5Beleg != null)
                        {
                            newRow["Art"] = "E"; // für Einzel Retax VErfahren
                            newRow["EinspruchTextAsBase64"] = retaxV5Beleg.getAnschreibenAsBase64();
                            newRow["RetaxMemoText"] = retaxV5Beleg.memoText;
                            if (retaxV5Beleg.isEinspruch)
                            {
                                newRow["IsEinspruch"] = "JA";
                            }
                            else
                            {
                                newRow["IsEinspruch"] = DBNull.Value;
                            }

                            newRow["IsChecked"] = retaxV5Beleg.isChecked;
                            newRow["RueckforderungsBetragKasse"] = retaxV5Beleg.getRueckforderungsBetragKasseAsDouble();
                            newRow["AkzeptierterBetragApo"] = retaxV5Beleg.getAkzeptierterBetragApothekeAsDouble();

                            // The difference is the accepted amount plus the offset amount, so
                            // values of opposite sign cancel. For example, 12.50 and -12.50 give
                            // 0.0, which is stored as DBNull.
                            double diffBetrag = retaxV5Beleg.getAkzeptierterBetragApothekeAsDouble() + adbd.getVerrechnetenBetragAsEuro();

                            if (diffBetrag == 0.0)
                            {
                                newRow["DiffBetrag"] = DBNull.Value;
                            }
                            else
                            {
                                newRow["DiffBetrag"] = diffBetrag;
                            }
                            newRow["UserNameErledigt"] = retaxV5Beleg.userNameErledigt;
                            newRow["GutschriftStatus"] = retaxV5Beleg.gutschriftStatus;
                            newRow["EinspruchStatus"] = retaxV5Beleg.einspruchStatus;
                            if (retaxV5Beleg.buchungsBetrag == 0)
                            {
                                newRow["BuchungsBetrag"] = DBNull.Value;
                            }
                            else
                            {
                                newRow["BuchungsBetrag"] = retaxV5Beleg.getBuchungsBetragAsDouble();
                            }
                            // The booking month is in the short form here; anything below 1112,
                            // such as 0, counts as not booked. The "S" branch uses the matching
                            // long-form cutoff 201112.
                            if (retaxV5Beleg.buchungAmJJMM < 1112)
                            {
                                newRow["BuchungAmJJMM"] = DBNull.Value;
                            }
                            else
                            {
                                newRow["BuchungAmJJMM"] = retaxV5Beleg.getBuchungAmAsJJJJ_MM();
                            }
                            newRow["RetaxGrund"] = retaxV5Beleg.retaxGrund;
                            newRow["RetaxStatus"] = retaxV5Beleg.retaxStatus;
                            newRow["Sachbearbeiter"] = retaxV5Beleg.sachbearbeiter;
                            newRow["TypeOfRetax"] = retaxV5Beleg.getTypeOfRetaxAsText();
                            newRow["Kategorie"] = retaxV5Beleg.kategorie;
                            // The record stores seconds since the Unix epoch, which are converted
                            // to a DateTime here. The "S" branch assigns its date directly.
                            newRow["RetaxVom"] = Tools.getDateTimeFromUnixFromSekunden(retaxV5Beleg.retaxVom);
                            newRow["HasEinspruch"] = retaxV5Beleg.HasEinspruch();

                        }
                        else if (sammelRetax != null && sammelRetaxBeleg != null)
                        {
                            // "S" branch: taken only when both the collective record and its
                            // document for this month and TA1 were found.
                            FillRowWithSammelRetaxValues(newRow, sammelRetax, sammelRetaxBeleg, aktuellsterRetaxEinspruch);
                        }
                        else
                        {
                            // Neither record exists. Art stays empty, so SetErledigtAbgeschlossen
                            // only marks the row itself. A stored ADBChecked marker still shows
                            // the row as checked.
                            newRow["Art"] = DBNull.Value;
                            ADBChecked adbChecked = ADBChecked.FromJJJJMMandTA1(adbd.abrechJJMM + 200000, adbd.ta1);
                            if (adbChecked != null)
                            {
                                newRow["IsChecked"] = true;
                                newRow["UserNameErledigt"] = adbChecked.UserNameErledigt;
                            }
                        }
                    }

                    dataTable.Rows.Add(newRow);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Returns the stored list instance itself, not a copy.
        /// </summary>
        public List<PrivatePublicOnlineKey> GetPrivatePublicOnlineKeys()
        {
            return listOfPrivatePublicOnlineKey;
        }


        /// <summary>
        /// Füllt die DataTable-Row mit den Belegen aus den SammelRetaxen 
        /// </summary>
        /// <param name="row"></param>
        /// <param name="aktuellsterRetaxEinspruch"></param>
        public void FillRowWithSammelRetaxValues(DataRow row, SammelRetax sammelRetax, RetaxBeleg retaxBeleg, RetaxEinspruch aktuellsterRetaxEinspruch)
        {
            // Expects a row with this class's schema whose VerrechneterBetrag is already set,
            // because that cell is parsed below.
            row["Art"] = "S"; // für SammelRetax Verfahren
            row["IsChecked"] = retaxBeleg.isErledigt;
            row["RueckforderungsBetragKasse"] = retaxBeleg.GetRueckforderungsBetragDerKasseInEuro();
            row["AkzeptierterBetragApo"] = retaxBeleg.GetAkzeptierterBetragDerApothekeInEuro();

            // Reads back the offset amount written during row generation, so the difference
            // matches the "E" branch calculation.
            double verrechneterBetrag = Convert.ToDouble(row["VerrechneterBetrag"].ToString());

            double diffBetrag = retaxBeleg.GetAkzeptierterBetragDerApothekeInEuro() + verrechneterBetrag;

            if (diffBetrag == 0.0)
            {
                row["DiffBetrag"] = DBNull.Value;
            }
            else
            {
                row["DiffBetrag"] = diffBetrag;
            }
            row["UserNameErledigt"] = retaxBeleg.userNameErledigt;
            row["GutschriftStatus"] = retaxBeleg.gutschriftStatus;

            if (retaxBeleg.buchungsBetrag == 0)
            {
                row["BuchungsBetrag"] = DBNull.Value;
            }
            else
            {
                row["BuchungsBetrag"] = retaxBeleg.GetBuchungsbetragInEuro();
            }

            // The collective document stores the booking month in the long form, hence the cutoff
            // 201112 instead of 1112.
            if (retaxBeleg.buchungAmJJJJMM < 201112)
            {
                row["BuchungAmJJMM"] = DBNull.Value;
            }
            else
            {
                row["BuchungAmJJMM"] = retaxBeleg.GetBuchungAmJJJJ_MM();
            }

            row["RetaxGrund"] = retaxBeleg.retaxGrund;
            row["RetaxStatus"] = retaxBeleg.status;
            row["Sachbearbeiter"] = retaxBeleg.sachbearbeiter;
            // The memo text comes from the collective record, not from the individual document.
            row["RetaxMemoText"] = sammelRetax.memoText;

            if (sammelRetax.HasEinspruch())
            {
                row["IsEinspruch"] = "JA";
            }
            else
            {
                row["IsEinspruch"] = DBNull.Value;
            }

            row["TypeOfRetax"] = sammelRetax.GetTypeOfRetaxAsText();
            row["Kategorie"] = sammelRetax.kategorie;
            // Assigned directly, without the Unix-seconds conversion the "E" branch needs.
            row["RetaxVom"] = sammelRetax.retaxVom;

            // Objection status and letter come only from the newest objection. Without one, the
            // status is DBNull and the letter text is empty.
            if (aktuellsterRetaxEinspruch == null)
            {
                row["EinspruchStatus"] = DBNull.Value;
            }
            else
            {
                row["EinspruchStatus"] = aktuellsterRetaxEinspruch.status;
            }
            row["EinspruchTextAsBase64"] = aktuellsterRetaxEinspruch == null ? "" : aktuellsterRetaxEinspruch.AnschreibenAsBase64();

            row["HasEinspruch"] = sammelRetax.HasEinspruch();
        }


        /// <summary>
        /// Returns the name of the operating site. A missing site or any exception yields an empty
        /// string, the exception is logged, and row building goes on.
        /// </summary>
        string GetBetriebsstaettenBezeichnung(string betrStNr)
        {
            try
            {
                Betriebsstaetten betriebsstaetten = Betriebsstaetten.getBetriebsstaettenForNr(betrStNr);
                return betriebsstaetten == null ? "" : betriebsstaetten.Bezeichnung;
            }
            catch (Exception e)
            {
                Log.getInstance().error(this, "Beim Ermitteln der Betriebsstaette für die Betriebsstaetten-Nr. '" + betrStNr + "' ist ein Fehler aufgetreten.", e);
                return "";
            }
        }

        /// <summary>
        /// Changes only the first entry that matches IK, document number and line number. The
        /// already built DataTables are not touched, so any row showing this note must be updated
        /// separately.
        /// </summary>
        public void AktualisiereVermerk(ADBVermerkeDerApotheke adbVermerk)
        {
            foreach (AnlageDerBerichtigungenData adb in listOfADB)
            {
                if (adb.apoIK == adbVermerk.ApoIK && adb.belegNummer.Equals(adbVermerk.BelegNummer) && adb.zeilenNummer == adbVermerk.ZeilenNummer)
                {
                    adb.vermerk = adbVermerk.VermerkDerApotheke;
                    return;
                }
            }
        }

        /// <summary>
        /// Looks up by the six-digit month, the same form used during row generation.
        /// </summary>
        public SammelRetax GetSammelRetaxFor(int jjjjmm, int ta1)
        {
            return retaxHelper.GetSammelRetaxFor(listOfSammelRetaxe, jjjjmm, ta1);
        }

        /// <summary>
        /// Does nothing when the record or document is not found, and does not queue the record for
        /// transmission.
        /// </summary>
        public void AktualisiereIsErledigtForRetaxBeleg(int jjjjmm, int ta1, bool isErledigt)
        {
            SammelRetax sammelRetax = retaxHelper.GetSammelRetaxFor(listOfSammelRetaxe, jjjjmm, ta1);
            if (sammelRetax != null)
            {
                RetaxBeleg retaxBeleg = retaxHelper.GetRetaxBelegFor(sammelRetax, jjjjmm, ta1);
                if (retaxBeleg != null)
                {
                    retaxBeleg.isErledigt = isErledigt;
                }
            }
        }

        /// <summary>
        /// Ermittelt aus der Kasse für den Beleg zur jjjjMM und ta1 die RetaxBeleg und aktualisiert diesen auf Grund der Werte aus der GridView der übergebenen Row.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="jjjjmm"></param>
        /// <param name="ta1"></param>
        /// <returns></returns>
        public SammelRetax UpdateRetaxBeleg(DataRow row, int jjjjmm, int ta1)
        {
            // Copies the edited grid values back into the collective document and returns the
            // changed record, which the caller can queue with AddSammelRetaxToTransmit. Returns
            // null when either lookup fails.
            SammelRetax sammelRetax = retaxHelper.GetSammelRetaxFor(listOfSammelRetaxe, jjjjmm, ta1);
            if (sammelRetax != null)
            {
                RetaxBeleg retaxBeleg = retaxHelper.GetRetaxBelegFor(sammelRetax, jjjjmm, ta1);
                if (retaxBeleg != null)
                {
                    // An empty cell (DBNull) turns into an empty string through ToString.
                    retaxBeleg.userNameErledigt = row["UserNameErledigt"].ToString() == null ? "" : row["UserNameErledigt"].ToString();
                    retaxBeleg.gutschriftStatus = row["GutschriftStatus"].ToString() == null ? "" : row["GutschriftStatus"].ToString();
                    // An empty cell (DBNull) becomes 0. Otherwise the euro value is turned into
                    // whole cents by multiplying by 100 and rounding to the nearest int,
                    // so 12.34 becomes 1234.
                    retaxBeleg.buchungsBetrag = row["BuchungsBetrag"].ToString() == null || row["BuchungsBetrag"].ToString().Length == 0 ? 0 : (int)Math.Round(Convert.ToDouble(row["BuchungsBetrag"].ToString()) * 100);
                    // The cell holds the text written by GetBuchungAmJJJJ_MM. Fewer than seven
                    // characters, such as an empty cell, resets the month to 0; anything longer is
                    // parsed back.
                    string buchungAmJJJJ_MM = row["BuchungAmJJMM"].ToString() == null ? "" : row["BuchungAmJJMM"].ToString();
                    if (buchungAmJJJJ_MM == null || buchungAmJJJJ_MM.Length < 7)
                    {
                        retaxBeleg.buchungAmJJJJMM = 0;
                    }
                    else
                    {
                        retaxBeleg.buchungAmJJJJMM = Tools.GetJJJJMMFromJJJJ_MM(buchungAmJJJJ_MM);
                    }

                    retaxBeleg.retaxGrund = row["RetaxGrund"].ToString() == null ? "" : row["RetaxGrund"].ToString();
                    retaxBeleg.status = row["RetaxStatus"].ToString() == null ? "" : row["RetaxStatus"].ToString();
                    retaxBeleg.sachbearbeiter = row["Sachbearbeiter"].ToString() == null ? "" : row["Sachbearbeiter"].ToString();
                    // The objection status goes only to the newest objection, the same one whose
                    // status FillRowWithSammelRetaxValues displays.
                    RetaxEinspruch aktuellsterRetaxEinspruch = retaxHelper.GetAktuellstenRetaxEinspruchFrom(sammelRetax);
                    if (aktuellsterRetaxEinspruch != null)
                    {
                        aktuellsterRetaxEinspruch.status = row["EinspruchStatus"].ToString() == null ? "" : row["EinspruchStatus"].ToString();
                    }
                    return sammelRetax;
                }
            }
            return null;
        }


        /// <summary>
        /// Setzt alle Rows der betreffenden DataTable so, als wären sie von Hand abgeschlossen.
        /// </summary>
        /// <param name="IsRowWithSetToErledigt"></param>
        /// <param name="selectedAbgeschlossenAm"></param>
        /// <param name="selectedSachbeabreiter"></param>
        /// <param name="apoIK"></param>
        public void SetErledigtAbgeschlossen(Func<DataRow, bool> IsRowWithSetToErledigt, DateTime selectedAbgeschlossenAm, string selectedSachbeabreiter, int apoIK)
        {
            // Only the per-pharmacy table is looked up, so rows in the "Alle" table keep their old
            // values. An IK without a table does nothing.
            DataTable dataTable = null;
            if ((dicOfDataTable.TryGetValue(apoIK.ToString(), out dataTable)))
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // The predicate selects the rows, for example IsRowWithIdentischenBetrag or
                    // IsRowWithEinspruch.
                    if (IsRowWithSetToErledigt(row))
                    {
                        // The row is marked before Art is examined, so rows with no TA1 are marked
                        // as well.
                        SetRowIsErledigtAbgeschlossen(row, selectedSachbeabreiter);

                        int ta1 = 0;
                        int jjjjmm = 0;
                        string art = "";

                        // A DBNull TA1 converts to "" and Convert.ToInt32 then throws a
                        // FormatException. Art is read after that call, so it stays "" and neither
                        // branch below runs.
                        try
                        {
                            ta1 = Convert.ToInt32(row["TA1"].ToString());
                            jjjjmm = Convert.ToInt32(row["AbrechJJMM"].ToString()) + 200000;
                            art = row["Art"].ToString();
                        }
                        catch
                        {
                            // mach nix, hat keine TA1 also keine Gegenparte retaxiert, sondern nur verrechnet!
                        }

                        // "E" rows reload the single retax record and save it right away. "S" rows
                        // change the in-memory collective record and only queue it in the hash
                        // set.
                        if (art.Equals("E"))
                        {
                            RetaxV5 retax = RetaxV5.FromJJJJMMandTA1(jjjjmm, ta1);
                            if (retax != null)
                            {
                                SetRetxV5ErledigtAbgeschlossen(retax, selectedAbgeschlossenAm, selectedSachbeabreiter);
                                retax.updateOnPartsWithTransmissionForced();
                            }
                        }
                        else if (art.Equals("S"))
                        {
                            SammelRetax sammelRetax = retaxHelper.GetSammelRetaxFor(listOfSammelRetaxe, jjjjmm, ta1);
                            if (sammelRetax != null)
                            {
                                RetaxBeleg retaxBeleg = retaxHelper.GetRetaxBelegFor(sammelRetax, jjjjmm, ta1);
                                if (retaxBeleg != null)
                                {
                                    SetSammelRetaxVorgangErledigtAbgeschlossen(sammelRetax, retaxBeleg, selectedAbgeschlossenAm, selectedSachbeabreiter);
                                    hashSetOfSammelRetaxeToTransmit.Add(sammelRetax);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares absolute values exactly, so -12.5 and 12.5 match. An empty cell parses as "",
        /// throws, and yields false.
        /// </summary>
        public bool IsRowWithIdentischenBetrag(DataRow row)
        {
            try
            {
                double akzeptierterBetragApo = Convert.ToDouble(row["AkzeptierterBetragApo"].ToString());
                double verrechneterBetrag = Convert.ToDouble(row["VerrechneterBetrag"].ToString());
                return Math.Abs(akzeptierterBetragApo) == Math.Abs(verrechneterBetrag);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Generation always writes a bool into HasEinspruch, so its "True"/"False" text parses.
        /// </summary>
        public bool IsRowWithEinspruch(DataRow row)
        {
            return Convert.ToBoolean(row["HasEinspruch"].ToString());
        }


        private void SetRowIsErledigtAbgeschlossen(DataRow row, string selectedSachbeabreiter)
        {
            // "isChecked" differs in case from the column name; DataRow name lookup falls back to
            // a case-insensitive match, so this still hits IsChecked.
            row["isChecked"] = true;
            row["UserNameErledigt"] = selectedSachbeabreiter;
            row["RetaxStatus"] = "erledigt";
        }

        /// <summary>
        /// Stores the chosen closing time as Unix seconds and resets isTransmited. All objections
        /// of a record get the status "abgelehnt".
        /// </summary>
        private void SetRetxV5ErledigtAbgeschlossen(RetaxV5 retax, DateTime selectedAbgeschlossenAm, string selectedSachbeabreiter)
        {
            retax.isChecked = true;
            retax.retaxStatus = "erledigt";
            retax.userNameErledigt = selectedSachbeabreiter;
            retax.checkedAm = Tools.getUnixTimestampFromDateTimeInSekunden(selectedAbgeschlossenAm);
            retax.isTransmited = false;

            if (retax.HasEinspruch())
            {
                retax.einspruchStatus = "abgelehnt";
            }
        }

        private void SetSammelRetaxVorgangErledigtAbgeschlossen(SammelRetax sammelRetax, RetaxBeleg retaxBeleg, DateTime selectedAbgeschlossenAm, string selectedSachbeabreiter)
        {
            /**
             * Die Einzelbelege im SammelRetax erhalten alle denn Status erledigt, so daß sie nicht mehr geändert werden können.
             * 
             * Wenn alle Belege erledigt sind wird auch der SammelRetax als erledigt angelegt/aktualisiert.
             * 
             * Sind Einsprüche vorhanden, werden diese auf abgelehnt gesetzt.
             */

            retaxBeleg.isErledigt = true;
            // The document is marked first so that the check below already counts it as done; a
            // record with only this document becomes done at once.
            retaxBeleg.userNameErledigt = selectedSachbeabreiter;
            retaxBeleg.status = "erledigt";
            // Only the date part is kept; the time of day is dropped.
            retaxBeleg.erledigtAm = selectedAbgeschlossenAm.Date;

            // An empty document set leaves the flag true, so the record itself is marked done.
            bool alleBelegeSindErledigt = true;

            foreach (RetaxBeleg retaxBelegZumEntscheidenObErledigt in sammelRetax.setOfRetaxBelege)
            {
                if (!retaxBelegZumEntscheidenObErledigt.isErledigt)
                {
                    alleBelegeSindErledigt = false;
                    break; // break foreach 
                }
            }

            if (alleBelegeSindErledigt)
            {
                sammelRetax.isErledigt = true;
                sammelRetax.userNameErledigt = selectedSachbeabreiter;
                sammelRetax.status = "erledigt";
                sammelRetax.erledigtAm = selectedAbgeschlossenAm.Date;
            }

            // Every objection of the record is rejected, not just the newest one.
            if (sammelRetax.HasEinspruch())
            {
                foreach (RetaxEinspruch retaxEinspruch in sammelRetax.setOfRetaxEinsprueche)
                {
                    retaxEinspruch.status = "abgelehnt";
                }
            }
        }

        /// <summary>
        /// Lets callers queue records changed by UpdateRetaxBeleg; adding the same record again
        /// keeps a single entry.
        /// </summary>
        public void AddSammelRetaxToTransmit(SammelRetax sammelRetax)
        {
            hashSetOfSammelRetaxeToTransmit.Add(sammelRetax);
        }

    }
}
