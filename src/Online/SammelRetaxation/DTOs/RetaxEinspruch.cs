using System;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs
{
    /// <summary>
    /// Kapselt Daten des HOP-SammlRetaxation Moduls.
    /// <para>
    /// Wir halten uns an die TCP-Schnittstellen Notation:
    /// - Benennung der Felder und der sog BerhaupteGetter nach Tabellenspalten
    /// - CapsulateGetterSetter und Konstruktor nach TCP-Praefix und dann Spaltennamen
    /// </para>
    /// <para>Die Entität verfügt über einen einspruchTextZippedBase64-Getter und -Setter,
    /// da wir das Anschreiben im RTF-Format in einem BLOB gespeichert haben.
    /// </para>
    /// </summary>
    public class RetaxEinspruch
    {
        /// <summary>
        /// nr is not serialized. After deserialization it is 0 on every objection until a caller
        /// assigns it. GetRetaxEinspruchByNr in SammelRetax depends on it being set.
        /// </summary>
        [XmlIgnore]
        public int nr { get; set; }
        public long sammelRetaxId { get; set; }
        public long id { get; set; }
        public string betreff { get; set; }
        public string optionalBetreff { get; set; }
        /// <summary>
        /// Holds the compressed RTF letter as Base64. AnschreibenAsRTFByteArray reverses both
        /// steps.
        /// </summary>
        public string einspruchTextZippedBase64 { get; set; }
        [XmlIgnore]
        public DateTime einspruchVom { get; set; }
        public string status { get; set; }
        public string pruefZentrumName { get; set; }
        public string strasse { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public string optionalTextPruefzentrum { get; set; }
        public string sachbearbeiter { get; set; }
        [XmlIgnore]
        public DateTime hinzugefuegtAm { get; set; }

        #region Hilfsgetter
        [XmlElement("hinzugefuegtAm")]
        public string HinzugefuegtAmAsString
        {
            get { return hinzugefuegtAm.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { hinzugefuegtAm = DateTime.Parse(value); }
        }

        /// <summary>
        /// Only the date is written, so the time of day of einspruchVom is lost after an XML
        /// round-trip.
        /// </summary>
        [XmlElement("einspruchVom")]
        public string EinspruchVomAsString
        {
            get { return einspruchVom.ToString("yyyy-MM-dd"); }
            set { einspruchVom = DateTime.Parse(value); }
        }

        #endregion
        /// <summary>
        /// Dieser Konstruktor wird für den Deserializer benötigt. Keine Verwendung sonst gedacht!
        /// </summary>
        public RetaxEinspruch()
        {
        }

        public override string ToString()
        {
            return "RetaxEinspruch [sammelRetaxId=" + sammelRetaxId + ", id=" + id + ", betreff=" + betreff
                    + ", optionalBetreff=" + optionalBetreff + ", einspruchTextZippedBase64=" + einspruchTextZippedBase64
                    + ", einspruchVom=" + einspruchVom + ", status=" + status + ", pruefZentrumName="
                    + pruefZentrumName + ", strasse=" + strasse + ", plz=" + plz + ", ort=" + ort + ", optionalTextPruefzentrum=" +
                    "" + optionalTextPruefzentrum + ", hinzugefuegtAm=" + hinzugefuegtAm + ", sachbearbeiter=" + sachbearbeiter + "]";
        }


        /// <summary>
        /// Vergleich zweier RetaxEinsprüche.
        /// Sie gelten als gleich, wenn die ID-Nummern gleich sind.
        /// </summary>
        /// <param name="obj">
        /// </param>
        /// <returns>
        /// true (equals) if id == id, ansonsten false
        /// </returns>
        public override bool Equals(object obj)
        {
            RetaxEinspruch other = obj as RetaxEinspruch;
            if (other == null)
            {
                return false;
            }

            // Identity is id alone. Unsaved objections that share the same id compare equal.
            return this.id == other.id;
        }

        public override int GetHashCode()
        {
            // Depends only on id, matching Equals. The addition may wrap without an exception.
            int hashCode = 1877310944;
            hashCode = hashCode + id.GetHashCode();
            return hashCode;
        }


        /// <summary>
        /// Gibt das Anschreiben im RTF-Format als ByteArray zurück.
        /// </summary>
        /// <returns>Wenn der einspruchTextZippedBase64-String null oder leer ist, 
        /// wird ein leerer Text als Byte-Array zurückgegegeben.</returns>
        public byte[] AnschreibenAsRTFByteArray()
        {
            // null or "" gives a zero-length array, not null, so callers can write it out
            // directly.
            if (string.IsNullOrEmpty(this.einspruchTextZippedBase64))
                return System.Text.Encoding.UTF8.GetBytes("");

            // An invalid Base64 string makes Convert.FromBase64String throw FormatException.
            // Nothing here catches it.
            return Zipping.DekomprimiereDaten(Convert.FromBase64String(this.einspruchTextZippedBase64));
        }

        /// <summary>
        /// Copies nr as well, so a clone can still be found by GetRetaxEinspruchByNr.
        /// </summary>
        public RetaxEinspruch Clone()
        {
            RetaxEinspruch einspruch = new RetaxEinspruch();

            einspruch.betreff = betreff;
            einspruch.einspruchTextZippedBase64 = einspruchTextZippedBase64;
            einspruch.einspruchVom = einspruchVom;
            einspruch.hinzugefuegtAm = hinzugefuegtAm;
            einspruch.id = id;
            einspruch.nr = nr;
            einspruch.optionalBetreff = optionalBetreff;
            einspruch.optionalTextPruefzentrum = optionalTextPruefzentrum;
            einspruch.ort = ort;
            einspruch.plz = plz;
            einspruch.pruefZentrumName = pruefZentrumName;
            einspruch.sachbearbeiter = sachbearbeiter;
            einspruch.sammelRetaxId = sammelRetaxId;
            einspruch.status = status;
            einspruch.strasse = strasse;

            return einspruch;
        }

        /// <summary>
        /// Gibt das Anschreiben im BASE64-Format als String zurück.
        /// </summary>
        /// <returns>Das Anschreiben im BASE64-Format.</returns>
        internal string AnschreibenAsBase64()
        {
            // Returns Base64 of the uncompressed RTF. This differs from einspruchTextZippedBase64,
            // which is Base64 of the compressed data.
            return Convert.ToBase64String(AnschreibenAsRTFByteArray());
        }
    }
}
