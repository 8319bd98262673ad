/*
 * Holds the byte payloads of one prescription for export; equality and hash code depend only on
 * eRezeptId, so the byte arrays are ignored when comparing instances or putting them in sets.
 */
using System.Collections.Generic;


namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs {
    /// <summary>
    /// For Ta7-Export
    /// Transport the needed kv.Pharm.Data --> KVPharmDataExportType2XMLReader to getDsTransaktionenTA7BIDataWithStatus
    /// ReturnType of getDsTransaktionenTA7BIDataWithStatusVersion
    /// </summary>
    public class TA7ExportDTO {

        public string eRezeptId { get; set; }

        public byte[] eVerordnung { get; set; }

        public byte[] eAbgabe { get; set; }

        public byte[] quittung { get; set; }

        public TA7ExportDTO() {
        }

        public override bool Equals(object obj) {
            return obj is TA7ExportDTO dTO &&
                   eRezeptId == dTO.eRezeptId;
        }

        /// <summary>
        /// A null eRezeptId is hashed through EqualityComparer without throwing.
        /// </summary>
        public override int GetHashCode() {
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(eRezeptId);
        }
    }
}
