/*
 * Holds the data of one online session in memory. The constructor decodes up to six Base64 strings
 * of zipped, newline-separated XML records into typed lists. The public methods then filter those
 * lists by ApoIK and month and shape them into DataTables or sublists. Four DetailsData lists
 * (Rücklaeufer, Folgemonat, 5te Woche, Wiedereinreicher) share one record type, UebersichtsData
 * keeps per-month counters, and ManagementData feeds ManagementDaten. After an assignment is
 * booked, aktualisiereReferenz changes the linked records in place and then adjusts the counters
 * through aktualisiereUebersichtData, so tables built afterwards show the change without
 * reloading. Month values in the lists are JJMM, and methods that return JJJJMM add 200000.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer
{
    /// <summary>
    /// Diese Klasse hält alle Daten für den RL und Folge Online Client.
    /// </summary>
    public class RuecklaeuferDaten
    {
        /// <summary>
        /// Status text that getDataTableVergleichsListe writes for an assigned record; OFFEN below
        /// is the value for an unassigned one.
        /// </summary>
        public const String ZUGEORDNET = "zugeordnet";
        public const String OFFEN      = "offen";
        /// <summary>
        /// Marker put into the HartZugeordnet and AutoZugeordnet columns of the Gründe and
        /// Folgemonat tables; a record that does not qualify gets an empty string there instead.
        /// </summary>
        public const String JA         = "JA";

        
        /// <summary>
        /// Built by the constructor from listOfManagementData only when hasDaten is true; otherwise
        /// it stays null.
        /// </summary>
        private ManagementDaten              managementDaten;

        /// <summary>
        /// The same list instance the constructor received; in the superuser case one fake
        /// ManagementData is created per entry.
        /// </summary>
        private List<PrivatePublicOnlineKey> listOfPrivatePublicOnlineKey;

        /// <summary>
        /// Copied from the constructor argument. When it is false none of the lists are filled, and
        /// every query method works on empty lists, so it returns empty tables, empty lists, zero
        /// counts or false.
        /// </summary>
        private bool                         hasDaten;
        private int                          aktuellesterJJJJMM;
        /// <summary>
        /// In the constructor it decides between creating fake ManagementData entries and decoding
        /// the management string.
        /// </summary>
        private bool                         isSuperUser;

        public ManagementDaten ManagementDaten
        {
            get
            {
                // Null when the object was built with hasDaten false, so callers must check
                // HasDaten before using it.
                return managementDaten;
            }
        }

        /// <summary>
        /// Gibt es für diese PublicKey überhaupt daten.
        /// Haben die Onliner die D-Contor Daten freigeschalten?
        /// </summary>
        public bool HasDaten
        {
            get
            {
                // Reflects only the flag handed to the constructor, not whether any decoded list
                // actually has entries.
                return hasDaten;
            }
        }


        /* Verschiedene Listen */
        private List<DetailsData>        listOfRuecklaeufer        = new List<DetailsData>();        // Rücklaeufer
        /// <summary>
        /// This list and its three neighbours share the DetailsData type. Each is filled once in
        /// the constructor. Afterwards only the fields of its items change (referenz, original,
        /// flags, vermerk); entries are never added or removed.
        /// </summary>
        private List<DetailsData>        listOfFolgemonat          = new List<DetailsData>();        // Folgemonat
        private List<DetailsData>        listOf5teWoche            = new List<DetailsData>();        // 5te Woche
        private List<DetailsData>        listOfWiedereinreicher    = new List<DetailsData>();        // Wiedereinreicher

        /// <summary>
        /// Monthly counters per ApoIK. aktualisiereUebersichtData changes only the first entry that
        /// matches ApoIK and JJMM, so entries are expected to be unique per pair.
        /// </summary>
        private List<UebersichtsData>    listOfUebersichtsData     = new List<UebersichtsData>();    // für die Übersicht
        /// <summary>
        /// Filled either from decoded XML or, for a superuser, with one fake purchased entry per
        /// key, and then handed to ManagementDaten.
        /// </summary>
        private List<ManagementData>     listOfManagementData      = new List<ManagementData>();     // Daten für das VErlängern einer Lizenz


       /// <summary>
       /// Es wird der der gesamt Datensatz (hasDaten) von C# gesetzt.
       /// Falls vorhanden müssen die Daten für den Client noch geladen werden.
       /// Wenn superUser, dann Fake Management Daten erzeugen.
       /// </summary>
       /// <param name="base64ZippedXMLUebersichsData">ZIP und Base64 codierter XML String mit Ubersichts Daten</param>
       /// <param name="base64ZippedXMLRuecklaeufer">ZIP und Base64 codierter XML String mit Rücklaeufer Daten</param>
       /// <param name="base64ZippedXMLFolgemonat">ZIP und Base64 codierter XML String mit Folgemonat Daten</param>
       /// <param name="base64ZippedXML5teWoche">ZIP und Base64 codierter XML String mit 5teWoche Daten</param>
       /// <param name="base64ZippedXMLWiedereinreicher">ZIP und Base64 codierter XML String mit Wiedereinreicher Daten</param>
       /// <param name="base64ZippedXMLManagementData">ZIP und Base64 codierter XML String mit ManagementData Daten</param>
       /// <param name="aktuellesterJJJJMM">Tatsächlich absolut aktuellsten JJMM in den Daten für den Public-Key</param>
       /// <param name="hasDaten">Gibt es sinnvolle Daten </param>
       /// <param name="listOfPrivatePublicOnlineKey">Eine Liste von PrivatePublicOnlineKeys. Es wird der erste verwendet.</param>
       /// <param name="isSuperUser">Enthält der OnlineKey die Zeichenkette "Super_", dann ist ein SuperUser mit der Möglichkeit der Modifikation der Daten eingeloggt.</param>
        public RuecklaeuferDaten(string base64ZippedXMLUebersichsData, 
                                 string base64ZippedXMLRuecklaeufer, 
                                 string base64ZippedXMLFolgemonat, 
                                 string base64ZippedXML5teWoche, 
                                 string base64ZippedXMLWiedereinreicher, 
                                 string base64ZippedXMLManagementData, 
                                 int    aktuellesterJJJJMM, 
                                 bool   hasDaten,
                                 List<PrivatePublicOnlineKey> listOfPrivatePublicOnlineKey,
                                 bool   isSuperUser)
        {
            // The flags and the key list are stored before any decoding, so they are set even when
            // hasDaten is false and nothing else is loaded.
            this.hasDaten = hasDaten;
            this.aktuellesterJJJJMM = aktuellesterJJJJMM;
            this.listOfPrivatePublicOnlineKey = listOfPrivatePublicOnlineKey;
            this.isSuperUser = isSuperUser;

            // Without data every list stays empty and managementDaten stays null. The XML strings
            // are not read at all in that case, so they may be null.
            if (hasDaten)
            {
                // Each category is decoded on its own. A null argument or an empty unzipped result
                // leaves that list empty. Malformed Base64 or XML throws out of the constructor,
                // so no object is created.
                doUebersichtsDataToObjects(base64ZippedXMLUebersichsData);
                doRuecklaeuferDataToObjects(base64ZippedXMLRuecklaeufer);
                doFolgemonatDataToObjects(base64ZippedXMLFolgemonat);
                do5teWocheDataToObjects(base64ZippedXML5teWoche);
                doWiedereinreicherDataToObjects(base64ZippedXMLWiedereinreicher);

                
                // In the superuser branch the management string is ignored completely. The key
                // list must be non-null here because it is enumerated.
                if (isSuperUser)
                {
                    // SuperUser hat immer zugriff auf alle Daten, er soll aber auch z.B. den Download der Lizenz für einen anderen Kunden starten können.
                    foreach(PrivatePublicOnlineKey ppok in listOfPrivatePublicOnlineKey)
                    { 
                        // Only isPurchased and apoIK are set on the fake entry; every other field
                        // keeps the default of a new ManagementData. Example: three keys give
                        // three entries, one per key's ApoIK, even when two keys share an ApoIK.
                        ManagementData mdFake = new ManagementData();
                        mdFake.isPurchased = true;
                        mdFake.apoIK       = ppok.ApoIK;
                        listOfManagementData.Add(mdFake);
                    }
                }
                else
                { 
                    // Managementdaten        
                    doManagementDataToObjects(base64ZippedXMLManagementData);
                }

                // Created after both branches, so ManagementDaten always gets the finished list.
                managementDaten = new ManagementDaten(listOfManagementData);
            }
        }


        /// <summary>
        /// Eine Liste von PrivatePublicOnlineKeys. Es kann eine mehrere mit den Daten des Sonline-Kunden eingegeben werden.
        /// </summary>
        public List<PrivatePublicOnlineKey> getListOfPrivatePublicOnlineKey()
        {
            // Returns the stored reference itself, not a copy, so a caller's changes to the list
            // are also seen by this object.
            return listOfPrivatePublicOnlineKey;
        }


        /// <summary>
        /// Wandelt Ubersichts Daten Zip Base64 XML into a List of Objects
        /// </summary>
        private void doUebersichtsDataToObjects(string base64ZippedXMLUebersichsData)
        {
            // Pipeline shared by all six do...ToObjects methods: Base64 decode, UnZIP, decode to
            // text, split at '\n', then deserialize every segment on its own as one
            // UebersichtsData document and append it in input order. A null string returns without
            // changing anything.
            if (base64ZippedXMLUebersichsData == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLUebersichsData));

            // An empty unzipped payload means there are no records; returning here keeps an empty
            // string away from the serializer.
            if (unZiped.Length == 0)
            { 
                return;
            }

            // Encoding.Default is the platform default encoding, so the bytes must have been
            // written in that same encoding for non-ASCII text to come through unchanged.
            string             xmlString     = (Encoding.Default).GetString(unZiped);

            // One serializer instance is reused for every line, because all lines have the same
            // root type.
            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(UebersichtsData));

            // Split keeps empty segments, so text ending in '\n' would produce a final empty
            // segment that also goes to Deserialize. The payload is therefore expected to hold
            // exactly one XML document per line, with no trailing line break.
            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                UebersichtsData lineOne;
                // Each segment gets its own XmlTextReader over a StringReader, so every line is
                // parsed as a complete document. One bad line throws and aborts the whole load,
                // and the lines before it stay in the list.
                lineOne = (UebersichtsData)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                listOfUebersichtsData.Add(lineOne);
            }
        }

        /// <summary>
        /// Wandelt Management Daten Zip Base64 XML into a List of Objects
        /// </summary>
        private void doManagementDataToObjects(string base64ZippedXMLManagementData)
        {
            // Same decode pipeline as doUebersichtsDataToObjects, producing ManagementData. The
            // constructor calls it only from its non-superuser branch.
            if (base64ZippedXMLManagementData == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLManagementData));

            if (unZiped.Length == 0)
            { 
                return;
            }

            string             xmlString     = (Encoding.Default).GetString(unZiped);

            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(ManagementData));

            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                ManagementData lineOne;
                lineOne = (ManagementData)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                // When isSuperUser is set, isPurchased is forced to true, whatever the XML
                // contained.
                if (isSuperUser)
                { 
                    lineOne.isPurchased = true;
                }
                
                listOfManagementData.Add(lineOne);
            }
        }



        /// <summary>
        /// Wandelt Rücklaeufer Daten Zip Base64 XML into a List of Objects
        /// </summary>
        private void doRuecklaeuferDataToObjects(string base64ZippedXMLRuecklaeufer)
        {
            // Same pipeline as the other loaders; it fills listOfRuecklaeufer with DetailsData in
            // input order.
            if (base64ZippedXMLRuecklaeufer == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLRuecklaeufer));

            if (unZiped.Length == 0)
            { 
                return;
            }

            string             xmlString     = (Encoding.Default).GetString(unZiped);

            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(DetailsData));

            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                DetailsData lineOne;
                lineOne = (DetailsData)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                listOfRuecklaeufer.Add(lineOne);
            }
        }


        /// <summary>
        /// Wandelt Folgemonat Daten Zip Base64 XML into a List of Objects
        /// </summary>
        private void doFolgemonatDataToObjects(string base64ZippedXMLFolgemonat)
        {
            // Same pipeline; it fills listOfFolgemonat with the same DetailsData type that
            // Rücklaeufer use.
            if (base64ZippedXMLFolgemonat == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLFolgemonat));
            
            if (unZiped.Length == 0)
            { 
                return;
            }

            string             xmlString     = (Encoding.Default).GetString(unZiped);

            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(DetailsData));

            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                DetailsData lineOne;
                lineOne = (DetailsData)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                listOfFolgemonat.Add(lineOne);
            }
        }


        /// <summary>
        /// Wandelt 5teWoche Daten Zip Base64 XML into a List of Objects
        /// </summary>
        private void do5teWocheDataToObjects(string base64ZippedXML5teWoche)
        {
            // Same pipeline, filling listOf5teWoche with DetailsData.
            if (base64ZippedXML5teWoche == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXML5teWoche));

            if (unZiped.Length == 0)
            { 
                return;
            }

            string             xmlString     = (Encoding.Default).GetString(unZiped);

            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(DetailsData));

            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                DetailsData lineOne;
                lineOne = (DetailsData)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                listOf5teWoche.Add(lineOne);
            }
        }


        /// <summary>
        /// Wandelt Wiedereinreicher10 Daten Zip Base64 XML into a List of Objects
        /// </summary>
        private void doWiedereinreicherDataToObjects(string base64ZippedXMLWiedereinreicher)
        {
            // Same pipeline, filling listOfWiedereinreicher with DetailsData.
            if (base64ZippedXMLWiedereinreicher == null)
            {
                return;
            }

            /* Entpacken und umwandeln in DataObjects */
            byte[]             unZiped       = CryptoLib.Tools.UnZIP(Convert.FromBase64String(base64ZippedXMLWiedereinreicher));

            if (unZiped.Length == 0)
            { 
                return;
            }

            string             xmlString     = (Encoding.Default).GetString(unZiped);

            XmlSerializer      allXMLDetails = new XmlSerializer(typeof(DetailsData));

            string[]           lines         = xmlString.Split("\n".ToCharArray());

            foreach (String line in lines)
            {
                DetailsData lineOne;
                lineOne = (DetailsData)allXMLDetails.Deserialize(new XmlTextReader(new StringReader(line)));

                listOfWiedereinreicher.Add(lineOne);
            }
        }


        /// <summary>
        /// Liefert, ob es in der Liste von Übersichtsdaten Treffer für den APO-IK gibt.
        /// </summary>
        public bool hasApoIKDaten(Int32 apoIK)
        {
            // Counts every match instead of stopping at the first, then reports whether the count
            // is above zero. An empty list gives false.
            Int32 count = 0;
            foreach(UebersichtsData uebersichtsData in listOfUebersichtsData)
            {
                if (uebersichtsData.apoIK == apoIK)
                {
                    count++;
                }
            }

            return (count > 0);
        }



        /// <summary>
        /// Liefert die Uebersichtsdaten für einen APO-IK als Datatable.
        /// </summary>
        public System.Data.DataTable getDataTableUebersicht(Int32 apoIK)
        {
            // The table name carries the ApoIK (apoIK 123 gives UebersichtsData123), so tables for
            // different ApoIKs can sit in one DataSet without a name clash.
            System.Data.DataTable dataTable = new System.Data.DataTable("UebersichtsData" + apoIK);
            // JJMM is stored as Int16, so jjmm values must fit in a short. The Monat column is
            // derived from the same value.
            dataTable.Columns.Add("JJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Monat", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AnzahlRL", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("WiedereingereichtRL", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("OffenRL", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("AnzahlFolge", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("AbgerechnetFolge", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("OffenFolge", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Wiedereinreicher", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Woche5", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("GesamtBrutto", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("GesamtBruttoRL", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("GesamtBruttoFolge", System.Type.GetType("System.Double"));

            /* Zeilen aufbauen */
            foreach (UebersichtsData uebersichtsData in listOfUebersichtsData)
            {
                // Rows are filtered by ApoIK and then by activity. A month with zero Rücklaeufer
                // and zero Folgemonat gets no row, even if other counters such as Woche5 are
                // non-zero.
                if (uebersichtsData.apoIK == apoIK)
                { 
                    if (uebersichtsData.ruecklaeufer != 0 || uebersichtsData.folgemonat != 0)
                    {
                        System.Data.DataRow dataRow = dataTable.NewRow();
                        dataRow["JJMM"]             = uebersichtsData.jjmm;
                        // Adding 200000 turns the stored JJMM into JJJJMM before the month text is
                        // built; for example, 2103 becomes 202103.
                        dataRow["Monat"]            = Tools.getMonatShortJahrTextForJJJJMM((uebersichtsData.jjmm + 200000).ToString() ?? "");
                        dataRow["AnzahlRL"]         = uebersichtsData.ruecklaeufer;
                        dataRow["WiedereingereichtRL"] = uebersichtsData.wiederEingereichteRuecklaeufer;
                        dataRow["OffenRL"]          = uebersichtsData.offeneRuecklaeufer;
                        dataRow["AnzahlFolge"]      = uebersichtsData.folgemonat;
                        dataRow["AbgerechnetFolge"] = uebersichtsData.abgerechneteFolgemonat;
                        dataRow["OffenFolge"]       = uebersichtsData.offeneFolgemonat;
                        dataRow["Wiedereinreicher"] = uebersichtsData.sumWiedereinreicher;
                        dataRow["Woche5"]           = uebersichtsData.sumWoche5;
                        // The total always adds both sums, while the two columns below show 0 for
                        // a category whose count is zero. Example: ruecklaeufer 0, folgemonat 2,
                        // RL sum 10.0 and Folge sum 40.0 give GesamtBrutto 50.0, GesamtBruttoRL 0
                        // and GesamtBruttoFolge 40.0.
                        dataRow["GesamtBrutto"]     = uebersichtsData.getGesamtBruttoRLAsDouble() + uebersichtsData.getGesamtBruttoFolgeAsDouble();
                        dataRow["GesamtBruttoRL"]   = (uebersichtsData.ruecklaeufer == 0) ? 0 : uebersichtsData.getGesamtBruttoRLAsDouble();
                        dataRow["GesamtBruttoFolge"] = (uebersichtsData.folgemonat == 0) ? 0 : uebersichtsData.getGesamtBruttoFolgeAsDouble();
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }

            return dataTable;
        }



        /// <summary>
        ///  Liefert die Gründe für Rücklaufer entsprechend des APO-IKs als Datatable.
        /// </summary>
        public System.Data.DataTable getDataTableGruende(Int32 apoIK, bool isInklZugeordnete)
        {
            // Builds one row per Rücklaeufer of the ApoIK. With isInklZugeordnete false, only
            // records for which hasReferenz() is false are shown.
            System.Data.DataTable dataTable = new System.Data.DataTable("GruendeData" + apoIK);
            dataTable.Columns.Add("JJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Monat", System.Type.GetType("System.String"));
            dataTable.Columns.Add("PIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("TA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("StapelId", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Grund", System.Type.GetType("System.String"));
            dataTable.Columns.Add("Vermerk", System.Type.GetType("System.String"));

            // Two string columns rather than booleans; each holds JA or an empty string.
            dataTable.Columns.Add("HartZugeordnet", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AutoZugeordnet", System.Type.GetType("System.String"));

            dataTable.Columns.Add("ReferenzJJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("ReferenzPIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ReferenzTA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ReferenzStapelId", System.Type.GetType("System.Int64"));

            // IsSaved starts false for every row, and this method never sets it to true.
            dataTable.Columns.Add("IsSaved", System.Type.GetType("System.Boolean"));

            dataTable.Columns.Add("Base64ImageData", System.Type.GetType("System.String"));  // Base64 codierte ZIP Image-Daten
            dataTable.Columns.Add("GesamtBrutto", System.Type.GetType("System.Double"));  // GesamtBrutto
            dataTable.Columns.Add("Sofortversand", System.Type.GetType("System.String"));  // Sofortversand Benachrichtigung


            /* Zeilen aufbauen */
            foreach(DetailsData detailsData in listOfRuecklaeufer)
            {
                if (detailsData.apoIK == apoIK)
                { 
                    // With the checkbox off, any record for which hasReferenz() is true is left
                    // out, whether the assignment is hard or automatic.
                    if (isInklZugeordnete || 
                        (!detailsData.hasReferenz()))             // if Checkbox
                    { 
                        System.Data.DataRow dataRow = dataTable.NewRow();
                        dataRow["JJMM"]             = detailsData.jjmm;
                        dataRow["Monat"]            = Tools.getMonatShortJahrTextForJJJJMM((detailsData.jjmm + 200000).ToString() ?? "");
                        dataRow["PIC"]              = detailsData.pic;
                        dataRow["TA1"]              = detailsData.ta1;
                        dataRow["StapelId"]         = detailsData.stapelId;
                        dataRow["ApoIK"]            = detailsData.apoIK;
                        dataRow["Grund"]            = detailsData.kommentar;
                        dataRow["Vermerk"]          = detailsData.vermerkDerApotheke;

                        // In the output, hard and automatic assignment exclude each other:
                        // AutoZugeordnet is JA only when a reference exists and isHarteReferenz is
                        // false. A hard flag without a reference still shows JA in HartZugeordnet
                        // and nothing in AutoZugeordnet.
                        dataRow["HartZugeordnet"]   = (detailsData.isHarteReferenz) ? JA : "";
                        dataRow["AutoZugeordnet"]   = (detailsData.hasReferenz() && !(detailsData.isHarteReferenz)) ? JA : "";

                        dataRow["ReferenzJJMM"]     = detailsData.referenzJJMM;
                        dataRow["ReferenzPIC"]      = detailsData.referenzPIC;
                        dataRow["ReferenzTA1"]      = detailsData.referenzTA1;
                        dataRow["ReferenzStapelId"] = detailsData.referenzStapelId;

                        dataRow["IsSaved"]          = false;

                        dataRow["Base64ImageData"]  = detailsData.imageDataBase64;
                        dataRow["GesamtBrutto"]     = detailsData.getGesamtBruttoAsEuro();

                        // A null or empty value is stored as DBNull rather than as an empty
                        // string, so the cell is a database null instead of text.
                        if (String.IsNullOrEmpty(detailsData.sofortversand))  // Sofortversand Benachrichtigung
                        { 
                            dataRow["Sofortversand"]    = System.DBNull.Value;
                        }
                        else
                        { 
                            dataRow["Sofortversand"]    = detailsData.sofortversand;
                        }

                        dataTable.Rows.Add(dataRow);
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        ///  Liefert die Daten für die Abrechnung im Folgemonat entsprechend des APO-IKs als Datatable.
        /// </summary>
        public System.Data.DataTable getDataTableAbrechnungImFolgemonat(Int32 apoIK, bool isInklZugeordnete)
        {
            // Same shape as getDataTableGruende, but over the Folgemonat list and without the
            // Grund and Sofortversand columns.
            System.Data.DataTable dataTable = new System.Data.DataTable("AbrechnungImFolgemonatData" + apoIK);
            dataTable.Columns.Add("JJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Monat", System.Type.GetType("System.String"));
            dataTable.Columns.Add("PIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("TA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("StapelId", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Vermerk", System.Type.GetType("System.String"));

            dataTable.Columns.Add("HartZugeordnet", System.Type.GetType("System.String"));
            dataTable.Columns.Add("AutoZugeordnet", System.Type.GetType("System.String"));

            dataTable.Columns.Add("ReferenzJJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("ReferenzPIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ReferenzTA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ReferenzStapelId", System.Type.GetType("System.Int64"));

            dataTable.Columns.Add("IsSaved", System.Type.GetType("System.Boolean"));

            dataTable.Columns.Add("Base64ImageData", System.Type.GetType("System.String"));  // Base64 codierte ZIP Image-Daten
            dataTable.Columns.Add("GesamtBrutto", System.Type.GetType("System.Double"));  // GesamtBrutto



            foreach (DetailsData detailsData in listOfFolgemonat)
            {
                if (detailsData.apoIK == apoIK)
                {
                    // Same checkbox rule as for Rücklaeufer: hasReferenz() decides, not
                    // isAnderemRezeptZugeordnet.
                    if (isInklZugeordnete ||
                        (!detailsData.hasReferenz()))        // if Checkbox
                    {
                        System.Data.DataRow dataRow = dataTable.NewRow();
                        dataRow["JJMM"] = detailsData.jjmm;
                        dataRow["Monat"] = Tools.getMonatShortJahrTextForJJJJMM((detailsData.jjmm + 200000).ToString() ?? "");
                        dataRow["PIC"] = detailsData.pic;
                        dataRow["TA1"] = detailsData.ta1;
                        dataRow["StapelId"] = detailsData.stapelId;
                        dataRow["ApoIK"] = detailsData.apoIK;
                        dataRow["Vermerk"] = detailsData.vermerkDerApotheke;

                        dataRow["HartZugeordnet"] = (detailsData.isHarteReferenz) ? JA : "";
                        dataRow["AutoZugeordnet"] = (detailsData.hasReferenz() && !(detailsData.isHarteReferenz)) ? JA : "";

                        dataRow["ReferenzJJMM"] = detailsData.referenzJJMM;
                        dataRow["ReferenzPIC"] = detailsData.referenzPIC;
                        dataRow["ReferenzTA1"] = detailsData.referenzTA1;
                        dataRow["ReferenzStapelId"] = detailsData.referenzStapelId;

                        dataRow["IsSaved"] = false;

                        dataRow["Base64ImageData"] = detailsData.imageDataBase64;
                        dataRow["GesamtBrutto"] = detailsData.getGesamtBruttoAsEuro();

                        dataTable.Rows.Add(dataRow);
                    }
                }
            }

            return dataTable;
        }


        /// <summary>
        /// Liefert eine Liste mit unterschiedlichen jjjjmms in Rücklaeufer (JJJJMM)
        /// </summary>
        public List<Int32> getDistinctJJJJMMForRuecklaefer()
        {
            // Collects distinct months in first-seen order, converted to JJJJMM. For example, jjmm
            // 2103, 2102, 2103 gives 202103, 202102. The result is not sorted.
            List<Int32> listOfJJJJMM = new List<Int32>();

            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                Int32 jjjjMM = detailsData.jjmm + 200000;

                if (!(listOfJJJJMM.Contains(jjjjMM)))
                {
                    listOfJJJJMM.Add(jjjjMM);
                }
            }
            return listOfJJJJMM;
        }

        /// <summary>
        /// Liefert eine Liste mit unterschiedlichen jjjjmms in Folgemonat (JJJJMM)
        /// </summary>
        public List<Int32> getDistinctJJJJMMForFolgemonat()
        {
            // Same as the Rücklaeufer version, but over listOfFolgemonat; an empty list gives an
            // empty result.
            List<Int32> listOfJJJJMM = new List<Int32>();

            foreach (DetailsData detailsData in listOfFolgemonat)
            {
                Int32 jjjjMM = detailsData.jjmm + 200000;

                if (!(listOfJJJJMM.Contains(jjjjMM)))
                {
                    listOfJJJJMM.Add(jjjjMM);
                }
            }
            return listOfJJJJMM;
        }



        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public List<DetailsData> getListOfFolgemonatForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Compares jjmm directly with currentJJMM, so the caller must pass the short JJMM form
            // (2103, not 202103). The same DetailsData objects are returned, so changing them
            // changes this class's lists.
            List<DetailsData> listOfFolgemonatForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfFolgemonat)
            {
                if (detailsData.jjmm == currentJJMM && detailsData.apoIK == apoIK)
                {
                    listOfFolgemonatForJJMMApoIK.Add(detailsData);
                }
            }
            return listOfFolgemonatForJJMMApoIK;
        }

        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public List<DetailsData> getListOfOffeneFolgemonatForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Open here means hasReferenz() is false, the same test the Folgemonat table and
            // counter use.
            List<DetailsData> listOfOffeneFolgemonatForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfFolgemonat)
            {
                if (   detailsData.jjmm  == currentJJMM 
                    && detailsData.apoIK == apoIK
                    && (!detailsData.hasReferenz()))  // and Checkbox
                {
                    listOfOffeneFolgemonatForJJMMApoIK.Add(detailsData);
                }
            }
            return listOfOffeneFolgemonatForJJMMApoIK;
        }

        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public List<DetailsData> getListOfRuecklaeuferForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // All Rücklaeufer of one month and ApoIK, whatever their assignment state; the offene
            // variant below leaves out those with a reference.
            List<DetailsData> listOfRuecklaeuferForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                if (detailsData.jjmm == currentJJMM && detailsData.apoIK == apoIK)
                {
                    listOfRuecklaeuferForJJMMApoIK.Add(detailsData);
                }
            }
            return listOfRuecklaeuferForJJMMApoIK;
        }

        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public List<DetailsData> getListOfOffeneRuecklaeuferForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Returns exactly the records that getAnzahlOffeneRuecklaeufer counts, so for the same
            // arguments the list length equals that count.
            List<DetailsData> listOfOffeneRuecklaeuferForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                if (   detailsData.jjmm  == currentJJMM 
                    && detailsData.apoIK == apoIK
                    && (!detailsData.hasReferenz()))        // Es ist noch nicht zugeordnet ?
                {
                    listOfOffeneRuecklaeuferForJJMMApoIK.Add(detailsData);
                }
            }
            return listOfOffeneRuecklaeuferForJJMMApoIK;
        }


        /* + + +  Zuordnung + + + */

        /// <summary>
        /// JJJJMM muss umgerechnet werden + WiedereinreicherListe
        /// </summary>
        public List<DetailsData> getListOfWiedereinreicherForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Exact month match on the Wiedereinreicher list, with no check on the assignment
            // flags.
            List<DetailsData> listOfWiedereinreicherForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfWiedereinreicher)
            {
                if (detailsData.jjmm == currentJJMM && detailsData.apoIK == apoIK)
                {
                    listOfWiedereinreicherForJJMMApoIK.Add(detailsData);
                }
            }
            return listOfWiedereinreicherForJJMMApoIK;
        }


        /// <summary>
        /// JJJJMM muss umgerechnet werden + WiedereinreicherListe
        /// </summary>
        public List<DetailsData> getListOfOffeneWiedereinreicherForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // For Wiedereinreicher and 5te Woche the open test is isAnderemRezeptZugeordnet.
            // aktualisiereReferenz and checkForAutomatischeZuordnung mark these records through
            // that flag and their original fields.
            List<DetailsData> listOfOffeneWiedereinreicherForJJMMAI = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfWiedereinreicher)
            {
                if (   detailsData.jjmm  == currentJJMM 
                    && detailsData.apoIK == apoIK
                    && (!detailsData.isAnderemRezeptZugeordnet)  // and Checkbox
                    )
                {
                    listOfOffeneWiedereinreicherForJJMMAI.Add(detailsData);
                }
            }
            return listOfOffeneWiedereinreicherForJJMMAI;
        }




        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public List<DetailsData> getListOf5teWocheForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Exact month match on listOf5teWoche; records in every assignment state are included.
            List<DetailsData> listOf5teWocheForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOf5teWoche)
            {
                if (detailsData.jjmm == currentJJMM && detailsData.apoIK == apoIK)
                {
                    listOf5teWocheForJJMMApoIK.Add(detailsData);
                }
            }
            return listOf5teWocheForJJMMApoIK;
        }


        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public List<DetailsData> getListOfOffene5teWocheForJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Same open test as the Wiedereinreicher variant, applied to the 5te Woche list.
            List<DetailsData> listOfOffene5teWocheForJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOf5teWoche)
            {
                if (   detailsData.jjmm  == currentJJMM 
                    && detailsData.apoIK == apoIK
                    && (!detailsData.isAnderemRezeptZugeordnet)  // and Checkbox
                    )
                {
                    listOfOffene5teWocheForJJMMApoIK.Add(detailsData);
                }
            }
            return listOfOffene5teWocheForJJMMApoIK;
        }

        /// <summary>
        /// JJJJMM muss umgerechnet werden (> !!)
        /// </summary>
        public List<DetailsData> getListOfWiedereinreicherUnd5teWocheForAbJJMMApoIK(short currentJJMM, int apoIK)
        {
            // Uses >= instead of ==, so every month from currentJJMM onward is included (2103 also
            // takes 2104 and 2201). Wiedereinreicher come first, then 5te Woche, and assigned
            // records are kept.
            List<DetailsData> listOfWiedereinreicherUnd5teWocheForAbJJMMApoIK = new List<DetailsData>();

            foreach (DetailsData detailsData in listOfWiedereinreicher)
            {
                if (detailsData.jjmm >= currentJJMM && detailsData.apoIK == apoIK)
                {
                    listOfWiedereinreicherUnd5teWocheForAbJJMMApoIK.Add(detailsData);
                }
            }

            foreach (DetailsData detailsData in listOf5teWoche)
            {
                if (detailsData.jjmm >= currentJJMM && detailsData.apoIK == apoIK)
                {
                    listOfWiedereinreicherUnd5teWocheForAbJJMMApoIK.Add(detailsData);
                }
            }

            return listOfWiedereinreicherUnd5teWocheForAbJJMMApoIK;
        }

        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public int getAnzahlOffeneRuecklaeufer(int currentJJMM, int apoIK)
        {
            // Same filter as getListOfOffeneRuecklaeuferForJJMMApoIK, but it takes an int month
            // and returns only the count.
            Int32 count = 0;

            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                if (   detailsData.jjmm         == currentJJMM 
                    && detailsData.apoIK        == apoIK
                    && (!detailsData.hasReferenz()))        // Es ist noch nicht zugeordnet ?
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// JJJJMM muss umgerechnet werden
        /// </summary>
        public int getAnzahlOffeneFolgemonat(int currentJJMM, int apoIK)
        {
            // Same filter as getListOfOffeneFolgemonatForJJMMApoIK, returning only the count; zero
            // when nothing matches.
            Int32 count = 0;

            foreach (DetailsData detailsData in listOfFolgemonat)
            {
                if (detailsData.jjmm == currentJJMM
                    && detailsData.apoIK == apoIK
                    && (!detailsData.hasReferenz()))        // Es ist noch nicht zugeordnet ?
                {
                    count++;
                }
            }

            return count;
        }


        /// <summary>
        /// JJJJMM muss umgerechnet werden + zuordnungfähige == Wiedereinreicher Listen
        /// </summary>
        public int getAnzahlZuordnungsfaehige(int currentJJMM, int apoIK)
        {
            // Counts the same range as getListOfWiedereinreicherUnd5teWocheForAbJJMMApoIK (both
            // lists, from currentJJMM onward) but skips records with isAnderemRezeptZugeordnet, so
            // it can be smaller than that list's length. Example: three matching records with one
            // already assigned gives 2.
            Int32 count = 0;

            foreach (DetailsData detailsData in listOfWiedereinreicher)
            {
                if (   detailsData.jjmm         >= currentJJMM 
                    && detailsData.apoIK        == apoIK
                    && (!detailsData.isAnderemRezeptZugeordnet))        // and checkbox
                {
                    count++;
                }
            }

            foreach (DetailsData detailsData in listOf5teWoche)
            {
                if (   detailsData.jjmm         >= currentJJMM
                    && detailsData.apoIK        == apoIK
                    && (!detailsData.isAnderemRezeptZugeordnet))        // and checkbox
                {
                    count++;
                }
            }

            return count;
        }



        /// <summary>
        /// Generische Menge in zu ordnende Form bringen in DataTable = Tabelle im DataSet
        /// </summary>
        public System.Data.DataTable getDataTableVergleichsListe(List<DetailsData> listOfDetailsData, bool isZuordnungsfaehige)
        {
            // Turns any given DetailsData list into a comparison table. It does no ApoIK or month
            // filtering itself; the caller chooses the list. The table name is fixed, so two such
            // tables need different names before they can share a DataSet.
            System.Data.DataTable dataTable = new System.Data.DataTable("dtVergleich");
            dataTable.Columns.Add("Monat", System.Type.GetType("System.String"));
            dataTable.Columns.Add("JJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("PIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("TA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("StapelId", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("Grund", System.Type.GetType("System.String"));
            dataTable.Columns.Add("GesamtBrutto", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Zuzahlung", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Abgabedatum", System.Type.GetType("System.DateTime"));
            dataTable.Columns.Add("Status", System.Type.GetType("System.String"));

            dataTable.Columns.Add("ReferenzJJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("ReferenzPIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ReferenzTA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("ReferenzStapelId", System.Type.GetType("System.Int64"));
            // The Original columns lead from a Wiedereinreicher, 5te Woche or search-result record
            // back to the Rücklaeufer or Folgemonat record it was assigned to. The Referenz
            // columns point the other way.
            dataTable.Columns.Add("OriginalJJMM", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("OriginalPIC", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("OriginalTA1", System.Type.GetType("System.Int32"));
            dataTable.Columns.Add("OriginalStapelId", System.Type.GetType("System.Int64"));

            dataTable.Columns.Add("Base64ImageData", System.Type.GetType("System.String"));  // Base64 codierte ZIP Image-Daten
            dataTable.Columns.Add("IsSaved", System.Type.GetType("System.Boolean"));

            dataTable.Columns.Add("VersNr", System.Type.GetType("System.String"));
            dataTable.Columns.Add("BetrSt", System.Type.GetType("System.String"));
            dataTable.Columns.Add("PZN1", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("PZN2", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("PZN3", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("PZN4", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("PZN5", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("PZN6", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("PZN7", System.Type.GetType("System.Int64"));
            dataTable.Columns.Add("Faktor1", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Faktor2", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Faktor3", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Faktor4", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Faktor5", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Faktor6", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Faktor7", System.Type.GetType("System.Int16"));
            dataTable.Columns.Add("Taxe1", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Taxe2", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Taxe3", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Taxe4", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Taxe5", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Taxe6", System.Type.GetType("System.Double"));
            dataTable.Columns.Add("Taxe7", System.Type.GetType("System.Double"));
           
            /* 20210305 */
            dataTable.Columns.Add("IsHarteReferenz", System.Type.GetType("System.Boolean"));

            /* Zeilen aufbauen */
            foreach (DetailsData detailsData in listOfDetailsData)
            {
                // One row per element, in list order, with Monat derived from jjmm + 200000 in the
                // same way as the other tables.
                System.Data.DataRow dataRow = dataTable.NewRow();
                dataRow["Monat"]            = Tools.getMonatShortJahrTextForJJJJMM((detailsData.jjmm + 200000).ToString() ?? "");
                dataRow["JJMM"]             = detailsData.jjmm;
                dataRow["PIC"]              = detailsData.pic;
                dataRow["TA1"]              = detailsData.ta1;
                dataRow["StapelId"]         = detailsData.stapelId;
                dataRow["ApoIK"]            = detailsData.apoIK;
                dataRow["Grund"]            = detailsData.kommentar;
                dataRow["GesamtBrutto"]     = detailsData.getGesamtBruttoAsEuro();
                dataRow["Zuzahlung"]        = detailsData.getZuzahlungAsEuro();
                dataRow["Abgabedatum"]      = detailsData.abgabedatum;

                // The status test depends on the flag. For zuordnungsfähige lists it is
                // isAnderemRezeptZugeordnet, otherwise hasReferenz(), matching the open filters of
                // the corresponding getListOfOffene methods.
                if (isZuordnungsfaehige)
                {
                    dataRow["Status"]       = (detailsData.isAnderemRezeptZugeordnet) ? ZUGEORDNET : OFFEN;
                }
                else
                { 
                    dataRow["Status"]       = (detailsData.hasReferenz()) ? ZUGEORDNET : OFFEN;
                }

                dataRow["ReferenzJJMM"]     = detailsData.referenzJJMM;
                dataRow["ReferenzPIC"]      = detailsData.referenzPIC;
                dataRow["ReferenzTA1"]      = detailsData.referenzTA1;
                dataRow["ReferenzStapelId"] = detailsData.referenzStapelId;
                dataRow["OriginalJJMM"]     = detailsData.originalJJMM;
                dataRow["OriginalPIC"]      = detailsData.originalPIC;
                dataRow["OriginalTA1"]      = detailsData.originalTA1;
                dataRow["OriginalStapelId"] = detailsData.originalStapelId;

                dataRow["Base64ImageData"]  = detailsData.imageDataBase64;
                // IsSaved starts false here as well; only the caller can change it.
                dataRow["IsSaved"]          = false;

                dataRow["VersNr"]           = detailsData.versNr;
                dataRow["BetrSt"]           = detailsData.betrSt;
                dataRow["PZN1"]             = detailsData.pzn1;
                dataRow["PZN2"]             = detailsData.pzn2;
                dataRow["PZN3"]             = detailsData.pzn3;
                dataRow["PZN4"]             = detailsData.pzn4;
                dataRow["PZN5"]             = detailsData.pzn5;
                dataRow["PZN6"]             = detailsData.pzn6;
                dataRow["PZN7"]             = detailsData.pzn7;
                dataRow["Faktor1"]          = detailsData.faktor1;
                dataRow["Faktor2"]          = detailsData.faktor2;
                dataRow["Faktor3"]          = detailsData.faktor3;
                dataRow["Faktor4"]          = detailsData.faktor4;
                dataRow["Faktor5"]          = detailsData.faktor5;
                dataRow["Faktor6"]          = detailsData.faktor6;
                dataRow["Faktor7"]          = detailsData.faktor7;
                dataRow["Taxe1"]            = detailsData.getTaxe1AsEuro();
                dataRow["Taxe2"]            = detailsData.getTaxe2AsEuro();
                dataRow["Taxe3"]            = detailsData.getTaxe3AsEuro();
                dataRow["Taxe4"]            = detailsData.getTaxe4AsEuro();
                dataRow["Taxe5"]            = detailsData.getTaxe5AsEuro();
                dataRow["Taxe6"]            = detailsData.getTaxe6AsEuro();
                dataRow["Taxe7"]            = detailsData.getTaxe7AsEuro();

                // Lets the caller tell a hard assignment from an automatic one, since both give
                // the same zugeordnet Status.
                dataRow["IsHarteReferenz"]  = detailsData.isHarteReferenz;

                dataTable.Rows.Add(dataRow);
            }

            return dataTable;
        }




        /// <summary>
        /// Aktualisiert die Übersichtsdaten nach einem Verbuchen
        /// </summary>
        public void aktualisiereUebersichtData(Referenz referenz)
        {
            // An überschrieben reference changes no counters at all. aktualisiereReferenz has
            // already updated the detail records before calling this.
            if (referenz.IsUeberschrieben())
            { 
                return;
            }


            // Only the first entry that matches the referenz's ApoIK and JJMM is adjusted; with no
            // match nothing happens.
            foreach(UebersichtsData uebersichtsData in listOfUebersichtsData)
            {
                if (   uebersichtsData.apoIK == referenz.getApoIK() 
                    && uebersichtsData.jjmm == referenz.getJjmm())
                {
                    // Each call moves one unit between open and done. Booking a Rücklaeufer turns,
                    // for example, offen 5 and wieder eingereicht 2 into 4 and 3, and Aufheben
                    // reverses this. Calling twice for the same referenz moves two units, so each
                    // booking must be reported exactly once.
                    if (referenz.IsAufheben())
                    {
                        /* Referenz zurücknehmen */
                        if (referenz.IsRuecklaeufer())
                        {
                            uebersichtsData.incOffneRuecklaeufer();
                            uebersichtsData.decWiederEingereichteRuecklaeufer();
                        }
                        else
                        {
                            // Any referenz that is not a Rücklaeufer is counted as Folgemonat,
                            // both here and in the booking branch below.
                            uebersichtsData.incOffeneFolgemonat();
                            uebersichtsData.decAbgerechneteFolgemonat();
                        }
                    }
                    else 
                    { 
                        /* Referenz verbuchen/neu setzen */
                        if (referenz.IsRuecklaeufer())
                        {
                            uebersichtsData.decOffneRuecklaeufer();
                            uebersichtsData.incWiederEingereichteRuecklaeufer();
                        }
                        else
                        {
                            uebersichtsData.decOffeneFolgemonat();
                            uebersichtsData.incAbgerechneteFolgemonat();
                        }
                    }

                    /* aktuellen Satz gefunden => raus */
                    return;
                }
            }
        }


        /// <summary>
        /// Aktualisiert den geänderten Vermerk der Apotheke
        /// </summary>
        public void aktualisiereVermerk(VermerkeDerApotheke vermerkeDerApotheke)
        {
            // Only the Rücklaeufer list is searched, and only the first record that matches ApoIK,
            // JJMM and Pic gets the new text. A Folgemonat record with the same keys is not
            // changed.
            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                if (   detailsData.apoIK == vermerkeDerApotheke.ApoIK 
                    && detailsData.jjmm  == vermerkeDerApotheke.JJMM 
                    && detailsData.pic   == vermerkeDerApotheke.Pic)
                {
                    // Replaces the whole text with what getVermerkDerApotheke() returns and then
                    // leaves the method.
                    detailsData.vermerkDerApotheke = vermerkeDerApotheke.getVermerkDerApotheke();
                    /* aktuellen Satz gefunden => raus */
                    return;
                }
            }
          }


        /// <summary>
        /// Aktualisiert die Referenz-Felder nach einem Verbuchen
        /// </summary>
        public void aktualisiereReferenz(Referenz referenz)
        {
            // erstelle eine Liste mit allen DetailsData Objekten aus Ruecklaeufer oder Folge.
            // 20210305: Wenn nur eine neue ausgewählt wird, im Falle Ruecklaufer / Folgemonat, wird nur die eine Hart-Zugeordnet
            List<DetailsData> currentList = (referenz.IsRuecklaeufer()) ? listOfRuecklaeufer : listOfFolgemonat;

            // The list is chosen by IsRuecklaeufer(); any other referenz is looked up in
            // Folgemonat. The record is found by its own JJMM and Pic plus ApoIK, and only the
            // first match is changed.
            foreach (DetailsData detailsData in currentList)
            {
                if (detailsData.apoIK == referenz.getApoIK() 
                    && detailsData.jjmm  == referenz.getJjmm() 
                    && detailsData.pic  == referenz.getPic())
                {
                    // Aufheben clears both flags and sets all eight referenz and original fields
                    // to 0, the same values this record is compared with elsewhere.
                    if (referenz.IsAufheben())
                    {
                        /* Referenz als ungueltig setzen - unterschiedlich Ruecklaufer oder Folgemonat */
                        detailsData.isHarteReferenz = false;
                        detailsData.isAnderemRezeptZugeordnet = false;

                        /* Original JJMM + PIC setzen */
                        detailsData.originalJJMM     = 0;
                        detailsData.originalPIC      = 0;
                        detailsData.originalTA1      = 0;
                        detailsData.originalStapelId = 0;

                        /* Referenz JJMM + PIC setzen */
                        detailsData.referenzJJMM     = 0;
                        detailsData.referenzPIC      = 0;
                        detailsData.referenzTA1      = 0;
                        detailsData.referenzStapelId = 0;
                    }
                    else
                    { 
                        /* Referenz komplett setzen - unterschiedlich Ruecklaufer oder Folgemonat */
                        detailsData.isHarteReferenz                = true;
                        // Booking marks the record as hard-assigned and writes the referenz's
                        // Referenz values into its referenz fields; its original fields are left
                        // as they were.
                        detailsData.isAnderemRezeptZugeordnet      = true;

                        /* Referenz JJMM + PIC setzen */
                        detailsData.referenzJJMM     = referenz.getReferenzJJMM();
                        detailsData.referenzPIC      = referenz.getReferenzPIC();
                        detailsData.referenzTA1      = referenz.getReferenzTA1();
                        detailsData.referenzStapelId = referenz.getReferenzStapelId();
                    }
                    /* aktuellen Satz gefunden => raus */
                    break;
                }
            }

            // found makes the Wiedereinreicher and 5te Woche searches exclusive. If the partner is
            // in Wiedereinreicher, the 5te Woche list is not touched, even when it also holds a
            // matching record.
            bool found = false;

            // erstelle eine Liste mit allen DetailsData Objekten aus Wiedereinreicher
            // 20210305: Wenn nur eine neue ausgewählt wird, im Falle Wiedereinreicher / 5-te Woche = wird die Wiedereinreicher Hart-zugeordnet
            foreach (DetailsData detailsData in listOfWiedereinreicher)
            {
                // The partner is looked up by the referenz's Referenz JJMM and Pic, the opposite
                // direction from the first loop. Example: Rücklaeufer 2103/17 that references
                // 2105/4 changes the Wiedereinreicher record 2105/4.
                if (detailsData.apoIK == referenz.getApoIK() 
                    && detailsData.jjmm == referenz.getReferenzJJMM() 
                    && detailsData.pic == referenz.getReferenzPIC())
                {
                    if (referenz.IsAufheben())
                    {
                        /* Referenz als ungueltig setzen - unterschiedlich Ruecklaufer oder Folgemonat */
                        detailsData.isHarteReferenz = false;
                        detailsData.isAnderemRezeptZugeordnet = false;

                        /* Original JJMM + PIC setzen */
                        detailsData.originalJJMM     = 0;
                        detailsData.originalPIC      = 0;
                        detailsData.originalTA1      = 0;
                        detailsData.originalStapelId = 0;

                        /* Referenz JJMM + PIC setzen */
                        detailsData.referenzJJMM     = 0;
                        detailsData.referenzPIC      = 0;
                        detailsData.referenzTA1      = 0;
                        detailsData.referenzStapelId = 0;
                    }
                    else
                    { 
                        /* Referenz komplett setzen - unterschiedlich Ruecklaufer oder Folgemonat */
                        detailsData.isHarteReferenz = true;
                        // On the partner side the original fields get the Rücklaeufer or
                        // Folgemonat keys, while its referenz fields stay unchanged.
                        detailsData.isAnderemRezeptZugeordnet = true;

                        /* Original JJMM + PIC setzen */
                        detailsData.originalJJMM     = referenz.getJjmm();
                        detailsData.originalPIC      = referenz.getPic();
                        detailsData.originalTA1      = referenz.getTa1();
                        detailsData.originalStapelId = referenz.getStapelId();
                    }
                    found = true;
                    /* aktuellen Satz gefunden => raus */
                    break;
                }
            }


            /* Wenn in Wiedereinreicher gefunden, dann hier nicht nachsehen!
             * == oder Wiedereinreicher und zusätzlich 5. Woche vorhanden
             * Entweder oder!
             */
            if (!found)
            { 
                // erstelle eine Liste mit allen DetailsData Objekten aus 5teWoche
                foreach (DetailsData detailsData in listOf5teWoche)
                {
                    // Same matching and updates as for Wiedereinreicher; reached only when no
                    // Wiedereinreicher matched.
                    if (detailsData.apoIK == referenz.getApoIK() 
                        && detailsData.jjmm == referenz.getReferenzJJMM() 
                        && detailsData.pic == referenz.getReferenzPIC())
                    {
                        if (referenz.IsAufheben())
                        {
                            /* Referenz als ungueltig setzen - unterschiedlich Ruecklaufer, Folgemonat, Wiedereinreicher oder 5te Woche */
                            detailsData.isHarteReferenz = false;
                            detailsData.isAnderemRezeptZugeordnet = false;

                            /* Original JJMM + PIC + TA1 + StapelId setzen */
                            detailsData.originalJJMM     = 0;
                            detailsData.originalPIC      = 0;
                            detailsData.originalTA1      = 0;
                            detailsData.originalStapelId = 0;

                            /* Referenz + PIC setzen */
                            detailsData.referenzJJMM     = 0;
                            detailsData.referenzPIC      = 0;
                            detailsData.referenzTA1      = 0;
                            detailsData.referenzStapelId = 0;
                        }
                        else
                        { 
                            /* Referenz komplett setzen - unterschiedlich Ruecklaufer, Folgemonat, Wiedereinreicher oder 5te Woche */
                            detailsData.isHarteReferenz = true;
                            detailsData.isAnderemRezeptZugeordnet = true;

                            /* Original JJMM + PIC + TA1 + StapelId setzen */
                            detailsData.originalJJMM     = referenz.getJjmm();
                            detailsData.originalPIC      = referenz.getPic();
                            detailsData.originalTA1      = referenz.getTa1();
                            detailsData.originalStapelId = referenz.getStapelId();
                        }
                        /* aktuellen Satz gefunden => raus */
                        break;
                    }
                }
            } // if (!found)


            // Counters are adjusted last, once per call, whether or not any detail record matched.
            aktualisiereUebersichtData(referenz);
        }


        /// <summary>
        /// Ist die eingegebene Rezeptdaten ein Rücklaeufer?
        /// </summary>
        public bool isRuecklaeufer(JJMMPic jjmmPic)
        {
            // Compares only JJMM and Pic, not ApoIK, so a record of any ApoIK with those keys
            // gives true.
            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                if (detailsData.jjmm == jjmmPic.JJMM && detailsData.pic == jjmmPic.Pic)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Liefert die DetailsData aus Ruecklaeufer oder Folgemonat anhand des übergebenen JJMM/Pic.
        /// </summary>
        public DetailsData getDetailsDataFromRuecklaeuferundFolgemonatFor(JJMMPic jjmmPic)
        {
            // Rücklaeufer is searched first, so when both lists hold the same JJMM and Pic the
            // Rücklaeufer record is returned. ApoIK is not compared, and the result is null when
            // neither list has the record.
            foreach (DetailsData detailsData in listOfRuecklaeufer)
            {
                if (detailsData.jjmm == jjmmPic.JJMM && detailsData.pic == jjmmPic.Pic)
                {
                    return detailsData;
                }
            }

            foreach (DetailsData detailsData in listOfFolgemonat)
            {
                if (detailsData.jjmm == jjmmPic.JJMM && detailsData.pic == jjmmPic.Pic)
                {
                    return detailsData;
                }
            }
            return null;
        }


        /// <summary>
        /// Bearbeitet die Daten der ListeSucheNeueZuordung auf mögliche automatische Zuordnungen.
        /// Es müssen alle Ruecklaeufer und Folgemonat Daten wg. des harten Zuordnung gehen!
        /// Hier soll eine bereits vorhandene gefunden werden. DLL: co_CheckForAutomatischeZuordnung
        /// </summary>
        public void checkForAutomatischeZuordnung(List<DetailsData> listOfSearchResult)
        {
            // einkommende Liste = zuordnungsfaehige
            // Prüf-Liste = Alle
            // foreach einkommende Liste von Suche (LOfSearchResult) mit den DetailsData.JJmm und Pic in den Prüflisten
            foreach (DetailsData searchResultDetailsData in listOfSearchResult)
            {
                // For each search result, the first Rücklaeufer whose referenz fields point to it
                // and that is not hard-assigned supplies its keys as the result's original fields.
                // Hard-assigned records are skipped, so a result referenced only by a hard
                // assignment stays as it was.
                foreach (DetailsData detailsDataRuecklaeufer in listOfRuecklaeufer)
                {
                    // Wenn Zuordnung gefunden in Ruecklaeufer, dann normale Zuordnung kennzeichen
                    // einkommende Datensätze sind keine "HardZuordnung" - nur Prüf-Listen verwenden
                    if (searchResultDetailsData.jjmm == detailsDataRuecklaeufer.referenzJJMM 
                        && searchResultDetailsData.pic == detailsDataRuecklaeufer.referenzPIC 
                        && (!detailsDataRuecklaeufer.isHarteReferenz))
                    {
                        // The search-result objects are changed in place, so the caller's list
                        // shows the automatic assignment afterwards; nothing is returned.
                        searchResultDetailsData.originalJJMM     = detailsDataRuecklaeufer.jjmm;
                        searchResultDetailsData.originalPIC      = detailsDataRuecklaeufer.pic;
                        searchResultDetailsData.originalTA1      = detailsDataRuecklaeufer.ta1;
                        searchResultDetailsData.originalStapelId = detailsDataRuecklaeufer.stapelId;
                        // After a Rücklaeufer match the goto skips the Folgemonat loop, so
                        // Rücklaeufer take precedence.
                        searchResultDetailsData.isAnderemRezeptZugeordnet = true;
                        /* aktuellen Satz gefunden => raus */
                        goto naechsterSuchtreffer;
                    }
                }

                // Reached only when no Rücklaeufer matched. A result that neither list matches
                // keeps its earlier values, because no field is reset.
                foreach (DetailsData detailsDataFolgemonat in listOfFolgemonat)
                {
                    if (searchResultDetailsData.jjmm == detailsDataFolgemonat.referenzJJMM 
                        && searchResultDetailsData.pic == detailsDataFolgemonat.referenzPIC 
                        && (!detailsDataFolgemonat.isHarteReferenz))
                    {
                        searchResultDetailsData.originalJJMM     = detailsDataFolgemonat.jjmm;
                        searchResultDetailsData.originalPIC      = detailsDataFolgemonat.pic;
                        searchResultDetailsData.originalTA1      = detailsDataFolgemonat.ta1;
                        searchResultDetailsData.originalStapelId = detailsDataFolgemonat.stapelId;
                        searchResultDetailsData.isAnderemRezeptZugeordnet = true;
                        /* aktuellen Satz gefunden => raus */
                        break;
                    }
                }
                // Empty labelled statement that the goto above jumps to; it ends the work for the
                // current search result.
                naechsterSuchtreffer: ;
            }

        }
    }
}
