using System;

using System.Xml;
using System.Xml.Serialization;

using System.Security.Cryptography;
using System.Data.SqlClient;
using De.BradeFen.DBCoreLib;
using De.BradeFen.CommonLib;

/// <summary>
/// Klasse kapselt die Apoarchiv-Aktenzugriffe und enthält alle relevanten Metadaten zur Akte.
/// </summary>
namespace De.BradeFen.CommonLib.Objects.apoarchiv
{
    [XmlRoot("AktePassAndQuotas")]
    /// <summary>
    /// Klasse kapselt die Apoarchiv-Aktenzugriffe und enthält alle relevanten Metadaten zur Akte.
    /// </summary>
    public class AktePassAndQuotas
    {
        #region Fields

        [XmlElement("apoIK")]
        public int apoIK;

        [XmlElement("isKundenAkte")]
        public bool isKundenAkte;

        [XmlElement("isApotresor")]
        public bool isApotresor;

        [XmlElement("apotresorPasswortSHA224Hash")]
        public string apotresorPasswortSHA224Hash;

        [XmlElement("speicherverbrauch")]
        public long speicherverbrauch;

        [XmlElement("gebuchterspeicher")]
        public long gebuchterspeicher;

        [XmlElement("lastCheckDate")]
        public string lastCheckDate;

        #endregion // Fields

        //---

        #region Constructors

        /// <summary>
        /// Default-Konstruktor fur die Serialisierung/Erstellung (!) zu neuen AktePassAndQuotas-Objekten.
        /// </summary>
        public AktePassAndQuotas()
        {}

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="apoIK">ApoIK des Dokumenteneigentümers.</param>
        /// <param name="isKundenAkte">true, falls Kundenakte.</param>
        /// <param name="isApotresor">true, falls Apotresor.</param>
        /// <param name="speicherverbrauch">Real verbrauchter Speicherplatz der Akte in Byte.</param>
        /// <param name="gebuchterspeicher">Gebuchter Speicherplatz des gesamten Aktenkontos in Byte.</param>
        /// <param name="lastCheckDate">Letztes Checkdatum im Apoarchiv-Tool.</param>
        public AktePassAndQuotas(int apoIK, bool isKundenAkte, bool isApotresor, long speicherverbrauch, long gebuchterspeicher, String lastCheckDate)
        {
            this.apoIK = apoIK;
            this.isKundenAkte = isKundenAkte;
            this.isApotresor = isApotresor;
            this.speicherverbrauch = speicherverbrauch;
            this.gebuchterspeicher = gebuchterspeicher;
            this.lastCheckDate = lastCheckDate;
        }

        #endregion // Constructors

        //---

        #region Methods

        /// <summary>
        /// Ermittelt den letzten Prüfzeitstempel der Akte.
        /// </summary>
        /// <returns>Letztes Prüfdatum.</returns>
        public DateTime getLastCheckDate()
        {
            return Tools.getApoarchivDateTimeFromString(this.lastCheckDate);
        }
        
        #endregion // Methods

        //---

        #region persistence-independent members

        private static Int64 aktenId = 0;

        /// <summary>
        /// These statics are shared by the whole process. Setting them for one file changes them
        /// for every instance and thread.
        /// </summary>
        private static string aesKeyBase64 = "";
        
        #endregion // persistence-independent members

        #region Get-/Set-Methods

        public static Int64 getAktenId()
        {
            return aktenId;
        }

        public static string getAesKeyBase64()
        {
            return aesKeyBase64;
        }

        //---

        public static void setAktenId(Int64 myAktenId)
        {
            aktenId = myAktenId;
        }

        public static void setAesKeyBase64(string myAesKeyBase64)
        {
            aesKeyBase64 = myAesKeyBase64;
        }
        
        /// <summary>
        /// With gebuchterspeicher equal to 0, the double division gives Infinity or NaN instead of
        /// throwing. Example: 750 of 1000 bytes gives 75.0.
        /// </summary>
        public double getSpeicherverbrauchInProzent() 
        {
            return (this.speicherverbrauch * 100.0) / this.gebuchterspeicher;
        }
        
        #endregion // Get-/Set-Methods

        #region Helper Methods

        /// <summary>
        /// Überprüft, ob der gebuchte Speicherplatz erreicht oder überschritten wurde.
        /// </summary>
        /// <returns>true, wenn dem so ist, sonst false.</returns>
        public bool isQuotasUeberschritten()
        {
            bool result = false;
            // Infinity from a zero quota counts as exceeded. NaN (0 of 0) does not, because
            // comparisons with NaN are false.
            if (getSpeicherverbrauchInProzent() >= 100.0)
            {
                result = true;
            }
            return result;
        }

        #endregion // Helper Methods

    } // class AktePassAndQuotas
}
