/*
 * Parses one semicolon-separated prescription-position line into read-only fields and renders it
 * as SQL INSERT or DELETE text. The column layout depends on the period: lines before 1001 lack
 * the evaluation flag and supplementary position, which get defaults, while later lines carry them
 * and may carry a separate package count. IsPackungsStatistikRelevant is not parsed at all; it
 * stays false until a caller sets it, so the INSERT reflects it only if built afterwards.
 */
namespace De.BradeFen.CommonLib.Objects;

using System;

public class OnlineEPositionsdatensatz
{
 

    //Klassenzugriffsvariablen
    int jjmm;
    long pic;
    /// <summary>
    /// Convert.ToByte limits the position to 0 to 255 and throws above that.
    /// </summary>
    byte stelle;
    long pzn;
    int packungen;
    /// <summary>
    /// Amount fields are taken as whole integers straight from the line; this class never scales
    /// them.
    /// </summary>
    int taxeAusgewiesen;
    int taxeBerechnet;
    int zuzahlungBerechnet;
    int zuzahlungFiktiv;
    byte mwSt;
    int apoVK;
    int apoEK;
    int herstellerAbgabepreis;
    int apoRabatt;
    int herstellerRabattOriginale;
    int herstellerRabattGenerika;
    int herstellerRabattPreisMora;
    int mehrkostenverzicht;
    byte importKZ;
    byte rabattVertragsKZ;
    int wertDesOriginals;
    int eigenanteil;
    bool isAutIdem;
    byte nichtVerfuegbarkeit;
    int festbetrag;
    byte artikelKennzeichen;
    int rohgewinn;
    /// <summary>
    /// Not in the line; stays false until a caller copies it from the drug record.
    /// </summary>
    bool isPackungsStatistikRelevant;
    bool isAuswertungsRelevant;
    int zusatzdatenPosition;
    /// <summary>
    /// Raw quantity from column 4; packungen starts equal to it and may be replaced, while faktor
    /// is always written unchanged as the last INSERT value.
    /// </summary>
    int faktor;
    /// <summary>
    /// Read from column 30; it is the only key the DELETE statement uses.
    /// </summary>
    string eRezeptId;

    public string ERezeptId
    {
        get { return eRezeptId; }
    }
    public int JJMM
    {
        get { return jjmm; }
    }

    public long PIC
    {
        get { return pic; }
    }

    public int Stelle
    {
        get { return stelle; }
    }

    public long PZN
    {
        get { return pzn; }
    }

    public int Packungen
    {
        get { return packungen; }
    }

    public int TaxeAusgewiesen
    {
        get { return taxeAusgewiesen; }
    }
    public int TaxeBerechnet
    {
        get { return taxeBerechnet; }
    }
    public int ZuzahlungBerechnet
    {
        get { return zuzahlungBerechnet; }
    }

    public int ZuzahlungFiktiv
    {
        get { return zuzahlungFiktiv; }
    }
    public byte MwSt
    {
        get { return mwSt; }
    }
    public int ApoVK
    {
        get { return apoVK; }
    }
    public int ApoEK
    {
        get { return apoEK; }
    }
    public int HerstellerAbgabepreis
    {
        get { return herstellerAbgabepreis; }
    }
    public int ApoRabatt
    {
        get { return apoRabatt; }
    }
    public int HerstellerRabattOriginale
    {
        get { return herstellerRabattOriginale; }
    }
    public int HerstellerRabattGenerika
    {
        get { return herstellerRabattGenerika; }
    }
    public int HerstellerRabattPreisMora
    {
        get { return herstellerRabattPreisMora; }
    }
    public int Mehrkostenverzicht
    {
        get { return mehrkostenverzicht; }
    }
    public byte ImportKZ
    {
        get { return importKZ; }
    }
    public byte RabattVertragsKZ
    {
        get { return rabattVertragsKZ; }
    }
    public int WertDesOriginals
    {
        get { return wertDesOriginals; }
    }
    public int Eigenanteil
    {
        get { return eigenanteil; }
    }
    public bool IsAutIdem
    {
        get { return isAutIdem; }
    }
    public byte NichtVerfuegbarkeit
    {
        get { return nichtVerfuegbarkeit; }
    }
    public int Festbetrag
    {
        get { return festbetrag; }
    }
    public byte ArtikelKennzeichen
    {
        get { return artikelKennzeichen; }
    }
    public int Rohgewinn
    {
        get { return rohgewinn; }
    }
    public bool IsPackungsStatistikRelevant
    {
        get { return isPackungsStatistikRelevant; }
        set { isPackungsStatistikRelevant = value; }
    }
    /// <summary>
    /// Parsed from the line, but writable so a caller can override it before the INSERT is built.
    /// </summary>
    public bool IsAuswertungsRelevant
    {
        get { return isAuswertungsRelevant; }
        set { isAuswertungsRelevant = value; }
    }
    /// <summary>
    /// Zero for periods before 1001; writable for later adjustment.
    /// </summary>
    public int ZusatzdatenPosition
    {
        get { return zusatzdatenPosition; }
        set { zusatzdatenPosition = value; }
    }
    public int Faktor
    {
        get { return faktor; }
    }

    /// <summary>
    /// Only semicolons separate fields; empty fields keep their place.
    /// </summary>
    char[] trennzeichen = { ';' };

    //Konstanten
    const string TRUE = "1";
    // Anzahl der Spalten im Längerfristigen Gesamtdatensatz
    const int SPALTEN_ANZAHL_AB_200801 = 26;
    // Anzahl der Spalten im Datensatz ab Version 20100101 bis 201303
    const int SPALTEN_ANZAHL_AB_201001 = 28;
    const int MAX_JJJJMMTT = 99991231;

    /// <summary>
    /// Konstruktor besorgt sich vom Parameter die Daten
    /// </summary>
    /// <param name="datenzeile"></param>
    public OnlineEPositionsdatensatz(string datenzeile)
    {
        this.datenzeile2Datensatz(datenzeile);
    }

    /// <summary>
    /// Zerlegt die Datenzeile und befüllt die Felder des Datensatzes.
    /// </summary>
    /// <param name="datenzeile"></param>
    private void datenzeile2Datensatz(string datenzeile)
    {
        // Every line needs at least 31 fields because index 30 is read for every period; shorter
        // lines throw IndexOutOfRangeException, and empty numeric fields throw FormatException.
        string[] splittedLine = datenzeile.Split(this.trennzeichen);
        // Removing 200000 shortens the period, e.g. 200912 to 912 and 201303 to 1303.
        this.jjmm = Convert.ToInt32(splittedLine[0]) - 200000;
        this.pic = Convert.ToInt64(splittedLine[1]);
        this.stelle = Convert.ToByte(splittedLine[2]);
        this.pzn = Convert.ToInt64(splittedLine[3]);
        this.faktor = Convert.ToInt32(splittedLine[4]);
        // Default package count until a newer line supplies its own at column 29.
        this.packungen = this.faktor;
        this.taxeAusgewiesen = Convert.ToInt32(splittedLine[5]);
        this.taxeBerechnet = Convert.ToInt32(splittedLine[6]);
        this.zuzahlungBerechnet = Convert.ToInt32(splittedLine[7]);
        this.zuzahlungFiktiv = Convert.ToInt32(splittedLine[8]);
        // Byte fields accept 0 to 255 only; larger values throw OverflowException.
        this.mwSt = Convert.ToByte(splittedLine[9]);
        this.apoVK = Convert.ToInt32(splittedLine[10]);
        this.apoEK = Convert.ToInt32(splittedLine[11]);
        this.herstellerAbgabepreis = Convert.ToInt32(splittedLine[12]);
        this.apoRabatt = Convert.ToInt32(splittedLine[13]);
        this.herstellerRabattOriginale = Convert.ToInt32(splittedLine[14]);
        this.herstellerRabattGenerika = Convert.ToInt32(splittedLine[15]);
        this.herstellerRabattPreisMora = Convert.ToInt32(splittedLine[16]);
        this.mehrkostenverzicht = Convert.ToInt32(splittedLine[17]);
        this.importKZ = Convert.ToByte(splittedLine[18]);
        this.rabattVertragsKZ = Convert.ToByte(splittedLine[19]);
        this.wertDesOriginals = Convert.ToInt32(splittedLine[20]);
        // Only the exact text 1 sets the flag; 0, empty or true all give false.
        this.isAutIdem = splittedLine[21].Equals(TRUE);
        this.nichtVerfuegbarkeit = Convert.ToByte(splittedLine[22]);
        this.festbetrag = Convert.ToInt32(splittedLine[23]);
        this.artikelKennzeichen = Convert.ToByte(splittedLine[24]);
        this.eigenanteil = Convert.ToInt32(splittedLine[25]);
        // The constant serves as an index here: 26 is the first column after the 26 it counts.
        this.rohgewinn = Convert.ToInt32(splittedLine[SPALTEN_ANZAHL_AB_200801]);
        // Periods below 1001, i.e. up to 200912 as 912, use the older layout: every position
        // counts as evaluation-relevant and there is no supplementary position.
        if (this.jjmm < 1001)
        {
            this.isAuswertungsRelevant = true;
            this.zusatzdatenPosition = 0;
        }
        else
        {
            // From 1001 on, column 27 is the evaluation flag and column 28 the supplementary
            // position.
            this.isAuswertungsRelevant = splittedLine[27].Equals(TRUE);
            this.zusatzdatenPosition = Convert.ToInt32(splittedLine[SPALTEN_ANZAHL_AB_201001]);
            // With a 30th field the package count comes from column 29, e.g. column 4 = 2 and
            // column 29 = 6 leave faktor 2 and packungen 6.
            if (splittedLine.Length >= 30)
            {
                this.packungen = Convert.ToInt32(splittedLine[29]);
            }
        }
        // Any line feed still attached to the last field is removed, so the id matches in the
        // DELETE.
        this.eRezeptId = splittedLine[30].Replace("\n", "");
    }

    private static string sqlText(string wert)
    {
        // Doubling single quotes keeps the id inside its literal; a null concatenates as an empty
        // string.
        return wert == null ? wert : wert.Replace("'", "''");
    }

    public string getSQLDeleteStatement(string tableName)
    {
        // Removes every row in the table carrying this e-prescription id, not only this position.
        return string.Format("DELETE FROM {0} WHERE ERezeptId = '{1}'", tableName, sqlText(eRezeptId));
    }

    /// <summary>
    /// Erzeugt einen SQL-Insert-Statement für den Datensatz
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public string getSQLInsertStatement(string tableName)
    {
        // Writes 0 into the pharmacy column when no IK is given.
        return this.getSQLInsertStatement(tableName, 0);
    }

    /// <summary>
    /// Erzeugt einen SQL-Insert-Statement für den Datensatz,
    /// wobei dort noch ein Apothekenfeld hinzugefügt wird.
    /// </summary>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public string getSQLInsertStatement(string tableName, int apoIK)
    {
        // Column order differs from parse order (id first, then position, period, pharmacy IK,
        // PIC) and must match the target table; flags become 1 or 0, and faktor is the final
        // value.
        return "INSERT INTO " + tableName + " VALUES ( " +
        "'" + sqlText(this.eRezeptId) + "', " +
        this.stelle.ToString() + ", " +
        this.jjmm.ToString() + ", " +
        apoIK.ToString() + ", " +
        this.pic.ToString() + ", " +
        this.pzn.ToString() + ", " +
        this.packungen.ToString() + ", " +
        this.taxeAusgewiesen.ToString() + ", " +
        this.taxeBerechnet.ToString() + ", " +
        this.zuzahlungBerechnet.ToString() + ", " +
        this.zuzahlungFiktiv.ToString() + ", " +
        this.mwSt.ToString() + ", " +
        this.apoVK.ToString() + ", " +
        this.apoEK.ToString() + ", " +
        this.herstellerAbgabepreis.ToString() + ", " +
        this.apoRabatt.ToString() + ", " +
        this.herstellerRabattOriginale.ToString() + ", " +
        this.herstellerRabattGenerika.ToString() + ", " +
        this.herstellerRabattPreisMora.ToString() + ", " +
        this.mehrkostenverzicht.ToString() + ", " +
        this.importKZ.ToString() + ", " +
        this.rabattVertragsKZ.ToString() + ", " +
        this.wertDesOriginals.ToString() + ", " +
        (this.isAutIdem ? "1, " : "0, ") +
        this.nichtVerfuegbarkeit.ToString() + ", " +
        this.festbetrag.ToString() + ", " +
        this.artikelKennzeichen.ToString() + ", " +
        this.eigenanteil.ToString() + ", " +
        this.rohgewinn.ToString() + ", " +
        (this.isPackungsStatistikRelevant ? "1," : "0,") +
        (this.isAuswertungsRelevant ? "1," : "0,") +
        this.zusatzdatenPosition.ToString() + ", " +
        this.faktor.ToString() +
        ")";
    }
}
