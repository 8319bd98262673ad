/*
 * Makes a Kumulierungen of type TYPE_KASSEN_KUMULIERUNG for a month (jjjjmm), for a year and
 * quarter, or for a year given as text. The base constructors store only the type and do not keep
 * the period arguments.
 */
using De.BradeFen.CommonLib;
using System;
using System.Data.SqlClient;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Diese Klasse verwaltet die Kumulierungen der Kassenauswertungen. Vererbt von Kumulierungen.
    /// </summary>
    public class KassenKumulierungen : Kumulierungen
    {
        public KassenKumulierungen(Int32 jjjjmm)
            : base(jjjjmm, Kumulierungen.TYPE_KASSEN_KUMULIERUNG)
        {
        }

        public KassenKumulierungen(Int32 jjjj, Int32 quartal)
            : base(jjjj, quartal, Kumulierungen.TYPE_KASSEN_KUMULIERUNG)
        {
        }

        public KassenKumulierungen(String jahrJJJJ)
            : base(jahrJJJJ, Kumulierungen.TYPE_KASSEN_KUMULIERUNG)
        {
        }
    }
}
