/*
 * Turns a list of RabattdatenDTO records into a display table and into summed totals. The
 * constructor keeps the list and defines the columns of a single shared DataTable.
 * GetRabattdatenDatensatzFor finds the first DTO that matches pic, apoIK and jjmm, clears that
 * table and refills it from the DTO's detail entries, so each call overwrites the instance
 * returned by the previous call. GetHerstellerrabatteFor looks up the same DTO and sums three cent
 * amounts into a Herstellerrabatte, and both methods return null when no DTO matches.
 */
using System.Collections.Generic;
using System.Data;
using De.BradeFen.CommonLib.Objects.Online.DTOs;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.Rabattdaten
{
    public class RabattdatenResource
    {
        /// <summary>
        /// The columns are fixed in the constructor, and the rows reflect only the latest
        /// successful GetRabattdatenDatensatzFor call.
        /// </summary>
        public DataTable dtRabattdaten { get; private set; }
        private List<RabattdatenDTO> listOfRabattdaten;

        public RabattdatenResource(List<RabattdatenDTO> listOfRabattdate)
        {
            listOfRabattdaten = listOfRabattdate;
            dtRabattdaten = new("Rabattdaten");
            DefiniereDatenstruktur(dtRabattdaten);
        }

        public DataTable GetRabattdatenDatensatzFor(int pic, int apoIK, int jjmm)
        {
            var dto = listOfRabattdaten.FirstOrDefault(e => e.pic == pic && e.apoIK == apoIK && e.jjmm == jjmm);
            // A missing DTO returns null despite the non-nullable return type and leaves the rows
            // of the earlier lookup in the table.
            if (dto == null)
                return null!;

            dtRabattdaten.Clear();
            foreach (var detailData in dto.listOfRabattdatenDetailData)
            {
                DataRow dataRow = dtRabattdaten.NewRow();
                dataRow["Stelle"] = detailData.stelle;
                // A chargenNr or chargenPos of 0 is stored as DBNull so the cell stays empty
                // instead of showing 0. The cent amounts below follow the same rule, but Taxe is
                // always converted, even when it is 0.
                if (detailData.chargenNr == 0)
                    dataRow["ChargenNr"] = System.DBNull.Value;
                else
                    dataRow["ChargenNr"] = detailData.chargenNr;
                if (detailData.chargenPos == 0)
                    dataRow["ChargenPos"] = System.DBNull.Value;
                else
                    dataRow["ChargenPos"] = detailData.chargenPos;
                dataRow["PZN"] = detailData.pzn;
                dataRow["Artikelname"] = detailData.aktikelname;
                dataRow["Form"] = detailData.form;
                // Quantity and unit are joined with a space, so 20 and "St" give "20 St".
                dataRow["MengeEinheit"] = detailData.menge + " " + detailData.einheit;
                dataRow["Packungsgroesse"] = detailData.packungsgroesse;

                if (detailData.apothekenrabattInCent == 0)
                    dataRow["ApothekenRabatt"] = System.DBNull.Value;
                else
                    dataRow["ApothekenRabatt"] = Tools.GetEuroFromCent(detailData.apothekenrabattInCent);

                dataRow["ApothekenRabattStufe"] = detailData.apothekenrabattStufe;

                if (detailData.originaleInCent == 0)
                    dataRow["Originale"] = System.DBNull.Value;
                else
                    dataRow["Originale"] = Tools.GetEuroFromCent(detailData.originaleInCent);

                if (detailData.generikaInCent == 0)
                    dataRow["Generika"] = System.DBNull.Value;
                else
                    dataRow["Generika"] = Tools.GetEuroFromCent(detailData.generikaInCent);

                if (detailData.preismoraInCent == 0)
                    dataRow["Preismora"] = System.DBNull.Value;
                else
                    dataRow["Preismora"] = Tools.GetEuroFromCent(detailData.preismoraInCent);

                dataRow["Packungen"] = detailData.packungen;
                // Whole factors lose their fraction, so 2.0 gives "2", while 1.5 keeps its
                // fractional digits in the current culture's format. The column then converts the
                // string back to decimal.
                dataRow["Faktor"] = GetFaktorDezimalAsString((decimal)detailData.faktor);
                dataRow["Taxe"] = Tools.GetEuroFromCent(detailData.taxeInCent);
                // ApoIK, PIC and JJMM come from the parent DTO and repeat on every row.
                dataRow["ApoIK"] = dto.apoIK;
                dataRow["PIC"] = dto.pic;
                dataRow["JJMM"] = dto.jjmm;
                dtRabattdaten.Rows.Add(dataRow);
            }
            return dtRabattdaten;
        }

        /// <summary>
        /// faktor % 1 is nonzero only for fractional values, and the int cast throws for whole
        /// values outside the int range.
        /// </summary>
        private string GetFaktorDezimalAsString(decimal faktor) => faktor % 1 != 0 ? faktor.ToString() : ((int)faktor).ToString() ?? "";

        /// <summary>
        /// These column names must match the keys written in GetRabattdatenDatensatzFor, because a
        /// misspelled key throws at run time.
        /// </summary>
        private void DefiniereDatenstruktur(DataTable dt)
        {
            dt.Columns.Add("Stelle", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ChargenNr", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ChargenPos", System.Type.GetType("System.Int32"));
            dt.Columns.Add("PZN", System.Type.GetType("System.Int64"));
            dt.Columns.Add("Artikelname", System.Type.GetType("System.String"));
            dt.Columns.Add("Form", System.Type.GetType("System.String"));
            dt.Columns.Add("MengeEinheit", System.Type.GetType("System.String"));
            dt.Columns.Add("Packungsgroesse", System.Type.GetType("System.String"));
            dt.Columns.Add("ApothekenRabatt", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("ApothekenRabattStufe", System.Type.GetType("System.String"));
            dt.Columns.Add("Originale", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Generika", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Preismora", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Packungen", System.Type.GetType("System.Int32"));
            dt.Columns.Add("Faktor", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("Taxe", System.Type.GetType("System.Decimal"));
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("PIC", System.Type.GetType("System.Int32"));
            dt.Columns.Add("JJMM", System.Type.GetType("System.Int32"));
        }

        public Herstellerrabatte GetHerstellerrabatteFor(int pic, int apoIK, int jjmm)
        {
            var dto = listOfRabattdaten.FirstOrDefault(e => e.pic == pic && e.apoIK == apoIK && e.jjmm == jjmm);
            if (dto == null)
                return null!;

            // Each total sums the converted amounts of all detail entries, zeros included, so an
            // empty detail list yields three zeros.
            var original = 0.0m;
            var generika = 0.0m;
            var preismora = 0.0m;
            foreach (var detailData in dto.listOfRabattdatenDetailData)
            {
                original += Tools.GetEuroFromCent(detailData.originaleInCent);
                generika += Tools.GetEuroFromCent(detailData.generikaInCent);
                preismora += Tools.GetEuroFromCent(detailData.preismoraInCent);
            }
            // The sums are passed in constructor order: original, generika, preismora.
            return new(original, generika, preismora);
        }
    }
}
