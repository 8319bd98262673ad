/*
 * Holds one persisted Fuersorge record for the XPO layer: a type code, a salutation index, name,
 * address, birth date and a change date. Every setter goes through SetPropertyValue, so the
 * session sees each change and can save it. The two has-methods only test the type code against
 * PkvConstants.Fuersorge values, and equality rests on the XPO base plus the Oid.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;

namespace  De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvFuersorge : XPObject, IAdresse
    {
        private int typeOfFuersorge;
        private int indexOfAnrede;
        private string vorname;
        private string nachname;
        private string strasse;
        private string hausNr;
        private string plz;
        private string ort;
        private DateTime geboren;
        private DateTime lastChangeDate;

        public PkvFuersorge() { }

        /// <summary>
        /// Binds the object to the given Session; the parameterless constructor leaves that choice
        /// to the XPObject base.
        /// </summary>
        public PkvFuersorge(Session session)
            : base(session)
        {
        }

        public int TypeOfFuersorge
        {
            get { return typeOfFuersorge; }
            // SetPropertyValue stores the value and raises the change notice; writing the field
            // directly would not mark the object as changed for the session.
            set { SetPropertyValue<int>("TypeOfFuersorge", ref typeOfFuersorge, value); }
        }

        public int IndexOfAnrede
        {
            get { return indexOfAnrede; }
            set { SetPropertyValue<int>("IndexOfAnrede", ref indexOfAnrede, value); }
        }

        public string Vorname
        {
            get { return vorname; }
            set { SetPropertyValue<string>("Vorname", ref vorname, value); }
        }

        public string Nachname
        {
            get { return nachname; }
            set { SetPropertyValue<string>("Nachname", ref nachname, value); }
        }

        public string Strasse
        {
            get { return strasse; }
            set { SetPropertyValue<string>("Strasse", ref strasse, value); }
        }

        public string HausNr
        {
            get { return hausNr; }
            set { SetPropertyValue<string>("HausNr", ref hausNr, value); }
        }

        public string Plz
        {
            get { return plz; }
            set { SetPropertyValue<string>("Plz", ref plz, value); }
        }

        public string Ort
        {
            get { return ort; }
            set { SetPropertyValue<string>("Ort", ref ort, value); }
        }

        public DateTime Geboren
        {
            get { return geboren; }
            set { SetPropertyValue<DateTime>("Geboren", ref geboren, value); }
        }

        public DateTime LastChangeDate
        {
            get { return lastChangeDate; }
            set { SetPropertyValue<DateTime>("LastChangeDate", ref lastChangeDate, value); }
        }

        /// <summary>
        /// Looks only at the type code; unlike PkvKunde.hasVormund, no Oid is tested here.
        /// </summary>
        public bool hasVormund()
        {
            return TypeOfFuersorge == (int)PkvConstants.Fuersorge.VORMUND;
        }

        public bool hasErziehungsberechtigten()
        {
            return TypeOfFuersorge == (int)PkvConstants.Fuersorge.MINDERJAEHRIG_BZW_ERZIEHUNGSBERECHTIGTER_ERFORDERLICH;
        }
       

        /// <summary>
        /// The as-cast turns null and objects of other types into false; a match also needs base
        /// equality and the same Oid.
        /// </summary>
        public override bool Equals(object obj)
        {
            var s = obj as PkvFuersorge;
            if (s == null)
            {
                return false;
            }
            return base.Equals(obj) && this.Oid == s.Oid;
        }

        /// <summary>
        /// Only the base hash varies, so objects equal by base equality get the same hash as long
        /// as the base keeps its hash consistent with its Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1448772473;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            return hashCode;
        }
    }
}
