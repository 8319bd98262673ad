/*
 * Groups the jobs from TA7Job.GetCompletedHistorieOfDatensicherung into one DataTable per ApoIK,
 * each created on demand the first time that ApoIK appears, and hands out the table for a given
 * ApoIK. Refresh clears the rows of every existing table and then refills. Tables once created
 * therefore stay in the dictionary and keep their identity, even when an ApoIK no longer has jobs.
 */
using De.BradeFen.CommonLib.Objects.ERezept.Entities;
using System;
using System.Collections.Generic;
using System.Data;

namespace De.BradeFen.CommonLib.Objects.ERezept.Datensicherung
{
    public class HistorieERezeptDatensicherungsResource
    {
        //
        // Member
        //
        Dictionary<int, DataTable> dicOfApoIKDataTables = new Dictionary<int, DataTable>();

        /// <summary>
        /// Kapselt die Datenverwaltung der Datensicherungshistorie
        /// </summary>
        public HistorieERezeptDatensicherungsResource()
        {
            this.FillHistorienTable();
        }

        /// <summary>
        /// Refreshed die Historien-Datenstruktur
        /// </summary>
        public void Refresh()
        {
            foreach (DataTable dt in this.dicOfApoIKDataTables.Values)
            {
                dt.Clear();
            }

            this.FillHistorienTable();
        }

        public DataTable GetDataTableForApoIK(int apoIK)
        {
            DataTable dt = null;
            // Returns null for an ApoIK that has had no job since construction; after a Refresh,
            // an ApoIK whose jobs are gone gets its existing, now empty table.
            dicOfApoIKDataTables.TryGetValue(apoIK, out dt);

            return dt;
        }


        /// <summary>
        /// Holt die Daten frisch aus der DAtenbank
        /// </summary>
        private void FillHistorienTable()
        {
            foreach (var job in TA7Job.GetCompletedHistorieOfDatensicherung())
            {
                int apoIK = job.ApoIK;
                DataTable dataTable = null;
                // The first job of an ApoIK creates and registers its table; later jobs of the
                // same ApoIK append to it.
                this.dicOfApoIKDataTables.TryGetValue(apoIK, out dataTable);
                if (dataTable == null)
                {
                    dataTable = new DataTable("Historie-" + apoIK);
                    this.DefineDataTableHistorie(dataTable);
                    this.dicOfApoIKDataTables.Add(apoIK, dataTable);
                }

                DataRow dr = dataTable.NewRow();

                dr["RowNr"] = job.Id;
                dr["Guid"] = job.Guid;
                dr["JJMM"] = job.JJMM;
                // Adding 200000 puts 20 in front of the two-digit year, turning the four-digit
                // JJMM into the six-digit JJJJMM form this text helper takes.
                dr["Periode"] = Tools.getMonatJahrTextForJJJJMM(job.JJMM + 200000);
                dr["CurrentPage"] = job.CurrentPage;
                if (job.Rezeptanzahl < 0)
                {
                    dr["Rezeptanzahl"] = DBNull.Value;
                }
                else
                {
                    dr["Rezeptanzahl"] = job.Rezeptanzahl;
                }
                dr["CreateJobWorkstationname"] = job.CreateJobWorkstationname;
                dr["SaveJobWorkstationname"] = job.SaveJobWorkstationname;
                // Taken from the job itself, unlike the current-user value used in
                // ERezeptDatensicherungsRessource.
                dr["ApokompassUser"] = job.ApokompassUser;
                dr["Pfad"] = job.Pfad;
                // A CompletedDate up to and including the DATUM_01_01_1900 constant becomes
                // DBNull; LastModifyDate and CreateDate below are stored without such a check.
                if (job.CompletedDate <= Constants.DATUM_01_01_1900)
                {
                    dr["CompletedDate"] = DBNull.Value;
                }
                else
                {
                    dr["CompletedDate"] = job.CompletedDate;
                }
                dr["LastModifyDate"] = job.LastModifyDate;
                dr["CreateDate"] = job.CreateDate;
                dr["IsZipped"] = job.IsZipped ? "Ja" : "Nein";
                dr["JobStatusId"] = job.JobStatusId;
                // This uses the same description lookup as ERezeptDatensicherungsRessource, so a
                // JobStatusId without a matching enum member makes it throw.
                dr["JobStatus"] = GetDescription((JobStatus)job.JobStatusId);


                dataTable.Rows.Add(dr);
            }
        }

        /// <summary>
        /// Gibt ein beschreibender Text aus der Enumeration zurück
        /// </summary>
        /// <param name="value">Enum Wert</param>
        /// <returns>descriptionAttribute der ENUM</returns>
        public String GetDescription(Enum value)
        {
            System.ComponentModel.DescriptionAttribute attribute = (System.ComponentModel.DescriptionAttribute)Attribute
                .GetCustomAttribute(value.GetType().GetField(value.ToString()),
                    typeof(System.ComponentModel.DescriptionAttribute));

            return attribute == null ? value.ToString() : attribute.Description;
        }

        private void DefineDataTableHistorie(DataTable dt)
        {
            dt.Columns.Add("RowNr", Type.GetType("System.Int64"));
            dt.Columns.Add("Guid", Type.GetType("System.String"));
            dt.Columns.Add("JJMM", Type.GetType("System.Int32"));
            dt.Columns.Add("Periode", Type.GetType("System.String"));
            dt.Columns.Add("CreateJobWorkstationname", Type.GetType("System.String"));
            dt.Columns.Add("SaveJobWorkstationname", Type.GetType("System.String"));
            dt.Columns.Add("ApokompassUser", Type.GetType("System.String"));
            dt.Columns.Add("CurrentPage", Type.GetType("System.Int32"));
            dt.Columns.Add("Rezeptanzahl", Type.GetType("System.Int32"));
            dt.Columns.Add("Pfad", Type.GetType("System.String"));
            dt.Columns.Add("CompletedDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("LastModifyDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("CreateDate", Type.GetType("System.DateTime"));
            dt.Columns.Add("IsZipped", Type.GetType("System.String"));
            dt.Columns.Add("JobStatus", Type.GetType("System.String"));
            dt.Columns.Add("JobStatusId", Type.GetType("System.Int32"));
        }
    }
}
