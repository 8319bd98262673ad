/*
 * Carries one error entry that ties a record id to a reason number and the moment the error was
 * found, and XmlSerializer reads or writes each field as an element of the same name. Equality
 * looks only at the id and the reason number. So when ParenteraliaErrorDaten.add checks
 * List.Contains, an entry that differs from a stored one only in its timestamp is not added again.
 */
using System;
using System.Xml.Serialization;
namespace De.BradeFen.CommonLib.Objects.Online
{
    /// <summary>
    /// Ein ParenteraliaError ist ein Begruendungsabstrakt.
    /// 
    /// ParenteraliaId - Parenteraliasatz mit Fehlern
    /// BegruendungsNummer - Nummer der Begruendung
    /// FestgestelltAmDatum - Datum und Uhrzeit, an dem der Fehler festgestellt wurde. 
    /// Der Zeitstempel ist im GMT-Format
    /// (Zeit 0;00 Uhr am 1. Januar 1970 in der Greenwich Mean Zeit (GMT), in Millisekunden).
    /// </summary>
    [XmlRoot("ParenteraliaError")]
    public class ParenteraliaError
    {
        [XmlElement("parenteraliaId")]
        public int parenteraliaId;
        [XmlElement("begruendungsNummer")]
        public int begruendungsNummer;
        [XmlElement("festgestelltAmDatum")]
        public long festgestelltAmDatum;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; all three fields start at 0
        /// until the XML fills them.
        /// </summary>
        public ParenteraliaError()
        {
        }

        public ParenteraliaError(int parenteraliaId, int begruendungsNummer, long festgestelltAmDatum)
        {
            this.parenteraliaId = parenteraliaId;
            this.begruendungsNummer = begruendungsNummer;
            this.festgestelltAmDatum = festgestelltAmDatum;
        }

        public int getParenteraliaId()
        {
            return parenteraliaId;
        }

        public void setParenteraliaId(int parenteraliaId)
        {
            this.parenteraliaId = parenteraliaId;
        }

        public int getBegruendungsNummer()
        {
            return begruendungsNummer;
        }

        public void setBegruendungsNummer(int begruendungsNummer)
        {
            this.begruendungsNummer = begruendungsNummer;
        }

        public long getFestgestelltAmDatum()
        {
            return festgestelltAmDatum;
        }

        public void setFestgestelltAmDatum(long festgestelltAmDatum)
        {
            this.festgestelltAmDatum = festgestelltAmDatum;
        }

        public override string ToString()
        {
            return "ParenteraliaError [parenteraliaId=" + parenteraliaId + ", begruendungsNummer=" + begruendungsNummer
                + ", festgestelltAmDatum=" + festgestelltAmDatum + "]";
        }

        /// <summary>
        /// Das Datum der Feststellung des ParenteraliaErrors zurueckgeben
        /// </summary> 
        public DateTime getFestgestelltAmDatumAsDateTime()
        {
            // The stored value counts milliseconds from the Unix epoch in UTC, so the epoch is
            // built with DateTimeKind.Utc before the offset is added, and ToLocalTime then shifts
            // the result into the machine's time zone. For example, 86,400,000 gives one day after
            // the epoch in local time. A value outside the DateTime range makes AddMilliseconds
            // throw.
            DateTime time_start = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
            return time_start.AddMilliseconds(festgestelltAmDatum).ToLocalTime();
        }

        public override bool Equals(object obj)
        {
            // Null, or an object of any other runtime type including a subclass, is never equal.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            return this.parenteraliaId == ((ParenteraliaError)obj).parenteraliaId &&
                   this.begruendungsNummer == ((ParenteraliaError)obj).begruendungsNummer;
        }

        public override int GetHashCode()
        {
            // Equal pairs join to the same string and so get the same hash. Distinct pairs may
            // collide: 12 and 3, and 1 and 23, both give "123", and Equals still tells them apart.
            return (this.parenteraliaId.ToString() + this.begruendungsNummer.ToString()).GetHashCode();            
        }


    }
}
