/*
 * Groups the detail rows of one VAT category under its id, percentage, code and label.
 * MwStUebersichtResource uses bezeichnung as table name and dictionary key, and turns
 * listOfMwstDetailDataDTO into table rows.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.MwSt.DTOs
{
    public class MwstUebersichtDTO
    {
        public long id { get; set; }

        public int mwstInProzent { get; set; }

        public int mwstKZ { get; set; }

        public string bezeichnung { get; set; }

        public List<MwstDetailDataDTO> listOfMwstDetailDataDTO { get; set; }

        public MwstUebersichtDTO()
        {
        }

        /// <summary>
        /// Prints only the size of the list, or "null" when no list is set, so the call works
        /// before the list is assigned.
        /// </summary>
        public override string ToString()
        {
            return "MwstUebersichtDTO [id=" + id + ", mwstInProzent=" + mwstInProzent + ", mwstKZ=" + mwstKZ + ", bezeichnung=" + bezeichnung + ", listOfMwstDetailDataDTO.size()=" + (listOfMwstDetailDataDTO != null ? listOfMwstDetailDataDTO.Count.ToString() : "null") + "]";
        }
    }
}
