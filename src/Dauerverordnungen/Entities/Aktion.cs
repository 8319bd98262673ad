/*
 * Groups six public one-letter string constants used as action codes; K and S both carry the
 * paused-supply name, and each of the others has its own.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen.Entities
{
    public class Aktion
    {
        public const String PAUSIERTE_VERSORGUNG_K = "K";
        public const String PAUSIERTE_VERSORGUNG_S = "S";

        // Zahlung
        public const String ZAHLUNG_Z = "Z";

        public const String ZUZAHLUNG_BEFREIT_B = "B";
        public const String ZUZAHLUNGS_PFLICHTIG_P = "P";
        public const String BEENDETE_VERSORGUNG_E = "E";
    }
}
