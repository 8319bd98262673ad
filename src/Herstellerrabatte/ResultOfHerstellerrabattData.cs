/*
 * Carries the received rebate data for one pharmacy and period: raw records, aggregated overview
 * rows and per-Betriebsstaette summaries. HerstellerrabattResource reads the kumuliert and
 * Betriebsstaetten lists in its constructor and builds all its tables from them.
 */
using De.BradeFen.CommonLib.Objects.Herstellerrabatte.DTOs;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Herstellerrabatte
{
    public class ResultOfHerstellerrabattData
    {
        public int jjjjmm {  get; set; }
        public int apoIK { get; set; }

        public List<Herstellerrabatt> listOfHerstellerrabattRawDataReceived { get; set; }
        public List<HerstellerrabatteKumuliert> listOfHerstellerrabattKumuliertReceived { get; set; }

        public List<HerstellerrabattNachBetrStKumulDTO> listOfHerstellerrabattNachBetriebsstaettenReceived { get; set; }

        /// <summary>
        /// apoIK comes before jjjjmm here, the reverse of the property order; both are int, so
        /// swapped arguments still compile.
        /// </summary>
        public ResultOfHerstellerrabattData(int apoIK, int jjjjmm, List<Herstellerrabatt> listOfHerstellerrabattRawDataReceived,
            List<HerstellerrabatteKumuliert> listOfHerstellerrabattKumuliertReceived,
            List<HerstellerrabattNachBetrStKumulDTO> listOfHerstellerrabattNachBetriebsstaettenReceived)
        {
            this.apoIK = apoIK;
            this.jjjjmm = jjjjmm;
            // The lists are stored as references, not copied, so the caller and this object share
            // the same list instances.
            this.listOfHerstellerrabattRawDataReceived = listOfHerstellerrabattRawDataReceived;
            this.listOfHerstellerrabattKumuliertReceived = listOfHerstellerrabattKumuliertReceived;
            this.listOfHerstellerrabattNachBetriebsstaettenReceived = listOfHerstellerrabattNachBetriebsstaettenReceived;
        }
    }
}
