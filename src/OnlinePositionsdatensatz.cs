/*
 * Parses one semicolon-separated line of the online position file into typed fields and renders it
 * back as SQL INSERT or DELETE text. The line layout depends on the month: months before 201001
 * need 27 fields, while later ones also supply the evaluation flag, the additional-data position
 * and optionally a separate pack count. The packing-statistics flag, the evaluation flag and the
 * additional-data position can be overwritten through setters after parsing. OnlinePositionsdaten
 * does this for the packing-statistics flag before building the insert.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class OnlinePositionsdatensatz
    {
        private const string TRUE = "1";
        /// <summary>
        /// These constants are used below as indexes: 26 reads the 27th field and
        /// SPALTEN_ANZAHL_AB_201001 reads the 29th.
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_200801 = 26;
        private const int SPALTEN_ANZAHL_AB_201001 = 28;
        
        private const int MAX_JJJJMMTT = 99991231;        // Der 31.Dezember 9999 ist das letzte darstellbare Datum im INT-Format

        private int jjmm;
        private long pic;
        private Byte stelle;
        private long pzn;
        /// <summary>
        /// Starts as a copy of faktor and is replaced only when a line from 201001 on has a 30th
        /// field, so the two values can differ.
        /// </summary>
        private int packungen;                     // Für Packungsstatistik-Auswertung
        private int taxeAusgewiesen;
        private int taxeBerechnet;
        private int zuzahlungBerechnet;
        private int zuzahlungFiktiv;
        private Byte mwSt;
        private int apoVK;
        private int apoEK;
        private int herstellerAbgabepreis;
        private int apoRabatt;
        private int herstellerRabattOriginale;
        private int herstellerRabattGenerika;
        private int herstellerRabattPreisMora;
        private int mehrkostenverzicht;
        private Byte importKZ;
        private Byte rabattVertragsKZ;
        private int wertDesOriginals;
        private int eigenanteil;
        private bool isAutIdem;
        private Byte nichtVerfuegbarkeit;
        private int festbetrag;
        private Byte artikelKennzeichen;
        private int rohgewinn;
        private bool isPackungsStatistikRelevant;      // wird aus der KNG-Tabelle abgeleitet
        private bool isAuswertungsRelevant;            // falls bei einer Rezeptposition eine Fehlermeldung angezeigt werden soll   
        private int zusatzdatenPosition;               // Position in der Zusatzdatei
        private int faktor;                            // steht immer zur Verfügung

        /// <summary>
        /// Liefert YYMM.
        /// </summary>
        public int JJMM
        {
            get { return this.jjmm; }
        }

        public long PIC
        {
            get { return this.pic; }
        }

        public int Stelle
        {
            get { return this.stelle; }
        }

        public long PZN
        {
            get { return this.pzn; }
        }

        public int Packungen
        {
            get { return this.packungen; }
        }

        public int TaxeAusgewiesen
        {
            get { return this.taxeAusgewiesen; }
        }

        public int TaxeBerechnet
        {
            get { return this.taxeBerechnet; }
        }

        public int ZuzahlungBerechnet
        {
            get { return this.zuzahlungBerechnet; }
        }

        public int ZuzahlungFiktiv
        {
            get { return this.zuzahlungFiktiv; }
        }

        public Byte MwSt
        {
            get { return this.mwSt; }
        }

        public int ApoVK
        {
            get { return this.apoVK; }
        }

        public int ApoEK
        {
            get { return this.apoEK; }
        }

        public int HerstellerAbgabepreis
        {
            get { return this.herstellerAbgabepreis; }
        }

        public int ApoRabatt
        {
            get { return this.apoRabatt; }
        }

        public int HerstellerRabattOriginale
        {
            get { return this.herstellerRabattOriginale; }
        }

        public int HerstellerRabattGenerika
        {
            get { return this.herstellerRabattGenerika; }
        }

        public int HerstellerRabattPreisMora
        {
            get { return this.herstellerRabattPreisMora; }
        }

        public int Mehrkostenverzicht
        {
            get { return this.mehrkostenverzicht; }
        }

        public Byte ImportKZ
        {
            get { return this.importKZ; }
        }

        public Byte RabattVertragsKZ
        {
            get { return this.rabattVertragsKZ; }
        }

        public int WertDesOriginals
        {
            get { return this.wertDesOriginals; }
        }

        public int Eigenanteil
        {
            get { return this.eigenanteil; }
        }

        public bool IsAutIdem
        {
            get { return this.isAutIdem; }
        }

        public Byte NichtVerfuegbarkeit
        {
            get { return this.nichtVerfuegbarkeit; }
        }

        public int Festbetrag
        {
            get { return this.festbetrag; }
        }

        public Byte ArtikelKennzeichen
        {
            get { return this.artikelKennzeichen; }
        }

        public int Rohgewinn
        {
            get { return this.rohgewinn; }
        }

        /// <summary>
        ///  Hiermit wird die Packungsstatistikrelevanz gesetzt
        /// </summary>
        public bool IsPackungsStatistikRelevant
        {
            // Parsing leaves this false. OnlinePositionsdaten sets it from the matching drug
            // record, and a row rendered without that step writes 0.
            get { return this.isPackungsStatistikRelevant; }
            set { this.isPackungsStatistikRelevant = value; }
        }

        public bool IsAuswertungsRelevant
        {
            get { return this.isAuswertungsRelevant; }
            set { this.isAuswertungsRelevant = value; }
        }

        public int ZusatzdatenPosition
        {
            get { return this.zusatzdatenPosition; }
            set { this.zusatzdatenPosition = value; }
        }

        public int Faktor
        {
            get { return this.faktor; }
        }

        private char[] trennzeichen = { ';' };

        /// <summary>
        /// All parsing happens here, so a malformed line throws out of the constructor and no
        /// object is created.
        /// </summary>
        public OnlinePositionsdatensatz(string datenzeile)
        {
            datenzeile2Datensatz(datenzeile);
        }

        /// <summary>
        /// Extrahiert Informationen aus einer Zeile Datenzeile im Online-Portal-Positions-CSV-File und besetzt die Felder der Klasse.
        /// </summary>
        /// <param name="datenzeile"></param>
        private void datenzeile2Datensatz(string datenzeile)
        {
            // The column count is not checked here. A line with too few fields fails with an index
            // exception when a missing column is read, and non-numeric fields make Convert throw
            // FormatException.
            String[] datenFelder = datenzeile.Split(trennzeichen);

            // For example, 200912 becomes 912 and 201003 becomes 1003. The result is compared with
            // 1001 below to choose the layout.
            jjmm = Convert.ToInt32(datenFelder[0]) - 200000;
            pic = Convert.ToInt64(datenFelder[1]);
            // Convert.ToByte throws OverflowException for values above 255, so positions above 255
            // fail here.
            stelle = Convert.ToByte(datenFelder[2]);
            pzn = Convert.ToInt64(datenFelder[3]);
            faktor = Convert.ToInt32(datenFelder[4]);
            // Copied before the layout branch so that lines without the extra pack column still
            // report a pack count.
            packungen = faktor;
            taxeAusgewiesen = Convert.ToInt32(datenFelder[5]);
            taxeBerechnet = Convert.ToInt32(datenFelder[6]);
            zuzahlungBerechnet = Convert.ToInt32(datenFelder[7]);
            zuzahlungFiktiv = Convert.ToInt32(datenFelder[8]);
            mwSt = Convert.ToByte(datenFelder[9]);
            apoVK = Convert.ToInt32(datenFelder[10]);
            apoEK = Convert.ToInt32(datenFelder[11]);
            herstellerAbgabepreis = Convert.ToInt32(datenFelder[12]);
            apoRabatt = Convert.ToInt32(datenFelder[13]);
            herstellerRabattOriginale = Convert.ToInt32(datenFelder[14]);
            herstellerRabattGenerika = Convert.ToInt32(datenFelder[15]);
            herstellerRabattPreisMora = Convert.ToInt32(datenFelder[16]);
            mehrkostenverzicht = Convert.ToInt32(datenFelder[17]);
            importKZ = Convert.ToByte(datenFelder[18]);
            rabattVertragsKZ = Convert.ToByte(datenFelder[19]);
            wertDesOriginals = Convert.ToInt32(datenFelder[20]);
            // Only the exact text '1' counts as true; '01' or 'true' give false.
            isAutIdem = datenFelder[21].Equals(TRUE);
            nichtVerfuegbarkeit = Convert.ToByte(datenFelder[22]);
            festbetrag = Convert.ToInt32(datenFelder[23]);
            artikelKennzeichen = Convert.ToByte(datenFelder[24]);
            eigenanteil = Convert.ToInt32(datenFelder[25]);
            // The constant is used as an index, so the gross profit comes from the 27th field, and
            // every line needs at least 27 fields.
            rohgewinn = Convert.ToInt32(datenFelder[SPALTEN_ANZAHL_AB_200801]);
            // Months before 201001 have no evaluation or additional-data columns, so each of their
            // positions counts as relevant and gets additional-data position 0. For example, jjmm
            // 912 takes this branch and 1001 takes the other.
            if (jjmm < 1001)
            {
                isAuswertungsRelevant = true;
                zusatzdatenPosition = 0;
            }
            else
            {
                // From 201001 on, the fields at index 27 and 28 must exist, and the relevance flag
                // again needs the exact text '1'.
                isAuswertungsRelevant = datenFelder[27].Equals(TRUE);
                zusatzdatenPosition = Convert.ToInt32(datenFelder[SPALTEN_ANZAHL_AB_201001]);
                // A 30th field is optional. When present, it overrides the pack count copied from
                // faktor, while faktor itself keeps the value of field 5.
                if (datenFelder.Length >= 30)
                {
                    packungen = Convert.ToInt32(datenFelder[29]);    // Für Packungsstatistik-Auswertung
                }
            }
        }

        public string getSQLDeleteStatement(string tableName)
        {
            // Targets every position of one prescription in one month, not a single position,
            // since stelle is not part of the condition.
            return "DELETE FROM " + tableName + " WHERE JJMM = " + jjmm.ToString() +
                   " AND PIC = " + pic.ToString();
        }

        public string getSQLInsertStatement(string tableName)
        {
            // Writes 0 into the apoIK column, the second value of the row.
            return getSQLInsertStatement(tableName, 0);
        }

        public string getSQLInsertStatement(string tableName, int apoIK)
        {
            // The VALUES list is positional, so its order must match the columns of the target
            // table: jjmm, apoIK, pic, stelle, pzn, pack count and so on. The two flags are
            // written as 1 or 0, and faktor comes last.
            return  "INSERT INTO " + tableName + " VALUES ( " +
                    jjmm + ", " +
                    apoIK + ", " +
                    pic + ", " +
                    stelle + ", " +
                    pzn + ", " +
                    packungen + ", " +
                    taxeAusgewiesen  + ", " +
                    taxeBerechnet + ", " +
                    zuzahlungBerechnet + ", " +
                    zuzahlungFiktiv + ", " +
                    mwSt + ", " +
                    apoVK + ", " +
                    apoEK + ", " +
                    herstellerAbgabepreis + ", " +
                    apoRabatt + ", " +
                    herstellerRabattOriginale + ", " +
                    herstellerRabattGenerika + ", " +
                    herstellerRabattPreisMora + ", " +
                    mehrkostenverzicht + ", " +
                    importKZ + ", " +
                    rabattVertragsKZ + ", " +
                    wertDesOriginals + ", " +
                    ((isAutIdem) ? "1, " : "0, ") + 
                    nichtVerfuegbarkeit + ", " +
                    festbetrag + ", " +
                    artikelKennzeichen + ", " +
                    eigenanteil + ", " +
                    rohgewinn + ", " +
                    ((isPackungsStatistikRelevant) ? "1," : "0,") +
                    ((isAuswertungsRelevant) ? "1," : "0,") +
                    zusatzdatenPosition + ", " +
                    faktor + 
                    ")";
        } 
    }
}
