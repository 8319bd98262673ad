/*
 * XPO persistent class that stores a customer Oid, an ApoIK and a print date, and implements
 * IDatenschutzEinwilligung.
 */
using DevExpress.Xpo;
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvDirektAbrech : XPObject, IDatenschutzEinwilligung
    {
        private int oidOfKunde;
        private int apoIK;
        private DateTime printDate;

        public PkvDirektAbrech() :
            base()
        {
        }

        public PkvDirektAbrech(DevExpress.Xpo.Session session) : base(session)
        {
        }

        /// <summary>
        /// Refers to the customer by Oid as a plain int, not as an XPO reference, so XPO neither
        /// loads nor checks that customer.
        /// </summary>
        public int OidOfKunde
        {
            get { return oidOfKunde; }
            set { SetPropertyValue<int>("OidOfKunde", ref oidOfKunde, value); }
        }

        public int ApoIK
        {
            get { return apoIK; }
            set { SetPropertyValue<int>("ApoIK", ref apoIK, value); }
        }

        public DateTime PrintDate
        {
            get { return printDate; }
            set { SetPropertyValue<DateTime>("PrintDate", ref printDate, value); }
        }

        /// <summary>
        /// Two records are equal only if base.Equals agrees and their Oids match.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PkvDirektAbrech abrech &&
                   base.Equals(obj) &&
                   Oid == abrech.Oid;
        }

        /// <summary>
        /// The hash is built only from base.GetHashCode with fixed constants; objects that Equals
        /// accepts also pass base.Equals, so they share a hash as long as the base pair agrees.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 1448872473;
            hashCode = hashCode * -1521234295 + base.GetHashCode();
            return hashCode;
        }
    }
}
