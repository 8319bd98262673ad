/*
 * Turns one semicolon-separated test-strip line into a typed record and renders it back as one SQL
 * INSERT. The constructor parses at once, so a bad line fails at construction time. The caching
 * caller then uses getJJMMPicStelleKey to drop duplicates and may raise Rezeptanzahl, and only
 * after that builds the INSERT, which therefore carries the raised count.
 */
namespace De.BradeFen.CommonLib.Objects;

using System;
using System.Globalization;

public class BlutzuckerTeststreifenDatensatz
{
    private const string KO = ", ";
    /// <summary>
    /// Only semicolons split fields; empty fields stay as empty strings, so every column keeps its
    /// index.
    /// </summary>
    char[] trennzeichen = { ';' };

    public BlutzuckerTeststreifenDatensatz(string csvDatenzeile)
    {
        this.csvDatenzeile2Datensatz(csvDatenzeile);
    }

    public Int16 JJMM { get; set; }

    public Int32 JJJJMM { get; set; }

    public Int64 Pic { get; set; }

    public Int16 Stelle { get; set; }

    public Int32 TA1 { get; set; }

    public Int32 ApothekenIK { get; set; }

    public Int64 PZN { get; set; }

    public Int32 Packungen { get; set; }

    public Double Taxe { get; set; }

    public String VersichertenNr { get; set; }

    public Int32 KostentraegerIK { get; set; }

    public Int32 KassenIKVersichertenAusweis { get; set; }

    public String IdStapel { get; set; }

    public String AbgabeDatum { get; set; }

    public String VdekTestStreifenKennzeichen { get; set; }

    /// <summary>
    /// Never filled from the line, so it starts at 0 and holds only what a caller adds before the
    /// INSERT is built.
    /// </summary>
    public Int32 Rezeptanzahl { get; set; }

    public string getSQLInsertStatement(string tableName)
    {
        // Column order must match the table created from the resource script; text values are
        // quoted, numbers are not. Taxe is printed with the current culture and any comma is
        // turned into a point, so 1,5 under a German culture is written 1.5.
        return "INSERT INTO " + tableName + " VALUES ("
            + this.JJJJMM.ToString() + KO
            + this.JJMM.ToString() + KO
            + this.Pic.ToString() + KO
            + this.Stelle.ToString() + KO
            + this.TA1.ToString() + KO
            + this.ApothekenIK.ToString() + KO
            + this.PZN.ToString() + KO
            + this.Packungen.ToString() + KO
            + Tools.StrTran(this.Taxe.ToString(), ",", ".") + KO
            + "'" + sqlText(this.VersichertenNr) + "'" + KO
            + this.KostentraegerIK.ToString() + KO
            + this.KassenIKVersichertenAusweis.ToString() + KO
            + "'" + sqlText(this.IdStapel) + "'" + KO
            + "'" + sqlText(AbgabeDatum) + "'" + KO
            + "'" + sqlText(VdekTestStreifenKennzeichen) + "'" + KO
            + this.Rezeptanzahl.ToString() + ")";
    }

    private static string sqlText(string wert)
    {
        // Doubling single quotes keeps a value such as a'b inside its SQL literal as 'a''b'; a
        // null passes through and concatenates as an empty string, giving ''.
        return wert == null ? wert : wert.Replace("'", "''");
    }

    public void csvDatenzeile2Datensatz(string csvDatenzeile)
    {
        // A line needs at least 14 fields or the indexing throws; an empty numeric field makes
        // Convert throw.
        string[] splittedLine = csvDatenzeile.Split(this.trennzeichen);
        this.JJJJMM = Convert.ToInt32(splittedLine[0]);
        // A six-digit year-month minus 200000 gives the short form, e.g. 202403 becomes 2403,
        // which fits Int16.
        this.JJMM = (Int16)(this.JJJJMM - 200000);
        this.Pic = Convert.ToInt64(splittedLine[1]);
        this.Stelle = Convert.ToInt16(splittedLine[2]);
        this.TA1 = Convert.ToInt32(splittedLine[3]);
        this.ApothekenIK = Convert.ToInt32(splittedLine[4]);
        this.PZN = Convert.ToInt64(splittedLine[5]);
        this.Packungen = Convert.ToInt32(splittedLine[6]);
        // Only Taxe tolerates an empty field, reading it as 0.
        if (string.IsNullOrEmpty(splittedLine[7]))
        {
            this.Taxe = (double)0;
        }
        else
        {
            // A comma is swapped for a point before parsing, so the value parses the same under
            // every culture.
            this.Taxe = Convert.ToDouble(Tools.StrTran(splittedLine[7], ",", "."), CultureInfo.InvariantCulture);
        }

        this.VersichertenNr = splittedLine[8];
        this.KostentraegerIK = Convert.ToInt32(splittedLine[9]);
        this.KassenIKVersichertenAusweis = Convert.ToInt32(splittedLine[10]);
        this.IdStapel = splittedLine[11];
        this.AbgabeDatum = splittedLine[12];
        this.VdekTestStreifenKennzeichen = splittedLine[13];
    }

    public JJMMPicStelle getJJMMPicStelleKey()
    {
        // The key combines the short period, Pic and Stelle; the caching caller drops later
        // records whose key already exists.
        return new JJMMPicStelle(this.JJMM, this.Pic, this.Stelle);
    }

}
