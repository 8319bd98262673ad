/*
 * An XML-serializable record keyed by apoIK that holds three dates and three flags.
 * IsFreigeschaltet combines the flags into a single yes/no answer: a purchase enables it outright,
 * and otherwise an evaluation enables it only until it is marked as expired.
 */
using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer {
    [XmlRoot("ManagementData")]
    public class ManagementData {

        [XmlElement("apoIK")]
        public int apoIK;
        [XmlElement("evaluationDate")]
        public DateTime evaluationDate;
        [XmlElement("purchaseDate")]
        public DateTime purchaseDate;
        [XmlElement("lastChangeDate")]
        public DateTime lastChangeDate;
        [XmlElement("isPurchased")]
        public bool isPurchased;
        [XmlElement("isEvaluation")]
        public bool isEvaluation;
        [XmlElement("isEvaluationAbgelaufen")]
        public bool isEvaluationAbgelaufen;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. The object has no setters, so
        /// its fields get their values through XML or by direct field access.
        /// </summary>
        public ManagementData() {

        }

        public int getApoIK() {
            return apoIK;
        }

        public DateTime getEvaluationDate() {
            return evaluationDate;
        }

        public DateTime getPurchaseDate() {
            return purchaseDate;
        }

        public DateTime getLastChangeDate() {
            return lastChangeDate;
        }

        /// <summary>
        /// Its lower-case name means it does not override GetHashCode, so .NET collections never
        /// call it. It depends on apoIK alone: for example, apoIK 100 gives 31 * 1 + 100 = 131.
        /// </summary>
        public int hashCode() {
            int prime = 31;
            int result = 1;
            result = prime * result + apoIK;
            return result;
        }

        /// <summary>
        /// Likewise this does not override Equals, so == and hashed collections still compare
        /// references. Two instances count as equal here when their runtime types match exactly and
        /// their apoIK values are the same; dates and flags are ignored.
        /// </summary>
        public Boolean equals(Object obj) {
            if (this == obj) {
                return true;
            }
            if (obj == null) {
                return false;
            }
            if (GetType() != obj.GetType()) {
                return false;
            }
            ManagementData other = (ManagementData)obj;
            if (apoIK != other.apoIK) {
                return false;
            }
            return true;
        }

        public override string ToString() {
            return "ManagementData [apoIK=" + apoIK + ", evaluationDate=" + evaluationDate + ", purchaseDate=" + purchaseDate + ", lastChangeDate=" + lastChangeDate 
                + ", isPurchased=" + isPurchased + ", isEvaluation=" + isEvaluation + ", isEvaluationAbgelaufen=" + isEvaluationAbgelaufen + "]";
        }

        public Boolean IsPurchased() {
            return isPurchased;
        }

        public Boolean IsEvaluation() {
            return isEvaluation;
        }

        public Boolean IsEvaluationAbgelaufen() {
            return isEvaluationAbgelaufen;
        }

        /// <summary>
        /// Truth table: isPurchased true gives true whatever the other flags say. Otherwise the
        /// result is true only when isEvaluation is true and isEvaluationAbgelaufen is false, and
        /// every other combination gives false.
        /// </summary>
        public Boolean IsFreigeschaltet() {
            if (isPurchased) {
                return true;
            }

            if (isEvaluation && !isEvaluationAbgelaufen) {
                return true;
            }

            return false;
        }
    }
}
