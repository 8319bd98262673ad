/*
 * Defines a persisted address record stored through XPO, in which every property setter goes
 * through SetPropertyValue so the session can track the change. Two instances are equal only when
 * the base comparison and the Oid both match, and the text form is simply the stored name.
 */
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvAdresse : XPObject
    {
        private string name;
        private string strasse;
        private string hausNr;
        private string plz;
        private string ort;
        private DateTime lastChangeDate;

        public PkvAdresse(Session session) : base(session) { }

        public string Name { get => name; set => SetPropertyValue(nameof(Name), ref name, value); }
        public string Strasse { get => strasse; set => SetPropertyValue(nameof(Strasse), ref strasse, value); }
        public string HausNr { get => hausNr; set => SetPropertyValue(nameof(HausNr), ref hausNr, value); }
        public string Plz { get => plz; set => SetPropertyValue(nameof(Plz), ref plz, value); }
        public string Ort { get => ort; set => SetPropertyValue(nameof(Ort), ref ort, value); }
        public DateTime LastChangeDate { get => lastChangeDate; set => SetPropertyValue(nameof(LastChangeDate), ref lastChangeDate, value); }

        /// <summary>
        /// Needs both base equality and an equal Oid; null or an object of another type gives
        /// false.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is PkvAdresse adr && base.Equals(obj) && Oid == adr.Oid;
        }

        /// <summary>
        /// Takes the base hash only, like PkvKunde; the constants are the usual multiply-and-add
        /// hash seeds.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 1448772473;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            return hashCode;
        }

        public override string? ToString()
        {
            // Returns the backing name field, which stays null until a name is set.
            return name;
        }
    }
}
