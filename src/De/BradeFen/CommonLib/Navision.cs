/*
 * Holds fixed numeric service codes as named enum values for use elsewhere.
 */
namespace De.BradeFen.CommonLib
{
  public class Navision
  {
    public enum LeistungsNrn
    {
      Easytax = 870000,
      KeinAbrechnungsDruck = 570000,
      EValidator = 301000,
      EREZEPT_DATENSICHERUNG = 761000,
      APOABGLEICH = 420000
    }
  }
}
