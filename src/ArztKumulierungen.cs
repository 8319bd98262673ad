/*
 * Cumulations of type TYPE_AERZTE_KUMULIERUNG: each constructor passes its period (month, year
 * with quarter, or year text) unchanged to Kumulierungen with that type.
 */
using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    public class ArztKumulierungen : Kumulierungen
    {
        public ArztKumulierungen(int jjjjmm)
            : base(jjjjmm, TYPE_AERZTE_KUMULIERUNG)
        {
        }

        public ArztKumulierungen(int jjjj, int quartal) 
            : base(jjjj, quartal, TYPE_AERZTE_KUMULIERUNG)
		{
        }

        public ArztKumulierungen(string jahrJJJJ)
            : base(jahrJJJJ, TYPE_AERZTE_KUMULIERUNG)
        {
        }
    }
}
