/*
 * Keeps one process-wide registry of Begruendung objects keyed by their nr. add fills the registry
 * and getBegruendung reads it, and getBegruendung always returns a non-null object.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online
{
    public static class Begruendungsdaten
    {
        private static Dictionary<int, Begruendung> dicOfBegruendungen = new Dictionary<int, Begruendung>();

        public static void add(Begruendung begruendung)
        {
            // The first entry registered for a number stays in place. Later duplicates are
            // silently dropped instead of throwing, which Dictionary.Add would do.
            if (dicOfBegruendungen.ContainsKey(begruendung.nr))
            {
                return;

            }
            dicOfBegruendungen.Add(begruendung.nr, begruendung);
        }

        public static Begruendung getBegruendung(int nr)
        {
            // Number 0 is never looked up and always yields a fresh entry with empty texts, even
            // if an entry with nr 0 was added.
            if (nr == 0)
            {
                return new Begruendung(nr, "", "", "");
            }

            Begruendung begruendung = null;
            dicOfBegruendungen.TryGetValue(nr, out begruendung);
            if (begruendung != null)
            {
                return begruendung;
            }

            // An unregistered number gets a placeholder whose text names that number, e.g. 42
            // gives "unbekannte Begründungs Nr. 42". The ruecklaeufer is empty, so isRuecklaeufer
            // is false for it.
            return new Begruendung(nr, "unbekannte Begründungs Nr. " + nr, "", "");
        }
    }
}
