/*
 * Bundles payment-plan entries with a closing info text in a result whose two parts can only be
 * read. The default constructor gives an empty list and an empty text.
 */
using System;
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.DTOs;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities
{
    public class ResultOfReceivedZahlungsplanData
    {
        private List<ZahlungsplanData> listOfZahlungsplanData;
        private String infoTextBearbeitungsEnde;

        public ResultOfReceivedZahlungsplanData()
        {
            this.listOfZahlungsplanData = new List<ZahlungsplanData>();
            this.infoTextBearbeitungsEnde = "";
        }

        public ResultOfReceivedZahlungsplanData(List<ZahlungsplanData> listOfZahlungsplanData, String infoTextBearbeitungsEnde)
        {
            // Keeps the given list and text as they are, without copying, and keeps a null as
            // null.
            this.listOfZahlungsplanData = listOfZahlungsplanData;
            this.infoTextBearbeitungsEnde = infoTextBearbeitungsEnde;
        }

        public String InfoTextBearbeitungsEnde
        {
            get
            {
                return infoTextBearbeitungsEnde;
            }
        }

        public List<ZahlungsplanData> ListOfZahlungsplanData
        {
            get
            {
                // Returns the stored list itself, so callers can still add or remove entries in
                // it.
                return listOfZahlungsplanData;
            }
        }
    }
}
