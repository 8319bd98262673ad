/*
 * Stateless lookups over SammelRetax objects: finding one by a RetaxBeleg's jjjjmm and ta1,
 * finding that RetaxBeleg inside a single SammelRetax, and picking the RetaxEinspruch with the
 * highest id.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using De.BradeFen.CommonLib.Objects.Online.SammelRetaxation.DTOs;

namespace De.BradeFen.CommonLib.Objects.Online.SammelRetaxation
{
    public class RetaxHelper
    {
        public RetaxHelper()
        {
        }

        /// <summary>
        /// Returns the first SammelRetax, in list order, that holds any RetaxBeleg whose jjjjmm and
        /// ta1 both match. Returns null for a null list or when nothing matches.
        /// </summary>
        public SammelRetax GetSammelRetaxFor(List<SammelRetax> listOfSammelRetaxe, int jjjjmm, int ta1)
        {
            if (listOfSammelRetaxe == null)
            {
                return null;
            }

            foreach (SammelRetax sr in listOfSammelRetaxe)
            {
                foreach (RetaxBeleg rb in sr.setOfRetaxBelege)
                {
                    if (rb.jjjjmm == jjjjmm && rb.ta1 == ta1)
                    {
                        return sr;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same match as GetSammelRetaxFor but inside one SammelRetax. Returns the first
        /// matching RetaxBeleg, or null for a null sr or no match.
        /// </summary>
        public RetaxBeleg GetRetaxBelegFor(SammelRetax sr, int jjjjmm, int ta1)
        {
            if (sr == null)
            {
                return null;
            }

            foreach (RetaxBeleg rb in sr.setOfRetaxBelege)
            {
                if (rb.jjjjmm == jjjjmm && rb.ta1 == ta1)
                {
                    return rb;
                }
            }

            return null;
        }

        public RetaxEinspruch GetAktuellstenRetaxEinspruchFrom(SammelRetax sammelRetax)
        {
            if (sammelRetax == null || !sammelRetax.HasEinspruch())
            {
                return null;
            }

            RetaxEinspruch reAusgewaehlt = null;

            foreach (RetaxEinspruch re in sammelRetax.setOfRetaxEinsprueche)
            {
                if (reAusgewaehlt == null)
                {
                    reAusgewaehlt = re;
                }
                else
                {
                    // The strict greater-than keeps the first one met among equal ids; for ids 4,
                    // 9, 9 the first 9 is selected.
                    if (re.id > reAusgewaehlt.id)
                    {
                        reAusgewaehlt = re;
                    }
                }
            }

            return reAusgewaehlt;
        }

    }
}
