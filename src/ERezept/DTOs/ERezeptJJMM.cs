/*
 * Declares an empty public class whose only member is a parameterless constructor.
 */
namespace De.BradeFen.CommonLib.Objects.ERezept.DTOs
{
    public class ERezeptJJMM
    {
        public ERezeptJJMM()
        {
        }
    }
}
