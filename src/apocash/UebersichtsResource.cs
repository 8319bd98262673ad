/*
 * Turns a list of overview entries into a DataTable for display and keeps both in step. The
 * constructor stores the list and the fee-free Abschlag container, replaces each entry's apoName
 * with the name looked up through PrivatePublicOnlineKey, defines the columns and fills one row
 * per entry. refreshDataForApoIK swaps in new entries for one apoIK and rebuilds all rows in the
 * same table. getJJJJMM and getStandDatumUhrzeit read only the first entry.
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
    public class UebersichtsResource
    {
		/// <summary>
		/// Must be non-null before rows are built, since every row asks it for that apoIK's
		/// fee-free Abschlag.
		/// </summary>
		GebuehrenfreierAbschlagsContainer gebuehrenfreierAbschlagsContainer = null;

        List<UebersichtsdatenV2> listOfUebersichtsdatenV2 = null;
        public List<UebersichtsdatenV2> ListOfUebersichtsDataV2 { get { return listOfUebersichtsdatenV2; } }

        /// <summary>
        /// Created once; columns are added only in the constructor, so refreshes reuse the same
        /// table object and column set.
        /// </summary>
        DataTable dt = new System.Data.DataTable("Uebersichtsdaten");

		public UebersichtsResource(List<UebersichtsdatenV2> listOfUebersichtsdatenV2, GebuehrenfreierAbschlagsContainer gebuehrenfreierAbschlagsContainer)
        {
			this.listOfUebersichtsdatenV2 = listOfUebersichtsdatenV2;
			this.gebuehrenfreierAbschlagsContainer = gebuehrenfreierAbschlagsContainer;
			// Names must be set first because generateDataTable copies apoName into each row.
			doAktualisiereApoNameWithPPOK();
            defineDataTable();
            generateDataTable();
        }

        private void doAktualisiereApoNameWithPPOK()
        {
            foreach (UebersichtsdatenV2 uddV2 in listOfUebersichtsdatenV2)
            {
                uddV2.apoName = PrivatePublicOnlineKey.GetPPOKforApoIK(uddV2.apoIK).ApoName ;
            }
        }

		public DataTable getDataTable()
        {
            return dt;
        }

		public bool hasGebuehrenfreieAbschlaege()
		{
			return gebuehrenfreierAbschlagsContainer.hasGebuehrenfreieAbschlaege();
		}

        private void defineDataTable()
        {
            dt.Columns.Add("ApoIK", System.Type.GetType("System.Int32"));
            dt.Columns.Add("ApoName", System.Type.GetType("System.String"));
            // Cent amounts become euro Double values via Tools.getEuroFromCent, while the two
            // Abschlag columns take Decimal values as the container returns them.
            dt.Columns.Add("BereitsAusgezahlteBetraege", System.Type.GetType("System.Double"));
            dt.Columns.Add("AnstehendeZahlungAsString", System.Type.GetType("System.String"));
            dt.Columns.Add("VerfuegbarerBetrag", System.Type.GetType("System.Double"));
            dt.Columns.Add("Komentar", System.Type.GetType("System.String"));
            dt.Columns.Add("EMailAdresse", System.Type.GetType("System.String"));
			dt.Columns.Add("GebuehrenfreierAbschlag", System.Type.GetType("System.Decimal"));
			dt.Columns.Add("GezahlterAbschlag", System.Type.GetType("System.Decimal"));
		}


        private void generateDataTable()
        {

            foreach (UebersichtsdatenV2 uddV2 in listOfUebersichtsdatenV2)
            {
                DataRow dr = dt.NewRow();

                dr["ApoIK"] = uddV2.apoIK;
                dr["ApoName"] = uddV2.apoName;
                dr["BereitsAusgezahlteBetraege"] = Tools.getEuroFromCent(uddV2.bereitsAusgezahlteBetraegeInCent);
                // Strings up to 15 characters get a euro sign: "1.234,56" becomes "1.234,56 €";
                // longer text stays unchanged.
                dr["AnstehendeZahlungAsString"] = uddV2.anstehendeZahlungAsString.Length > 15 ? uddV2.anstehendeZahlungAsString : uddV2.anstehendeZahlungAsString + " €";
                dr["VerfuegbarerBetrag"] = Tools.getEuroFromCent(uddV2.verfuegbarerBetragInCent);
                dr["Komentar"] = uddV2.kommentar;
                dr["EMailAdresse"] = uddV2.eMailAdresse;


				GebuehrenfreieAbschlagsResource gar = gebuehrenfreierAbschlagsContainer.getGebuehrenfreierAbschlagResourceForApoIK(uddV2.apoIK);
				if (gar == null)
				{
					// No container entry for this apoIK leaves both Abschlag cells as DBNull.
					dr["GebuehrenfreierAbschlag"] = System.DBNull.Value;
					dr["GezahlterAbschlag"] = System.DBNull.Value;
				}
				else
				{
					dr["GebuehrenfreierAbschlag"] = gar.GebuehrenfreierAbschlag;
					dr["GezahlterAbschlag"] = gar.GezahlterAbschlag;
				}

				dt.Rows.Add(dr);
            }
        }


        /// <summary>
        /// Returns the first entry with that apoIK, or null.
        /// </summary>
        public UebersichtsdatenV2 getUebersichtsDataForApoIK(int apoIK)
        {
            foreach (UebersichtsdatenV2 uddV2 in listOfUebersichtsdatenV2)
            {
                if (uddV2.apoIK == apoIK)
                {
                    return uddV2;
                }
            }
            return null;
        }


        public int getJJJJMM()
        {
            // Example: a jjmm of 2403 gives 202403. An empty list throws
            // ArgumentOutOfRangeException.
            return listOfUebersichtsdatenV2[0].jjmm + 200000;
        }


        public void refreshDataForApoIK(List<UebersichtsdatenV2> refreshedListOfUebersichtsdatenForApoIK)
        {
            // The apoIK comes from the first new entry only; every new entry is appended whatever
            // its apoIK, and an empty list throws.
            int apoIK = refreshedListOfUebersichtsdatenForApoIK[0].apoIK;

            List<UebersichtsdatenV2> refreshedListOfUebersichtsdatenV2 = new List<UebersichtsdatenV2>();

            // Entries of other apoIKs keep their order; the new ones go to the end, so row order
            // changes after a refresh.
            foreach(UebersichtsdatenV2 uddV2 in listOfUebersichtsdatenV2)
            {
                if (apoIK != uddV2.apoIK)
                {
                    refreshedListOfUebersichtsdatenV2.Add(uddV2);
                }
            }

            foreach (UebersichtsdatenV2 uddV2 in refreshedListOfUebersichtsdatenForApoIK)
            {
                uddV2.apoName = PrivatePublicOnlineKey.GetPPOKforApoIK(uddV2.apoIK).ApoName;
                refreshedListOfUebersichtsdatenV2.Add(uddV2);
            }

            this.listOfUebersichtsdatenV2 = refreshedListOfUebersichtsdatenV2;
            // Clear drops rows but keeps the columns, so generateDataTable can refill the same
            // table; the fee-free container is not refreshed.
            dt.Clear();
            generateDataTable();

        }

        public string getStandDatumUhrzeit()
        {
            return listOfUebersichtsdatenV2[0].DDpMMpYYYYleerHHdMMdSSFromNavision;
        }



    }//class UebersichtsResource

}//In namespace: De.BradeFen.CommonLib.Objects.apocash
