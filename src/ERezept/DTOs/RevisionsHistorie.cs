/*
 * Groups the RevisionsData entries of one prescription id; equality and hash code use only
 * eRezeptId, so two histories with different lists still compare equal.
 */
using De.BradeFen.CommonLib.Objects.ERezept;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs {
    public class RevisionsHistorie {

        public string eRezeptId { get; set; }

        public List<RevisionsData> listOfRevisionsData { get; set; }

        public RevisionsHistorie() {
        }

        /// <summary>
        /// Shows only the list size, or NULL when no list is set, rather than every entry.
        /// </summary>
        public override string ToString() {
            return "RevisionsHistorie [eRezeptId=" + eRezeptId + ", " +
                                       "Size of listOfRevisionsData=" + (listOfRevisionsData != null ? (listOfRevisionsData.Count.ToString()) : "NULL") +
                                       "]";
        }

        public override bool Equals(object obj) {
            return obj is RevisionsHistorie historie &&
                   eRezeptId == historie.eRezeptId;
        }

        public override int GetHashCode() {
            // EqualityComparer handles a null eRezeptId, so hashing does not throw.
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(eRezeptId);
        }
    }
}
