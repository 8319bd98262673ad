/*
 * Turns a Base64 text holding a zipped set of line-separated XML records into
 * ParenteraliaVerwurfsDatensatz objects, and from them builds five DataTables meant as grid data
 * sources. The constructor stores the header values and, only when hasDaten is true, decodes the
 * payload into the shared record list and then fills every table from that list. Two tables hold
 * one row per record (Alle, Positionen), and one holds only records for which
 * isVerwurfNichtVertragsKonform() is true (VNVK). The other two collapse each run of consecutive
 * records into a single row, keyed by PIC (Rezepte) or by transaction and number (Chargen). The
 * public getters return the cached tables, or null whenever hasDaten was false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using De.BradeFen.CryptoLib;
using De.BradeFen.CommonLib.Objects;

namespace De.BradeFen.CommonLib.Online
{
    /// <summary>
    /// All state is set in the constructor and there are no setters or reload methods, so one
    /// instance always reflects exactly one payload.
    /// </summary>
    public class ParenteraliaVerwurfsdaten
    {
        /// <summary>
        /// Shared record list in payload line order. Every generator and the counting method read
        /// it, and the grouping in Rezepte and Chargen depends on this order. It stays empty when
        /// hasDaten is false.
        /// </summary>
        private List<ParenteraliaVerwurfsDatensatz> listOfParenteraliaVerwurfsDatensaetze = new List<ParenteraliaVerwurfsDatensatz>();
        /// <summary>
        /// Table caches: each is null until its generate method runs, and a generate call assigns a
        /// brand-new DataTable rather than clearing the old one.
        /// </summary>
        private DataTable dataTableAlle;
        private DataTable dataTableRezepte;
        private DataTable dataTableChargen;
        private DataTable dataTablePositionen;
        private DataTable dataTableVNVK;

        private string apoName;
        private int apothekenIK;
        private int jjjjmm;
        private int optionNr;
        /// <summary>
        /// hasDaten decides whether the payload is decoded at all. hasVerwurfsDaten is only stored
        /// and exposed; nothing in this class branches on it.
        /// </summary>
        private bool hasDaten;
        private bool hasVerwurfsDaten;

        public string ApoName
        {
            get { return apoName; }
        }

        public int ApothekenIK
        {
            get { return apothekenIK; }
        }

        public int JJJJMM
        {
            get { return jjjjmm; }
        }

        public int OptionNr
        {
            get { return optionNr; }
        }

        public bool HasDaten
        {
            get { return hasDaten; }
        }

        public bool HasVerwurfsDaten
        {
            get { return hasVerwurfsDaten; }
        }

        /// <summary>
        /// Wandelt zunächst die verschickten Verwurfsdaten in DataTables um, aus denen dann durch weitere Methodenaufrufe DataSources für
        /// GridControls erstellt werden können
        /// </summary>
        /// <param name="base64ZippedXMLData">Das Result Daten; mit den Verwurfsdaten, als Base64 codierter Zip-File</param>
        /// <param name="apothekenIK">Das IK der Apotheke, auf deren Basis die Verwirfsdaten generiert wurden</param>
        /// <param name="apoName">Name der Apotheek gemäß DB-Datensatz (evtl. veraltet)</param>
        /// <param name="jjjjmm">Bezugsmonat der Verwurfsdaten</param>
        /// <param name="optionNr">Runde der Abrechung, in der die Daten übermittelt wurden</param>
        /// <param name="hasDaten">Enthält der per Webservice übermittelte Datensatz Daten?</param>
        /// <param name="hasVerwurfsDaten">Hat die Datenbasis Daten, die einen Verwurf bedeuten könnten (Faktor !=0)</param>
        public ParenteraliaVerwurfsdaten(string base64ZippedXMLData, int apothekenIK, string apoName, int jjjjmm, int optionNr,
                                        bool hasDaten, bool hasVerwurfsDaten)
        {
            this.apoName = apoName;
            this.apothekenIK = apothekenIK;
            this.jjjjmm = jjjjmm;
            this.optionNr = optionNr;
            this.hasDaten = hasDaten;
            this.hasVerwurfsDaten = hasVerwurfsDaten;
            // With hasDaten false the payload string is never read, so it may be null or empty.
            // The record list then stays empty and every table getter returns null.
            if (hasDaten==true)
            {
                // Decoding must run first because every generator iterates the record list. The
                // generators only read that list, so their order among themselves does not matter.
                // An invalid Base64 text (FormatException) or a line the deserializer rejects
                // (InvalidOperationException) throws out of the constructor, so no instance is
                // returned.
                doDataToObjects(base64ZippedXMLData);//Basis XML String in Objekte umwandeln
                generateDataTableVNVK(); //Nur VNVK enthaltende Daten-Liste in DataTable konvertieren
                generateDataTablePositionen();
                generateDataTableChargen();
                generateDataTableAlle();
                generateDataTableRezepte();
            }
        }

        /// <summary>
        /// Pipeline: the Base64 text becomes bytes, the bytes go through Tools.UnZIP, the result is
        /// decoded as text, and the text is split so that each line holds one complete XML document
        /// for a single record.
        /// </summary>
        private void doDataToObjects(string base64ZippedXMLData)
        {
            byte[] rawData = Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLData));
            // Encoding.Default depends on the platform, so non-ASCII text such as article names
            // only comes through unchanged if the payload was written in that same encoding.
            string assembledXMLDataString = System.Text.Encoding.Default.GetString(rawData);
            // One serializer is created for the record type and reused for every line;
            // constructing an XmlSerializer is expensive, so it stays outside the loop.
            XmlSerializer serializer = new XmlSerializer(typeof(ParenteraliaVerwurfsDatensatz));
            // The split uses the line feed only. A carriage return before it stays at the end of
            // the line, which XML tolerates as whitespace after the root element.
            string[] einzelneZeilenAlsArray = assembledXMLDataString.Split("\n".ToCharArray());//Split der Nutzdatenzeilen auf Basis LineFeed
            int runner = 0;
            //in Einzelzeilen enthaltene XML-Daten in Objekte (Struktur: ParenteraliaVerwurfsDatensatz) umwandeln
            foreach (string mySingleXMLString in einzelneZeilenAlsArray)
            {
                runner++;
                // Each line is parsed on its own with a fresh reader. The first line that is not a
                // complete record document makes Deserialize throw, which ends the loop and
                // propagates to the constructor.
                ParenteraliaVerwurfsDatensatz pvd = (ParenteraliaVerwurfsDatensatz)serializer
                                                        .Deserialize(new XmlTextReader(new StringReader(mySingleXMLString)));
                listOfParenteraliaVerwurfsDatensaetze.Add(pvd);
            }
        }

        /// <summary>
        /// Liefert die Anzahl der als verwurfVertragskonform = N gekennzeichneten Verwurfszeilen
        /// </summary>
        /// <returns>Gibt die Anzahl der konkret als VNVK gekennzeicheten Datensätze zurück</returns>
        public int getAnzahlVerwurfNichtVertragskonform()
        {
            // The count is taken from the raw list, so with hasDaten false the result is 0 rather
            // than an error.
            int vnvkAnzahl = 0;
            foreach(ParenteraliaVerwurfsDatensatz pvd in listOfParenteraliaVerwurfsDatensaetze)
            {
                // string.Equals compares ordinally and case-sensitively, so only exactly "N"
                // counts; "n" or " N" does not. This test reads the field directly, while the VNVK
                // table selects its rows with isVerwurfNichtVertragsKonform().
                if(pvd.verwurfVertragsKonform.Equals("N"))
                {
                    vnvkAnzahl++;
                }
            }
            return vnvkAnzahl;
        }

        /// <summary>
        /// Liefert das DataTableObjekt "alle Daten" das die Verwurfsdaten enthält
        /// </summary>
        /// <returns>Das DataTableObjekt als DataSource für ein GridControl</returns>
        public DataTable getDataTableAlle()
        {
            // All five getters follow this pattern: null without data, otherwise the cached table,
            // built here if it is still null. Because the constructor already built the tables,
            // repeated calls return the same instance, so changes a caller makes to it are visible
            // to later callers.
            if(hasDaten==false) { return null; }
            if (dataTableAlle == null) { generateDataTableAlle(); }
            return dataTableAlle;
        }

        /// <summary>
        /// Liefert das DataTableObjekt "Rezepte" das die Verwurfsdaten enthält
        /// </summary>
        /// <returns>Das DataTableObjekt als DataSource für ein GridControl</returns>
        public DataTable getDataTableRezepte()
        {
            if (hasDaten == false) { return null; }
            if (dataTableRezepte == null) { generateDataTableRezepte(); }
            return dataTableRezepte;
        }

        /// <summary>
        /// Liefert das DataTableObjekt "Chargen" das die Verwurfsdaten enthält
        /// </summary>
        /// <returns>Das DataTableObjekt als DataSource für ein GridControl</returns>
        public DataTable getDataTableChargen()
        {
            if (hasDaten == false) { return null; }
            if (dataTableChargen == null) { generateDataTableChargen(); }
            return dataTableChargen;
        }

        /// <summary>
        /// Liefert das DataTableObjekt "Positionen" das die Verwurfsdaten enthält
        /// </summary>
        /// <returns>Das DataTableObjekt als DataSource für ein GridControl</returns>
        public DataTable getDataTablePositionen()
        {
            if (hasDaten == false) { return null; }
            if (dataTablePositionen == null) { generateDataTablePositionen(); }
            return dataTablePositionen;
        }

        /// <summary>
        /// Liefert das DataTableObjekt "nur VNVK" das die Verwurfsdaten enthält
        /// </summary>
        /// <returns>Das DataTableObjekt als DataSource für ein GridControl</returns>
        public DataTable getDataTableVNVK()
        {
            if (hasDaten == false) { return null; }
            if (dataTableVNVK == null) { generateDataTableVNVK(); }
            return dataTableVNVK;
        }

        private void generateDataTableAlle()
        {
            // Flat table: one row per record in list order, with no grouping or filtering.
            dataTableAlle = new DataTable("PVDaten");
            // Column names are matched by string in the myRow assignments below. A name used there
            // that was not added here makes the DataRow indexer throw ArgumentException when the
            // table is built.
            dataTableAlle.Columns.Add("RowId", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("Nummer", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("Position", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("PZN", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("Faktor", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("Hashcode", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("FaktorKennzeichen", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTableAlle.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableAlle.Columns.Add("HerstellerNr", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("HerstellerSchluessel", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("AnzahlApplicationen", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableAlle.Columns.Add("ArtkelName", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Form", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("TA1", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("VersNr", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("BetrStNr", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("ArztNr", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("PZNHerstellerName", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("SumHerstellerRabatte", Type.GetType("System.Double"));

            foreach (ParenteraliaVerwurfsDatensatz pvd in listOfParenteraliaVerwurfsDatensaetze)
            {
                // NewRow sets every column to DBNull until it is assigned, so any column skipped
                // for a record shows as empty.
                DataRow myRow = dataTableAlle.NewRow();
                myRow["RowId"] = pvd.rowId;
                myRow["JJMM"] = pvd.jjmm;
                myRow["ApoIK"] = pvd.apoIK;
                myRow["TransactionNr"] = pvd.transactionNr;
                myRow["RequestId"] = pvd.requestId;
                myRow["PIC"] = pvd.pic;
                myRow["Nummer"] = pvd.nummer;
                myRow["IdChargen"] = pvd.idChargen;
                myRow["Position"] = pvd.position;
                myRow["GesamtBrutto"] = pvd.getGesamtBruttoAsEuro();
                myRow["Zuzahlung"] = pvd.getZuzahlungAsEuro();
                myRow["PZN"] = pvd.pzn;
                myRow["Faktor"] = pvd.faktor;
                myRow["Taxe"] = pvd.getTaxeAsEuro();
                myRow["Hashcode"] = pvd.hashcode;
                myRow["FaktorKennzeichen"] = pvd.faktorKennzeichen;
                // The charge fields are filled only when herstellDatum is non-zero. For other
                // records VerwurfVertragsKonform, FehlerText, Herstelldatum, HerstellerNr and
                // HerstellerSchluessel stay DBNull.
                if (pvd.herstellDatum != 0)
                {//Nur Bei Chargendaten anwenden
                    // Only the first character of the text goes into the Char column, so "N" and
                    // "Nein" both become 'N'. An empty string here throws IndexOutOfRangeException
                    // and stops the whole build.
                    myRow["VerwurfVertragsKonform"] = pvd.verwurfVertragsKonform[0];
                    myRow["FehlerText"] = pvd.fehlerText;
                    myRow["Herstelldatum"] = pvd.getHerstelldatumAsDateTime();
                    myRow["HerstellerNr"] = pvd.herstellerNummer;
                    myRow["HerstellerSchluessel"] = pvd.getHerstellerSchluesselAsText();
                }
                myRow["AnzahlApplicationen"] = pvd.anzahlApplicationen;
                myRow["IdStapel"] = pvd.idStapel;
                myRow["Abgabedatum"] = pvd.abgabedatum;
                myRow["ArtkelName"] = pvd.artikelName;
                myRow["Form"] = pvd.form;
                myRow["Menge"] = pvd.menge;
                myRow["Einheit"] = pvd.einheit;
                myRow["TA1"] = pvd.ta1;
                myRow["VersNr"] = pvd.versNr;
                myRow["BetrStNr"] = pvd.betrStNr;
                myRow["ArztNr"] = pvd.arztNr;
                // The manufacturer name is looked up per row in Hersteller's cache by
                // pznHerstellerNr. A miss, returned as null, shows the placeholder "k. A." instead
                // of failing the row.
                Hersteller myHersteller = Hersteller.getFromCache(pvd.pznHerstellerNr);
                string myHerstellerName = myHersteller != null ? myHersteller.getName() : "k. A.";
                myRow["PZNHerstellerName"] = myHerstellerName;
                myRow["SumHerstellerRabatte"] = pvd.getSummeHerstellerRabatteAsEuro();
                dataTableAlle.Rows.Add(myRow);
            }
        }

        /// <summary>
        /// Builds one row per run of consecutive records that share a PIC. Most fields come from
        /// the record held as pvdLast. VerwurfVertragsKonform is 'N' if any record in the run
        /// satisfies isVerwurfNichtVertragsKonform(), and ' ' otherwise. FehlerText joins the
        /// non-empty fehlerText values of those flagged records with line feeds. An empty list
        /// leaves the table with its columns but no rows.
        /// </summary>
        private void generateDataTableRezepte()
        {
            dataTableRezepte = new DataTable("PVRezepte");
            dataTableRezepte.Columns.Add("RowId", Type.GetType("System.Int32"));
            dataTableRezepte.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableRezepte.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableRezepte.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableRezepte.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTableRezepte.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableRezepte.Columns.Add("PZN", Type.GetType("System.Int64"));
            dataTableRezepte.Columns.Add("Artikelbezeichnung", Type.GetType("System.String"));
            dataTableRezepte.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableRezepte.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableRezepte.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTableRezepte.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableRezepte.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableRezepte.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableRezepte.Columns.Add("TA1", Type.GetType("System.Int32"));
            dataTableRezepte.Columns.Add("Hashcode", Type.GetType("System.String"));

            // Running group state: pvdLast is the record the group row is built from, lastPIC is
            // its PIC (0 meaning no group yet), and the two accumulators collect the flag and the
            // texts.
            ParenteraliaVerwurfsDatensatz pvdLast = null;
            int lastPIC = 0;
            char vertragsKonform = ' ';
            string myFehlerText = "";
            int runner = 0;
            // Grouping only compares neighbours, so the list must be ordered by PIC to get one row
            // per PIC. For example, PICs 5, 7, 5 give three rows, not two.
            foreach (ParenteraliaVerwurfsDatensatz pvd in listOfParenteraliaVerwurfsDatensaetze)
                {
                runner++;
                // Zero is also the no-group marker, so PIC-0 records never hold a group open on
                // their own. Unless they end the list, their flags and texts are carried into the
                // group of the following PIC, whose record becomes pvdLast. For example, PICs 0, 5
                // give a single row for PIC 5 that includes the first record's text.
                if (lastPIC == 0)
                {
                    pvdLast = pvd;
                    lastPIC = pvd.pic;
                }

                //verschiedene fehlertexte ?
                if (lastPIC == pvd.pic && listOfParenteraliaVerwurfsDatensaetze.Count != runner)
                {
                    if (pvd.isVerwurfNichtVertragsKonform())
                    {
                        vertragsKonform = 'N';
                        if(pvd.fehlerText.Length>0)
                        {
                            // The line feed is only put between entries. Texts "A" then "B" give
                            // "A\nB", with no leading separator.
                            myFehlerText += myFehlerText.Length > 0 ? "\n" + pvd.fehlerText : pvd.fehlerText;
                        }
                    }
                    //weiter machen
                }
                else
                {//PIC wechselt bzw. Ende erreicht
                    // This branch is taken either for the last record or when the PIC changes.
                    // A record whose PIC has changed belongs to the next group and is handled after
                    // the reset. The last record is folded into the current group before the flush,
                    // or, with a new PIC, first flushes that group and opens its own.
                    if (listOfParenteraliaVerwurfsDatensaetze.Count == runner)
                    {//bei letzter Zeile auch prüfen
                        if (lastPIC != pvd.pic)
                        {
                            addRow2Rezepte(pvdLast, vertragsKonform, myFehlerText);
                            pvdLast = pvd;
                            lastPIC = pvd.pic;
                            vertragsKonform = ' ';
                            myFehlerText = "";
                        }
                        if (pvd.isVerwurfNichtVertragsKonform())
                        {
                            vertragsKonform = 'N';
                            if (pvd.fehlerText.Length > 0)
                            {
                                myFehlerText += myFehlerText.Length > 0 ? "\n" + pvd.fehlerText : pvd.fehlerText;
                            }
                        }
                    }
                    // This writes the finished group. If the last record has a new PIC, the old
                    // group was already written above, and this writes the last record's own group.
                    // For example, with the PICs 5, 5, 7, the result is one row for PIC 5 and one
                    // row for PIC 7.
                    addRow2Rezepte(pvdLast, vertragsKonform, myFehlerText);//Eintag
                    // The record that changed the PIC opens the next group here. Its flag and text
                    // are seeded right away, because it will not pass through the accumulating
                    // branch again. For example, with PICs 5, 7, 7, where both PIC-7 records are
                    // flagged with texts "A" and "B", the second record is seeded with "A", the
                    // third appends "B", and the PIC-7 row gets 'N' and "A\nB". After the last
                    // record this reset has no further effect.
                    pvdLast = pvd;
                    lastPIC = pvd.pic;
                    vertragsKonform = ' ';
                    myFehlerText = "";
                    if (pvd.isVerwurfNichtVertragsKonform())
                    {
                        vertragsKonform = 'N';
                        if (pvd.fehlerText.Length > 0)
                        {
                            // Plain assignment is enough because the accumulator was cleared just
                            // above.
                            myFehlerText = pvd.fehlerText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one Rezepte row. Apart from the passed flag and text, every value comes from the
        /// single record given as pvd, so values such as GesamtBrutto or Hashcode of the other
        /// records in the group never appear. PZN and Artikelbezeichnung are taken from pzn1, while
        /// the per-record tables use pzn.
        /// </summary>
        private void addRow2Rezepte(ParenteraliaVerwurfsDatensatz pvd, char vertragsKonform, string myFehlerText)
        {
            DataRow myRow = dataTableRezepte.NewRow();
            myRow["RowId"] = pvd.rowId;
            myRow["JJMM"] = pvd.jjmm;
            myRow["ApoIK"] = pvd.apoIK;
            myRow["TransactionNr"] = pvd.transactionNr;
            myRow["RequestId"] = pvd.requestId;
            myRow["PIC"] = pvd.pic;
            myRow["PZN"] = pvd.pzn1;
            myRow["Artikelbezeichnung"] = pvd.getPZN1Artikelbezeichnung();
            myRow["GesamtBrutto"] = pvd.getGesamtBruttoAsEuro();
            myRow["Zuzahlung"] = pvd.getZuzahlungAsEuro();
            myRow["VerwurfVertragsKonform"] = vertragsKonform;
            myRow["FehlerText"] = myFehlerText;
            myRow["IdStapel"] = pvd.idStapel;
            myRow["Abgabedatum"] = pvd.abgabedatum;
            myRow["TA1"] = pvd.ta1;
            myRow["Hashcode"] = pvd.hashcode;
            dataTableRezepte.Rows.Add(myRow);
        }

        /// <summary>
        /// Uses the same consecutive-run grouping as Rezepte, but the key is the text transactionNr
        /// + "-" + nummer. The state starts from pvdLast being null rather than from a marker key,
        /// so every key value forms a real group. The separator keeps pairs apart: transactionNr 1
        /// with nummer 23 gives "1-23", while 12 with 3 gives "12-3". Records with equal keys that
        /// are not adjacent still produce separate rows.
        /// </summary>
        private void generateDataTableChargen()
        {
            dataTableChargen = new DataTable("PVChargen");
            dataTableChargen.Columns.Add("RowId", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableChargen.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("Nummer", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTableChargen.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableChargen.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableChargen.Columns.Add("HerstellerNr", Type.GetType("System.Int64"));
            dataTableChargen.Columns.Add("HerstellerSchluessel", Type.GetType("System.String"));
            dataTableChargen.Columns.Add("AnzahlApplicationen", Type.GetType("System.Int16"));
            dataTableChargen.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableChargen.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableChargen.Columns.Add("TA1", Type.GetType("System.Int32"));
            ParenteraliaVerwurfsDatensatz pvdLast = null;
            string keyLast = "";
            char vertragsKonform = ' ';
            string myFehlerText = "";
            int runner = 0;
            foreach (ParenteraliaVerwurfsDatensatz pvd in listOfParenteraliaVerwurfsDatensaetze)
            {
                runner++;
                if (pvdLast == null)
                {
                    pvdLast = pvd;
                    keyLast = pvd.transactionNr + "-" + pvd.nummer;
                }

                //verschiedene fehlertexte ?
                if (keyLast.Equals(pvd.transactionNr + "-" + pvd.nummer) && listOfParenteraliaVerwurfsDatensaetze.Count != runner)
                {
                    if (pvd.isVerwurfNichtVertragsKonform())
                    {
                        vertragsKonform = 'N';
                        if (pvd.fehlerText.Length > 0)
                        {
                            myFehlerText += myFehlerText.Length > 0 ? "\n" + pvd.fehlerText : pvd.fehlerText;
                        }
                    }
                    //weiter machen
                }
                else
                {//PIC wechselt bzw. Ende erreicht
                    // A key change leaves the new record for the next group. The last record is
                    // merged into the running group before the flush, or, with a new key, first
                    // flushes that group and opens its own.
                    if (listOfParenteraliaVerwurfsDatensaetze.Count == runner)
                    {//bei letzter Zeile auch prüfen
                        if (!keyLast.Equals(pvd.transactionNr + "-" + pvd.nummer))
                        {
                            addRow2Chargen(pvdLast, vertragsKonform, myFehlerText);
                            pvdLast = pvd;
                            keyLast = pvd.transactionNr + "-" + pvd.nummer;
                            vertragsKonform = ' ';
                            myFehlerText = "";
                        }
                        if (pvd.isVerwurfNichtVertragsKonform())
                        {
                            vertragsKonform = 'N';
                            if (pvd.fehlerText.Length > 0)
                            {
                                myFehlerText += myFehlerText.Length > 0 ? "\n" + pvd.fehlerText : pvd.fehlerText;
                            }
                        }
                    }
                    // If the last record starts a new key, the previous group was written above,
                    // and this writes the last record's own row.
                    addRow2Chargen(pvdLast, vertragsKonform, myFehlerText);//Eintag
                    // The record that changed the key becomes the new group's representative. Its
                    // own flag and text are seeded here because it will not be accumulated again.
                    pvdLast = pvd;
                    keyLast = pvd.transactionNr + "-" + pvd.nummer;
                    vertragsKonform = ' ';
                    myFehlerText = "";
                    if (pvd.isVerwurfNichtVertragsKonform())
                    {
                        vertragsKonform = 'N';
                        if (pvd.fehlerText.Length > 0)
                        {
                            myFehlerText = pvd.fehlerText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one Chargen row from the group's representative record plus the accumulated flag
        /// and text. Unlike the per-record tables, the charge fields are written here without
        /// checking herstellDatum, so getHerstelldatumAsDateTime and getHerstellerSchluesselAsText
        /// run for every group row.
        /// </summary>
        private void addRow2Chargen(ParenteraliaVerwurfsDatensatz pvd, char vertragsKonform, string myFehlerText)
        {
            DataRow myRow = dataTableChargen.NewRow();
            myRow["RowId"] = pvd.rowId;
            myRow["JJMM"] = pvd.jjmm;
            myRow["ApoIK"] = pvd.apoIK;
            myRow["TransactionNr"] = pvd.transactionNr;
            myRow["RequestId"] = pvd.requestId;
            myRow["PIC"] = pvd.pic;
            myRow["Nummer"] = pvd.nummer;
            myRow["IdChargen"] = pvd.idChargen;
            myRow["VerwurfVertragsKonform"] = vertragsKonform;
            myRow["FehlerText"] = myFehlerText;
            myRow["Herstelldatum"] = pvd.getHerstelldatumAsDateTime();
            myRow["HerstellerNr"] = pvd.herstellerNummer;
            myRow["HerstellerSchluessel"] = pvd.getHerstellerSchluesselAsText();
            myRow["AnzahlApplicationen"] = pvd.anzahlApplicationen;
            myRow["IdStapel"] = pvd.idStapel;
            myRow["Abgabedatum"] = pvd.abgabedatum;
            myRow["TA1"] = pvd.ta1;
            dataTableChargen.Rows.Add(myRow);
        }

        /// <summary>
        /// Per-record table like Alle, with PreisKennzeichen added. It omits GesamtBrutto,
        /// Zuzahlung, VersNr, BetrStNr, ArztNr, PZNHerstellerName and SumHerstellerRabatte, so
        /// building it needs no Hersteller cache lookup.
        /// </summary>
        private void generateDataTablePositionen()
        {
            dataTablePositionen = new DataTable("PVPositionen");
            dataTablePositionen.Columns.Add("RowId", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTablePositionen.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("Nummer", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("Position", Type.GetType("System.Int16"));
            dataTablePositionen.Columns.Add("PZN", Type.GetType("System.Int64"));
            dataTablePositionen.Columns.Add("Faktor", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTablePositionen.Columns.Add("Hashcode", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("FaktorKennzeichen", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("PreisKennzeichen", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTablePositionen.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTablePositionen.Columns.Add("HerstellerNr", Type.GetType("System.Int64"));
            dataTablePositionen.Columns.Add("HerstellerSchluessel", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("AnzahlApplicationen", Type.GetType("System.Int16"));
            dataTablePositionen.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTablePositionen.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTablePositionen.Columns.Add("ArtkelName", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Form", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Menge", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("TA1", Type.GetType("System.Int32"));
            foreach (ParenteraliaVerwurfsDatensatz pvd in listOfParenteraliaVerwurfsDatensaetze)
            {
                DataRow myRow = dataTablePositionen.NewRow();
                myRow["RowId"]=pvd.rowId;
                myRow["JJMM"]=pvd.jjmm;
                myRow["ApoIK"]=pvd.apoIK;
                myRow["TransactionNr"]=pvd.transactionNr;
                myRow["RequestId"]=pvd.requestId;
                myRow["PIC"]=pvd.pic;
                myRow["Nummer"]=pvd.nummer;
                myRow["IdChargen"]=pvd.idChargen;
                myRow["Position"]=pvd.position;
                myRow["PZN"]=pvd.pzn;
                myRow["Faktor"]=pvd.faktor;
                myRow["Taxe"]=pvd.getTaxeAsEuro();
                myRow["Hashcode"]=pvd.hashcode;
                myRow["FaktorKennzeichen"]=pvd.faktorKennzeichen;
                myRow["PreisKennzeichen"]=pvd.preisKennzeichen;
                // Same herstellDatum gate as in Alle: a value of zero leaves the five charge
                // columns DBNull, and a non-zero value requires a non-empty verwurfVertragsKonform
                // for the [0] index.
                if(pvd.herstellDatum != 0)
                {//Nur Bei Chargendaten anwenden
                    myRow["VerwurfVertragsKonform"]=pvd.verwurfVertragsKonform[0];
                    myRow["FehlerText"]=pvd.fehlerText;
                    myRow["Herstelldatum"]=pvd.getHerstelldatumAsDateTime();
                    myRow["HerstellerNr"]=pvd.herstellerNummer;
                    myRow["HerstellerSchluessel"]=pvd.getHerstellerSchluesselAsText();
                }
                myRow["AnzahlApplicationen"]=pvd.anzahlApplicationen;
                myRow["IdStapel"]=pvd.idStapel;
                myRow["Abgabedatum"]=pvd.abgabedatum;
                myRow["ArtkelName"]=pvd.artikelName;
                myRow["Form"]=pvd.form;
                myRow["Menge"]=pvd.menge;
                myRow["Einheit"]=pvd.einheit;
                myRow["TA1"]=pvd.ta1;
                dataTablePositionen.Rows.Add(myRow);
            }
        }

        /// <summary>
        /// Keeps only records for which isVerwurfNichtVertragsKonform() is true, one row each, with
        /// the Positionen columns except RowId. If no record qualifies, the table has columns and
        /// no rows rather than being null.
        /// </summary>
        private void generateDataTableVNVK()
        {
            dataTableVNVK = new DataTable("PVVNVK");
            dataTableVNVK.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableVNVK.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("Nummer", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("Position", Type.GetType("System.Int16"));
            dataTableVNVK.Columns.Add("PZN", Type.GetType("System.Int64"));
            dataTableVNVK.Columns.Add("Faktor", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableVNVK.Columns.Add("Hashcode", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("FaktorKennzeichen", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("PreisKennzeichen", Type.GetType("System.Int32"));
            dataTableVNVK.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTableVNVK.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableVNVK.Columns.Add("HerstellerNr", Type.GetType("System.Int64"));
            dataTableVNVK.Columns.Add("HerstellerSchluessel", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("AnzahlApplicationen", Type.GetType("System.Int16"));
            dataTableVNVK.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableVNVK.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableVNVK.Columns.Add("ArtkelName", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("Form", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableVNVK.Columns.Add("TA1", Type.GetType("System.Int32"));
            foreach (ParenteraliaVerwurfsDatensatz pvd in listOfParenteraliaVerwurfsDatensaetze)
            {
                // The selection uses the record's own method, not the "N" comparison in
                // getAnzahlVerwurfNichtVertragsKonform, so the row count here and that count are
                // computed by different tests.
                if (pvd.isVerwurfNichtVertragsKonform())
                {
                    DataRow myRow = dataTableVNVK.NewRow();
                    myRow["JJMM"] = pvd.jjmm;
                    myRow["ApoIK"] = pvd.apoIK;
                    myRow["TransactionNr"] = pvd.transactionNr;
                    myRow["RequestId"] = pvd.requestId;
                    myRow["PIC"] = pvd.pic;
                    myRow["Nummer"] = pvd.nummer;
                    myRow["IdChargen"] = pvd.idChargen;
                    myRow["Position"] = pvd.position;
                    myRow["PZN"] = pvd.pzn;
                    myRow["Faktor"] = pvd.faktor;
                    myRow["Taxe"] = pvd.getTaxeAsEuro();
                    myRow["Hashcode"] = pvd.hashcode;
                    myRow["FaktorKennzeichen"] = pvd.faktorKennzeichen;
                    myRow["PreisKennzeichen"] = pvd.preisKennzeichen;
                    // Even in this filtered table the charge columns, including
                    // VerwurfVertragsKonform, stay DBNull when herstellDatum is 0. So a row the
                    // filter selected can still show an empty flag.
                    if(pvd.herstellDatum != 0)
                    {
                        myRow["VerwurfVertragsKonform"] = pvd.verwurfVertragsKonform[0];
                        myRow["FehlerText"] = pvd.fehlerText;
                        myRow["Herstelldatum"] = pvd.getHerstelldatumAsDateTime();
                        myRow["HerstellerNr"] = pvd.herstellerNummer;
                        myRow["HerstellerSchluessel"] = pvd.getHerstellerSchluesselAsText();
                    }
                    myRow["AnzahlApplicationen"] = pvd.anzahlApplicationen;
                    myRow["IdStapel"] = pvd.idStapel;
                    myRow["Abgabedatum"] = pvd.abgabedatum;
                    myRow["ArtkelName"] = pvd.artikelName;
                    myRow["Form"] = pvd.form;
                    myRow["Menge"] = pvd.menge;
                    myRow["Einheit"] = pvd.einheit;
                    myRow["TA1"] = pvd.ta1;
                    dataTableVNVK.Rows.Add(myRow);
                }
            }
        }
    }
}
