/*
 * Presents the jobs returned by TA7Job.GetIncompleteOfDatensicherungInklAbweichendeRezeptanzahl as
 * rows of the public DataTable dtDatensicherung. The constructor defines the columns once and
 * fills the table; Refresh clears only the rows and fills again from a fresh query, so the column
 * set stays fixed. Each job becomes one row, with a status text from the JobStatus enum's
 * Description attribute, out-of-range values turned into DBNull, and a queue text built from
 * position and status.
 */
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using System;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ERezept.Datensicherung
{
    public class ERezeptDatensicherungsRessource
    {
        /// <summary>
        /// Refresh empties and refills this same instance instead of replacing it, so references
        /// held by callers stay valid.
        /// </summary>
        public DataTable dtDatensicherung = new DataTable("Datensicherung");

        /// <summary>
        /// Kapselt die Datenverwaltung der Datensicherungen.
        /// </summary>
        public ERezeptDatensicherungsRessource()
        {
            // The columns must exist before FillDatensicherungTable writes to them by name.
            DefineDataTableDatensicherung(this.dtDatensicherung);
            FillDatensicherungTable();
        }

        /// <summary>
        /// Refreshed die Daten
        /// </summary>
        public void Refresh()
        {
            // Clear removes the rows only; the columns defined in the constructor remain.
            dtDatensicherung.Clear();
            FillDatensicherungTable();
        }

        /// <summary>
        /// Holt die Daten frisch aus der Datenbank
        /// </summary>
        private void FillDatensicherungTable()
        {
            foreach (TA7Job job in TA7Job.GetIncompleteOfDatensicherungInklAbweichendeRezeptanzahl())
            {
                DataRow dr = dtDatensicherung.NewRow();

                dr["Id"] = job.Id;
                dr["Guid"] = job.Guid;
                dr["StatusId"] = job.JobStatusId;
                // The numeric JobStatusId is cast to JobStatus and shown through its Description
                // attribute, or through the member name when it has none.
                dr["Status"] = GetDescription((JobStatus)job.JobStatusId);
                dr["CurrentPage"] = job.CurrentPage;
                dr["ApoIK"] = job.ApoIK;
                dr["ApoName"] = job.Aponame;
                dr["CreateJobWorkstationname"] = job.CreateJobWorkstationname;
                dr["SaveJobWorkstationname"] = job.SaveJobWorkstationname;
                // Every row gets the user name from the current configuration, not a value stored
                // on the job.
                dr["ApokompassUser"] = Konfiguration.getBenutzer().BenutzerName;
                dr["Periode"] = Tools.GetMonatJahrAsTextFromJJMM(job.JJMM);
                // A negative Rezeptanzahl is shown as an empty cell via DBNull; zero and above are
                // stored as they are.
                if (job.Rezeptanzahl < 0)
                {
                    dr["Rezeptanzahl"] = DBNull.Value;
                }
                else
                {
                    dr["Rezeptanzahl"] = job.Rezeptanzahl;
                }
                dr["CreateDate"] = job.CreateDate;
                dr["Pfad"] = job.Pfad;
                dr["IsZipped"] = job.IsZipped ? "Ja" : "Nein";
                dr["JJMM"] = job.JJMM;

                // Dates earlier than the DATUM_01_01_1900 constant become DBNull; CreateDate above
                // is stored unchanged.
                if (job.LastModifyDate < Constants.DATUM_01_01_1900)
                {
                    dr["LastModifyDate"] = DBNull.Value;
                }
                else
                {
                    dr["LastModifyDate"] = job.LastModifyDate;
                }

                // Only positive queue positions are stored as numbers; zero and negative values
                // become DBNull.
                if (job.WarteschlangenPosition > 0)
                {
                    dr["WarteschlangenPosition"] = job.WarteschlangenPosition;
                }
                else
                {
                    dr["WarteschlangenPosition"] = DBNull.Value;
                }
                // The queue text depends on position and status: a negative position gives an
                // empty text; with status Waiting or Downloading, 0 gives the start-soon text, 1
                // gives "1 Job vor diesem Job" and 3 gives "3 Jobs vor diesem Job"; any other
                // combination leaves the column DBNull as NewRow created it.
                if (job.WarteschlangenPosition < 0)
                {
                    dr["WarteschlangenPositionText"] = string.Empty;
                }
                else if (job.WarteschlangenPosition == 0 && (job.JobStatusId == (int)JobStatus.Waiting || job.JobStatusId == (int)JobStatus.Downloading))
                {
                    dr["WarteschlangenPositionText"] = "Download startet in Kürze";
                }
                else if (job.WarteschlangenPosition > 0 && (job.JobStatusId == (int)JobStatus.Waiting || job.JobStatusId == (int)JobStatus.Downloading))
                {
                    if (job.WarteschlangenPosition > 1)
                    {
                        dr["WarteschlangenPositionText"] = string.Format("{0} Jobs vor diesem Job", job.WarteschlangenPosition);
                    }
                    else
                    {
                        dr["WarteschlangenPositionText"] = string.Format("{0} Job vor diesem Job", job.WarteschlangenPosition);
                    }
                }

                this.dtDatensicherung.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Setzt die Spalten für die Datentable Datensicherung.
        /// </summary>
        /// <param name="dt">übergebene Datensicherungs Datatable</param>
        private void DefineDataTableDatensicherung(DataTable dt)
        {
            dt.Columns.Add("Id", Type.GetType("System.Int64"));
            dt.Columns.Add("Guid", Type.GetType("System.String"));
            dt.Columns.Add("StatusId", Type.GetType("System.Int32"));
            dt.Columns.Add("Status", Type.GetType("System.String"));
            dt.Columns.Add("CurrentPage", Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", Type.GetType("System.String"));
            dt.Columns.Add("ApoIK", Type.GetType("System.Int32"));
            dt.Columns.Add("CreateJobWorkstationname", Type.GetType("System.String"));
            dt.Columns.Add("SaveJobWorkstationname", Type.GetType("System.String"));
            dt.Columns.Add("ApokompassUser", Type.GetType("System.String"));
            dt.Columns.Add("Periode", Type.GetType("System.String"));
            dt.Columns.Add("Rezeptanzahl", Type.GetType("System.Int32"));
            dt.Columns.Add("CreateDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("Pfad", Type.GetType("System.String"));
            dt.Columns.Add("IsZipped", Type.GetType("System.String"));
            dt.Columns.Add("JJMM", Type.GetType("System.Int32"));
            dt.Columns.Add("WarteschlangenPosition", Type.GetType("System.Int32"));
            dt.Columns.Add("LastModifyDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("WarteschlangenPositionText", Type.GetType("System.String"));
        }

        /// <summary>
        /// Gibt ein beschreibender Text aus der Enumeration zurück
        /// </summary>
        /// <param name="value">Enum Wert</param>
        /// <returns>descriptionAttribute der ENUM</returns>
        public string GetDescription(Enum value)
        {
            // Looks up the enum field named by value.ToString() and reads its
            // DescriptionAttribute; a value with no matching member has no such field, so GetField
            // returns null and GetCustomAttribute throws.
            System.ComponentModel.DescriptionAttribute attribute = (System.ComponentModel.DescriptionAttribute)Attribute
                .GetCustomAttribute(value.GetType().GetField(value.ToString()),
                    typeof(System.ComponentModel.DescriptionAttribute));

            // Without the attribute, the plain member name is returned.
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
