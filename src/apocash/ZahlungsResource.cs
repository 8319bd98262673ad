/*
 * Holds the payment operations of one apoIK, taken from the first list entry, and mirrors them
 * into a DataTable with one row per operation. The constructor defines the columns and then adds
 * each entry through add, which converts cents to euros and turns placeholder dates and zero
 * amounts into DBNull so they show as empty cells. Lookups by id and the deletable check search
 * the original list, not the table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.apocash
{

    /// <summary>
    /// Eine Klasse für die Übergabe von Daten
    /// Client - Server
    /// </summary>
    public class ZahlungsResource
    {
        /// <summary>
        /// Set from the first entry in the constructor; an empty list throws
        /// ArgumentOutOfRangeException there, and other entries are not checked for the same apoIK.
        /// </summary>
        int apoIK = -1;

        public int ApoIK { get { return apoIK; } }

        /// <summary>
        /// Placeholder date: BeauftragtAm and OriginalZahltag values whose date part equals it are
        /// stored as DBNull.
        /// </summary>
        System.DateTime DATE_1753_01_01 = new System.DateTime(1753, 1, 1);


        List<Zahlungsvorgang> listOfZahlungsvorgaenge = null;

        DataTable dt = new System.Data.DataTable("Zahlungsvorgaenge");

        public ZahlungsResource(List<Zahlungsvorgang> listOfZahlungsvorgaenge)
        {
            this.listOfZahlungsvorgaenge = listOfZahlungsvorgaenge;
            this.apoIK = listOfZahlungsvorgaenge[0].apoIK;
            defineDataTable();
            generateDataTable();
        }

        public DataTable getDataTable()
        {
            return dt;
        }


        private void defineDataTable()
        {
            dt.Columns.Add("Id", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("BeauftragtAm", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("ZahlungAm", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("Zahlbetrag", System.Type.GetType("System.Double"));
            dt.Columns.Add("OriginalAbschlagsBetrag", System.Type.GetType("System.Double"));
            dt.Columns.Add("OriginalZahltag", System.Type.GetType("System.DateTime"));
            dt.Columns.Add("ZahlungsStatus", System.Type.GetType("System.String"));
            dt.Columns.Add("IsDeleteable", System.Type.GetType("System.Boolean"));
            dt.Columns.Add("BtnText", System.Type.GetType("System.String"));
            dt.Columns.Add("Konto", System.Type.GetType("System.String"));
            dt.Columns.Add("ZahlungsArt", System.Type.GetType("System.String"));


        }


        private void generateDataTable()
        {
            foreach (Zahlungsvorgang zvg in listOfZahlungsvorgaenge)
            {
                this.add(zvg);
            }
        }

        private void add(Zahlungsvorgang zv)
        {
            DataRow dr = dt.NewRow();

            dr["Id"] = zv.id;
            dr["ApoIK"] = zv.apoIK;

            DateTime beauftragtAmDate = zv.getBeauftragtAmDateTime();
            beauftragtAmDate = beauftragtAmDate.Date;
            // Only the date part is compared, so any time of day on that date still counts as the
            // placeholder; otherwise the full value with its time is stored.
            if (beauftragtAmDate.CompareTo(DATE_1753_01_01) == 0)
            {
                dr["BeauftragtAm"] = System.DBNull.Value;
            }
            else
            {
                dr["BeauftragtAm"] = zv.getBeauftragtAmDateTime();
            }

            // ZahlungAm gets no placeholder check and is stored as returned.
            dr["ZahlungAm"] = zv.getZahlungAmDate();
            dr["Zahlbetrag"] = Tools.getEuroFromCent(zv.zahlbetragInCent);

            // A zero amount is stored as DBNull, so a genuine zero cannot be told apart from no
            // value.
            if (zv.originalAbschlagsBetragInCent == 0)
            {
                dr["OriginalAbschlagsBetrag"] = System.DBNull.Value;
            }
            else
            {
                dr["OriginalAbschlagsBetrag"] = Tools.getEuroFromCent(zv.originalAbschlagsBetragInCent);
            }

            DateTime originalZahlungsDate = zv.getOriginalZahltagAmDate();
            originalZahlungsDate = originalZahlungsDate.Date;
            if (originalZahlungsDate.CompareTo(DATE_1753_01_01) == 0)
            {
                dr["OriginalZahltag"] = System.DBNull.Value;
            }
            else
            {
                dr["OriginalZahltag"] = zv.getOriginalZahltagAmDate();
            }

            dr["ZahlungsStatus"] = zv.zahlungsStatus;
            dr["IsDeleteable"] = zv.isDeleteable;
            // Only deletable operations get the button caption; others get an empty string.
            dr["BtnText"] = zv.isDeleteable ? "Zahlung löschen" : "";
            // Bank name and IBAN are joined with a single space between them.
            dr["Konto"] = zv.bankName + " " + zv.iban;
            dr["ZahlungsArt"] = zv.zahlungsArt;

            dt.Rows.Add(dr);
        }

        /// <summary>
        /// Returns the first operation with that id, or null.
        /// </summary>
        public Zahlungsvorgang getZahlungsvorgangForId(int id)
        {
            foreach (Zahlungsvorgang zv in listOfZahlungsvorgaenge)
            {
                if (zv.id == id)
                {
                    return zv;
                }
            }
            return null;
        }

        /// <summary>
        /// True as soon as any entry has isDeleteable set; zahlungsArt is not checked, and an empty
        /// list gives false.
        /// </summary>
        public bool isAktiveSonderzahlungVorhanden()
        {
            foreach (Zahlungsvorgang zv in listOfZahlungsvorgaenge)
            {
                if (zv.isDeleteable)
                {
                    return true;
                }
            }
            return false;
        }

    }//class ZahlungsResource
}//In namespace: De.BradeFen.CommonLib.Objects.apocash
