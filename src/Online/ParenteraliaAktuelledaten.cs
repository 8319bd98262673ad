/*
 * Decodes several Base64-encoded, zipped text payloads, one XML record per line, into lists of
 * prescription records, error and reason data, status names and returned prescriptions, then turns
 * them into DataTables for display. The constructor runs the whole pipeline. First it deserialises
 * each supplied payload into in-memory lists and lookup stores. Then it builds every table in a
 * fixed order, so the overview can read the row counts of tables built before it. Each public
 * getter returns null when the instance was created without data; otherwise it returns the table
 * already built, building it first if it is still missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Holds one month's parenteral prescription data for one pharmacy, both as deserialised
    /// records and as prebuilt DataTables. Almost all tables come from
    /// listOfParenteraliaAktuellDatensaetze, grouped in different ways: one row per record, one row
    /// per batch key, or one row per consecutive parenteraliaId. The error, reason and status
    /// lookups enrich these rows with text and an ErrorId.
    /// </summary>
    public class ParenteraliaAktuelledaten
    {
        /// <summary>
        /// Detail table with one row for every parenteral record; it is the only table that keeps
        /// the reason texts in their own column.
        /// </summary>
        private DataTable dataTableAlle;
        /// <summary>
        /// Summary table with an assignment section and a FiveRx status section; built last because
        /// it reads row counts from other tables.
        /// </summary>
        private DataTable dataTableUebersicht;
        /// <summary>
        /// Prescriptions with no parenteral data that are not marked as delivered late; it is
        /// filled together with dataTableRezepteNachgeliefert from the same source list.
        /// </summary>
        private DataTable dataTableRezepteOhneParenteraliaDaten;
        /// <summary>
        /// The late-delivered half of the split done in
        /// generateDataTableRezepteOhneParenteraliaDaten; it is only created by that method.
        /// </summary>
        private DataTable dataTableRezepteNachgeliefert;

        /// <summary>
        /// Main record list in the order the payload lines arrived. The grouping loops further down
        /// rely on that order, because they only merge records that sit next to each other.
        /// </summary>
        private List<ParenteraliaAktuellDatensatz> listOfParenteraliaAktuellDatensaetze = new List<ParenteraliaAktuellDatensatz>();
        /// <summary>
        /// Filled from its own payload; each entry lands in exactly one of the two "without
        /// parenteral data" tables, chosen by its isNachgeliefert flag.
        /// </summary>
        private List<RezeptOhneParenteraliaDatensatz> listOfRezepteOhnePatenteraliaDaten = new List<RezeptOhneParenteraliaDatensatz>();
        /// <summary>
        /// Returned prescriptions; each one becomes one row of dataTableRuecklaeufer.
        /// </summary>
        private List<ParenteraliaRuecklaeufer> listOfParenteraliaRuecklaeufer = new List<ParenteraliaRuecklaeufer>();

        /// <summary>
        /// Built from listOfParenteraliaRuecklaeufer; the overview only adds its "Rückläufer" line
        /// when this table has rows.
        /// </summary>
        private DataTable dataTableRuecklaeufer;

        /// <summary>
        /// Error store keyed by parenteraliaId; it answers whether a record is a returned
        /// prescription and which reason texts belong to it, and is used to derive ErrorId.
        /// </summary>
        private ParenteraliaErrorDaten parenteraliaErrorDaten = new ParenteraliaErrorDaten();
        /// <summary>
        /// Prescription error store keyed by parenteraliaId; a non-null lookup result marks a
        /// record with ErrorId 2 unless ErrorId 1 already applies.
        /// </summary>
        private RezeptFehlerDaten rezeptFehlerDaten = new RezeptFehlerDaten();
        /// <summary>
        /// Used only to turn an image status number into display text for the detail table.
        /// </summary>
        private ImageStatusDaten imageStatusDaten = new ImageStatusDaten();
        private string apoName;
        private int apothekenIK;
        private bool hasDaten;
        /// <summary>
        /// Settlement month in JJJJMM form; the two "without parenteral data" tables and the return
        /// table derive their JJMM and JJJJ columns from it.
        /// </summary>
        private int aktuellesterJJJJMM;
        /// <summary>
        /// Counted as a side effect of addFiveRxStatus; it stays 0 until the overview has been
        /// generated.
        /// </summary>
        private int anzahlRuecklaeufer;

        /// <summary>
        /// Records that isImRzZugeordnet reports as assigned, one row per consecutive
        /// parenteraliaId.
        /// </summary>
        private DataTable dataTableRZ;
        /// <summary>
        /// The unassigned counterpart of dataTableRZ; both are filled in the same pass.
        /// </summary>
        private DataTable dataTableRNZ;
        /// <summary>
        /// The eight tables from here down to dataTableRezepteVorPruefung share one schema.
        /// generateDataTableRezepteMitFiveRxStatus fills them from FiveRx status numbers 2, 3, 4,
        /// 5, 6, 7, 8 and 1, in the order the fields are declared.
        /// </summary>
        private DataTable dataTableRezepteMitFehlern;
        private DataTable dataTableRezepteVerbesserbar;
        private DataTable dataTableRezepteMitHinweisen;
        private DataTable dataTableRezepteStorniert;
        private DataTable dataTableRezepteAbrechenbar;
        private DataTable dataTableRezepteVorAbrechnung;
        private DataTable dataTableRezepteAbgerechnet;
        private DataTable dataTableRezepteVorPruefung;
        /// <summary>
        /// One row for every record, with no grouping, so it has the same number of rows as
        /// dataTableAlle.
        /// </summary>
        private DataTable dataTablePositionen;
        /// <summary>
        /// One row per run of records that share year, transaction number and running batch number.
        /// </summary>
        private DataTable dataTableChargen;

        public string ApoName
        {
            get { return apoName; }
        }

        public int ApothekenIK
        {
            get { return apothekenIK; }
        }

        /// <summary>
        /// False means no payload was decoded and every table getter returns null.
        /// </summary>
        public bool HasDaten
        {
            get { return hasDaten; }
        }

        public RezeptFehlerDaten RezeptFehlerDaten
        {
            get { return rezeptFehlerDaten; }
        }

        public int AktuellesterJJJJMM
        {
            get { return aktuellesterJJJJMM; }
        }

        /// <summary>
        /// Expects each payload as Base64 text of a zipped document whose lines each hold one XML
        /// record. A null payload skips that part. If hasDaten is false nothing is decoded or
        /// built, and only the four scalar values are kept. Any invalid Base64, a failed unzip or
        /// XML that cannot be deserialised throws out of the constructor, because no step catches
        /// it.
        /// </summary>
        public ParenteraliaAktuelledaten(string base64ZippedXMLParenteraliaData, string base64ZippedXMLRezeptFehler, string base64ZippedXMLBegruendungsTexte,
            string base64ZippedXMLParenteraliaStati, string base64ZippedXMLRezepteOhneParenteraliaDaten, string base64ZippedXMLParenteraliaErrorDaten,
            string base64ZippedXMLRuecklaeufer, int aktuellesterJJJJMM, int apothekenIK, string apoName, bool hasDaten)
        {
            this.apothekenIK = apothekenIK;
            this.apoName = apoName;
            this.hasDaten = hasDaten;
            this.aktuellesterJJJJMM = aktuellesterJJJJMM;

            // When hasDaten is false, every table field stays null. Every public table getter
            // checks this flag before trying to build a table.
            if (hasDaten)
            {
                // Status names and reason texts are loaded before the record data, so the stores
                // are already filled when the table builders below look up status text.
                if (base64ZippedXMLParenteraliaStati != null) doParenteraliaStatiToObjects(base64ZippedXMLParenteraliaStati);
                if (base64ZippedXMLBegruendungsTexte != null) doBegruendungsTexteToObjects(base64ZippedXMLBegruendungsTexte);
                if (base64ZippedXMLRezeptFehler != null) doRezeptFehlerToObjects(base64ZippedXMLRezeptFehler);
                if (base64ZippedXMLParenteraliaData != null) doParenteraliaDataToObjects(base64ZippedXMLParenteraliaData);
                if (base64ZippedXMLRezepteOhneParenteraliaDaten != null) doRezepteOhneParenteraliaDatenDataToObjects(base64ZippedXMLRezepteOhneParenteraliaDaten);
                if (base64ZippedXMLParenteraliaErrorDaten != null) doParenteraliaErrorDatenDataToObjects(base64ZippedXMLParenteraliaErrorDaten);
                if (base64ZippedXMLRuecklaeufer != null) doRuecklaeuferDataToObjects(base64ZippedXMLRuecklaeufer);

                // The order matters only near the end. generateDataTableUebersicht reads the row
                // counts of the "without parenteral data", late-delivered and return tables, so
                // those three must be built before it, as they are here.
                generateDataTableRezepteMitFiveRxStatus();
                generateDataTableRezepteZugeordnetUndNichtZugeordnet();
                generateDataTableChargen();
                generateDataTablePositionen();
                generateDataTableRezepteOhneParenteraliaDaten();
                generateDataTableRuecklaeufer();
                // The detail table does not depend on the other tables. It only needs the lists
                // and stores filled above.
                generateDataTableAlle();
                // Also sets anzahlRuecklaeufer through addFiveRxStatus, so
                // getAnzahlRezeptRuecklaeufer returns a real count only after this call.
                generateDataTableUebersicht();
            }
        }

        /// <summary>
        /// Fills parenteraliaErrorDaten from the error payload; the ErrorId logic and the reason
        /// text columns use that store later. The decoding follows the same steps as the other
        /// do...ToObjects methods.
        /// </summary>
        private void doParenteraliaErrorDatenDataToObjects(string base64ZippedXMLParenteraliaErrorDaten)
        {
            if (base64ZippedXMLParenteraliaErrorDaten == null) return;

            // Decoding chain shared by all loaders: Base64 to bytes, then UnZIP from the crypto
            // library, then text using the platform's default encoding. The payload must therefore
            // be encoded with that same encoding for non-ASCII text to survive.
            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLParenteraliaErrorDaten));
            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ParenteraliaError));
            // Splits only on '\n', so every line must hold one complete XML document of the
            // expected type. For example, three records give three lines and three calls to
            // Deserialize.
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlParenteraliaErrorText in resultStringList)
            {
                // A new XmlTextReader is created for each line, with DTD processing prohibited, so
                // a line that contains a DOCTYPE declaration makes deserialisation fail.
                ParenteraliaError parenteraliaError = (ParenteraliaError)xmlSerializer.Deserialize(new XmlTextReader(new StringReader(xmlParenteraliaErrorText)) { DtdProcessing = DtdProcessing.Prohibit });
                parenteraliaErrorDaten.add(parenteraliaError);
            }
        }

        /// <summary>
        /// Adds every decoded status to ParenteraliaStatusdaten. The status text columns and
        /// addFiveRxStatus later read their display text from there by status number.
        /// </summary>
        private void doParenteraliaStatiToObjects(string base64ZippedXMLParenteraliaStati)
        {
            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLParenteraliaStati));
            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ParenteraliaStati));
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlParenteraliaStatusText in resultStringList)
            {
                ParenteraliaStatusdaten.add((ParenteraliaStati)xmlSerializer.Deserialize(new XmlTextReader(new StringReader(xmlParenteraliaStatusText)) { DtdProcessing = DtdProcessing.Prohibit }));
            }
        }

        /// <summary>
        /// Adds every decoded reason to Begruendungsdaten; this method does nothing else with them.
        /// </summary>
        private void doBegruendungsTexteToObjects(string base64ZippedXMLData)
        {
            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLData));
            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(Begruendung));
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlBegruendungsText in resultStringList)
            {
                Begruendungsdaten.add((Begruendung)xmlSerializer.Deserialize(new XmlTextReader(new StringReader(xmlBegruendungsText)) { DtdProcessing = DtdProcessing.Prohibit }));
            }
        }

        /// <summary>
        /// Fills rezeptFehlerDaten. Unlike most loaders, it also returns early when the unzipped
        /// payload is empty, so an empty archive simply means no prescription errors.
        /// </summary>
        private void doRezeptFehlerToObjects(string base64ZippedXMLRezeptFehler)
        {
            if (base64ZippedXMLRezeptFehler == null) return;
            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLRezeptFehler));
            if (data.Length == 0) return;
            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(RezeptFehler));
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlRezeptFehler in resultStringList)
            {
                RezeptFehler rezeptFehler = (RezeptFehler)xmlSerializer.Deserialize(new XmlTextReader(new StringReader(xmlRezeptFehler)) { DtdProcessing = DtdProcessing.Prohibit });
                rezeptFehlerDaten.add(rezeptFehler);
            }
        }

        /// <summary>
        /// Fills the main record list in payload line order. That order decides which records the
        /// grouping loops in the table builders treat as neighbours.
        /// </summary>
        private void doParenteraliaDataToObjects(string base64ZippedXMLData)
        {
            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLData));
            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ParenteraliaAktuellDatensatz));
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlParenteraliaData in resultStringList)
            {
                ParenteraliaAktuellDatensatz parenteraliaData = (ParenteraliaAktuellDatensatz)xmlSerializer.Deserialize(new XmlTextReader(
                    new StringReader(xmlParenteraliaData)) { DtdProcessing = DtdProcessing.Prohibit });
                listOfParenteraliaAktuellDatensaetze.Add(parenteraliaData);
            }
        }

        /// <summary>
        /// Loads prescriptions without parenteral data. The split into late-delivered and missing
        /// entries happens later, in generateDataTableRezepteOhneParenteraliaDaten.
        /// </summary>
        private void doRezepteOhneParenteraliaDatenDataToObjects(string base64ZippedXMLData)
        {
            if (base64ZippedXMLData == null) return;

            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLData));
            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(RezeptOhneParenteraliaDatensatz));
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlRezeptOhneParenteraliaDaten in resultStringList)
            {
                RezeptOhneParenteraliaDatensatz rezeptOhneParenteraliaDaten = (RezeptOhneParenteraliaDatensatz)xmlSerializer.Deserialize(new XmlTextReader(new StringReader(xmlRezeptOhneParenteraliaDaten)) { DtdProcessing = DtdProcessing.Prohibit });
                listOfRezepteOhnePatenteraliaDaten.Add(rezeptOhneParenteraliaDaten);
            }
        }

        /// <summary>
        /// Loads returned prescriptions. Like doRezeptFehlerToObjects, it treats an empty unzipped
        /// payload as "no entries" and returns without parsing.
        /// </summary>
        private void doRuecklaeuferDataToObjects(string base64ZippedXMLData)
        {
            if (base64ZippedXMLData == null) return;

            byte[] data = De.BradeFen.CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLData));
            if (data.Length == 0) return;

            string stringData = Encoding.Default.GetString(data);
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ParenteraliaRuecklaeufer));
            string[] resultStringList = stringData.Split("\n".ToCharArray());
            foreach (string xmlRuecklaeufer in resultStringList)
            {
                ParenteraliaRuecklaeufer ruecklaeufer = (ParenteraliaRuecklaeufer)xmlSerializer.Deserialize(new XmlTextReader(new StringReader(xmlRuecklaeufer)) { DtdProcessing = DtdProcessing.Prohibit });
                listOfParenteraliaRuecklaeufer.Add(ruecklaeufer);
            }
        }

        /// <summary>
        /// Only meaningful after generateDataTableUebersicht has run, because addFiveRxStatus is
        /// the only place that increments the counter.
        /// </summary>
        public int getAnzahlRezeptRuecklaeufer()
        {
            return anzahlRuecklaeufer;
        }

        /// <summary>
        /// Builds the detail table with one row per record and no grouping, merging in error,
        /// reason and status texts from the stores. Its column types differ from the other tables
        /// in places: for example, Faktor is Double here and takes pad.faktor.
        /// </summary>
        private void generateDataTableAlle()
        {
            dataTableAlle = new DataTable("PADaten");
            dataTableAlle.Columns.Add("RowId", Type.GetType("System.Byte"));
            dataTableAlle.Columns.Add("ErrorId", Type.GetType("System.Byte"));
            dataTableAlle.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("ParenteraliaId", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("LfdChargenNr", Type.GetType("System.Byte"));
            dataTableAlle.Columns.Add("Position", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("PZN1", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("PZN", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("Faktor", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableAlle.Columns.Add("Hashcode", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("PreisKennzeichen", Type.GetType("System.Byte"));
            dataTableAlle.Columns.Add("FaktorKennzeichen", Type.GetType("System.Byte"));
            dataTableAlle.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTableAlle.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("BegruendungsText", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("FiveRxStatus", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("FiveRxStatusText", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("ImageStatusText", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Version", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("RZLieferId", Type.GetType("System.Int32"));
            dataTableAlle.Columns.Add("Eingangsdatum", Type.GetType("System.DateTime"));
            dataTableAlle.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableAlle.Columns.Add("HerstellerNr", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("HerstellerSchluessel", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("AnzahlApplicationen", Type.GetType("System.Int16"));
            dataTableAlle.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableAlle.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableAlle.Columns.Add("AbgabedatumParenteralia", Type.GetType("System.DateTime"));
            dataTableAlle.Columns.Add("ArtikelBezPZN1", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("ArtikelBez", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Form", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("ImRzZugeordnet", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("IsRuecklaeufer", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.String"));
            dataTableAlle.Columns.Add("Rezepttyp", Type.GetType("System.String"));

            // Each record adds exactly one row, so duplicate parenteraliaIds appear as several
            // rows (one per position or batch line).
            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                DataRow dataRow = dataTableAlle.NewRow();
                int errorId = 0;
                // ErrorId rule shared by all record tables. It is 1 when the FiveRx status is 2
                // and the error store flags a return, or when the image status is 95. Otherwise it
                // is 2 when reason texts or a prescription error exist, and 0 when neither
                // applies. Example: status 2, not flagged as a return, with one reason text gives
                // ErrorId 2.
                if ((pad.fiverxStatus == 2 && parenteraliaErrorDaten.isRuecklaeufer(pad.parenteraliaId)) || pad.imageStatus == 95)
                {
                    errorId = 1;
                }
                else if (parenteraliaErrorDaten.getListOfBegruendungen(pad.parenteraliaId).Count > 0 || rezeptFehlerDaten.getRezeptFehler(pad.getParenteraliaId()) != null)
                {
                    errorId = 2;
                }

                dataRow["RowId"] = pad.rowId;
                dataRow["ErrorId"] = errorId;
                dataRow["ParenteraliaId"] = pad.parenteraliaId;
                dataRow["JJJJ"] = pad.jjjj;
                // A zero month is stored as DBNull so the grid shows an empty cell instead of 0.
                if (pad.jjmm == 0)
                {
                    dataRow["JJMM"] = DBNull.Value;
                }
                else
                {
                    dataRow["JJMM"] = pad.jjmm;
                }
                dataRow["ApoIK"] = pad.apoIK;
                dataRow["TransactionNr"] = pad.transaktionsNr;
                dataRow["RequestId"] = pad.requestID;
                // PIC 0 is treated as "no value" and stored as DBNull, the same way as JJMM above.
                if (pad.pic == 0)
                {
                    dataRow["PIC"] = DBNull.Value;
                }
                else
                {
                    dataRow["PIC"] = pad.pic;
                }
                dataRow["LfdChargenNr"] = pad.lfdChargenNr;
                dataRow["IdChargen"] = pad.chargenId;
                dataRow["Position"] = pad.position;
                // Money values come from the record's own conversion methods, so this table stores
                // euro amounts, not the raw stored numbers.
                dataRow["GesamtBrutto"] = pad.getGesamtBruttoAsEuro();
                dataRow["Zuzahlung"] = pad.getZuzahlungAsEuro();
                dataRow["PZN1"] = pad.pzn1;
                dataRow["PZN"] = pad.pzn;
                dataRow["Faktor"] = pad.faktor;
                dataRow["Taxe"] = pad.getTaxeAsEuro();
                dataRow["Hashcode"] = pad.hashcode;
                dataRow["PreisKennzeichen"] = pad.preisKennzeichen;
                dataRow["FaktorKennzeichen"] = pad.faktorKennzeichen;
                // In this table the reason texts have a column of their own, while FehlerText
                // below carries only the prescription errors. The other record tables combine both
                // through getFehlerTextGesamt.
                dataRow["BegruendungsText"] = parenteraliaErrorDaten.getBegruendungsTexte(pad.parenteraliaId);
                dataRow["FiveRxStatus"] = pad.fiverxStatus;
                // The status text comes from the loaded status store by number.
                dataRow["FiveRxStatusText"] = ParenteraliaStatusdaten.getParenteraliaStatus(pad.fiverxStatus).getStatusText();
                dataRow["ImageStatus"] = pad.imageStatus;
                // The image status is cast to short because that is the key type the image status
                // store expects.
                dataRow["ImageStatusText"] = imageStatusDaten.getImageStatus((short)pad.imageStatus).getStatusText();
                dataRow["Version"] = pad.version;
                dataRow["RZLieferId"] = pad.rzLieferId;
                dataRow["Eingangsdatum"] = pad.getEingangsdatumAsDateTime();
                // Stored as a single character: the first character of the flag string, or a space
                // when the string is null.
                dataRow["VerwurfVertragsKonform"] = pad.verwurfVertragskonform == null ? ' ' : pad.verwurfVertragskonform[0];
                RezeptFehler re = rezeptFehlerDaten.getRezeptFehler(pad.getParenteraliaId());
                // Line breaks in the combined error text are replaced with spaces so the text fits
                // on one line in a grid cell; no error gives an empty string.
                dataRow["FehlerText"] = re == null ? "" : re.getAlleRezeptFehler().Replace("\n", " ");
                dataRow["Herstelldatum"] = pad.getHerstelldatumAsDateTime();
                dataRow["HerstellerNr"] = pad.herstellNummer;
                dataRow["HerstellerSchluessel"] = pad.getHerstellerSchluesselAsText();
                dataRow["AnzahlApplicationen"] = pad.anzahlApplicationen;
                dataRow["IdStapel"] = pad.idStapel;
                // A DateTime with zero ticks is the default value, DateTime.MinValue, and is
                // treated as "no date", so it becomes DBNull.
                if (pad.abgabedatum.Ticks == 0)
                {
                    dataRow["Abgabedatum"] = DBNull.Value;
                }
                else
                {
                    dataRow["Abgabedatum"] = pad.abgabedatum;
                }
                if (pad.abgabedatumParenteralia.Ticks == 0)
                {
                    dataRow["AbgabedatumParenteralia"] = DBNull.Value;
                }
                else
                {
                    dataRow["AbgabedatumParenteralia"] = pad.abgabedatumParenteralia;
                }
                dataRow["ArtikelBezPZN1"] = pad.pzn1ArtikelBezeichnung;
                dataRow["ArtikelBez"] = pad.artikelName;
                dataRow["Form"] = pad.form;
                dataRow["Menge"] = pad.menge;
                dataRow["Einheit"] = pad.einheit;
                // "JA" or empty, so a grid can show the assignment as text.
                dataRow["ImRzZugeordnet"] = pad.isImRzZugeordnet() ? "JA" : "";
                // Derived from the ErrorId computed above, not looked up again, so this column
                // always matches ErrorId 1.
                dataRow["IsRuecklaeufer"] = errorId == 1 ? "zurück an Apotheke" : "";
                dataRow["IsAktuellerAbrMonat"] = pad.isAktuellerAbrMonat ? "Ja" : "Nein";
                dataRow["Rezepttyp"] = pad.rTypName;
                dataTableAlle.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Builds the two-section overview: a heading row, the assignment counts, a second heading
        /// row, then the FiveRx status counts. It must run after the return, late-delivered and
        /// "without parenteral data" tables exist, because addZuordungsStatus reads their row
        /// counts.
        /// </summary>
        public void generateDataTableUebersicht()
        {
            dataTableUebersicht = new DataTable("Uebersicht");
            dataTableUebersicht.Columns.Add("RowId", Type.GetType("System.Byte"));
            dataTableUebersicht.Columns.Add("Art", Type.GetType("System.String"));
            dataTableUebersicht.Columns.Add("Zustand", Type.GetType("System.String"));
            dataTableUebersicht.Columns.Add("AnzahlRezepte", Type.GetType("System.Int32"));
            dataTableUebersicht.Columns.Add("Bemerkungen", Type.GetType("System.String"));
            dataTableUebersicht.Columns.Add("FiveRxStatusId", Type.GetType("System.Byte"));

            // Heading rows get RowId 99, an empty count and no FiveRxStatusId, which sets them
            // apart from the count rows that follow.
            DataRow dr0 = dataTableUebersicht.NewRow();
            dr0["RowId"] = 99;
            dr0["Art"] = "Zuordnung bei Muster-RZ:";
            dr0["Zustand"] = "";
            dr0["AnzahlRezepte"] = DBNull.Value;
            dr0["Bemerkungen"] = "";
            dataTableUebersicht.Rows.Add(dr0);

            // Adds the assignment section rows directly after the first heading; the order of rows
            // in this table is the order of these calls.
            addZuordungsStatus();

            DataRow dr0a = dataTableUebersicht.NewRow();
            dr0a["RowId"] = 99;
            dr0a["Art"] = "Zusatzdaten/FiveRx Status:";
            dr0a["Zustand"] = "";
            dr0a["AnzahlRezepte"] = DBNull.Value;
            dr0a["Bemerkungen"] = "";
            dataTableUebersicht.Rows.Add(dr0a);

            // The status section goes last and ends with its own Total row.
            addFiveRxStatus();
        }

        /// <summary>
        /// Counts prescriptions, not records. A prescription is a run of consecutive records with
        /// the same parenteraliaId, and each run is counted once. Assigned runs are split into
        /// image status 0 versus any other value, and unassigned runs into PKV versus the rest.
        /// </summary>
        private void addZuordungsStatus()
        {
            int anzahlZugeordnet = 0;
            int anzahlNichtZugeordnet = 0;
            int anzahlZugeordnetOK = 0;
            int anzahlZugeordnetAlertImage = 0;
            int anzahlNichtZugeordnetPKV = 0;
            // Starting at 0 means that a first record whose parenteraliaId is 0 does not start a
            // run and is not counted.
            int parenteraliaId = 0;

            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                // Only a change of id counts as a new prescription. Example: ids 5, 5, 7, 5 in
                // that order give three counted runs (5, 7, 5), because records are not sorted
                // here.
                if (parenteraliaId != pad.parenteraliaId)
                {
                    parenteraliaId = pad.parenteraliaId;
                    // Assignment is judged from the first record of each run only; the other
                    // records of that run are not checked.
                    if (pad.isImRzZugeordnet())
                    {
                        anzahlZugeordnet++;
                        // Image status 0 counts as OK; any other value goes into the "unbestimmt"
                        // count.
                        if (pad.getImageStatus() == 0)
                        {
                            anzahlZugeordnetOK++;
                        }
                        else
                        {
                            anzahlZugeordnetAlertImage++;
                        }
                    }
                    else
                    {
                        // The comparison ignores case, so "PKV" and "pkv" both count as private
                        // prescriptions.
                        if (pad.rTypName.ToLower().Equals("pkv"))
                        {
                            anzahlNichtZugeordnetPKV++;
                        }
                        else
                        {
                            anzahlNichtZugeordnet++;
                        }
                    }
                }
            }
            // The assigned row shows the total in AnzahlRezepte and the OK and unbestimmt split in
            // Bemerkungen, for example "8 OK / 2 unbestimmt" for 10 assigned prescriptions.
            DataRow dr0A = dataTableUebersicht.NewRow();
            dr0A["RowId"] = 0;
            dr0A["Art"] = "";
            dr0A["Zustand"] = "zu Rezepten zugeordnet Datensätze:";
            dr0A["AnzahlRezepte"] = anzahlZugeordnet;
            dr0A["Bemerkungen"] = anzahlZugeordnetOK + " OK / " + anzahlZugeordnetAlertImage + " unbestimmt";
            // FiveRxStatusId values 100 to 104 label the non-FiveRx overview rows and lie outside
            // the status numbers 1 to 8 used in the status section.
            dr0A["FiveRxStatusId"] = 100;
            dataTableUebersicht.Rows.Add(dr0A);

            DataRow dr0B = dataTableUebersicht.NewRow();
            dr0B["RowId"] = 0;
            dr0B["Art"] = "";
            dr0B["Zustand"] = "zu GKV-Rezepten noch NICHT zugeordnete Datensätze:";
            dr0B["AnzahlRezepte"] = anzahlNichtZugeordnet;
            dr0B["Bemerkungen"] = "";
            dr0B["FiveRxStatusId"] = 101;
            dataTableUebersicht.Rows.Add(dr0B);

            DataRow dr0C = dataTableUebersicht.NewRow();
            dr0C["RowId"] = 0;
            dr0C["Art"] = "";
            dr0C["Zustand"] = "nicht zugeordnete, da PKV-Rezept:";
            dr0C["AnzahlRezepte"] = anzahlNichtZugeordnetPKV;
            dr0C["Bemerkungen"] = "gemäß Kennzeichnung der Warenwirtschaft";
            dr0C["FiveRxStatusId"] = 101;
            dataTableUebersicht.Rows.Add(dr0C);

            // Total row, marked with RowId 50 like the total row of the status section.
            DataRow dr1 = dataTableUebersicht.NewRow();
            dr1["RowId"] = 50;
            dr1["Art"] = "";
            dr1["Zustand"] = "Total:";
            // PKV prescriptions are left out of the total. Example: 10 assigned, 3 unassigned and
            // 2 PKV give a total of 13.
            dr1["AnzahlRezepte"] = anzahlZugeordnet + anzahlNichtZugeordnet;
            dr1["Bemerkungen"] = "";
            dr1["FiveRxStatusId"] = 0;
            dataTableUebersicht.Rows.Add(dr1);

            // This row is added only when prescriptions without parenteral data exist; it reads
            // the table built before this method ran.
            if (dataTableRezepteOhneParenteraliaDaten.Rows.Count > 0)
            {
                DataRow dr2 = dataTableUebersicht.NewRow();
                // Inside this branch the table has rows, so the source list is not empty and the
                // row receives RowId 40.
                dr2["RowId"] = listOfRezepteOhnePatenteraliaDaten.Count == 0 ? 0 : 40;
                dr2["Art"] = "";
                // The month label is built from aktuellesterJJJJMM by a helper that formats a
                // JJJJMM string.
                dr2["Zustand"] = "Fehlende Parenteraliadaten im Monat: " + Tools.getMonatShortJahrTextForJJJJMM(aktuellesterJJJJMM.ToString());
                dr2["AnzahlRezepte"] = dataTableRezepteOhneParenteraliaDaten.Rows.Count;
                dr2["Bemerkungen"] = "Die Daten wurden noch nicht von Ihrer WaWi oder per CD zu Muster-RZ übertragen.";
                dr2["FiveRxStatusId"] = 102;
                dataTableUebersicht.Rows.Add(dr2);
            }

            // Added only when at least one late-delivered prescription exists, and it shows that
            // table's row count.
            if (dataTableRezepteNachgeliefert.Rows.Count > 0)
            {
                DataRow dr3 = dataTableUebersicht.NewRow();
                dr3["RowId"] = 0;
                dr3["Art"] = "";
                dr3["Zustand"] = "Nachgereichte Parenteraliadaten " + Tools.getMonatShortJahrTextForJJJJMM(aktuellesterJJJJMM.ToString());
                dr3["AnzahlRezepte"] = dataTableRezepteNachgeliefert.Rows.Count;
                dr3["Bemerkungen"] = "Die Daten wurden nachträglich an Muster-RZ übertragen.";
                dr3["FiveRxStatusId"] = 103;
                dataTableUebersicht.Rows.Add(dr3);
            }

            // Added only when returned prescriptions exist; the count is the number of rows in the
            // return table.
            if (dataTableRuecklaeufer.Rows.Count > 0)
            {
                DataRow dr4 = dataTableUebersicht.NewRow();
                dr4["RowId"] = 0;
                dr4["Art"] = "";
                dr4["Zustand"] = "Parenteralia Rückläufer " + Tools.getMonatShortJahrTextForJJJJMM(aktuellesterJJJJMM.ToString());
                dr4["AnzahlRezepte"] = dataTableRuecklaeufer.Rows.Count;
                dr4["Bemerkungen"] = "Rücksendung an die Apotheke.";
                dr4["FiveRxStatusId"] = 104;
                dataTableUebersicht.Rows.Add(dr4);
            }
        }

        /// <summary>
        /// Counts prescriptions per FiveRx status, one per consecutive parenteraliaId run, then
        /// writes one row per known status in the fixed order 2, 3, 4, 5, 6, 7, 8, 1, followed by a
        /// total. Statuses missing from the data get no row, and statuses outside 1 to 8 are
        /// counted but never shown or added to the total.
        /// </summary>
        private void addFiveRxStatus()
        {
            // The key is a ParenteraliaStati object, so a ContainsKey match depends on how that
            // type defines equality and hash code. The keys built below with fixed texts only find
            // counts if that equality treats them as equal to the keys built here from the status
            // store.
            Dictionary<ParenteraliaStati, Anzahl> dictionaryParenteraliaStatusAnzahl = new Dictionary<ParenteraliaStati, Anzahl>();
            int parenteraliaId = 0;
            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                if (parenteraliaId != pad.parenteraliaId)
                {
                    parenteraliaId = pad.parenteraliaId;
                    // The key combines the status number with the display text looked up from the
                    // status store.
                    ParenteraliaStati parenteraliaStati = new ParenteraliaStati(pad.fiverxStatus, ParenteraliaStatusdaten.getParenteraliaStatus(pad.fiverxStatus).statusText);
                    // Counts returned prescriptions once per run, using the same condition as the
                    // first half of ErrorId 1 but without the image status 95 case.
                    if (pad.fiverxStatus == 2 && parenteraliaErrorDaten.isRuecklaeufer(pad.parenteraliaId)) anzahlRuecklaeufer++;

                    // Counts each status: the first run of a status creates an entry with count 1,
                    // and later runs add 1 to it.
                    if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati))
                    {
                        Anzahl anzahl = null;
                        dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati, out anzahl);
                        anzahl.addAnzahl(1);
                    }
                    else
                    {
                        dictionaryParenteraliaStatusAnzahl.Add(parenteraliaStati, new Anzahl(1));
                    }
                }
            }

            // Sum of the counts of the rows actually written below; it becomes the value of the
            // final Total row.
            int anzahlGesamt = 0;

            DataRow dr1 = dataTableUebersicht.NewRow();
            // Status 2 comes first in the section. Each block below repeats the same steps for one
            // status number: look up the count, add it to the total and write a row.
            ParenteraliaStati parenteraliaStati1 = new ParenteraliaStati(2, "Fehler");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati1))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati1, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                // RowId 20 marks the error row when at least one prescription goes back to the
                // pharmacy; otherwise it uses the normal 1.
                dr1["RowId"] = anzahlRuecklaeufer > 0 ? 20 : 1;
                dr1["Art"] = "";
                dr1["Zustand"] = parenteraliaStati1.getStatusText();
                dr1["AnzahlRezepte"] = anzahl.getAnzahl();
                // Example: 4 prescriptions with status 2, one of them a return, give count 4 and
                // the remark "davon werden 1 Rezepte als 'nicht abrechnungsfähig' zurück
                // gesendet.".
                dr1["Bemerkungen"] = anzahlRuecklaeufer > 0 ? "davon werden " + anzahlRuecklaeufer + " Rezepte als 'nicht abrechnungsfähig' zurück gesendet." : "";
                dr1["FiveRxStatusId"] = parenteraliaStati1.getNr();
                dataTableUebersicht.Rows.Add(dr1);
            }

            DataRow dr2 = dataTableUebersicht.NewRow();
            ParenteraliaStati parenteraliaStati2 = new ParenteraliaStati(3, "verbesserbar");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati2))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati2, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr2["RowId"] = 1;
                dr2["Art"] = "";
                dr2["Zustand"] = parenteraliaStati2.getStatusText();
                dr2["AnzahlRezepte"] = anzahl.getAnzahl();
                dr2["Bemerkungen"] = "";
                dr2["FiveRxStatusId"] = parenteraliaStati2.getNr();
                dataTableUebersicht.Rows.Add(dr2);
            }

            DataRow dr3 = dataTableUebersicht.NewRow();
            ParenteraliaStati parenteraliaStati3 = new ParenteraliaStati(4, "Hinweise");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati3))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati3, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr3["RowId"] = 1;
                dr3["Art"] = "";
                dr3["Zustand"] = parenteraliaStati3.getStatusText();
                dr3["AnzahlRezepte"] = anzahl.getAnzahl();
                dr3["Bemerkungen"] = "";
                dr3["FiveRxStatusId"] = parenteraliaStati3.getNr();
                dataTableUebersicht.Rows.Add(dr3);
            }

            DataRow dr4 = dataTableUebersicht.NewRow();
            ParenteraliaStati parenteraliaStati4 = new ParenteraliaStati(5, "storniert");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati4))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati4, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr4["RowId"] = 1;
                dr4["Art"] = "";
                dr4["Zustand"] = parenteraliaStati4.getStatusText();
                dr4["AnzahlRezepte"] = anzahl.getAnzahl();
                dr4["Bemerkungen"] = "";
                dr4["FiveRxStatusId"] = parenteraliaStati4.getNr();
                dataTableUebersicht.Rows.Add(dr4);
            }

            DataRow dr5 = dataTableUebersicht.NewRow();
            ParenteraliaStati parenteraliaStati5 = new ParenteraliaStati(6, "abrechenbar");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati5))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati5, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr5["RowId"] = 1;
                dr5["Art"] = "";
                dr5["Zustand"] = parenteraliaStati5.getStatusText();
                dr5["AnzahlRezepte"] = anzahl.getAnzahl();
                dr5["Bemerkungen"] = "";
                dr5["FiveRxStatusId"] = parenteraliaStati5.getNr();
                dataTableUebersicht.Rows.Add(dr5);
            }

            DataRow dr6 = dataTableUebersicht.NewRow();
            ParenteraliaStati parenteraliaStati6 = new ParenteraliaStati(7, "vor Abrechnung");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati6))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati6, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr6["RowId"] = 1;
                dr6["Art"] = "";
                dr6["Zustand"] = parenteraliaStati6.getStatusText();
                dr6["AnzahlRezepte"] = anzahl.getAnzahl();
                dr6["Bemerkungen"] = "";
                dr6["FiveRxStatusId"] = parenteraliaStati6.getNr();
                dataTableUebersicht.Rows.Add(dr6);
            }

            DataRow dr7 = dataTableUebersicht.NewRow();
            ParenteraliaStati parenteraliaStati7 = new ParenteraliaStati(8, "abgerechnet");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati7))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati7, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr7["RowId"] = 1;
                dr7["Art"] = "";
                dr7["Zustand"] = parenteraliaStati7.getStatusText();
                dr7["AnzahlRezepte"] = anzahl.getAnzahl();
                dr7["Bemerkungen"] = "";
                dr7["FiveRxStatusId"] = parenteraliaStati7.getNr();
                dataTableUebersicht.Rows.Add(dr7);
            }

            DataRow dr8 = dataTableUebersicht.NewRow();
            // Status 1 is placed last in the section, even though its number is the lowest.
            ParenteraliaStati parenteraliaStati8 = new ParenteraliaStati(1, "vor Prüfung");
            if (dictionaryParenteraliaStatusAnzahl.ContainsKey(parenteraliaStati8))
            {
                Anzahl anzahl = null;
                dictionaryParenteraliaStatusAnzahl.TryGetValue(parenteraliaStati8, out anzahl);
                anzahlGesamt += anzahl.getAnzahl();
                dr8["RowId"] = 1;
                dr8["Art"] = "";
                dr8["Zustand"] = parenteraliaStati8.getStatusText();
                dr8["AnzahlRezepte"] = anzahl.getAnzahl();
                dr8["Bemerkungen"] = "";
                dr8["FiveRxStatusId"] = parenteraliaStati8.getNr();
                dataTableUebersicht.Rows.Add(dr8);
            }

            // Example: statuses 2 with 4, 6 with 10 and 8 with 3 prescriptions give a total of 17.
            DataRow dr9 = dataTableUebersicht.NewRow();
            dr9["RowId"] = 50;
            dr9["Art"] = "";
            dr9["Zustand"] = "Total:";
            dr9["AnzahlRezepte"] = anzahlGesamt;
            dr9["Bemerkungen"] = "";
            dr9["FiveRxStatusId"] = 0;
            dataTableUebersicht.Rows.Add(dr9);
        }

        /// <summary>
        /// Every table getter follows the same pattern: null when there is no data; otherwise the
        /// table, rebuilt if its field is still null. With data, the constructor has already built
        /// every table.
        /// </summary>
        public DataTable getDataTableRuecklaeufer()
        {
            if (!hasDaten) return null;
            // Building on demand replaces the field with a new table object; it does not add to
            // the old one.
            if (dataTableRuecklaeufer == null) generateDataTableRuecklaeufer();
            return dataTableRuecklaeufer;
        }

        public DataTable getDataTableAlle()
        {
            if (!hasDaten) return null;
            if (dataTableAlle == null) generateDataTableAlle();
            return dataTableAlle;
        }

        public DataTable getDataTableUebersicht()
        {
            if (!hasDaten) return null;
            if (dataTableUebersicht == null) generateDataTableUebersicht();
            return dataTableUebersicht;
        }

        public DataTable getDataTableRezeptOhneParenteraliaDaten()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteOhneParenteraliaDaten == null) generateDataTableRezepteOhneParenteraliaDaten();
            return dataTableRezepteOhneParenteraliaDaten;
        }

        public DataTable getDataTableRezeptNachgeliefert()
        {
            if (!hasDaten) return null;
            // Both "without parenteral data" tables come from one builder, so asking for the
            // late-delivered table rebuilds both.
            if (dataTableRezepteNachgeliefert == null) generateDataTableRezepteOhneParenteraliaDaten();
            return dataTableRezepteNachgeliefert;
        }

        /// <summary>
        /// The eight status getters that follow all fall back to the same builder, which recreates
        /// all eight status tables at once.
        /// </summary>
        public DataTable getDataTableRezepteMitFehlern()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteMitFehlern == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteMitFehlern;
        }

        public DataTable getDataTableRezepteVerbesserbar()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteVerbesserbar == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteVerbesserbar;
        }

        public DataTable getDataTableRezepteMitHinweisen()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteMitHinweisen == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteMitHinweisen;
        }

        public DataTable getDataTableRezepteStorniert()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteStorniert == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteStorniert;
        }

        public DataTable getDataTableRezepteAbrechenbar()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteAbrechenbar == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteAbrechenbar;
        }

        public DataTable getDataTableRezepteVorAbrechnung()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteVorAbrechnung == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteVorAbrechnung;
        }

        public DataTable getDataTableRezepteAbgerechnet()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteAbgerechnet == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteAbgerechnet;
        }

        public DataTable getDataTableRezepteVorPruefung()
        {
            if (!hasDaten) return null;
            if (dataTableRezepteVorPruefung == null) generateDataTableRezepteMitFiveRxStatus();
            return dataTableRezepteVorPruefung;
        }

        /// <summary>
        /// dataTableRZ and dataTableRNZ come from one builder, so rebuilding either one replaces
        /// both.
        /// </summary>
        public DataTable getDataTableRZ()
        {
            if (!hasDaten) return null;
            if (dataTableRZ == null) generateDataTableRezepteZugeordnetUndNichtZugeordnet();
            return dataTableRZ;
        }

        public DataTable getDataTableRNZ()
        {
            if (!hasDaten) return null;
            if (dataTableRNZ == null) generateDataTableRezepteZugeordnetUndNichtZugeordnet();
            return dataTableRNZ;
        }

        /// <summary>
        /// Positions and batches each have their own builder and do not depend on the other tables.
        /// </summary>
        public DataTable getDataTablePositionen()
        {
            if (!hasDaten) return null;
            if (dataTablePositionen == null) generateDataTablePositionen();
            return dataTablePositionen;
        }

        public DataTable getDataTableChargen()
        {
            if (!hasDaten) return null;
            if (dataTableChargen == null) generateDataTableChargen();
            return dataTableChargen;
        }

        /// <summary>
        /// Writes the ToString form of every entry in the status store, one per line, to a fixed
        /// file path, replacing that file's contents.
        /// </summary>
        public void writeData()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<int, ParenteraliaStati> kvp in ParenteraliaStatusdaten.getDicOfParenteraliaStatus())
            {
                sb.AppendLine(kvp.Value.ToString());
            }
            File.WriteAllText(@"C:\DicOfParenteraliaStatus.xml", sb.ToString());
        }

        /// <summary>
        /// One row per returned prescription. Month and pharmacy come from the constructor's
        /// values, not from the record, so all rows share the same JJMM, JJJJ and ApoIK.
        /// </summary>
        private void generateDataTableRuecklaeufer()
        {
            dataTableRuecklaeufer = new DataTable("Ruecklaeufer");
            dataTableRuecklaeufer.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableRuecklaeufer.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableRuecklaeufer.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableRuecklaeufer.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableRuecklaeufer.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableRuecklaeufer.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableRuecklaeufer.Columns.Add("PZN1", Type.GetType("System.Int64"));
            dataTableRuecklaeufer.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableRuecklaeufer.Columns.Add("Faktor", Type.GetType("System.Int32"));
            dataTableRuecklaeufer.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableRuecklaeufer.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableRuecklaeufer.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
            dataTableRuecklaeufer.Columns.Add("ArtikelBez", Type.GetType("System.String"));
            dataTableRuecklaeufer.Columns.Add("Form", Type.GetType("System.String"));
            dataTableRuecklaeufer.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableRuecklaeufer.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableRuecklaeufer.Columns.Add("TransactionNr", Type.GetType("System.Int64"));
            dataTableRuecklaeufer.Columns.Add("Kommentar", Type.GetType("System.String"));
            dataTableRuecklaeufer.Columns.Add("Wiedereingereicht", Type.GetType("System.String"));
            dataTableRuecklaeufer.Columns.Add("Sofortversand", Type.GetType("System.String"));

            foreach (ParenteraliaRuecklaeufer pr in listOfParenteraliaRuecklaeufer)
            {
                DataRow dataRow = dataTableRuecklaeufer.NewRow();

                // Turns JJJJMM into JJMM by subtracting 200000. Example: 202403 - 200000 = 2403,
                // which works for years 2000 to 2099.
                dataRow["JJMM"] = aktuellesterJJJJMM - 200000;
                // Integer division drops the month. Example: 202403 / 100 = 2024, so the JJJJ
                // column holds the four-digit year.
                dataRow["JJJJ"] = aktuellesterJJJJMM / 100;
                dataRow["ApoIK"] = apothekenIK;
                dataRow["PIC"] = pr.pic;
                dataRow["GesamtBrutto"] = pr.getGesamtBruttoAsEuro();
                dataRow["Zuzahlung"] = pr.getZuzahlungAsEuro();
                dataRow["PZN1"] = pr.pzn1;
                dataRow["Taxe"] = pr.getTaxeAsEuro();
                dataRow["Faktor"] = pr.faktor1;
                dataRow["IdStapel"] = pr.id_stapel;
                dataRow["Abgabedatum"] = pr.abgabedatum;
                dataRow["ImageStatus"] = pr.imageStatus;
                dataRow["ArtikelBez"] = pr.artikelName;
                dataRow["Form"] = pr.form;
                dataRow["Menge"] = pr.menge;
                dataRow["Einheit"] = pr.einheit;

                // A muster16Id of 0 is stored as DBNull in TransactionNr; any other value is
                // stored as it is.
                if (pr.muster16Id == 0)
                {
                    dataRow["TransactionNr"] = DBNull.Value;
                }
                else
                {
                    dataRow["TransactionNr"] = pr.muster16Id;
                }
                // A missing comment is replaced with a fixed note so the grid never shows an empty
                // comment.
                dataRow["Kommentar"] = pr.kommentar == null ? "Zur Zeit liegt noch kein Kommentar vor." : pr.kommentar;
                dataRow["Wiedereingereicht"] = pr.wiedereingereicht;
                dataRow["Sofortversand"] = pr.sofortversand;

                dataTableRuecklaeufer.Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Builds the two tables with the same schema in one pass and sends each prescription
        /// without parenteral data to exactly one of them, based on isNachgeliefert. Month, year
        /// and pharmacy come from the constructor's values.
        /// </summary>
        private void generateDataTableRezepteOhneParenteraliaDaten()
        {
            dataTableRezepteOhneParenteraliaDaten = new DataTable("RezepteOhneParenteraliaDaten");
            // Created here and nowhere else, so the late-delivered getter has to call this builder
            // too.
            dataTableRezepteNachgeliefert = new DataTable("RezepteNachgeliefert");

            dataTableRezepteOhneParenteraliaDaten.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("PZN1", Type.GetType("System.Int64"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Faktor", Type.GetType("System.Int32"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("ArtikelBez", Type.GetType("System.String"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Form", Type.GetType("System.String"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));
            dataTableRezepteOhneParenteraliaDaten.Columns.Add("TransactionNr", Type.GetType("System.Int64"));

            dataTableRezepteNachgeliefert.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableRezepteNachgeliefert.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableRezepteNachgeliefert.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableRezepteNachgeliefert.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableRezepteNachgeliefert.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableRezepteNachgeliefert.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableRezepteNachgeliefert.Columns.Add("PZN1", Type.GetType("System.Int64"));
            dataTableRezepteNachgeliefert.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableRezepteNachgeliefert.Columns.Add("Faktor", Type.GetType("System.Int32"));
            dataTableRezepteNachgeliefert.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableRezepteNachgeliefert.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableRezepteNachgeliefert.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
            dataTableRezepteNachgeliefert.Columns.Add("ArtikelBez", Type.GetType("System.String"));
            dataTableRezepteNachgeliefert.Columns.Add("Form", Type.GetType("System.String"));
            dataTableRezepteNachgeliefert.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableRezepteNachgeliefert.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableRezepteNachgeliefert.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));
            dataTableRezepteNachgeliefert.Columns.Add("TransactionNr", Type.GetType("System.Int64"));

            // The target table is chosen before the row is created, because a row belongs to the
            // table that created it and can only be added to that same table.
            foreach (RezeptOhneParenteraliaDatensatz ropd in listOfRezepteOhnePatenteraliaDaten)
            {
                DataRow dataRow = null;
                if (ropd.isNachgeliefert)
                {
                    dataRow = dataTableRezepteNachgeliefert.NewRow();
                }
                else
                {
                    dataRow = dataTableRezepteOhneParenteraliaDaten.NewRow();
                }

                // Same month derivation as in the return table: 202403 becomes JJMM 2403 and JJJJ
                // 2024.
                dataRow["JJMM"] = aktuellesterJJJJMM - 200000;
                dataRow["JJJJ"] = aktuellesterJJJJMM / 100;
                dataRow["ApoIK"] = apothekenIK;
                dataRow["PIC"] = ropd.pic;
                dataRow["GesamtBrutto"] = ropd.getGesamtBruttoAsEuro();
                dataRow["Zuzahlung"] = ropd.getZuzahlungAsEuro();
                dataRow["PZN1"] = ropd.pzn1;
                dataRow["Taxe"] = ropd.getTaxeAsEuro();
                dataRow["Faktor"] = ropd.faktor1;
                dataRow["IdStapel"] = ropd.id_stapel;
                dataRow["Abgabedatum"] = ropd.abgabedatum;
                dataRow["ImageStatus"] = ropd.imageStatus;
                dataRow["ArtikelBez"] = ropd.artikelName;
                dataRow["Form"] = ropd.form;
                dataRow["Menge"] = ropd.menge;
                dataRow["Einheit"] = ropd.einheit;
                // Every row gets the fixed value 2 here, unlike the record tables, which store 1
                // or 0 from the record's flag.
                dataRow["IsAktuellerAbrMonat"] = 2;

                if (ropd.muster16Id == 0)
                {
                    dataRow["TransactionNr"] = DBNull.Value;
                }
                else
                {
                    dataRow["TransactionNr"] = ropd.muster16Id;
                }

                // Must test the same flag as the NewRow choice above; adding the row to the other
                // table would throw, because the row belongs to the table that created it.
                if (ropd.isNachgeliefert)
                {
                    dataTableRezepteNachgeliefert.Rows.Add(dataRow);
                }
                else
                {
                    dataTableRezepteOhneParenteraliaDaten.Rows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// Combines prescription errors and reason texts into one multi-line text. Example: error
        /// "A" and reason "B" give "Zusatzdatenfehler:\r\nA\r\nBegründungen:\r\nB". With neither,
        /// the result is an empty string.
        /// </summary>
        private string getFehlerTextGesamt(ParenteraliaAktuellDatensatz pad)
        {
            RezeptFehler re = rezeptFehlerDaten.getRezeptFehler(pad.parenteraliaId);

            StringBuilder sb = new StringBuilder();

            // The heading is written only when an error entry exists, so a record without errors
            // gets no empty "Zusatzdatenfehler" block.
            if (re != null)
            {
                sb.Append("Zusatzdatenfehler:\r\n" + re.alleRezeptFehler + "\r\n");
            }

            // The reason heading is only added when the text is not empty.
            string sBegruendungsText = parenteraliaErrorDaten.getBegruendungsTexte(pad.parenteraliaId);
            if (sBegruendungsText.Length > 0)
            {
                sb.Append("Begründungen:\r\n" + sBegruendungsText);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splits prescriptions into assigned and unassigned tables with the same schema, one row
        /// per consecutive parenteraliaId run, using the first record of each run.
        /// </summary>
        private void generateDataTableRezepteZugeordnetUndNichtZugeordnet()
        {
            dataTableRZ = new DataTable("RezepteZugeordnet");
            dataTableRNZ = new DataTable("RezepteNichtZugeordnet");

            dataTableRZ.Columns.Add("ErrorId", Type.GetType("System.Byte"));
            dataTableRZ.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableRZ.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableRZ.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableRZ.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableRZ.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableRZ.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableRZ.Columns.Add("PZN1", Type.GetType("System.Int64"));
            dataTableRZ.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableRZ.Columns.Add("Faktor", Type.GetType("System.Int32"));

            dataTableRZ.Columns.Add("Hashcode", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableRZ.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableRZ.Columns.Add("AbgabedatumParenteralia", Type.GetType("System.DateTime"));
            dataTableRZ.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
            dataTableRZ.Columns.Add("ArtikelBez", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("Form", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("Eingangsdatum", Type.GetType("System.DateTime"));
            dataTableRZ.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableRZ.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableRZ.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("VertragsKonform", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("FiveRxStatusText", Type.GetType("System.String"));
            dataTableRZ.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));
            dataTableRZ.Columns.Add("Rezepttyp", Type.GetType("System.String"));

            dataTableRNZ.Columns.Add("ErrorId", Type.GetType("System.Byte"));
            dataTableRNZ.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableRNZ.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableRNZ.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableRNZ.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableRNZ.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            dataTableRNZ.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
            dataTableRNZ.Columns.Add("PZN1", Type.GetType("System.Int64"));
            dataTableRNZ.Columns.Add("Taxe", Type.GetType("System.Double"));
            dataTableRNZ.Columns.Add("Faktor", Type.GetType("System.Int32"));

            dataTableRNZ.Columns.Add("Hashcode", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableRNZ.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableRNZ.Columns.Add("AbgabedatumParenteralia", Type.GetType("System.DateTime"));
            dataTableRNZ.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
            dataTableRNZ.Columns.Add("ArtikelBez", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("Form", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("Menge", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("Eingangsdatum", Type.GetType("System.DateTime"));
            dataTableRNZ.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableRNZ.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableRNZ.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("VertragsKonform", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("FiveRxStatusText", Type.GetType("System.String"));
            dataTableRNZ.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));
            dataTableRNZ.Columns.Add("Rezepttyp", Type.GetType("System.String"));

            // Same run tracking as in addZuordungsStatus, so the row counts here match the
            // assigned and unassigned counts in the overview.
            int parenteraliaId = 0;

            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                // Only the first record of a run produces a row; the position and batch lines that
                // follow it with the same id are skipped.
                if (parenteraliaId != pad.parenteraliaId)
                {
                    parenteraliaId = pad.parenteraliaId;
                    DataRow dataRow = null;
                    // The target table is chosen before NewRow, because the row can later only be
                    // added to the table that created it.
                    if (pad.isImRzZugeordnet())
                    {
                        dataRow = dataTableRZ.NewRow();
                    }
                    else
                    {
                        dataRow = dataTableRNZ.NewRow();
                    }

                    byte errorId = 0;
                    // Same ErrorId rule as in the detail table, applied to the first record of
                    // each prescription run.
                    if ((pad.fiverxStatus == 2 && parenteraliaErrorDaten.isRuecklaeufer(pad.parenteraliaId)) || pad.imageStatus == 95)
                    {
                        errorId = 1;
                    }
                    else if (parenteraliaErrorDaten.getListOfBegruendungen(pad.parenteraliaId).Count > 0 || rezeptFehlerDaten.getRezeptFehler(pad.getParenteraliaId()) != null)
                    {
                        errorId = 2;
                    }
                    dataRow["ErrorId"] = errorId;
                    if (pad.jjmm == 0)
                    {
                        dataRow["JJMM"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["JJMM"] = pad.jjmm;
                    }
                    dataRow["JJJJ"] = pad.jjjj;
                    // Uses the pharmacy IK passed to the constructor, not the record's own apoIK
                    // as the detail table does.
                    dataRow["ApoIK"] = apothekenIK;
                    if (pad.pic == 0)
                    {
                        dataRow["PIC"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["PIC"] = pad.pic;
                    }
                    dataRow["GesamtBrutto"] = pad.getGesamtBruttoAsEuro();
                    dataRow["Zuzahlung"] = pad.getZuzahlungAsEuro();
                    dataRow["PZN1"] = pad.pzn1;
                    dataRow["Taxe"] = pad.getTaxeAsEuro();
                    // These tables store faktor1 as Int32, whereas the detail and positions tables
                    // store faktor as Double.
                    dataRow["Faktor"] = pad.faktor1;

                    dataRow["Hashcode"] = pad.hashcode;
                    dataRow["IdStapel"] = pad.idStapel;
                    if (pad.abgabedatum.Ticks == 0)
                    {
                        dataRow["Abgabedatum"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["Abgabedatum"] = pad.abgabedatum;
                    }
                    if (pad.abgabedatumParenteralia.Ticks == 0)
                    {
                        dataRow["AbgabedatumParenteralia"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["AbgabedatumParenteralia"] = pad.abgabedatumParenteralia;
                    }
                    dataRow["ImageStatus"] = pad.imageStatus;
                    // Here ArtikelBez holds the name for PZN1, whereas the detail table puts
                    // artikelName under that column.
                    dataRow["ArtikelBez"] = pad.pzn1ArtikelBezeichnung;
                    dataRow["Form"] = pad.form;
                    dataRow["Menge"] = pad.menge;
                    dataRow["Einheit"] = pad.einheit;
                    dataRow["Eingangsdatum"] = pad.getEingangsdatumAsDateTime();
                    dataRow["Herstelldatum"] = pad.getHerstelldatumAsDateTime();
                    dataRow["TransactionNr"] = pad.transaktionsNr;
                    // The flag string is stored in full here, not reduced to its first character
                    // as in the detail table.
                    dataRow["VertragsKonform"] = pad.verwurfVertragskonform;
                    // The combined error and reason text keeps its line breaks here, unlike the
                    // detail table's FehlerText.
                    dataRow["FehlerText"] = getFehlerTextGesamt(pad);
                    dataRow["FiveRxStatusText"] = ParenteraliaStatusdaten.getParenteraliaStatus(pad.fiverxStatus).getStatusText();
                    // The boolean flag is stored as 1 or 0 in a byte column.
                    dataRow["IsAktuellerAbrMonat"] = pad.isAktuellerAbrMonat ? 1 : 0;
                    dataRow["Rezepttyp"] = pad.rTypName;

                    // Must repeat the isImRzZugeordnet decision made at NewRow so the row is added
                    // to the table that created it.
                    if (pad.isImRzZugeordnet())
                    {
                        dataTableRZ.Rows.Add(dataRow);
                    }
                    else
                    {
                        dataTableRNZ.Rows.Add(dataRow);
                    }

                }
            }
        }

        /// <summary>
        /// Sorts prescriptions into eight tables with the same schema by FiveRx status 1 to 8, one
        /// row per consecutive parenteraliaId run. Runs with any other status get no row in any of
        /// these tables.
        /// </summary>
        private void generateDataTableRezepteMitFiveRxStatus()
        {
            dataTableRezepteMitFehlern = new DataTable("RezepteMitFehlern");
            dataTableRezepteVerbesserbar = new DataTable("RezepteVerbesserbar");
            dataTableRezepteMitHinweisen = new DataTable("RezepteMitHinweisen");
            dataTableRezepteStorniert = new DataTable("RezepteStorniert");
            dataTableRezepteAbrechenbar = new DataTable("RezepteAbrechenbar");
            dataTableRezepteVorAbrechnung = new DataTable("RezepteVorAbrechnung");
            dataTableRezepteAbgerechnet = new DataTable("RezepteAbgerechnet");
            dataTableRezepteVorPruefung = new DataTable("RezepteVorPruefung");

            // The list exists only so the schema loop below can add the same columns to all eight
            // tables.
            List<DataTable> liste = new List<DataTable>();
            liste.Add(dataTableRezepteMitFehlern);
            liste.Add(dataTableRezepteVerbesserbar);
            liste.Add(dataTableRezepteMitHinweisen);
            liste.Add(dataTableRezepteStorniert);
            liste.Add(dataTableRezepteAbrechenbar);
            liste.Add(dataTableRezepteVorAbrechnung);
            liste.Add(dataTableRezepteAbgerechnet);
            liste.Add(dataTableRezepteVorPruefung);

            // All eight tables must keep the same columns, because the row-filling code below
            // writes the same columns whatever table the row came from.
            foreach (DataTable dataTable in liste)
            {
                dataTable.Columns.Add("ErrorId", Type.GetType("System.Byte"));
                dataTable.Columns.Add("JJMM", Type.GetType("System.Int16"));
                dataTable.Columns.Add("JJJJ", Type.GetType("System.Int16"));
                dataTable.Columns.Add("ApoIK", Type.GetType("System.Int32"));
                dataTable.Columns.Add("PIC", Type.GetType("System.Int32"));
                dataTable.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
                dataTable.Columns.Add("Zuzahlung", Type.GetType("System.Double"));
                dataTable.Columns.Add("PZN1", Type.GetType("System.Int64"));
                dataTable.Columns.Add("Taxe", Type.GetType("System.Double"));
                dataTable.Columns.Add("Faktor", Type.GetType("System.Int32"));
                dataTable.Columns.Add("Hashcode", Type.GetType("System.String"));
                dataTable.Columns.Add("IdStapel", Type.GetType("System.Int64"));
                dataTable.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
                dataTable.Columns.Add("AbgabedatumParenteralia", Type.GetType("System.DateTime"));
                dataTable.Columns.Add("ImageStatus", Type.GetType("System.Int16"));
                dataTable.Columns.Add("ArtikelBez", Type.GetType("System.String"));
                dataTable.Columns.Add("Form", Type.GetType("System.String"));
                dataTable.Columns.Add("Menge", Type.GetType("System.String"));
                dataTable.Columns.Add("Einheit", Type.GetType("System.String"));
                dataTable.Columns.Add("Eingangsdatum", Type.GetType("System.DateTime"));
                dataTable.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
                dataTable.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
                dataTable.Columns.Add("FehlerText", Type.GetType("System.String"));
                dataTable.Columns.Add("VertragsKonform", Type.GetType("System.String"));
                dataTable.Columns.Add("RezeptbelegVorhanden", Type.GetType("System.String"));
                dataTable.Columns.Add("IsRuecklaeufer", Type.GetType("System.String"));
                dataTable.Columns.Add("FiveRxStatusText", Type.GetType("System.String"));
                dataTable.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));
            }

            // Same run tracking as in the other grouping builders, so each prescription lands in
            // at most one status table.
            int parenteraliaId = 0;
            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                // Only a change of parenteraliaId starts a new row; a starting id of 0 means that
                // a first record with id 0 produces no row.
                if (parenteraliaId != pad.parenteraliaId)
                {
                    parenteraliaId = pad.parenteraliaId;
                    byte errorId = 0;
                    if ((pad.fiverxStatus == 2 && parenteraliaErrorDaten.isRuecklaeufer(pad.parenteraliaId)) || pad.imageStatus == 95)
                    {
                        errorId = 1;
                    }
                    else if (parenteraliaErrorDaten.getListOfBegruendungen(pad.parenteraliaId).Count > 0 || rezeptFehlerDaten.getRezeptFehler(pad.getParenteraliaId()) != null)
                    {
                        errorId = 2;
                    }
                    DataRow dataRow = null;
                    // Chooses the table that creates the row. Inside a switch, continue moves on
                    // to the next record of the foreach loop, so an unknown status skips the
                    // record and writes nothing.
                    switch (pad.fiverxStatus)
                    {
                        case 1:
                            dataRow = dataTableRezepteVorPruefung.NewRow();
                            break;
                        case 2:
                            dataRow = dataTableRezepteMitFehlern.NewRow();
                            break;
                        case 3:
                            dataRow = dataTableRezepteVerbesserbar.NewRow();
                            break;
                        case 4:
                            dataRow = dataTableRezepteMitHinweisen.NewRow();
                            break;
                        case 5:
                            dataRow = dataTableRezepteStorniert.NewRow();
                            break;
                        case 6:
                            dataRow = dataTableRezepteAbrechenbar.NewRow();
                            break;
                        case 7:
                            dataRow = dataTableRezepteVorAbrechnung.NewRow();
                            break;
                        case 8:
                            dataRow = dataTableRezepteAbgerechnet.NewRow();
                            break;
                        default:
                            continue;
                    }

                    // Row filling is the same for all eight tables, because they share one schema.
                    dataRow["ErrorId"] = errorId;
                    if (pad.jjmm == 0)
                    {
                        dataRow["JJMM"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["JJMM"] = pad.jjmm;
                    }
                    dataRow["JJJJ"] = pad.jjjj;
                    // Like the assignment tables, this uses the constructor's pharmacy IK rather
                    // than the record's apoIK.
                    dataRow["ApoIK"] = apothekenIK;
                    if (pad.pic == 0)
                    {
                        dataRow["PIC"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["PIC"] = pad.pic;
                    }
                    dataRow["GesamtBrutto"] = pad.getGesamtBruttoAsEuro();
                    dataRow["Zuzahlung"] = pad.getZuzahlungAsEuro();
                    dataRow["PZN1"] = pad.pzn1;
                    dataRow["Taxe"] = pad.getTaxeAsEuro();
                    dataRow["Faktor"] = pad.faktor1;

                    dataRow["Hashcode"] = pad.hashcode;
                    dataRow["IdStapel"] = pad.idStapel;
                    if (pad.abgabedatum.Ticks == 0)
                    {
                        dataRow["Abgabedatum"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["Abgabedatum"] = pad.abgabedatum;
                    }
                    if (pad.abgabedatumParenteralia.Ticks == 0)
                    {
                        dataRow["AbgabedatumParenteralia"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["AbgabedatumParenteralia"] = pad.abgabedatumParenteralia;
                    }
                    dataRow["ImageStatus"] = pad.imageStatus;
                    dataRow["ArtikelBez"] = pad.pzn1ArtikelBezeichnung;
                    dataRow["Form"] = pad.form;
                    dataRow["Menge"] = pad.menge;
                    dataRow["Einheit"] = pad.einheit;
                    dataRow["Eingangsdatum"] = pad.getEingangsdatumAsDateTime();
                    dataRow["Herstelldatum"] = pad.getHerstelldatumAsDateTime();
                    dataRow["TransactionNr"] = pad.transaktionsNr;
                    dataRow["VertragsKonform"] = pad.verwurfVertragskonform;
                    // FehlerText carries both errors and reasons with line breaks, via
                    // getFehlerTextGesamt.
                    dataRow["FehlerText"] = getFehlerTextGesamt(pad);
                    // The assignment flag appears here as "JA" or empty under the name
                    // RezeptbelegVorhanden.
                    dataRow["RezeptbelegVorhanden"] = pad.isImRzZugeordnet() ? "JA" : "";
                    dataRow["IsRuecklaeufer"] = errorId == 1 ? "zurück an Apotheke" : "";
                    dataRow["FiveRxStatusText"] = ParenteraliaStatusdaten.getParenteraliaStatus(pad.fiverxStatus).getStatusText();
                    dataRow["IsAktuellerAbrMonat"] = pad.isAktuellerAbrMonat ? 1 : 0;

                    // Must pick the same table as the first switch, because a DataRow can only be
                    // added to the table that created it. The default branch cannot be reached
                    // here, since an unknown status already skipped the record above.
                    switch (pad.fiverxStatus)
                    {
                        case 1:
                            dataTableRezepteVorPruefung.Rows.Add(dataRow);
                            break;
                        case 2:
                            dataTableRezepteMitFehlern.Rows.Add(dataRow);
                            break;
                        case 3:
                            dataTableRezepteVerbesserbar.Rows.Add(dataRow);
                            break;
                        case 4:
                            dataTableRezepteMitHinweisen.Rows.Add(dataRow);
                            break;
                        case 5:
                            dataTableRezepteStorniert.Rows.Add(dataRow);
                            break;
                        case 6:
                            dataTableRezepteAbrechenbar.Rows.Add(dataRow);
                            break;
                        case 7:
                            dataTableRezepteVorAbrechnung.Rows.Add(dataRow);
                            break;
                        case 8:
                            dataTableRezepteAbgerechnet.Rows.Add(dataRow);
                            break;
                        default:
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one row per run of consecutive records that share year, transaction number and
        /// running batch number. The ErrorId and error text come from the first record of each run.
        /// </summary>
        private void generateDataTableChargen()
        {
            dataTableChargen = new DataTable("PVChargen");
            dataTableChargen.Columns.Add("RowId", Type.GetType("System.Byte"));
            dataTableChargen.Columns.Add("ErrorId", Type.GetType("System.Byte"));
            dataTableChargen.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTableChargen.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTableChargen.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("LfdChargenNr", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTableChargen.Columns.Add("VerwurfVertragsKonform", Type.GetType("System.Char"));
            dataTableChargen.Columns.Add("FehlerText", Type.GetType("System.String"));
            dataTableChargen.Columns.Add("Herstelldatum", Type.GetType("System.DateTime"));
            dataTableChargen.Columns.Add("HerstellerNr", Type.GetType("System.Int64"));
            dataTableChargen.Columns.Add("HerstellerSchluessel", Type.GetType("System.String"));
            dataTableChargen.Columns.Add("AnzahlApplicationen", Type.GetType("System.Int16"));
            dataTableChargen.Columns.Add("IdStapel", Type.GetType("System.Int64"));
            dataTableChargen.Columns.Add("Abgabedatum", Type.GetType("System.DateTime"));
            dataTableChargen.Columns.Add("AbgabedatumParenteralia", Type.GetType("System.DateTime"));
            dataTableChargen.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));

            // Holds the key of the last batch written; an empty string cannot match any built key,
            // so the first record always produces a row.
            string secondaryKey = "";

            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                // The key joins the year, the transaction number, a hyphen and the running batch
                // number. Example: 2024, 123 and 2 give "2024123-2". Only neighbouring records
                // with the same key are merged.
                if (!secondaryKey.Equals(Convert.ToString(pad.jjjj) + pad.transaktionsNr + "-" + pad.lfdChargenNr))
                {
                    byte errorId = 0;
                    if ((pad.fiverxStatus == 2 && parenteraliaErrorDaten.isRuecklaeufer(pad.parenteraliaId)) || pad.imageStatus == 95)
                    {
                        errorId = 1;
                    }
                    else if (parenteraliaErrorDaten.getListOfBegruendungen(pad.parenteraliaId).Count > 0 || rezeptFehlerDaten.getRezeptFehler(pad.getParenteraliaId()) != null)
                    {
                        errorId = 2;
                    }
                    DataRow dataRow = dataTableChargen.NewRow();
                    dataRow["RowId"] = pad.rowId;
                    dataRow["ErrorId"] = errorId;
                    // Here JJMM is set to DBNull when PIC is 0, not when JJMM itself is 0 as in
                    // the other tables.
                    if (pad.pic == 0)
                    {
                        dataRow["JJMM"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["JJMM"] = pad.jjmm;
                    }
                    dataRow["JJJJ"] = pad.jjjj;
                    dataRow["ApoIK"] = pad.apoIK;
                    dataRow["TransactionNr"] = pad.transaktionsNr;
                    dataRow["RequestId"] = pad.requestID;
                    if (pad.pic == 0)
                    {
                        dataRow["PIC"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["PIC"] = pad.pic;
                    }
                    dataRow["LfdChargenNr"] = pad.lfdChargenNr;
                    dataRow["IdChargen"] = pad.chargenId;
                    // The flag is stored through the record's own char conversion, not by taking
                    // the first character of the string.
                    dataRow["VerwurfVertragsKonform"] = pad.getVerwurfVertragskonformAsChar();
                    dataRow["FehlerText"] = getFehlerTextGesamt(pad);
                    dataRow["Herstelldatum"] = pad.getHerstelldatumAsDateTime();
                    dataRow["HerstellerNr"] = pad.herstellNummer;
                    dataRow["HerstellerSchluessel"] = pad.getHerstellerSchluesselAsText();
                    dataRow["AnzahlApplicationen"] = pad.anzahlApplicationen;
                    dataRow["IdStapel"] = pad.idStapel;
                    // The hand-over date is dropped when either PIC is 0 or the date is the
                    // default value.
                    if (pad.pic == 0 || pad.abgabedatum.Ticks == 0)
                    {
                        dataRow["Abgabedatum"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["Abgabedatum"] = pad.abgabedatum;
                    }
                    if (pad.abgabedatumParenteralia.Ticks == 0)
                    {
                        dataRow["AbgabedatumParenteralia"] = DBNull.Value;
                    }
                    else
                    {
                        dataRow["AbgabedatumParenteralia"] = pad.abgabedatumParenteralia;
                    }
                    dataRow["IsAktuellerAbrMonat"] = pad.isAktuellerAbrMonat ? 1 : 0;
                    dataTableChargen.Rows.Add(dataRow);
                    // The key is updated only after a row is written, so the next record is
                    // compared with the last batch that produced a row.
                    secondaryKey = Convert.ToString(pad.jjjj) + pad.transaktionsNr + "-" + pad.lfdChargenNr;
                }
            }
        }

        /// <summary>
        /// Builds one row for every record, with batch, position, manufacturer and error data; no
        /// grouping happens, so the row count equals the number of records.
        /// </summary>
        private void generateDataTablePositionen()
        {
            dataTablePositionen = new DataTable("PVPositionen");
            dataTablePositionen.Columns.Add("RowId", Type.GetType("System.Byte"));
            dataTablePositionen.Columns.Add("ErrorId", Type.GetType("System.Byte"));
            dataTablePositionen.Columns.Add("JJJJ", Type.GetType("System.Int16"));
            dataTablePositionen.Columns.Add("JJMM", Type.GetType("System.Int16"));
            dataTablePositionen.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("TransactionNr", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("RequestId", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("PIC", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("LfdChargenNr", Type.GetType("System.Byte"));
            dataTablePositionen.Columns.Add("IdChargen", Type.GetType("System.Int32"));
            dataTablePositionen.Columns.Add("Position", Type.GetType("System.Int16"));
            dataTablePositionen.Columns.Add("PZN", Type.GetType("System.Int64"));
            dataTablePositionen.Columns.Add("Faktor", Type.GetType("System.Double"));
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
            dataTablePositionen.Columns.Add("AbgabedatumParenteralia", Type.GetType("System.DateTime"));
            dataTablePositionen.Columns.Add("ArtkelName", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Form", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Menge", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("Einheit", Type.GetType("System.String"));
            dataTablePositionen.Columns.Add("IsAktuellerAbrMonat", Type.GetType("System.Byte"));

            // No run tracking here: each position line adds its own row, even when several lines
            // share one parenteraliaId.
            foreach (ParenteraliaAktuellDatensatz pad in listOfParenteraliaAktuellDatensaetze)
            {
                DataRow dataRow = dataTablePositionen.NewRow();
                byte errorId = 0;
                if ((pad.fiverxStatus == 2 && parenteraliaErrorDaten.isRuecklaeufer(pad.parenteraliaId)) || pad.imageStatus == 95)
                {
                    errorId = 1;
                }
                else if (parenteraliaErrorDaten.getListOfBegruendungen(pad.parenteraliaId).Count > 0 || rezeptFehlerDaten.getRezeptFehler(pad.getParenteraliaId()) != null)
                {
                    errorId = 2;
                }
                dataRow["RowId"] = pad.rowId;
                dataRow["ErrorId"] = errorId;
                dataRow["JJJJ"] = pad.jjjj;
                // JJMM and PIC are copied as they are here, so a value of 0 stays 0 instead of
                // becoming DBNull as in the other tables.
                dataRow["JJMM"] = pad.jjmm;
                dataRow["ApoIK"] = pad.apoIK;
                dataRow["TransactionNr"] = pad.transaktionsNr;
                dataRow["RequestId"] = pad.requestID;
                dataRow["PIC"] = pad.pic;
                dataRow["LfdChargenNr"] = pad.lfdChargenNr;
                dataRow["IdChargen"] = pad.chargenId;
                dataRow["Position"] = pad.position;
                dataRow["PZN"] = pad.pzn;
                dataRow["Faktor"] = pad.faktor;
                dataRow["Taxe"] = pad.getTaxeAsEuro();
                dataRow["Hashcode"] = pad.hashcode;
                dataRow["FaktorKennzeichen"] = pad.faktorKennzeichen;
                dataRow["PreisKennzeichen"] = pad.preisKennzeichen;
                // Uses the record's char conversion for the flag, as the batch table does, and the
                // combined error text from getFehlerTextGesamt.
                dataRow["VerwurfVertragsKonform"] = pad.getVerwurfVertragskonformAsChar();
                dataRow["FehlerText"] = getFehlerTextGesamt(pad);
                dataRow["Herstelldatum"] = pad.getHerstelldatumAsDateTime();
                dataRow["HerstellerNr"] = pad.herstellNummer;
                dataRow["HerstellerSchluessel"] = pad.getHerstellerSchluesselAsText();
                dataRow["AnzahlApplicationen"] = pad.anzahlApplicationen;
                dataRow["IdStapel"] = pad.idStapel;
                if (pad.abgabedatum.Ticks == 0)
                {
                    dataRow["Abgabedatum"] = DBNull.Value;
                }
                else
                {
                    dataRow["Abgabedatum"] = pad.abgabedatum;
                }
                if (pad.abgabedatumParenteralia.Ticks == 0)
                {
                    dataRow["AbgabedatumParenteralia"] = DBNull.Value;
                }
                else
                {
                    dataRow["AbgabedatumParenteralia"] = pad.abgabedatumParenteralia;
                }
                // The column name is spelled "ArtkelName", so code that reads this table must use
                // that exact name.
                dataRow["ArtkelName"] = pad.artikelName;
                dataRow["Form"] = pad.form;
                dataRow["Menge"] = pad.menge;
                dataRow["Einheit"] = pad.einheit;
                dataRow["IsAktuellerAbrMonat"] = pad.isAktuellerAbrMonat ? 1 : 0;
                dataTablePositionen.Rows.Add(dataRow);
            }
        }
    }
}
