/*
 * Holds one collective retaxation case, with its receipts and objections, for display and for XML
 * transfer. Date members are hidden from XmlSerializer and travel through string properties that
 * format and parse them; the two private timestamps reach the XML only that way. Amounts are whole
 * cents that the getters turn into euros, and booking months are six-digit year-month integers.
 * Clone and CopyMembersTo copy every scalar member and rebuild both child lists from clones of the
 * elements, so the copy shares no list or child object with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs
{
    /// <summary>
    /// Schwach typisierter Parameter(Wrapper)-DTO.
    /// Metadaten eines Downloadpaketes der RetaxStelle
    /// einer ARGE. In erster Linie zu Anzeigezwecken gedacht.
    /// Hintergrund sind die laufenden, aber nicht die mit
    /// einem Ergebnis abgeschlossenen, Sammelretaxvorgänge.
    /// 
    /// DTO hier für die Memory-Cache.
    /// </summary>
    public class SammelRetax
    {
        #region Properties
        /// <summary>
        /// The only identity of the case: Equals and GetHashCode compare this value alone.
        /// </summary>
        public long id { get; set; }
        public string vorgangsNr { get; set; }
        public int apoIK { get; set; }
        /// <summary>
        /// DateTime members carry XmlIgnore and are serialized through the string properties in the
        /// helper region.
        /// </summary>
        [XmlIgnore]
        public DateTime angelegtAm { get; set; }
        [XmlIgnore]
        public DateTime retaxVom { get; set; }
        public string kategorie { get; set; }
        public string memoText { get; set; }
        // z.B. falscher_zuzahlungsbetrag_korrektur_zuzahlungsbefreiung
        public string retaxGrund { get; set; }
        /// <summary>
        /// Wird für die spätere GUI benötigt. (Merkwert)
        /// </summary>
        public bool isTrackingByRezept { get; set; }
        /// <summary>
        /// Amounts are in cents; the …InEuro getters divide by 100.
        /// </summary>
        public int gesamtRueckforderungsbetragKasse { get; set; }
        public int gesamtAkzeptierterBetragApo { get; set; }
        public string gutschriftStatus { get; set; }
        public int buchungsBetrag { get; set; }
        /// <summary>
        /// Format: JJJJMM
        /// </summary>
        public int buchungAmJJJJMM { get; set; }
        public string status { get; set; }
        public string sachbearbeiter { get; set; }
        /// <summary>
        /// GetTypeOfRetaxAsText compares this with the ANGELEGT_VON_APOTHEKE value, and any other
        /// number counts as the other kind.
        /// </summary>
        public int typeOfRetax { get; set; }
        /// <summary>
        /// is_Erledigt is a DB-Property. It is somehow duplicated with
        /// status when status is equal to 'Erledigt'
        /// </summary>        
        public bool isErledigt { get; set; }
        [XmlIgnore]
        public DateTime erledigtAm { get; set; }
        public string userNameErledigt { get; set; }
        /// <summary>
        /// Private, so only this class reads or writes it. From outside it is visible only as
        /// CreateDateAsString or ModifyDateAsString.
        /// </summary>
        [XmlIgnore]
        private DateTime modifyDate { get; set; }
        [XmlIgnore]
        private DateTime createDate { get; set; }
        /// <summary>
        /// Liste der bereits gefilterten Belege, die ausserhalb einer RetaxStelle-Datei liegen.
        /// </summary>
        public List<RetaxBeleg> setOfRetaxBelege { get; set; }
        /// <summary>
        /// Liste der Einsprüche.
        /// </summary>
        public List<RetaxEinspruch> setOfRetaxEinsprueche { get; set; }


        #region Helfer-Getter
        [XmlElement("createDate")]
        public string CreateDateAsString
        {
            // The setter uses DateTime.Parse with the current culture, so a null or unparsable
            // string throws during deserialization.
            get { return createDate.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { createDate = DateTime.Parse(value); }
        }

        [XmlElement("modifyDate")]
        public string ModifyDateAsString
        {
            get { return modifyDate.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { modifyDate = DateTime.Parse(value); }
        }

        [XmlElement("angelegtAm")]
        public string AngelegtAmAsString
        {
            get { return angelegtAm.ToString("yyyy-MM-dd HH:mm:ss"); }
            set { angelegtAm = DateTime.Parse(value); }
        }

        [XmlElement("retaxVom")]
        public string RetaxVomAsString
        {
            // Only the date part is written: a value with a time of day comes back from XML at
            // midnight of the same day.
            get { return retaxVom.ToString("yyyy-MM-dd"); }
            set { retaxVom = DateTime.Parse(value); }
        }

        [XmlElement("erledigtAm")]
        public string ErledigtAmAsString
        {
            // As with retaxVom, the time of day is lost on the XML round trip.
            get { return erledigtAm.ToString("yyyy-MM-dd"); }
            set { erledigtAm = DateTime.Parse(value); }
        }
        #endregion

        #endregion


        /// <summary>
        /// Dieser Konstruktor wird für den Deserializer benötigt. Keine Verwendung sonst gedacht!
        /// </summary>
        public SammelRetax()
        {
            // The lists start empty so that Clone, CopyMembersTo and the lookups work on a new
            // instance. A deserializer or a caller can still replace them.
            setOfRetaxBelege = new List<RetaxBeleg>();
            setOfRetaxEinsprueche = new List<RetaxEinspruch>();
        }

        public override string ToString()
        {
            // A null list is shown with count 0 instead of throwing.
            return "SammelRetax [id=" + id + ", vorgangsNr=" + vorgangsNr + ", apoIK=" + apoIK + ", angelegtAm=" + angelegtAm + ", retaxVom=" + retaxVom + ", kategorie=" + kategorie + ", memoText=" + memoText
                + ", retaxGrund=" + retaxGrund + ", isTrackingByRezept=" + isTrackingByRezept
                + ", gesamtRueckforderungsbetragKasse=" + gesamtRueckforderungsbetragKasse + ", gesamtAkzeptierterBetragApo=" + gesamtAkzeptierterBetragApo + ", gutschriftStatus=" + gutschriftStatus
                + ", buchungsBetrag=" + buchungsBetrag + ", buchungAmJJJJMM=" + buchungAmJJJJMM + ", status=" + status
                + ", sachbearbeiter=" + sachbearbeiter + ", typeOfRetax=" + typeOfRetax + ", isErledigt=" + isErledigt
                + ", erledigtAm=" + erledigtAm + ", userNameErledigt=" + userNameErledigt + ", modifyDate=" + modifyDate
                + ", createDate=" + createDate + ", setOfRetaxBelege.size()="
                + (setOfRetaxBelege == null ? 0 : setOfRetaxBelege.Count) + ", setOfRetaxEinsprueche.size()="
                + (setOfRetaxEinsprueche == null ? 0 : setOfRetaxEinsprueche.Count) + "]";
        }

        /// <summary>
        /// Vergleich zweier SammelRetax-Vorgänge.
        /// Sie gelten als gleich, wenn die ID-Nummern gleich sind.
        /// </summary>
        /// <param name="obj">
        /// </param>
        /// <returns>
        /// true (equals) if id == id, ansonsten false
        /// </returns>
        public override bool Equals(object obj)
        {
            SammelRetax other = obj as SammelRetax;
            if (other == null)
            {
                return false;
            }

            // Two cases with the same id are equal even if every other member differs.
            return this.id == other.id;
        }

        public override int GetHashCode()
        {
            // Derived only from id, so objects that Equals treats as equal get the same hash code.
            // The addition wraps on overflow in the default unchecked context.
            int hashCode = 1877310944;
            hashCode = hashCode + id.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Gibt den gesamten akzeptierten Retax-Betrag der Apotheke als Euro zurück.
        /// 
        /// </summary>
        /// <returns></returns>
        public double GetGesamtAkzeptierterBetragDerApothekeInEuro()
        {
            // 0 cents yields 0; otherwise 12345 cents gives 123.45 euros. Negative amounts keep
            // their sign.
            if (this.gesamtAkzeptierterBetragApo == 0)
                return 0;
            else
                return (double)this.gesamtAkzeptierterBetragApo / 100;
        }

        /// <summary>
        /// Gibt den gesamten Rückforderungsbetrag der Krankenkasse als Euro zurück.
        /// 
        /// </summary>
        /// <returns></returns>
        public double GetGesamtRueckforderungsBetragDerKasseInEuro()
        {
            if (this.gesamtRueckforderungsbetragKasse == 0)
                return 0;
            else
                return (double)this.gesamtRueckforderungsbetragKasse / 100;
        }

        /// <summary>
        /// Gibt den Buchungsbetrag als Euro zurück.
        /// 
        /// </summary>
        /// <returns></returns>
        public double GetBuchungsbetragInEuro()
        {
            if (this.buchungsBetrag == 0)
                return 0;
            else
                return (double)this.buchungsBetrag / 100;
        }

        public bool HasEinspruch()
        {
            // False for a null list as well as for an empty one.
            return this.setOfRetaxEinsprueche != null && this.setOfRetaxEinsprueche.Count > 0;
        }

        public RetaxEinspruch GetRetaxEinspruchByNr(int nr)
        {
            // Returns the first objection whose nr matches. nr is XmlIgnore, so after
            // deserialization every objection has nr 0 until it is set, and a lookup of 0 then
            // returns the first one.
            if (this.setOfRetaxEinsprueche == null)
                return null;

            foreach (RetaxEinspruch einspruch in setOfRetaxEinsprueche)
            {
                if (einspruch.nr == nr)
                {
                    return einspruch;
                }
            }
            return null;
        }

        public int GetIndexOfRetaxEinspruchByNr(int nr)
        {
            // i is raised before the comparison, so it holds the zero-based position: an nr found
            // at the third element yields 2. A null list and no match both give -1.
            int i = -1;
            if (this.setOfRetaxEinsprueche == null)
                return i;

            foreach (RetaxEinspruch einspruch in setOfRetaxEinsprueche)
            {
                i++;
                if (einspruch.nr == nr)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Format: JJJJ-MM
        /// </summary>
        /// <returns></returns>
        public string GetBuchungAmJJJJ_MM()
        {
            // Any value below 200001, including 0 for an unset month, gives an empty string.
            // 202403 splits into 2024 and 3, padded to "2024-03".
            if (this.buchungAmJJJJMM < 200001)
                return "";

            return string.Format("{0}-{1}", this.buchungAmJJJJMM / 100, (this.buchungAmJJJJMM % 100).ToString("D2"));
        }

        /// <summary>
        /// Gibt Monat und Jahr der Buchung als Text zurück.
        /// <b>ACHTUNG:</b> Wenn JJJJMM kleiner als 200001 z.B. 0 ist (leer) dann wird "" zurück gegeben!!
        /// </summary>
        /// <returns></returns>
        internal string GetBuchungAmMonatJahr()
        {
            if (this.buchungAmJJJJMM < 200001)
                return "";

            // Formatting is left to Tools; the guard above keeps unset months away from it.
            return Tools.getMonatJahrTextForJJJJMM(this.buchungAmJJJJMM);
        }

        public SammelRetax Clone()
        {
            // Both lists must be non-null here, because ConvertAll is called on them directly.
            SammelRetax newEntity = new SammelRetax();
            newEntity.angelegtAm = this.angelegtAm;
            newEntity.apoIK = this.apoIK;
            newEntity.buchungAmJJJJMM = this.buchungAmJJJJMM;
            newEntity.buchungsBetrag = this.buchungsBetrag;
            // The private members of the source are reachable because the copy is of the same
            // class.
            newEntity.createDate = this.createDate;
            newEntity.erledigtAm = this.erledigtAm;
            newEntity.gesamtAkzeptierterBetragApo = this.gesamtAkzeptierterBetragApo;
            newEntity.gesamtRueckforderungsbetragKasse = this.gesamtRueckforderungsbetragKasse;
            newEntity.gutschriftStatus = this.gutschriftStatus;
            newEntity.id = this.id;
            newEntity.isErledigt = this.isErledigt;
            newEntity.isTrackingByRezept = this.isTrackingByRezept;
            newEntity.kategorie = this.kategorie;
            newEntity.memoText = this.memoText;
            newEntity.modifyDate = this.modifyDate;
            newEntity.retaxGrund = this.retaxGrund;
            newEntity.retaxVom = this.retaxVom;
            newEntity.sachbearbeiter = this.sachbearbeiter;
            newEntity.status = this.status;
            newEntity.typeOfRetax = this.typeOfRetax;
            newEntity.userNameErledigt = this.userNameErledigt;
            newEntity.vorgangsNr = this.vorgangsNr;
            // Each receipt and objection is cloned, so edits to the copy's children do not touch
            // the source. ToList adds one more list copy.
            newEntity.setOfRetaxBelege = setOfRetaxBelege.ConvertAll(entity => entity.Clone()).ToList();
            newEntity.setOfRetaxEinsprueche = setOfRetaxEinsprueche.ConvertAll(entity => entity.Clone()).ToList();
            return newEntity;
        }

        /// <summary>
        /// Copiert alle Member der Instanz in die übergebene Instanz (Parameter c). 
        /// </summary>
        /// <param name="c"></param>
        public void CopyMembersTo(SammelRetax c)
        {
            // c must not be null. Every member of c is overwritten, including id, so afterwards c
            // equals this under Equals.
            c.angelegtAm = this.angelegtAm;
            c.apoIK = this.apoIK;
            c.buchungAmJJJJMM = this.buchungAmJJJJMM;
            c.buchungsBetrag = this.buchungsBetrag;
            c.createDate = this.createDate;
            c.erledigtAm = this.erledigtAm;
            c.gesamtAkzeptierterBetragApo = this.gesamtAkzeptierterBetragApo;
            c.gesamtRueckforderungsbetragKasse = this.gesamtRueckforderungsbetragKasse;
            c.gutschriftStatus = this.gutschriftStatus;
            c.id = this.id;
            c.isErledigt = this.isErledigt;
            c.isTrackingByRezept = this.isTrackingByRezept;
            c.kategorie = this.kategorie;
            c.memoText = this.memoText;
            c.modifyDate = this.modifyDate;
            c.retaxGrund = this.retaxGrund;
            c.retaxVom = this.retaxVom;
            c.sachbearbeiter = this.sachbearbeiter;
            c.status = this.status;
            c.typeOfRetax = this.typeOfRetax;
            c.userNameErledigt = this.userNameErledigt;
            c.vorgangsNr = this.vorgangsNr;
            // c gets new lists of cloned children. The lists c held before are replaced, not
            // changed, so any other holder of them keeps the old contents.
            c.setOfRetaxBelege = setOfRetaxBelege.ConvertAll(entity => entity.Clone()).ToList();
            c.setOfRetaxEinsprueche = setOfRetaxEinsprueche.ConvertAll(entity => entity.Clone()).ToList();
        }

        /// <summary>
        /// Kommt eigentlich aus einem Dropdown...
        /// </summary>
        /// <returns></returns>
        internal string GetTypeOfRetaxAsText()
        {
            // Only ANGELEGT_VON_APOTHEKE maps to "Apotheke". Every other value, including 0 for an
            // unset member, gets the second label.
            if (this.typeOfRetax == (int)SammelRetaxResource.TypeOfRetax.ANGELEGT_VON_APOTHEKE)
                return "Apotheke";
            else
                return "DORDADEX/AVN";
        }

        /// <summary>
        /// Hilfsmethode für die Implementierung der Filterung nach Datum (retaxVom).
        /// </summary>
        /// <returns></returns>
        internal bool IsRetaxVomEqualsOrBefore(DateTime vergleichsDatum)
        {
            // Compares calendar days only. A retaxVom late on the same day as vergleichsDatum
            // still counts, and the result is true exactly when retaxVom's day is not after that
            // day.
            if (this.retaxVom.Date <= vergleichsDatum.Date)
                return true;
            else
                return false;
        }
    }
}
