/*
 * Holds one customer record: pharmacy and insurer identifiers, name and address, approval data and
 * open-delivery figures. Callers fill it, KundenDataResource reads it and also writes Id. Equality
 * and hashing use only versNr, so a hash-based set keeps at most one entry per insurance number,
 * whatever the other fields hold.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen.DTOs
{
    public class KundenData
    {
        /// <summary>
        /// Set by KundenDataResource.FillKundenData as 1, 2, 3… in list order, and matched later by
        /// GetKundenDataForID.
        /// </summary>
        public int Id { get; set; }
        public int apoIK { get; set; }
        public string versNr { get; set; }
        public int jjmm { get; set; }
        public string name { get; set; }
        public string vorname { get; set; }
        public string strasse { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public int kassenIK { get; set; }
        public int kostentraegerIK { get; set; }

        public DateTime Geburtsdatum { get; set; }
        public string genehmigungsNr { get; set; }
        public DateTime genehmigungsDatum { get; set; }

        /// <summary>
        /// In the customer table, zero shows as an empty cell, and only a positive count fills
        /// HasOpenDeliveries and the abJJJJ_MM column.
        /// </summary>
        public int countOfOpenDeliveries { get; set; }
        public int abJJMM { get; set; }

        public bool hasOtherPrescriptions { get; set; }

        public KundenData()
        {
        }

        public override string ToString()
        {
            return "KundenData [apoIK=" + this.apoIK + ", versNr=" + this.versNr + ", jjmm=" + this.jjmm + ", name=" + this.name + ", vorname=" + this.vorname + ", strasse=" + this.strasse + ", plz=" + this.plz + ", ort=" + this.ort + ", kassenIK=" + this.kassenIK + ", kostentraegerIK=" + this.kostentraegerIK + ", Geburtsdatum=" + this.Geburtsdatum + ", genehmigungsNr=" + this.genehmigungsNr + ", genehmigungsDatum=" + this.genehmigungsDatum + ", countOfOpenDeliveries=" + this.countOfOpenDeliveries + ", hasOtherPrescriptions=" + this.hasOtherPrescriptions + ", abJJMM=" + this.abJJMM + "]";
        }

        // relevant für Set >>> keine Irrtümlich existierende Einträge
        public override bool Equals(object obj)
        {
            KundenData other = obj as KundenData;
            if (other == null)
            {
                return false;
            }
            // Compares versNr alone, so name or address differences are ignored, and two objects
            // whose versNr are both null count as equal.
            return versNr == other.versNr;
        }

        public override int GetHashCode()
        {
            // Hashes only versNr so objects that are equal under Equals share a hash; a null
            // versNr goes through the default comparer without throwing.
            return 204908951 + EqualityComparer<string>.Default.GetHashCode(versNr);
        }
    }
}
