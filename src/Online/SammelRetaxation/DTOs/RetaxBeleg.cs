using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;
using System;
using System.Security.Cryptography;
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
    /// </summary>
    public class RetaxBeleg
    {
        #region Properties

        /// <summary>
        /// All amounts in this class are whole cents. The Get...InEuro helpers divide by 100, so
        /// 1999 becomes 19.99.
        /// </summary>
        public long sammelRetaxId { get; set; }
        public long id { get; set; }
        public int apoIK { get; set; }
        public int pic { get; set; }
        public int ta1 { get; set; }
        public long stapelId { get; set; }
        /// <summary>
        /// Billing month is stored as yyyymm, for example 202403. Equals and GetHashCode use it as
        /// part of the identity.
        /// </summary>
        public int jjjjmm { get; set; }
        /// <see cref="RetaxGruende.PREFIX"/>
        public string retaxGrund { get; set; }
        public int kostentraegerIK { get; set; }
        public string kostentraegerName { get; set; }
        /// <summary>
        /// The DateTime itself is not serialized. XML carries it as a string through
        /// HinzugefuegtAmAsString.
        /// </summary>
        [XmlIgnore]
        public DateTime hinzugefuegtAm { get; set; }
        public int rueckforderungsbetragKasse { get; set; }
        public int akzeptierterBetragApo { get; set; }
        public string gutschriftStatus { get; set; }
        public int buchungsBetrag { get; set; }
        /// <summary>
        /// Format: JJJJMM
        /// </summary>
        public int buchungAmJJJJMM { get; set; }
        public string status { get; set; }
        /// <summary>
        /// is_Erledigt is a DB-Property. It is somehow duplicated with
        /// status when status is equal to 'Erledigt'
        /// </summary>
        public bool isErledigt { get; set; }
        [XmlIgnore]
        public DateTime erledigtAm { get; set; }
        public string userNameErledigt { get; set; }
        public string sachbearbeiter { get; set; }

        /// <summary>
        /// When the element is missing from the XML, the setter never runs and hinzugefuegtAm keeps
        /// DateTime.MinValue. Serializing that again writes year 0001.
        /// </summary>
        [XmlElement("hinzugefuegtAm")]
        public string HinzugefuegtAmAsString
        {
            get { return hinzugefuegtAm.ToString("yyyy-MM-dd HH:mm:ss"); }
            // DateTime.Parse uses the current culture. The value written by the getter has to read
            // back under the culture the deserializer runs with.
            set { hinzugefuegtAm = DateTime.Parse(value); }
        }
        /// <summary>
        /// Same string round-trip as hinzugefuegtAm, including the time of day.
        /// </summary>
        [XmlElement("erledigtAm")]
        public string ErledigtAmAsString
        {
            get { return erledigtAm.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { erledigtAm = DateTime.Parse(value); }
        }
        #endregion


        /// <summary>
        /// Dieser Konstruktor wird für den Deserializer benötigt. Keine Verwendung sonst gedacht!
        /// </summary>
        public RetaxBeleg()
        {
        }

        public override string ToString()
        {
            return "RetaxBeleg [sammelRetaxId=" + sammelRetaxId + ", id=" + id + ", pic=" + pic + ", ta1="
                    + ta1 + ", stapelId=" + stapelId + ", jjjjmm=" + jjjjmm + ", apoIK=" + apoIK + ", retaxGrund=" + retaxGrund
                    + ", hinzugefuegtAm=" + hinzugefuegtAm + ", sachbearbeiter=" + sachbearbeiter + ", rueckforderungsbetragKasse=" + rueckforderungsbetragKasse
                    + ", akzeptierterBetragApo=" + akzeptierterBetragApo + ", gutschriftStatus=" + gutschriftStatus + ", buchungsBetrag=" + buchungsBetrag
                    + ", buchungAmJJJJMM=" + buchungAmJJJJMM + ", status=" + status + ", isErledigt=" + isErledigt
                    + ", erledigtAm=" + erledigtAm + ", userNameErledigt=" + userNameErledigt + "]";
        }

        /// <summary>
        /// Vergleich zweier RetaxBelege.
        /// Sie gelten als gleich, wenn ID-Nummer, TA1 und JJJJMM übereinstimmen.
        /// </summary>
        /// <param name="obj">
        /// </param>
        /// <returns>
        /// true (equals) if id, ta1 and jjjjmm are equal, ansonsten false
        /// </returns>
        public override bool Equals(object obj)
        {
            // 'as' yields null for null input and for any other type, so both return false.
            RetaxBeleg other = obj as RetaxBeleg;

            if (other == null)
            {
                return false;
            }

            // Only id, ta1 and jjjjmm decide equality. Two receipts that differ in amounts or
            // status still count as equal, for example in List.Contains or as dictionary keys.
            return this.id == other.id && this.ta1 == other.ta1 && this.jjjjmm == other.jjjjmm;
        }

        public override int GetHashCode()
        {
            // Uses exactly the three fields from Equals. Change both together, or equal objects
            // end up in different hash buckets.
            var hashCode = -103563252;
            // The multiplication overflows on purpose. Without a checked context, int arithmetic
            // wraps instead of throwing.
            hashCode = hashCode * -1521134295 + id.GetHashCode();
            hashCode = hashCode * -1521134295 + ta1.GetHashCode();
            hashCode = hashCode * -1521134295 + jjjjmm.GetHashCode();
            return hashCode;
        }
        /// <summary>
        /// Gibt den akzeptierten Retax-Betrag der Apotheke als Euro zurück.
        /// </summary>
        /// <returns></returns>
        public double GetAkzeptierterBetragDerApothekeInEuro()
        {
            // The zero branch returns the same value as the division. The result is a double, so
            // cent values like 0.1 are not exact.
            if (this.akzeptierterBetragApo == 0)
                return 0;
            else
                return (double)this.akzeptierterBetragApo / 100;
        }

        /// <summary>
        /// Gibt den Rückforderungsbetrag der Krankenkasse als Euro zurück.
        /// </summary>
        /// <returns></returns>
        public double GetRueckforderungsBetragDerKasseInEuro()
        {
            if (this.rueckforderungsbetragKasse == 0)
                return 0;
            else
                return (double)this.rueckforderungsbetragKasse / 100;
        }

        /// <summary>
        /// Gibt den Buchungsbetrag als Euro zurück.
        /// </summary>
        /// <returns></returns>
        public double GetBuchungsbetragInEuro()
        {
            if (this.buchungsBetrag == 0)
                return 0;
            else
                return (double)this.buchungsBetrag / 100;
        }

        /// <summary>
        /// Format: JJJJ-MM
        /// </summary>
        /// <returns></returns>
        internal string GetJJJJ_MM()
        {
            // Any value below 200001, including 0 for unset, gives "". Otherwise 202403 becomes
            // "2024-03", with the month padded to two digits.
            if (this.jjjjmm < 200001)
                return "";

            return string.Format("{0}-{1}", this.jjjjmm / 100, (this.jjjjmm % 100).ToString("D2"));
        }

        /// <summary>
        /// Format: JJJJ-MM
        /// </summary>
        /// <returns></returns>
        internal string GetBuchungAmJJJJ_MM()
        {
            if (this.buchungAmJJJJMM < 200001)
                return "";

            return string.Format("{0}-{1}", this.buchungAmJJJJMM / 100, (this.buchungAmJJJJMM % 100).ToString("D2"));
        }

        /// <summary>
        /// A flat copy of every property. The strings are shared, but strings are immutable, so the
        /// copy stays independent.
        /// </summary>
        public RetaxBeleg Clone()
        {
            RetaxBeleg beleg = new RetaxBeleg();
            beleg.akzeptierterBetragApo = this.akzeptierterBetragApo;
            beleg.apoIK = this.apoIK;
            beleg.buchungAmJJJJMM = this.buchungAmJJJJMM;
            beleg.buchungsBetrag = this.buchungsBetrag;
            beleg.erledigtAm = this.erledigtAm;
            beleg.gutschriftStatus = this.gutschriftStatus;
            beleg.hinzugefuegtAm = this.hinzugefuegtAm;
            beleg.id = this.id;
            beleg.isErledigt = this.isErledigt;
            beleg.jjjjmm = this.jjjjmm;
            beleg.kostentraegerIK = this.kostentraegerIK;
            beleg.kostentraegerName = this.kostentraegerName;
            beleg.pic = this.pic;
            beleg.retaxGrund = this.retaxGrund;
            beleg.rueckforderungsbetragKasse = this.rueckforderungsbetragKasse;
            beleg.sachbearbeiter = this.sachbearbeiter;
            beleg.sammelRetaxId = this.sammelRetaxId;
            beleg.stapelId = this.stapelId;
            beleg.status = this.status;
            beleg.ta1 = this.ta1;
            beleg.userNameErledigt = this.userNameErledigt;

            return beleg;
        }
        /// <summary>
        /// Gibt Monat und Jahr der Buchung als Text zurück.
        /// <b>ACHTUNG:</b> Wenn JJJJMM kleiner als 200001 z.B. 0 ist (leer) dann wird "" zurück gegeben!!
        /// </summary>
        /// <returns></returns>
        internal string GetBuchungAmMonatJahr()
        {
            // Same guard as GetBuchungAmJJJJ_MM, so Tools only ever sees values from 200001 up.
            if (this.buchungAmJJJJMM < 200001)
                return "";

            return Tools.getMonatJahrTextForJJJJMM(this.buchungAmJJJJMM);
        }
    }
}
