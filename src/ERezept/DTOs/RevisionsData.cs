/*
 * Carries one entry of a prescription's revision history: status values, a revision id and a
 * timestamp that XML serialization writes through a formatted string. Two instances are equal when
 * their revisionsId matches, whatever the other fields hold, and the hash code follows the same
 * id.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs {

    public class RevisionsData {

        public string fiveRxStatusText { get; set; }

        public Int32 fiveRxStatus { get; set; }

        [XmlIgnore]
        public DateTime zeitpunkt { get; set; }
        [XmlElement("zeitpunkt")]
        public string QuittungsDatumAsString {
            // Keeps seconds in 24-hour form, so milliseconds are lost on a round trip; parsing
            // uses the current culture and throws on null or bad text.
            get { return zeitpunkt.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { this.zeitpunkt = DateTime.Parse(value); }
        }

        public Int64 revisionsId { get; set; }

        public string revisionsStatusText { get; set; }

        public RevisionsData() {
        }

        public override string ToString() {
            return "RevisionsData [" +
                   "fiveRxStatusText=" + fiveRxStatusText +
                   ", fiveRxStatus=" + fiveRxStatus +
                   ", zeitpunkt=" + zeitpunkt.ToString() +
                   ", revisionsId=" + revisionsId +
                   ", revisionsStatusText=" + revisionsStatusText +
                   "]";
        }

        public override bool Equals(object obj) {
            return obj is RevisionsData data &&
                   revisionsId == data.revisionsId;
        }

        public override int GetHashCode() {
            return -1180715196 + revisionsId.GetHashCode();
        }
    }
}
