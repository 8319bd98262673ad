/*
 * Holds fixed PZN numbers as constants; the string repeats the first number's digits.
 */
namespace De.BradeFen.CommonLib
{
  public class PznConstants
  {
    public const int NICHT_VERFUEFBARKEITS_PZN = 2567024;
    public const long MEHRKOSTEN_PZN = 6460725;
    public const string NVV_PZN_AS_STRING = "2567024";
  }
}
