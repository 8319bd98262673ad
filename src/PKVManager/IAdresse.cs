/*
 * Holds a person's name, postal address, salutation index and birth date.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public interface IAdresse
    {
        int IndexOfAnrede { get; set; }
        string Vorname { get; set; }
        string Nachname { get; set; }
        string Strasse { get; set; }
        string HausNr { get; set; }
        string Plz { get; set; }
        string Ort { get; set; }
        /// <summary>
        /// As a non-nullable DateTime, this cannot use null for an unknown date.
        /// </summary>
        DateTime Geboren { get; set; }
    }
}
