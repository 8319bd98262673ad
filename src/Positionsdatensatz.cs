using System;
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse verarbeitet für einen Eintrag die Positionsdaten aus der CSV-Datei der ZDL
    /// </summary>
    public class Positionsdatensatz
    {
        /// <summary>
        /// Zugehöriger Abrechnungsmonat als JJMM
        /// </summary>
        private int jjmm;
        /// <summary>
        /// Zugehörendes Apothekeninstitutionskennzeichen
        /// </summary>
        private int apoIK;
        /// <summary>
        /// Im Positionsdatensatz enthaltene PIC
        /// </summary>
        private long pic;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Stelle
        /// </summary>
        private byte stelle;
        /// <summary>
        /// Im Positionsdatensatz enthaltene PZN
        /// </summary>
        private long pzn;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Stückzahl / Packungsanzahl
        /// </summary>
        private int packungen;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Taxe (ausgewiesen)
        /// </summary>
        private int taxeAusgewiesen;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Taxe (berechnet)
        /// </summary>
        private int taxeBerechnet;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Zuzahlung (berechnet)
        /// </summary>
        private int zuzahlungBerechnet;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Zuzahlung (fiktiv)
        /// </summary>
        private int zuzahlungFiktiv;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Mehrwertsteuerkennzeichen
        /// </summary>
        private byte mwSt;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Apothekenverkaufspreis
        /// </summary>
        private int apoVK;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Apothekeneinkaufspreis
        /// </summary>
        private int apoEK;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Herstellerabgabepreis
        /// </summary>
        private int herstellerAbgabepreis;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Apotheken-Rabatt
        /// </summary>
        private int apoRabatt;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Hersteller-Rabatt (bei Originalen)
        /// </summary>
        private int herstellerRabattOriginale;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Hersteller-Rabatt (bei Generika)
        /// </summary>
        private int herstellerRabattGenerika;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Hersteller-Rabatt (bei Preis-Mora-Fällen)
        /// </summary>
        private int herstellerRabattPreisMora;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Mehrkostenverzichtsbetrag
        /// </summary>
        private int mehrkostenverzicht;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Importkennzeichen
        /// </summary>
        private byte importKZ;
        /// <summary>
        /// Im Positionsdatensatz enthaltene Rabatt-Vertrags-Kennzeichen
        /// </summary>
        private byte rabattVertragsKZ;
        /// <summary>
        /// Im Positionsdatensatz enthaltener Stufenpreis. Wert des Originals bzw. die
        /// Erstattungshöhe wenn das Generika NICHT aufzahlungspflichtig ist!
        /// </summary>
        private int wertDesOriginals;
        /// <summary>
        /// Im Positionsdatensatz enthaltender Kundenzahlungsanteil/Eigenanteil
        /// </summary>
        private int eigenanteil;
        /// <summary>
        /// Im Positionsdatensatz enthaltende Aut-Idem-Information als Boolean
        /// </summary>
        private bool isAutIdem;
        /// <summary>
        /// Im Positionsdatensatz enthaltende Nichtverfügbarkeits-Information
        /// </summary>
        private byte nichtVerfuegbarkeit;
        /// <summary>
        /// Im Positionsdatensatz enthaltender Festbetrag
        /// </summary>
        private int festbetrag;
        /// <summary>
        /// Im Positionsdatensatz enthaltendes Artikelkennzeichen
        /// </summary>
        private byte artikelKennzeichen;
        /// <summary>
        /// Im Positionsdatensatz enthaltender Apothekenrohgewinn
        /// </summary>
        private int rohgewinn;
        /// <summary>
        /// Indikator, ob Pos.-Satz für die Packungsstatistik (z.B. Top-10, ATC-Gruppen-Statistik) relevant ist
        /// </summary>
        private bool isPackungsStatistikRelevant;
        /// <summary>
        /// Indikator, ob Pos.-Satz für sonstige Auswertungen relevant ist
        /// </summary>
        private bool isAuswertungsRelevant;
        /// <summary>
        /// Gibt an, ob Zusatzdaten zu diesem Positionsdatensatz vorhanden sind, wenn ja wie viele
        /// </summary>
        private int zusatzdatenPosition;

        private int faktor;

        /// <summary>
        /// Gibt den zugehörenden Abrechnungsmonat (im Format JJMM) des Positionsdatensatzes zurück!
        /// </summary>
        public int JJMM 
        { 
            get { return jjmm; } 
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltene PIC wieder!
        /// </summary>
        public long PIC 
        { 
            get { return pic; } 
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltende PIC-Stelle wieder!
        /// </summary>
        public int Stelle 
        { 
            get { return stelle; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltene PZN wieder!
        /// </summary>
        public long PZN 
        { 
            get { return pzn; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltene Packungsanzahl wieder!
        /// </summary>
        public int Packungen 
        { 
            get { return packungen ; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltene Taxe (ausgewiesen) wieder!
        /// </summary>
        public int TaxeAusgewiesen 
        { 
            get { return taxeAusgewiesen; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltende Taxe (berechnet) wieder!
        /// </summary>
        public int TaxeBerechnet 
        { 
            get { return taxeBerechnet; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltende Zuzahlung (berechnet) wieder!
        /// </summary>
        public int ZuzahlungBerechnet 
        { 
            get { return zuzahlungBerechnet; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltende Zuzahlung (fiktiv) wieder!
        /// </summary>
        public int ZuzahlungFiktiv 
        { 
            get { return zuzahlungFiktiv; }
        }
        /// <summary>
        /// Gibt das im Positionsdatensatz enthaltende MwSt-Kennzeichen wieder!
        /// </summary>
        public byte MwSt 
        { 
            get { return mwSt; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Apothekenverkaufspreis wieder!
        /// </summary>
        public int ApoVK 
        { 
            get { return apoVK; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Apothekeneinkaufspreis wieder!
        /// </summary>
        public int ApoEK 
        { 
            get { return apoEK; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Herstellerabgabepreis wieder!
        /// </summary>
        public int HerstellerAbgabepreis 
        { 
            get { return herstellerAbgabepreis; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Apothekenrabatt wieder!
        /// </summary>
        public int ApoRabatt 
        { 
            get { return apoRabatt; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Herstellerrabatt (f. Originale) wieder!
        /// </summary>
        public int HerstellerRabattOriginale 
        { 
            get { return herstellerRabattOriginale; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Herstellerrabatt (f. Generika) wieder!
        /// </summary>
        public int HerstellerRabattGenerika
        {
            get { return herstellerRabattGenerika; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Herstellerrabatt (f. Preis-Mora-Fälle) wieder!
        /// </summary>
        public int HerstellerRabattPreisMora 
        { 
            get { return herstellerRabattPreisMora; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Mehrkostenverzicht wieder!
        /// </summary>
        public int Mehrkostenverzicht 
        { 
            get { return mehrkostenverzicht; }
        }
        /// <summary>
        /// Gibt das im Positionsdatensatz enthaltenden Importkennzeichen wieder!
        /// </summary>
        public byte ImportKZ 
        { 
            get { return importKZ; }
        }
        /// <summary>
        /// Gibt das im Positionsdatensatz enthaltenden Rabattvertragskennzeichen wieder!
        /// </summary>
        public byte RabattVertragsKZ 
        { 
            get { return rabattVertragsKZ; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Stufenpreis wieder! Wert des Originals bzw. die
        /// Erstattungshöhe wenn das Generika NICHT aufzahlungspflichtig ist!
        /// </summary>
        public int WertDesOriginals 
        { 
            get { return wertDesOriginals; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Eigenanteil/Kundenzahlungsanteil wieder!
        /// </summary>
        public int Eigenanteil 
        { 
            get { return eigenanteil; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltende Aut-Idem-Information als Boolean wieder!
        /// </summary>
        public bool IsAutIdem 
        { 
            get { return isAutIdem; }
        }
        /// <summary>
        /// Gibt die im Positionsdatensatz enthaltende Nichtverfügbarkeits-Information wieder!
        /// </summary>
        public byte NichtVerfuegbarkeit 
        { 
            get { return nichtVerfuegbarkeit; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Festbetrag wieder!
        /// </summary>
        public int Festbetrag 
        { 
            get { return festbetrag; }
        }
        /// <summary>
        /// Gibt das im Positionsdatensatz enthaltene Artikelkennzeichen wieder!
        /// </summary>
        public byte ArtikelKennzeichen 
        { 
            get { return artikelKennzeichen; }
        }
        /// <summary>
        /// Gibt den im Positionsdatensatz enthaltenden Apothekenrohgewinn wieder!
        /// </summary>
        public int Rohgewinn 
        { 
            get { return rohgewinn; }
        }
        /// <summary>
        /// Gibt wieder, ob der Positionsdatensatz für die Packungsstatistik relevant ist!
        /// </summary>
        public bool IsPackungsStatistikRelevant 
        { 
            get { return isPackungsStatistikRelevant; }
            set { isPackungsStatistikRelevant = value; }
        }
        /// <summary>
        /// Gibt wieder, ob der Positionsdatensatz für sonstige Auswertungen relevant ist!
        /// </summary>
        public bool IsAuswertungsRelevant 
        { 
            get { return isAuswertungsRelevant; }
            set { isAuswertungsRelevant = value; }
        }
        /// <summary>
        /// Gibt wieder, wie viele Zusatzdaten zum Positionsdatensatz gehören!
        /// </summary>
        public int ZusatzdatenPosition 
        { 
            get { return zusatzdatenPosition; }
            set { zusatzdatenPosition = value; }
        }

        public int Faktor => faktor;

        /// <summary>
        /// Beschreibt die maximale Anzahl an Spalten in der CSV-Datei der ZDL je Datensatz
        /// ACHTUNG: Als von der ZDL GEFORDERT, nicht als tatsäschlich von der ZDL gelieferten Wert!
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_200801 = 26;
        /// <summary>
        /// Beschreibt die maximale Anzahl an Spalten in der CSV-Datei der ZDL je Datensatz
        /// ACHTUNG: Als von der ZDL GEFORDERT, nicht als tatsäschlich von der ZDL gelieferten Wert!
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_201001 = 28;
        /// <summary>
        /// Beschreibt die maximale Anzahl an Spalten in der CSV-Datei der ZDL je Datensatz
        /// ACHTUNG: Als von der ZDL GEFORDERT, nicht als tatsäschlich von der ZDL gelieferten Wert!
        /// </summary>
        private const int SPALTEN_ANZAHL_AB_201501 = 29;
        /// <summary>
        /// Beschreibt das genutzte Trennzeichen in der CSV.Datei der ZDL
        /// </summary>
        private char[] trennzeichen = { ';' };
        /// <summary>
        /// Beschreibt den Indikator bzw. Text, der für TRUE in der CSV-Datei der ZDL hinterlegt ist!
        /// </summary>
        private const string TRUE = "1";
        /// <summary>
        /// Beschreibt das maximale Datum im JJJJMMTT-Format!
        /// </summary>
        private const int MAX_JJJJMMTT = 99991231;
        /// <summary>
        /// Erstellt einen neuen Positionsdatensatz aus der <paramref name="csvDataZeile"/> der Datenquelle
        /// und <i>parst</i> diese!
        /// </summary>
        /// <param name="csvDataZeile">Zeile aus der CSV-Datei der ZDL</param>
        /// <param name="jjjjmm">Abrechnungsmonat in Form JJJJMM</param>
        /// <param name="apoIK">IK der zugehörenden Apotheke</param>
        public Positionsdatensatz(string csvDataZeile, int jjjjmm, int apoIK)
        {
            // Stores the month as JJMM by dropping the century, e.g. 201503 - 200000 = 1503. This
            // gives four digits only for years 2000 to 2099.
            this.jjmm = jjjjmm - 200000;
            this.apoIK = apoIK;
            // Months before 200801 fall through to the exception. The upper bound compares a
            // JJJJMM value against a JJJJMMTT constant, so every month from 201001 onwards goes to
            // the newer layout.
            if (jjjjmm >= 200801 && jjjjmm < 201001)
            {
                doVerarbeiteCSVDatenZeileAb200801(csvDataZeile, jjjjmm);
            }
            else if (jjjjmm >= 201001 && jjjjmm < MAX_JJJJMMTT)
            {
                doVerarbeiteCSVDatenZeileAb201001(csvDataZeile, jjjjmm);
            }
            else
            {
                throw new UngueltigePositionsdatenDateiException("Die Positionsdaten für " + Tools.getMonatJahrTextForJJJJMM(jjjjmm) + " können NICHT verarbeitet werden!");
            }
        }
        /// <summary>
        /// Verarbeitet die <paramref name="csvDataZeile"/> der Datenquelle gültig ab Abrechnungsmonat 200801
        /// bis 201001
        /// </summary>
        /// <param name="csvDataZeile">Zeile aus der CSV-Datei der ZDL</param>
        /// <param name="jjjjmm">Abrechnungsmonat in Form JJJJMM</param>
        private void doVerarbeiteCSVDatenZeileAb200801(string csvDataZeile, int jjjjmm)
        {
            // Fields are split on ';' only and are not trimmed. An empty or space-padded numeric
            // field makes Convert throw a FormatException, and a byte field above 255 throws an
            // OverflowException.
            string[] pBestandteile = csvDataZeile.Split(trennzeichen);

            // Both 26 and 27 fields are accepted. A line ending in ';' yields an extra empty last
            // field, and anything in index 26 is ignored in this layout.
            if (pBestandteile.Length != SPALTEN_ANZAHL_AB_200801 && pBestandteile.Length != SPALTEN_ANZAHL_AB_200801 + 1)
            {
                throw new UngueltigePositionsdatenDateiException("Ungültige Spaltenanzahl " + pBestandteile.Length.ToString() + " statt: " + SPALTEN_ANZAHL_AB_200801.ToString());
            }
            else
            {
                this.pic = Convert.ToInt64(pBestandteile[0]);
                this.stelle = Convert.ToByte(pBestandteile[1]);
                this.pzn = Convert.ToInt64(pBestandteile[2]);
                // The quantity column is kept as Faktor and also used as the package count,
                // because this layout has no separate package column.
                this.faktor = Convert.ToInt32(pBestandteile[3]);
                this.packungen = this.faktor;
                this.taxeAusgewiesen = Convert.ToInt32(pBestandteile[4]);
                this.taxeBerechnet = Convert.ToInt32(pBestandteile[5]);
                this.zuzahlungBerechnet = Convert.ToInt32(pBestandteile[6]);
                this.zuzahlungFiktiv = Convert.ToInt32(pBestandteile[7]);
                this.mwSt = Convert.ToByte(pBestandteile[8]);
                this.apoVK = Convert.ToInt32(pBestandteile[9]);
                this.apoEK = Convert.ToInt32(pBestandteile[10]);
                this.herstellerAbgabepreis = Convert.ToInt32(pBestandteile[11]);
                this.apoRabatt = Convert.ToInt32(pBestandteile[12]);
                this.herstellerRabattOriginale = Convert.ToInt32(pBestandteile[13]);
                this.herstellerRabattGenerika = Convert.ToInt32(pBestandteile[14]);
                this.herstellerRabattPreisMora = Convert.ToInt32(pBestandteile[15]);
                this.mehrkostenverzicht = Convert.ToInt32(pBestandteile[16]);
                this.importKZ = Convert.ToByte(pBestandteile[17]);
                this.rabattVertragsKZ = Convert.ToByte(pBestandteile[18]);
                this.wertDesOriginals = Convert.ToInt32(pBestandteile[19]);
                // Only the exact text "1" counts as true. Values such as " 1" or "true" give
                // false.
                this.isAutIdem = pBestandteile[20].Equals(TRUE);
                this.nichtVerfuegbarkeit = Convert.ToByte(pBestandteile[21]);
                this.festbetrag = Convert.ToInt32(pBestandteile[22]);
                this.artikelKennzeichen = Convert.ToByte(pBestandteile[23]);
                this.eigenanteil = Convert.ToInt32(pBestandteile[24]);
                this.rohgewinn = Convert.ToInt32(pBestandteile[25]);
                // This layout has no relevance flag or Zusatzdaten column, so every record counts
                // as relevant and has no additional data.
                this.isAuswertungsRelevant = true;
                this.zusatzdatenPosition = 0;
            }
        }
        /// <summary>
        /// Verarbeitet die <paramref name="csvDataZeile"/> der Datenquelle gültig ab Abrechnungsmonat 201001!
        /// </summary>
        /// <param name="csvDataZeile">Zeile aus der CSV-Datei der ZDL</param>
        /// <param name="jjjjmm">Abrechnungsmonat in Form JJJJMM</param>
        private void doVerarbeiteCSVDatenZeileAb201001(string csvDataZeile, int jjjjmm)
        {
            string[] pBestandteile = csvDataZeile.Split(trennzeichen);

            // The newer layout has 28 fields, or 29 when the separate package count is present.
            // Unlike the older layout, no extra trailing field is allowed.
            if (pBestandteile.Length != SPALTEN_ANZAHL_AB_201001 && pBestandteile.Length != SPALTEN_ANZAHL_AB_201501)
            {
                throw new UngueltigePositionsdatenDateiException("Ungültige Spaltenanzahl " + pBestandteile.Length.ToString() + " statt: " + SPALTEN_ANZAHL_AB_201001.ToString() + " oder " + SPALTEN_ANZAHL_AB_201501.ToString());
            }
            else
            {
                this.pic = Convert.ToInt64(pBestandteile[0]);
                this.stelle = Convert.ToByte(pBestandteile[1]);
                this.pzn = Convert.ToInt64(pBestandteile[2]);
                this.faktor = Convert.ToInt32(pBestandteile[3]);
                this.packungen = this.faktor;
                this.taxeAusgewiesen = Convert.ToInt32(pBestandteile[4]);
                this.taxeBerechnet = Convert.ToInt32(pBestandteile[5]);
                this.zuzahlungBerechnet = Convert.ToInt32(pBestandteile[6]);
                this.zuzahlungFiktiv = Convert.ToInt32(pBestandteile[7]);
                this.mwSt = Convert.ToByte(pBestandteile[8]);
                this.apoVK = Convert.ToInt32(pBestandteile[9]);
                this.apoEK = Convert.ToInt32(pBestandteile[10]);
                this.herstellerAbgabepreis = Convert.ToInt32(pBestandteile[11]);
                this.apoRabatt = Convert.ToInt32(pBestandteile[12]);
                this.herstellerRabattOriginale = Convert.ToInt32(pBestandteile[13]);
                this.herstellerRabattGenerika = Convert.ToInt32(pBestandteile[14]);
                this.herstellerRabattPreisMora = Convert.ToInt32(pBestandteile[15]);
                this.mehrkostenverzicht = Convert.ToInt32(pBestandteile[16]);
                this.importKZ = Convert.ToByte(pBestandteile[17]);
                this.rabattVertragsKZ = Convert.ToByte(pBestandteile[18]);
                this.wertDesOriginals = Convert.ToInt32(pBestandteile[19]);
                this.isAutIdem = pBestandteile[20].Equals(TRUE);
                this.nichtVerfuegbarkeit = Convert.ToByte(pBestandteile[21]);
                this.festbetrag = Convert.ToInt32(pBestandteile[22]);
                this.artikelKennzeichen = Convert.ToByte(pBestandteile[23]);
                this.eigenanteil = Convert.ToInt32(pBestandteile[24]);
                this.rohgewinn = Convert.ToInt32(pBestandteile[25]);
                // The constant 26 is used here as a column index, pointing at the first field
                // after the 26 base columns (index 26). The Zusatzdaten count follows at index 27.
                this.isAuswertungsRelevant = pBestandteile[SPALTEN_ANZAHL_AB_200801].Equals(TRUE);
                this.zusatzdatenPosition = Convert.ToInt32(pBestandteile[27]);

                // Only the 29-field layout carries its own package count at index 28. It overrides
                // the package count taken from Faktor, while Faktor itself keeps the quantity
                // column.
                if(pBestandteile.Length == SPALTEN_ANZAHL_AB_201501)
                {
                    this.packungen = Convert.ToInt32(pBestandteile[SPALTEN_ANZAHL_AB_201001]);
                }
            }
        }
        /// <summary>
        /// Baut als String die für den Positionsdatensatz nötige INSERT-Anweisung
        /// inkl. Werten für die zu der Datenbank zugehörige Tabelle "Positionsdaten"
        /// </summary>
        /// <returns>Die INSERT-Query inkl. Werten für das Ausführen in einem SQL-Query-Kontext</returns>
        public String getSQLInsertStatement()
        {
            // No column list is given, so the 32 values must stay in the exact column order of the
            // table "Positionsdaten". Adding, removing or reordering a field here requires the
            // same change in the table. All values are numeric or 0/1 flags, so none are quoted.
            return "INSERT INTO Positionsdaten VALUES ( "
                + jjmm.ToString() + ", "
                + apoIK.ToString() + ", "
                + pic.ToString() + ", "
                + stelle.ToString() + ", "
                + pzn.ToString() + ", "
                + packungen.ToString() + ", "
                + taxeAusgewiesen.ToString() + ", "
                + taxeBerechnet.ToString() + ", "
                + zuzahlungBerechnet.ToString() + ", "
                + zuzahlungFiktiv.ToString() + ", "
                + mwSt.ToString() + ", "
                + apoVK.ToString() + ", "
                + apoEK.ToString() + ", "
                + herstellerAbgabepreis.ToString() + ", "
                + apoRabatt.ToString() + ", "
                + herstellerRabattOriginale.ToString() + ", "
                + herstellerRabattGenerika.ToString() + ", "
                + herstellerRabattPreisMora.ToString() + ", "
                + mehrkostenverzicht.ToString() + ", "
                + importKZ.ToString() + ", "
                + rabattVertragsKZ.ToString() + ", "
                + wertDesOriginals.ToString() + ", "
                + ((this.isAutIdem == true) ? "1, " : "0, ")
                + nichtVerfuegbarkeit.ToString() + ", "
                + festbetrag.ToString() + ", "
                + artikelKennzeichen.ToString() + ", "
                + eigenanteil.ToString() + ", "
                + rohgewinn.ToString() + ", "
                + ((this.isPackungsStatistikRelevant == true) ? "1," : "0,")
                + ((this.isAuswertungsRelevant == true) ? "1," : "0,")
                + zusatzdatenPosition.ToString() + ", "
                + this.faktor.ToString()
                + ")";
        }
    }
}
