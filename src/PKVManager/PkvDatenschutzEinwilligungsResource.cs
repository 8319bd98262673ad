/*
 * Answers whether a PkvDirektAbrech or a PkvPatientAbrech record exists for a given OidOfKunde and
 * ApoIK pair, and fetches that record. Each method runs its own query on the default XPO session.
 * The Is methods count the matches, and the Get methods return the first match or null when none
 * exists.
 */
using System;
using System.Data;
using System.Linq;
using DevExpress.Xpo;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvDatenschutzEinwilligungsResource
    {
        public static bool IsEinwilligungZurDirektAbrechnungPrintedFor(int oidOfKunde, int apoIK)
        {
            // Count() > 0 is true for one match or more, so duplicate records still report true.
            return new XPQuery<PkvDirektAbrech>(XpoDefault.Session).Where(q => q.OidOfKunde == oidOfKunde && q.ApoIK == apoIK).Count() > 0;
        }

        public static bool IsEinwilligungZurPatientenAbrechnungPrintedFor(int oidOfKunde, int apoIK)
        {
            return new XPQuery<PkvPatientAbrech>(XpoDefault.Session).Where(q => q.OidOfKunde == oidOfKunde && q.ApoIK == apoIK).Count() > 0;
        }

        public static PkvDirektAbrech? GetEntityZurDirektAbrechnungFor(int oidOfKunde, int apoIK)
        {
            return new XPQuery<PkvDirektAbrech>(XpoDefault.Session).Where(q => q.OidOfKunde == oidOfKunde && q.ApoIK == apoIK).FirstOrDefault();
        }

        public static PkvPatientAbrech? GetEntityZurPatientAbrechnungFor(int oidOfKunde, int apoIK)
        {
            return new XPQuery<PkvPatientAbrech>(XpoDefault.Session).Where(q => q.OidOfKunde == oidOfKunde && q.ApoIK == apoIK).FirstOrDefault();
        }
    }
}
