/*
 * Holds one persisted record tying a customer Oid to an ApoIK and a PrintDate, exposed through
 * IDatenschutzEinwilligung. Setters go through SetPropertyValue so the session marks changes, and
 * equality needs base equality plus the same Oid.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;


namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvPatientAbrech : XPObject, IDatenschutzEinwilligung
    {
        private int oidOfKunde;
        private int apoIK;
        private DateTime printDate;

        public PkvPatientAbrech() { }

        public PkvPatientAbrech(Session session)
            : base(session)
        {
        }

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
              
        
        public override bool Equals(object obj)
        {
            var s = obj as PkvPatientAbrech;
            if (s == null)
            {
                return false;
            }
            return base.Equals(obj) && this.Oid == s.Oid;
        }

        /// <summary>
        /// The seed and multiplier differ from the other PKV classes, but only the base hash
        /// varies, so the result still follows base equality.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1448872473;
            hashCode = hashCode * -1521234295 + base.GetHashCode();
            return hashCode;
        }
    }
}
