/*
 * Carries one record of a submission attempt for an E-Rezept id, shaped for XmlSerializer. Equals
 * and GetHashCode both rest on eRezeptId alone, so two records with the same id count as equal
 * even when their dates or requestIds differ.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class NichtVorhandenesERezeptDTO
    {
        public string eRezeptId { get; set; }
        public int apoIk { get; set; }
        public long requestId { get; set; }

        /// <summary>
        /// XmlSerializer skips the DateTime itself and writes the string property below instead, in
        /// yyyy-MM-dd HH:mm:ss form. Its setter reads the text back through DateTime.Parse, which
        /// uses the current culture and throws on null or unparseable input.
        /// </summary>
        [XmlIgnore]
        public DateTime datumVersuchteEinreichung { get; set; }
        [XmlElement("datumVersuchteEinreichung")]
        public String datumVersuchteEinreichungAsString
        {
            get
            {
                return datumVersuchteEinreichung.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set
            {
                datumVersuchteEinreichung = DateTime.Parse(value);
            }
        }
        public int jjmm { get; set; }

        public NichtVorhandenesERezeptDTO()
        {
        }

        public override string ToString()
        {
            return "NichtVorhandenesERezept" +
                    " [eRezeptId=" + eRezeptId + ", apoIk=" + apoIk + ", requestId=" + requestId + ", datumVersuchteEinreichung=" + datumVersuchteEinreichung + ", jjmm=" + jjmm + "]";
        }

        public override bool Equals(object obj)
        {
            return obj is NichtVorhandenesERezeptDTO dTO &&
                   eRezeptId == dTO.eRezeptId;
        }

        public override int GetHashCode()
        {
            return 936225325 + EqualityComparer<string>.Default.GetHashCode(eRezeptId);
        }
    }
}
