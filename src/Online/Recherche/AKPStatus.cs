/*
 * Answers two yes/no questions about settlement months, using the two lists handed to the
 * constructor and kept by reference. Each check finds a pharmacy's submandant in the
 * ApoIkSubMandant list, turns that name into an Abrechnungsmonat area byte, and then looks for a
 * month entry of that area whose state id is 101. Nothing is loaded here, so callers must fill
 * both lists first; a null list makes either check return false.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online.Recherche
{
    public class AKPStatus
    {
        /// <summary>
        /// Only state id 101 is tested by the two checks below; the other ids are declared
        /// alongside it.
        /// </summary>
        private const int ID_AktuellAbrechnungsmonat_101 = 101;
        private const int ID_AktivAbrechnungsmonat_102 = 102;
        private const int ID_InaktivAbrechnungsmonat_103 = 103;
        private const int ID_SperreAbrechnungsmonat_104 = 104;
        private const int ID_InAbrechnungAbrechnungsmonat_105 = 105;
        private const int ID_NachAbrechnungAbrechnungsmonat_106 = 106;

        List<Abrechnungsmonat> listOfAbrechnungsmonate;
        List<ApoIkSubMandant> listOfApoIKSubMandant;

        public AKPStatus(List<Abrechnungsmonat> listOfAbrechnungsmonate, List<ApoIkSubMandant> listOfApoIKSubMandant)
        {
            this.listOfAbrechnungsmonate = listOfAbrechnungsmonate;
            this.listOfApoIKSubMandant = listOfApoIKSubMandant;
        }

        /// <summary>
        /// Only the first subMandant entry for apoIK is used, and no entry gives false. The first
        /// month entry that matches both area and jjmm decides the result, so a later entry for the
        /// same area and month is never looked at.
        /// </summary>
        public bool isRueckforderungVonRZMoeglich(int apoIK, int jjmm)
        {
            if (listOfAbrechnungsmonate == null || listOfApoIKSubMandant == null)
            {
                return false;
            }

            string submandant = null;
            foreach (ApoIkSubMandant apoIKSub in listOfApoIKSubMandant)
            {
                if (apoIKSub.apoIK == apoIK)
                {
                    submandant = apoIKSub.subMandant;
                    break;
                }
            }

            if (submandant == null)
            {
                return false;
            }
            // An unrecognised submandant keeps the value 0, which is MANDANTBEREICH_DORDADEX.
            byte mandantBereich = Abrechnungsmonat.MANDANTBEREICH_DORDADEX;
            // The names are compared after ToLower, so "Berlin" and "BERLIN" both map to the
            // Berlin area.
            if (submandant.ToLower().Equals("berlin"))
            {
                mandantBereich = Abrechnungsmonat.MANDANTBEREICH_BERLIN;
            }

            if (submandant.ToLower().Equals("nrw"))
            {
                mandantBereich = Abrechnungsmonat.MANDANTBEREICH_NRW;
            }

            if (submandant.ToLower().Equals("ndt"))
            {
                mandantBereich = Abrechnungsmonat.MANDANTBEREICH_NDT;
            }

            foreach (Abrechnungsmonat am in listOfAbrechnungsmonate)
            {
                if (am.mandantbereich == mandantBereich && am.jjmm == jjmm)
                {
                    return (am.zustand.zustandId == ID_AktuellAbrechnungsmonat_101);
                }
            }
            return false;
        }

        /// <summary>
        /// Checks whether any month from vonJJMMAsInt through bisJJMMAsInt is in state 101 for the
        /// area of any listed pharmacy, not for one given apoIK. Any exception, such as one from a
        /// null list or a null subMandant, yields false.
        /// </summary>
        public bool isAktuellerAbrechnungsmonatEnthalten(int vonJJMMAsInt, int bisJJMMAsInt)
        {
            List<int> listOfJJMM = new List<int>();
            listOfJJMM.Add(vonJJMMAsInt);
            // Months are enumerated as year*100 + month. For 2311 to 2402 the list becomes 2311,
            // 2312, 2401, 2402, because month 13 rolls over to month 1 of the next year. The start
            // value is always added, even when it lies after bisJJMMAsInt.
            int curJahr = vonJJMMAsInt / 100;
            int curMonat = vonJJMMAsInt % 100; 
            do{
                curMonat++;
                if (curMonat > 12)
                {
                    curJahr++;
                    curMonat = 1;
                }
                int nextJJMM = (curJahr * 100) + curMonat;
                if (nextJJMM > bisJJMMAsInt)
                {
                    break;
                }
                listOfJJMM.Add(nextJJMM);
            } while (true);

            bool isMoeglich = false;
            try
            {
                foreach (int jjmm in listOfJJMM)
                {
                    foreach (ApoIkSubMandant apoIKSub in listOfApoIKSubMandant)
                    {
                        string submandant = apoIKSub.subMandant;
                        byte mandantBereich = Abrechnungsmonat.MANDANTBEREICH_DORDADEX;
                        if (submandant.ToLower().Equals("berlin"))
                        {
                            mandantBereich = Abrechnungsmonat.MANDANTBEREICH_BERLIN;
                        }

                        if (submandant.ToLower().Equals("nrw"))
                        {
                            mandantBereich = Abrechnungsmonat.MANDANTBEREICH_NRW;
                        }

                        if (submandant.ToLower().Equals("ndt"))
                        {
                            mandantBereich = Abrechnungsmonat.MANDANTBEREICH_NDT;
                        }

                        foreach (Abrechnungsmonat am in listOfAbrechnungsmonate)
                        {
                            // Unlike isRueckforderungVonRZMoeglich, an entry in another state does
                            // not end the search, so every entry is checked.
                            if (am.mandantbereich == mandantBereich && am.jjmm == jjmm 
                                && am.zustand.zustandId == ID_AktuellAbrechnungsmonat_101)
                            {
                                return true;
                            }
                        }
                    }
                }
                return isMoeglich;
            }
            catch
            {
                return false;
            }
        }
    }
}
