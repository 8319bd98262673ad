/*
 * Turns one semicolon-separated CSV line, or a set of given values, into a row carrying a SHA-224
 * hex fingerprint of its data. generateData strips euro signs and quotes, splits the line, parses
 * five or seven fields and then computes the fingerprint. Assignment state (image id, key,
 * assigned period and position, status) is filled in later through properties. Equals and
 * GetHashCode use the same subset of fields, which leaves out the name, the row number and the
 * assignment state. The fingerprint does include the name.
 */
using System;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.CSVAbgleich;
using De.BradeFen.CryptoLib;

namespace De.BradeFen.CommonLib.Objects.CSVAbgleich
{
    /// <summary>
    /// Erzeugt ein Objekt für die eingelesenen Zeilen der CSV-Dateien.
    /// </summary>
    public class CSVRow
    {
        public const String HEADER = "PZN";
        private int rowNr;

        private long pzn;
        private String bezeichnung;
        private int menge;
        private double vk;
        private DateTime abgabedatum;

        /// <summary>
        /// Defaults to NichtZugeordnet (0), even when a line could not be parsed.
        /// </summary>
        private PositionCore.StatusCsv status;

        /// <summary>
        /// Starts as "" instead of null, so five-field lines contribute an empty string to Equals
        /// and to the fingerprint.
        /// </summary>
        private String vorgangsId = "";
        private long imageId;
        private String aesKey;
        private int muster16Id;

        private int jjmm;
        private int apoIK;

        private int jjmmZugeordnet;
        private int positionZugeordnet;

        private String sha224Hashcode;

        /// <summary>
        /// rowNr, jjmm and apoIK are assigned before generateData because the fingerprint covers
        /// jjmm and apoIK, and the row number may replace VorgangsId.
        /// </summary>
        public CSVRow(String zeile, int rowNr, int jjmm, int apoIK, bool isVorgangsIdFromRowNr)
        {
            this.rowNr = rowNr;
            this.jjmm = jjmm;
            this.apoIK = apoIK;
            generateData(zeile, isVorgangsIdFromRowNr);
        }

        public CSVRow(int rowNr, int jjmm, int apoIK, long pzn, String artikelName, int packungen, double taxe,
            DateTime abgabedatum, String vorgangsId, int muster16Id)
        {
            this.rowNr = rowNr;
            this.jjmm = jjmm;
            this.apoIK = apoIK;
            this.pzn = pzn;
            bezeichnung = artikelName;
            menge = packungen;
            vk = taxe;
            this.abgabedatum = abgabedatum;
            status = PositionCore.StatusCsv.NichtZugeordnet;
            this.vorgangsId = vorgangsId;
            this.muster16Id = muster16Id;
            // Computed last, after every field it covers has been set.
            sha224Hashcode = GetSHA224HashcodeAsHex();
        }

        public CSVRow()
        {
        }

        private void generateData(String zeile, bool isVorgangsIdFromRowNr)
        {
            // Cleaning comes before the split, so a value such as "12,50 €" or a quoted name still
            // converts.
            zeile = GetBereinigteZeile(zeile);
            String[] itemsInLine = zeile.Split(';');
            // Expected layout: PZN;name;quantity;price;date, optionally followed by
            // VorgangsId;Muster16Id. Any other field count leaves the values at their defaults but
            // still produces a fingerprint.
            if (itemsInLine.Length == 5 || itemsInLine.Length == 7)
            {
                pzn = System.Convert.ToInt64(itemsInLine[0].Trim());
                bezeichnung = itemsInLine[1].Trim();
                menge = System.Convert.ToInt32(itemsInLine[2].Trim());
                vk = System.Convert.ToDouble(itemsInLine[3].Trim());
                // Only the first ten characters are parsed, so "01.03.2017 10:15" becomes
                // 01.03.2017. A shorter value throws.
                abgabedatum = System.Convert.ToDateTime(itemsInLine[4].Substring(0, 10));
                status = PositionCore.StatusCsv.NichtZugeordnet;
            }

            if (itemsInLine.Length == 7)
            {
                vorgangsId = itemsInLine[5].Trim();
                muster16Id = System.Convert.ToInt32(itemsInLine[6].Trim());
            }

            // Overrides any VorgangsId read from the line; row 42, for example, gets "42". This
            // makes otherwise identical lines unequal and gives them different fingerprints.
            if (isVorgangsIdFromRowNr)
            {
                vorgangsId = rowNr.ToString();
            }

            sha224Hashcode = GetSHA224HashcodeAsHex();
        }

        public bool IsZugeordnet()
        {
            // A row counts as assigned once a positive image id is set; Status is not consulted.
            return (imageId > 0);
        }

        private String GetBereinigteZeile(String zeile)
        {
            zeile = zeile.Replace("€", "");
            zeile = zeile.Replace("\"", "");
            return zeile;
        }

        public override string ToString()
        {
            return "CSVRow: " +
                   "rowNr=" + rowNr +
                   ", pzn=" + pzn +
                   ", bezeichnung=" + bezeichnung +
                   ", menge=" + menge +
                   ", vk=" + vk +
                   ", abgabedatum=" + abgabedatum +
                   ", Status=" + status +
                   ", ImageId=" + ImageId +
                   ", vorgangsId=" + vorgangsId +
                   ", muster16Id=" + muster16Id +
                   ", jjmm=" + jjmm +
                   ", apoIK=" + apoIK +
                   ", jjmmZugeordnet=" + jjmmZugeordnet +
                   ", sha224Hashcode=" + sha224Hashcode
                ;
        }

        public override bool Equals(object obj)
        {
            // Compares the parsed data plus period and pharmacy. rowNr, bezeichnung, status,
            // imageId, aesKey and the assigned period and position are ignored.
            return obj is CSVRow row &&
                   pzn == row.pzn &&
                   menge == row.menge &&
                   vk == row.vk &&
                   abgabedatum == row.abgabedatum &&
                   vorgangsId == row.vorgangsId &&
                   muster16Id == row.muster16Id &&
                   jjmm == row.jjmm &&
                   apoIK == row.apoIK;
        }

        public override int GetHashCode()
        {
            // Combines exactly the fields that Equals compares, so equal rows hash alike. The
            // multiplications wrap on overflow in C#'s default unchecked context.
            int hashCode = -1567297372;
            hashCode = hashCode * -1521134295 + pzn.GetHashCode();
            hashCode = hashCode * -1521134295 + menge.GetHashCode();
            hashCode = hashCode * -1521134295 + vk.GetHashCode();
            hashCode = hashCode * -1521134295 + abgabedatum.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(vorgangsId);
            hashCode = hashCode * -1521134295 + muster16Id.GetHashCode();
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
            return hashCode;
        }

        private String GetSHA224HashcodeAsHex()
        {
            Hasher hasher = new Hasher();
            // vk and abgabedatum go through culture-dependent ToString, so the same row hashed
            // under another culture yields a different input string.
            String inputString = pzn.ToString() +
                                 bezeichnung +
                                 menge.ToString() +
                                 vk.ToString() +
                                 abgabedatum.ToString() +
                                 vorgangsId +
                                 muster16Id.ToString() +
                                 jjmm.ToString() +
                                 apoIK;
            return hasher.getSHA224HexHash(inputString);
        }

        public int RowNr
        {
            get => rowNr;
            set => rowNr = value;
        }

        public long Pzn
        {
            get => pzn;
            set => pzn = value;
        }

        public string Bezeichnung
        {
            get => bezeichnung;
            set => bezeichnung = value;
        }

        public int Menge
        {
            get => menge;
            set => menge = value;
        }

        public double Vk
        {
            get => vk;
            set => vk = value;
        }

        public DateTime Abgabedatum
        {
            get => abgabedatum;
            set => abgabedatum = value;
        }

        public PositionCore.StatusCsv Status
        {
            get => status;
            set => status = value;
        }

        public long ImageId
        {
            get => imageId;
            set => imageId = value;
        }

        public string AesKey
        {
            get => aesKey;
            set => aesKey = value;
        }

        public string VorgangsId
        {
            get => vorgangsId;
            set => vorgangsId = value;
        }

        public int Muster16Id
        {
            get => muster16Id;
            set => muster16Id = value;
        }

        public int Jjmm
        {
            get => jjmm;
            set => jjmm = value;
        }

        public int ApoIK
        {
            get => apoIK;
            set => apoIK = value;
        }

        public int JjmmZugeordnet
        {
            get => jjmmZugeordnet;
            set => jjmmZugeordnet = value;
        }

        public int PositionZugeordnet
        {
            get => positionZugeordnet;
            set => positionZugeordnet = value;
        }

        public string Sha224Hashcode
        {
            get => sha224Hashcode;
            // No setter recomputes this value, so changing Pzn or any other covered field
            // afterwards leaves the fingerprint describing the old values.
            set => sha224Hashcode = value;
        }
    }
}
