/*
 * A Kumulierung of kind KOSTENTRAEGER whose identifier is split into ApoIK and KostentraegerNr;
 * the three constructors differ only in the period arguments they pass to the base.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class KostentraegerKumulierung : Kumulierung
    {
        private readonly String apoIK;
        private readonly String kostentraegerNr;

        public KostentraegerKumulierung(String identifier, int jjjjmm) : base(identifier, jjjjmm, KUMULIERUNGSARTEN.KOSTENTRAEGER)
        {
            // The identifier is split at the first '-', e.g. '123456789-42' gives '123456789' and
            // '42'; any further '-' stays in KostentraegerNr, and an identifier without '-' makes
            // Substring throw ArgumentOutOfRangeException.
            this.apoIK = identifier.Substring(0, identifier.IndexOf('-'));
            this.kostentraegerNr = identifier.Substring(identifier.IndexOf('-') + 1);
        }

        public KostentraegerKumulierung(String identifier, int jjjj, byte quartal) : base(identifier, jjjj, quartal, KUMULIERUNGSARTEN.KOSTENTRAEGER)
        {
            this.apoIK = identifier.Substring(0, identifier.IndexOf('-'));
            this.kostentraegerNr = identifier.Substring(identifier.IndexOf('-') + 1);
        }

        public KostentraegerKumulierung(String identifier, String jahrJJJJ) : base(identifier, jahrJJJJ, KUMULIERUNGSARTEN.KOSTENTRAEGER)
        {
            this.apoIK = identifier.Substring(0, identifier.IndexOf('-'));
            this.kostentraegerNr = identifier.Substring(identifier.IndexOf('-') + 1);
        }

        public String ApoIK { get => apoIK; }

        public String KostentraegerNr { get => kostentraegerNr; }
    }
}
