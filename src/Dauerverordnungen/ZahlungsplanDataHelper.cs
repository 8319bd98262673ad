/*
 * Picks the original-prescription entry with the highest monat from a list of payment-plan
 * entries.
 */
using System.Collections.Generic;
using De.BradeFen.CommonLib.Objects.Dauerverordnungen.DTOs;

namespace De.BradeFen.CommonLib.Objects.Dauerverordnungen
{
    public class ZahlungsplanDataHelper
    {
        public ZahlungsplanDataHelper()
        {
        }

        /// <summary>
        /// Entries failing IsOriginalBeleg are skipped. On a tie the first entry found stays, since
        /// only a strictly larger monat replaces it. A list without an original entry gives null.
        /// </summary>
        public ZahlungsplanData GetOriginalZahlungsplanFrom(List<ZahlungsplanData> listOfZahlungsplaene)
        {
            ZahlungsplanData belegMaxMonat = null;
            foreach (ZahlungsplanData zp in listOfZahlungsplaene)
            {
                if (zp.IsOriginalBeleg())
                {
                    if (belegMaxMonat == null)
                    {
                        belegMaxMonat = zp;
                        continue;
                    }
                    else if (belegMaxMonat.monat < zp.monat)
                    {
                        belegMaxMonat = zp;
                        continue;
                    }
                }
            }
            return belegMaxMonat;
        }
    }
}
