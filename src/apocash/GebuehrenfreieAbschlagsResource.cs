/*
 * Builds a DataTable of fee-free advance payments for one pharmacy and keeps running euro totals
 * of the fee-free and the already paid amounts. The constructor takes the pharmacy IK from the
 * first list entry, defines the columns and then adds one row per entry. Cents are converted to
 * euros through Tools.GetEuroFromCent. GebuehrenfreierAbschlag holds one such entry, and its
 * equality rests on pharmacy, month and availability date.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.apocash
{
    public class GebuehrenfreieAbschlagsResource
    {
        private int apoIK;
        private List<GebuehrenfreierAbschlag> listOfGebuehrenfreierAbschlag;

        /// <summary>
        /// Running euro total that add increases for each row; it starts at 0 and can also be set
        /// from outside.
        /// </summary>
        public decimal GebuehrenfreierAbschlag
        {
            get; set;
        }

        public decimal GezahlterAbschlag
        {
            get; set;
        }

        public int ApoIK
        {
            get
            {
                return apoIK;
            }
        }

        private DataTable dt = new DataTable("GebuehrenfreieAbschlaege");

        public GebuehrenfreieAbschlagsResource(List<GebuehrenfreierAbschlag> listOfGebuehrenfreierAbschlag)
        {
            this.listOfGebuehrenfreierAbschlag = listOfGebuehrenfreierAbschlag;
            // The list needs at least one entry: an empty list throws ArgumentOutOfRangeException
            // here, and a null list throws NullReferenceException. Only the first entry's IK is
            // stored, but entries with other IKs still get rows.
            this.apoIK = listOfGebuehrenfreierAbschlag[0].apoIK;
            defineDataTable();
            generateDataTable();
        }

        public DataTable getDataTable()
        {
            return dt;
        }

        private void defineDataTable()
        {
            dt.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dt.Columns.Add("JJMM", Type.GetType("System.Int32"));
            dt.Columns.Add("Verfuegbarkeit", Type.GetType("System.DateTime"));
            dt.Columns.Add("GebuehrenfreierAbschlag", Type.GetType("System.Decimal"));
            dt.Columns.Add("GezahlterAbschlag", Type.GetType("System.Decimal"));      // um reine Abschlaege >> Einlösen >> nicht mehr verfügbar
            dt.Columns.Add("VerfuegbarerBetrag", Type.GetType("System.Decimal"));
        }

        private void generateDataTable()
        {
            foreach (GebuehrenfreierAbschlag item in listOfGebuehrenfreierAbschlag)
            {
                add(item);
            }
        }

        private void add(GebuehrenfreierAbschlag gfa)
        {
            DataRow Row;
            Row = dt.NewRow();
            Row["JJMM"] = gfa.jjmm;
            Row["ApoIK"] = gfa.apoIK;
            Row["Verfuegbarkeit"] = gfa.verfuegbarkeitsDatum;
            Row["GebuehrenfreierAbschlag"] = Tools.GetEuroFromCent(gfa.gebuehrenfreierAbschlagsBetragInCent);
            Row["GezahlterAbschlag"] = Tools.GetEuroFromCent(gfa.gezahlterAbschlagsBetragInCent);
            // The available amount is subtracted in cents before conversion, e.g. 15000 − 4000 =
            // 11000 cents, which is then converted once.
            Row["VerfuegbarerBetrag"] = Tools.GetEuroFromCent(gfa.gebuehrenfreierAbschlagsBetragInCent - gfa.gezahlterAbschlagsBetragInCent);
            // Both totals add the converted values row by row, so they match the sums of the two
            // amount columns for the rows added here.
            this.GebuehrenfreierAbschlag += Tools.GetEuroFromCent(gfa.gebuehrenfreierAbschlagsBetragInCent);
            this.GezahlterAbschlag += Tools.GetEuroFromCent(gfa.gezahlterAbschlagsBetragInCent);
            dt.Rows.Add(Row);
        }
    }

    /// <summary>
    /// Entität zur Speicherung eines einzelnen gebühren-freien Abschlags.
    /// </summary>
    public class GebuehrenfreierAbschlag
    {
        public int apoIK { set; get; }

        public int jjmm { set; get; }

        public DateTime verfuegbarkeitsDatum { get; set; }

        public Int64 gebuehrenfreierAbschlagsBetragInCent { get; set; }

        public Int64 gezahlterAbschlagsBetragInCent { get; set; }

        public GebuehrenfreierAbschlag()
        {
        }

        public override string ToString()
        {
            return "GebuehrenfreierAbschlag [verfuegbarkeitsDatum=" + this.verfuegbarkeitsDatum + ", gebuehrenfreierAbschlagsBetragInCent=" + this.gebuehrenfreierAbschlagsBetragInCent + ", gezahlterAbschlagsBetragInCent=" + this.gezahlterAbschlagsBetragInCent + ", apoIK=" + this.apoIK + ", jjmm=" + this.jjmm + "]";
        }

        // relevant für Set >>> keine Irrtümlich existierende Einträge
        public override bool Equals(object obj)
        {
            GebuehrenfreierAbschlag other = obj as GebuehrenfreierAbschlag;
            if (other == null)
            {
                return false;
            }
            // Identity is pharmacy, month and the exact availability DateTime, time of day
            // included. Amounts are ignored, so entries that differ only in amounts count as one.
            return this.apoIK == other.apoIK && this.jjmm == other.jjmm && this.verfuegbarkeitsDatum == other.verfuegbarkeitsDatum;
        }

        public override int GetHashCode()
        {
            // Combines the same three fields as Equals by repeated multiply-and-add, so equal
            // objects hash equally; overflow wraps around in the default unchecked context.
            var hashCode = 1693767237;
            hashCode = hashCode * -1521134295 + apoIK.GetHashCode();
            hashCode = hashCode * -1521134295 + jjmm.GetHashCode();
            hashCode = hashCode * -1521134295 + verfuegbarkeitsDatum.GetHashCode();
            return hashCode;
        }
    }
}
