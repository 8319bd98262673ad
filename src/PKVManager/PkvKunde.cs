/*
 * Holds one persisted customer record for the XPO layer: salutation index, name, address, birth
 * date, insurance number, status index, a share value and the link to its Fuersorge. Linked
 * records are kept as plain int Oids (OidOfPkv, OidOfFuersorge) rather than object references, so
 * a caller resolves them itself, for instance with PkvKundenResource.GetPkvFuersorgeById. Setters
 * go through SetPropertyValue, and PkvKundenResource copies these values into its display table.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;

namespace  De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvKunde : XPObject, IAdresse
    {
        private int indexOfAnrede;
        private string vorname;
        private string nachname;
        private string strasse;
        private string hausNr;
        private string plz;
        private string ort;
        private DateTime geboren;
        private bool hasKaskadierendeAbrech;
        private string versichertenNr;
        /// <summary>
        /// Plain int Oid, not an XPO reference; nothing here checks that a record with this Oid
        /// exists.
        /// </summary>
        private int oidOfPkv;
        private int indexOfVersichertenstatus;
        private int anteil;
        private int typeOfFuersorge;
        /// <summary>
        /// A value of 0 means no Fuersorge is linked: each has-method below requires a value above
        /// 0 here.
        /// </summary>
        private int oidOfFuersorge;
        private DateTime lastChangeDate;

        public PkvKunde() { }

        /// <summary>
        /// Binds the object to the given Session, which then loads and saves it.
        /// </summary>
        public PkvKunde(Session session)
            : base(session)
        {
        }

        public int IndexOfAnrede
        {
            get { return indexOfAnrede; }
            // Each setter uses SetPropertyValue so the session marks the object changed; a direct
            // field write would not.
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

        public bool HasKaskadierendeAbrech
        {
            get { return hasKaskadierendeAbrech; }
            set { SetPropertyValue<bool>("HasKaskadierendeAbrech", ref hasKaskadierendeAbrech, value); }
        }

        public string VersichertenNr
        {
            get { return versichertenNr; }
            set { SetPropertyValue<string>("VersichertenNr", ref versichertenNr, value); }
        }

        public int OidOfPkv
        {
            get { return oidOfPkv; }
            set { SetPropertyValue<int>("OidOfPkv", ref oidOfPkv, value); }
        }

        public int IndexOfVersichertenstatus
        {
            get { return indexOfVersichertenstatus; }
            set { SetPropertyValue<int>("IndexOfVersichertenstatus", ref indexOfVersichertenstatus, value); }
        }

        public int Anteil
        {
            get { return anteil; }
            set { SetPropertyValue<int>("Anteil", ref anteil, value); }
        }

        public int TypeOfFuersorge
        {
            get { return typeOfFuersorge; }
            set { SetPropertyValue<int>("TypeOfFuersorge", ref typeOfFuersorge, value); }
        }

        public int OidOfFuersorge
        {
            get { return oidOfFuersorge; }
            set { SetPropertyValue<int>("OidOfFuersorge", ref oidOfFuersorge, value); }
        }

        public DateTime LastChangeDate
        {
            get { return lastChangeDate; }
            set { SetPropertyValue<DateTime>("LastChangeDate", ref lastChangeDate, value); }
        }

        /// <summary>
        /// True only when both a positive Fuersorge Oid and a positive type code are set; e.g.
        /// OidOfFuersorge 7 with TypeOfFuersorge 0 gives false.
        /// </summary>
        public bool hasFuersorge()
        {
            return OidOfFuersorge > 0 && TypeOfFuersorge > 0;
        }

        /// <summary>
        /// Needs the Oid as well as the type, so a type left at VORMUND after OidOfFuersorge was
        /// reset to 0 gives false.
        /// </summary>
        public bool hasVormund()
        {
            return OidOfFuersorge > 0 && TypeOfFuersorge == (int)PkvConstants.Fuersorge.VORMUND;
        }

        public bool hasErziehungsberechtigten()
        {
            return OidOfFuersorge > 0 && TypeOfFuersorge == (int)PkvConstants.Fuersorge.MINDERJAEHRIG_BZW_ERZIEHUNGSBERECHTIGTER_ERFORDERLICH;
        }
      
        /// <summary>
        /// The as-cast returns false for null and other types; equal objects must be equal by the
        /// XPO base and share an Oid.
        /// </summary>
        public override bool Equals(object obj)
        {
            var s = obj as PkvKunde;
            if (s == null)
            {
                return false;
            }
            return base.Equals(obj) && this.Oid == s.Oid;
        }

        /// <summary>
        /// Takes the base hash only: Equals needs base equality, and the Oid changes when a new
        /// object is saved, so a hash over it would lose the object in a hashed collection.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1448772473;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            return hashCode;
        }
    }

}
