using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Eigenschaften einer ApothekenId.
    /// </summary>
    [XmlRoot("ApothekenId")]
    public class ApothekenId
    {
        /// <summary>
        /// IK-Nummer der Apotheke, PK
        /// </summary>
        [XmlElement("apoIK")]
        public Int32 apoIK;

        /// <summary>
        /// Abrechnungsdatum (JJMM).
        /// </summary>
        [XmlElement("jjmm")]
        public Int16 jjmm;

        /// <summary>
        /// Name der Apotheke.
        /// </summary>
        [XmlElement("apoName")]
        public string apoName;

        /// <summary>
        /// Konstruktor des ApothekenId-Objekts.
        /// </summary>
        public ApothekenId()
        {
            //Parameterlos notwendig für Serialisierung
        }

        /// <summary>
        /// Konstruktor des ApothekenId-Objekts.
        /// </summary>
        /// <param name="apoIK">IK-Nummer der Apotheke, PK.</param>
        /// <param name="jjmm">Abrechnungsdatum (JJMM).</param>
        /// <param name="apoName">Name der Apotheke.</param>
        public ApothekenId(Int32 apoIK, Int16 jjmm, String apoName)
        {
            this.apoIK = apoIK;
            this.jjmm = jjmm;
            this.apoName = apoName;
        }

        #region "get/set-Methoden"

        /// <summary>
        /// Liefert die IK-Nummer der Apotheke, PK.
        /// </summary>
        /// <returns>IK-Nummer der Apotheke, PK.</returns>
        public Int32 getApoIK() { return this.apoIK; }
        /// <summary>
        /// Liefert das Abrechnungsdatum (JJMM).
        /// </summary>
        /// <returns>Abrechnungsdatum (JJMM).</returns>
        public Int16 getJjmm() { return this.jjmm; }
        /// <summary>
        /// Liefert den Namen der Apotheke.
        /// </summary>
        /// <returns>Name der Apotheke.</returns>
        public String getApoName() { return this.apoName; }


        /// <summary>
        /// Setzt die IK-Nummer der Apotheke, PK.
        /// </summary>
        /// <param name="apoIK">IK-Nummer der Apotheke, PK.</param>
        public void setApoIK(Int32 apoIK) { this.apoIK = apoIK; }

        /// <summary>
        /// Setzt das Abrechnungsdatum (JJMM).
        /// </summary>
        /// <param name="jjmm">Abrechnungsdatum (JJMM).</param>
        public void setJjmm(Int16 jjmm) { this.jjmm = jjmm; }
        /// <summary>
        /// Setzt den Namen der Apotheke.
        /// </summary>
        /// <param name="apoName">Name der Apotheke.</param>
        public void setApoName(String apoName) { this.apoName = apoName; }
        #endregion

        /// <summary>
        /// Equality uses apoIK and jjmm only; apoName is ignored, so two objects that differ only
        /// in name are equal.
        /// </summary>
        public override bool Equals(System.Object obj)
        {
            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to ApothekenId return false.
            ApothekenId apoId = obj as ApothekenId;
            // The cast to object forces a reference comparison with null, so no overloaded ==
            // operator is used.
            if ((object)apoId == null)
            {
                return false;
            }

            // Return true if the fields match:
            return (apoIK == apoId.apoIK) && (jjmm == apoId.jjmm);
        }

        /// <summary>
        /// Hash is built from the same two fields as Equals, so equal objects give equal hashes.
        /// The fields are mutable; changing them while the object is a key in a hashed collection
        /// means it is no longer found.
        /// </summary>
        public override int GetHashCode()
        {
            // The concatenation has no separator, so different pairs can give the same string, for
            // example jjmm 1 with apoIK 23 and jjmm 12 with apoIK 3 both give "123". That only
            // causes a hash collision; Equals still separates them.
            return ((jjmm.ToString() + apoIK.ToString()).GetHashCode());
        }

    }
}
