using De.BradeFen.CommonLib.Exceptions;

namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Kumulierungen variant that passes 0 as the last argument to every base constructor.
    /// </summary>
    public class ArztKumulierungen : Kumulierungen
    {
        public ArztKumulierungen(int jjjjmm)
            : base(jjjjmm, 0)
        {
        }

        public ArztKumulierungen(int jjjj, int quartal) 
            : base(jjjj, quartal, 0)
		{
        }

        public ArztKumulierungen(string jahrJJJJ)
            : base(jahrJJJJ, 0)
        {
        }
    }
}
