/*
 * Builds a DataTable named RezeptNrn listing one order's prescriptions of a chosen group: those
 * selected by Auftrag against the ApoKonfig gross threshold in cents, the Sprechstundenbedarf
 * prescriptions or the BTM prescriptions. The constructor defines the four columns and fills the
 * rows at once, so the table is complete as soon as the object exists and later changes to the
 * order are not reflected.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
	public class RezeptNrResource {

        public const byte TYPE_OF_DATA_500_EURO_REZEPTE = 0;
        public const byte TYPE_OF_DATA_SPR_ST_BEDARF_REZEPTE = 1;
        public const byte TYPE_OF_DATA_BTM_REZEPTE = 2;

        private Auftrag auftrag;
        private byte typeOfData;

        DataTable dt = new DataTable("RezeptNrn");

        public RezeptNrResource(Auftrag auftrag, byte typeOfData) {
            this.auftrag = auftrag;
            this.typeOfData = typeOfData;
            generateDataTable();
        }

        public int CountOfRezepte() {
            return this.dt.Rows.Count;
        }

        public DataTable GetDataTable() {
            return dt;
        }

        private void generateDataTable() {
            defineDataTable();
            List<RezeptNr> alleRezepte = null;
            switch (typeOfData) {
                case TYPE_OF_DATA_500_EURO_REZEPTE: alleRezepte = auftrag.getAlleRezeptGesamtBrutto(ApoKonfig.apoabgleichFilterGrenzBetragInCent); break;
                case TYPE_OF_DATA_SPR_ST_BEDARF_REZEPTE: alleRezepte = auftrag.getAlleSprechStundBedarfsRezepte(); break;
                case TYPE_OF_DATA_BTM_REZEPTE: alleRezepte = auftrag.getAlleBtmRezepte(); break;
                // A typeOfData other than 0, 1 or 2 makes the constructor throw, leaving no usable
                // instance.
                default: throw new Exception("Unbekannter TypeOfData");
            }
            foreach (RezeptNr rezeptNr in alleRezepte) {
                this.add(rezeptNr);
            }
        }

        /// <summary>
        /// Column types must match the values add writes: Int64, Int16, Double and Byte for
        /// RezeptNr's long, short, double and byte.
        /// </summary>
        private void defineDataTable() {
            this.dt.Columns.Add("ImageId", Type.GetType("System.Int64"));
            this.dt.Columns.Add("RezeptNr", Type.GetType("System.Int16"));
            this.dt.Columns.Add("GesamtBrutto", Type.GetType("System.Double"));
            this.dt.Columns.Add("PlausiKategorie", Type.GetType("System.Byte"));
        }

        private void add(RezeptNr rezeptNr) {
            DataRow row = this.dt.NewRow();

            row["ImageId"] = rezeptNr.ImageId;
            row["RezeptNr"] = rezeptNr.Nr;
            // The GesamtBrutto column holds euros, converted from the cents stored in RezeptNr.
            row["GesamtBrutto"] = rezeptNr.getGesamtBruttoAsEuro();
            row["PlausiKategorie"] = rezeptNr.PlausiKategorie;

            this.dt.Rows.Add(row);
        }
    }
}
