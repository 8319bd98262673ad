/*
 * Maps one order record to a database table through DevExpress XPO: XPObject supplies the Oid key,
 * and every property setter calls SetPropertyValue so the owning session can notice the change
 * before saving. The record holds a pharmacy part, an insurer address, a customer's personal data,
 * a second person's data under the Fuersorge names, three numbered slots of Pzn, Packungen and
 * Taxe values, a gross total and several dates. Equality uses Oid together with the base equality,
 * while the hash code leaves Oid out. Nothing in the class validates or computes values: each
 * setter stores what it is given.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using DevExpress.Xpo;

namespace CommonLib.Objects.PKVManager
{
    public class PkvAuftrag : XPObject
    {
        /// <summary>
        /// A separate long number beside the Oid key; this class neither generates it nor checks it
        /// for uniqueness.
        /// </summary>
        private long auftragsId;
        /// <summary>
        /// Held as a plain int, as are the other index and type numbers; the class gives these
        /// values no range or meaning and stores whatever is set.
        /// </summary>
        private int indexOfAufragsStatus;
        private int apoIK;
        private string aponame;
        private int anzahlBelege;
        private DateTime lastStateChange;
        private DateTime lastDataChange;
        private DateTime created;
        private string pkvName;
        private string pkvStrasse;
        private string pkvHausNr;
        private string pkvPlz;
        private string pkvOrt;
        private string anredeKunde;
        private string vornameKunde;
        private string nachnameKunde;
        private string strasseKunde;
        private string hausNrKunde;
        private string plzKunde;
        private string ortKunde;
        /// <summary>
        /// DateTime fields here are not nullable, so a date that was never set reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime geborenKunde;
        private bool hasKaskadierendeAbrech;
        private string versichertenNr;
        private int indexOfVersichertenstatus;
        private int anteil;
        private int typeOfFuersorge;
        private string anredeFuersorge;
        private string vornameFuersorge;
        private string nachnameFuersorge;
        private string strasseFuersorge;
        private string hausNrFuersorge;
        private string plzFuersorge;
        private string ortFuersorge;
        private DateTime geborenFuersorge;
        /// <summary>
        /// Set on its own; nothing in this class derives it from the Packungen or Taxe slots.
        /// </summary>
        private double gesamtBrutto;
        /// <summary>
        /// The numbered Pzn, Packungen and Taxe fields are tied together only by their shared
        /// suffix; the class keeps no other link between them, and unset slots stay 0.
        /// </summary>
        private long pzn1;
        private long pzn2;
        private long pzn3;
        private int packungen1;
        private int packungen2;
        private int packungen3;
        private double taxe1;
        private double taxe2;
        private double taxe3;
        private DateTime austellungsDatum;
        private DateTime abgabeDatum;
        /// <summary>
        /// The parameterless constructor leaves the choice of session to the XPObject base; the
        /// other binds the object to the given session.
        /// </summary>
        public PkvAuftrag() { }
        public PkvAuftrag(Session session) : base(session) { }
        /// <summary>
        /// The name string passed to SetPropertyValue has to match the property name, as the
        /// session's change tracking keys on it; renaming a property means updating both.
        /// </summary>
        public long AuftragsId { get => auftragsId; set => SetPropertyValue("AuftragsId", ref auftragsId, value); }
        public int ApoIK { get => apoIK; set => SetPropertyValue("ApoIK", ref apoIK, value); }
        public string Aponame { get => aponame; set => SetPropertyValue("Aponame", ref aponame, value); }
        public int AnzahlBelege { get => anzahlBelege; set => SetPropertyValue("AnzahlBelege", ref anzahlBelege, value); }
        public int IndexOfAufragsStatus { get => indexOfAufragsStatus; set => SetPropertyValue("IndexOfAufragsStatus", ref indexOfAufragsStatus, value); }
        public string PkvName { get => pkvName; set => SetPropertyValue("PkvName", ref pkvName, value); }
        public string PkvStrasse { get => pkvStrasse; set => SetPropertyValue("PkvStrasse", ref pkvStrasse, value); }
        public string PkvHausNr { get => pkvHausNr; set => SetPropertyValue("PkvHausNr", ref pkvHausNr, value); }
        public string PkvPlz { get => pkvPlz; set => SetPropertyValue("PkvPlz", ref pkvPlz, value); }
        public string PkvOrt { get => pkvOrt; set => SetPropertyValue("PkvOrt", ref pkvOrt, value); }
        public string AnredeKunde { get => anredeKunde; set => SetPropertyValue("AnredeKunde", ref anredeKunde, value); }
        public string VornameKunde { get => vornameKunde; set => SetPropertyValue("VornameKunde", ref vornameKunde, value); }
        public string NachnameKunde { get => nachnameKunde; set => SetPropertyValue("NachnameKunde", ref nachnameKunde, value); }
        public string StrasseKunde { get => strasseKunde; set => SetPropertyValue("StrasseKunde", ref strasseKunde, value); }
        public string HausNrKunde { get => hausNrKunde; set => SetPropertyValue("HausNrKunde", ref hausNrKunde, value); }
        public string PlzKunde { get => plzKunde; set => SetPropertyValue("PlzKunde", ref plzKunde, value); }
        public string OrtKunde { get => ortKunde; set => SetPropertyValue("OrtKunde", ref ortKunde, value); }
        public DateTime GeborenKunde { get => geborenKunde; set => SetPropertyValue("GeborenKunde", ref geborenKunde, value); }
        public bool HasKaskadierendeAbrech { get => hasKaskadierendeAbrech; set => SetPropertyValue("HasKaskadierendeAbrech", ref hasKaskadierendeAbrech, value); }
        public string VersichertenNr { get => versichertenNr; set => SetPropertyValue("VersichertenNr", ref versichertenNr, value); }
        public int IndexOfVersichertenstatus { get => indexOfVersichertenstatus; set => SetPropertyValue("IndexOfVersichertenstatus", ref indexOfVersichertenstatus, value); }
        public int Anteil { get => anteil; set => SetPropertyValue("Anteil", ref anteil, value); }
        public int TypeOfFuersorge { get => typeOfFuersorge; set => SetPropertyValue("TypeOfFuersorge", ref typeOfFuersorge, value); }
        public string AnredeFuersorge { get => anredeFuersorge; set => SetPropertyValue("AnredeFuersorge", ref anredeFuersorge, value); }
        public string VornameFuersorge { get => vornameFuersorge; set => SetPropertyValue("VornameFuersorge", ref vornameFuersorge, value); }
        public string NachnameFuersorge { get => nachnameFuersorge; set => SetPropertyValue("NachnameFuersorge", ref nachnameFuersorge, value); }
        public string StrasseFuersorge { get => strasseFuersorge; set => SetPropertyValue("StrasseFuersorge", ref strasseFuersorge, value); }
        public string HausNrFuersorge { get => hausNrFuersorge; set => SetPropertyValue("HausNrFuersorge", ref hausNrFuersorge, value); }
        public string PlzFuersorge { get => plzFuersorge; set => SetPropertyValue("PlzFuersorge", ref plzFuersorge, value); }
        public string OrtFuersorge { get => ortFuersorge; set => SetPropertyValue("OrtFuersorge", ref ortFuersorge, value); }
        public DateTime GeborenFuersorge { get => geborenFuersorge; set => SetPropertyValue("GeborenFuersorge", ref geborenFuersorge, value); }
        public double GesamtBrutto { get => gesamtBrutto; set => SetPropertyValue("GesamtBrutto", ref gesamtBrutto, value); }
        public long Pzn1 { get => pzn1; set => SetPropertyValue("Pzn1", ref pzn1, value); }
        public long Pzn2 { get => pzn2; set => SetPropertyValue("Pzn2", ref pzn2, value); }
        public long Pzn3 { get => pzn3; set => SetPropertyValue("Pzn3", ref pzn3, value); }
        public int Packungen1 { get => packungen1; set => SetPropertyValue("Packungen1", ref packungen1, value); }
        public int Packungen2 { get => packungen2; set => SetPropertyValue("Packungen2", ref packungen2, value); }
        public int Packungen3 { get => packungen3; set => SetPropertyValue("Packungen3", ref packungen3, value); }
        public double Taxe1 { get => taxe1; set => SetPropertyValue("Taxe1", ref taxe1, value); }
        public double Taxe2 { get => taxe2; set => SetPropertyValue("Taxe2", ref taxe2, value); }
        public double Taxe3 { get => taxe3; set => SetPropertyValue("Taxe3", ref taxe3, value); }
        public DateTime AustellungsDatum { get => austellungsDatum; set => SetPropertyValue("AustellungsDatum", ref austellungsDatum, value); }
        public DateTime AbgabeDatum { get => abgabeDatum; set => SetPropertyValue("AbgabeDatum", ref abgabeDatum, value); }
        /// <summary>
        /// No code here sets these three timestamps on its own; callers must assign Created,
        /// LastStateChange and LastDataChange themselves.
        /// </summary>
        public DateTime LastStateChange { get => lastStateChange; set => SetPropertyValue("LastStateChange", ref lastStateChange, value); }
        public DateTime LastDataChange { get => lastDataChange; set => SetPropertyValue("LastDataChange", ref lastDataChange, value); }
        public DateTime Created { get => created; set => SetPropertyValue("Created", ref created, value); }
        /// <summary>
        /// Null or another type gives false; otherwise both base.Equals and equal Oid values are
        /// required.
        /// </summary>
        public override bool Equals(object obj) {
            PkvAuftrag p = obj as PkvAuftrag;
            return p != null &&
                   base.Equals(obj) &&
                   Oid == p.Oid;
        }

        /// <summary>
        /// Takes the base hash only, like PkvKunde, so an object saved while it sits in a hashed
        /// collection, which changes its Oid, can still be found there.
        /// </summary>
        public override int GetHashCode() {
            // The product of the two constants overflows int, and since it is a constant
            // expression it would fail to compile without unchecked; the result is the base hash
            // plus a fixed offset.
            return unchecked(1448772473 * -1521134295 + base.GetHashCode());
        }
    }
}
