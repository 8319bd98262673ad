/*
 * Collects, for one pharmacy key and billing month, counts of correction cases per state id. It
 * sums those counts into the groups a summary shows: to print or fax, waiting, done and single
 * states. Counts live in a dictionary of mutable Anzahl objects keyed by Zustand ids. addZustand
 * fills it, and the add, subtract and set methods shift counts between states in place. Ids never
 * added read as zero. The month's own state is a Zustand built from the int passed in, and it
 * decides whether the month may be edited.
 */
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ApokorrekturPlus
{
    public class OverviewData
    {
        /// <summary>
        /// Name and IK are read through this key on each call rather than copied.
        /// </summary>
        private PrivatePublicOnlineKey currentPrivatePublicOnlineKey;
        int jjjjmm;
        int anzahlKorrierbar;
        Zustand zustandDesJJJJMM;

        /// <summary>
        /// Maps a state id to its running count. An id absent here counts as zero in every sum, and
        /// once present it cannot be added again through addZustand.
        /// </summary>
        private Dictionary<int, Anzahl> dicZustandAnzahl = new Dictionary<int, Anzahl>();

        public OverviewData(PrivatePublicOnlineKey currentPrivatePublicOnlineKey, int jjjjmm, int anzahlKorrierbar, int zustandDesJJJJMM)
        {
            this.currentPrivatePublicOnlineKey = currentPrivatePublicOnlineKey;
            this.jjjjmm = jjjjmm;
            this.anzahlKorrierbar = anzahlKorrierbar;
            // The Zustand constructor maps the int to a state name; an unknown id still yields an
            // object with a fallback name.
            this.zustandDesJJJJMM = new Zustand(zustandDesJJJJMM);

        }

        #region getter/setter
        public String ApothekenName
        {
            get { return currentPrivatePublicOnlineKey.ApoName; }
        }
        public int ApothekenIK
        {
            get { return currentPrivatePublicOnlineKey.ApoIK; }
        }
        public int AnzahlKorrierbar
        {
            get { return anzahlKorrierbar; }
            set { anzahlKorrierbar = value; }
        }
        public int JJJJMM
        {
            get { return jjjjmm; }
        }

        public PrivatePublicOnlineKey CurrentPrivatePublicOnlineKey
        {
            get { return currentPrivatePublicOnlineKey; }
        }
        #endregion

        /// <summary>
        /// True only when the month state is 101 or 102, via Zustand.isBearbeitbar.
        /// </summary>
        public bool isBearbeitbar()
        {
            return zustandDesJJJJMM.isBearbeitbar();
        }

        public bool isAktuellerMonat()
        {
            return zustandDesJJJJMM.isAktuellerMonat();
        }

        public String getAbrechungmonatAsText()
        {
            return Tools.getJahrPlusMonatAsTextForJJJJMM(jjjjmm);
        }
        public String getZustandAsText()
        {
            return zustandDesJJJJMM.getZustandName();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if zustandId is already present, so each state
        /// may be added only once. The new Anzahl is returned so callers can change it later.
        /// </summary>
        public Anzahl addZustand(int zustandId, int anzahl)
        {
            Anzahl anzObj = new Anzahl(anzahl);
            dicZustandAnzahl.Add(zustandId, anzObj);
            return anzObj;
        }
        /// <summary>
        /// Sums states 301, 302, 304 and 305. Moving counts from 304 to 305 with
        /// setFaxeAnRZDruckenToNull leaves this total unchanged.
        /// </summary>
        public int AnzahlZuDruckenFaxen()
        {
            return getAnzahlForZustand(Zustand.ID_BriefAnKasseDruckenKorrekturvorgang_302)
                + getAnzahlForZustand(Zustand.ID_FaxAnRzDruckenKorrekturvorgang_304)
                + getAnzahlForZustand(Zustand.ID_FaxAnRzKorrekturvorgang_305)
                + getAnzahlForZustand(Zustand.ID_RezeptrueckforderungDruckenKorrekturvorgang_301);
        }
        /// <summary>
        /// Sums states 303, 306, 307 and 310. Counts that setBriefAnKasseDruckenToNull shifts into
        /// 303 therefore move out of AnzahlZuDruckenFaxen and into this total.
        /// </summary>
        public int AnzahlWartet()
        {
            return getAnzahlForZustand(Zustand.ID_FaxImRZKorrekturvorgang_306)
                + getAnzahlForZustand(Zustand.ID_WartetAufZahlungKorrekturvorgang_307)
                + getAnzahlForZustand(Zustand.ID_BriefAnKasseKorrekturvorgang_303)
                +getAnzahlForZustand(Zustand.ID_PositionAngelegtKorrekturvorgang_310);
        }
        /// <summary>
        /// Includes both states summed by AnzahlAbgerechnet, plus 309 and 888.
        /// </summary>
        public int AnzahlErledigt()
        {
            return getAnzahlForZustand(Zustand.ID_AbgerechnetKorrekturvorgang_312)
                + getAnzahlForZustand(Zustand.ID_AbgerechnetViaReklamation_318)
                + getAnzahlForZustand(Zustand.ID_WiderspruchKorrekturvorgang_309)
                + getAnzahlForZustand(Zustand.ID_BaKerledigtDurchApotheke_888);
        }
        /// <summary>
        /// Creates the 888 entry with zero on first use, so this may be called before any
        /// addZustand for that id. Afterwards, addZustand(888, ...) would throw.
        /// </summary>
        public void addAnzahlBaKErledigt(int anzahlAufErledigtGesetzt)
        {
            Anzahl anzObj;
            dicZustandAnzahl.TryGetValue(Zustand.ID_BaKerledigtDurchApotheke_888, out anzObj);
            if (anzObj == null)
            {
                anzObj = addZustand(Zustand.ID_BaKerledigtDurchApotheke_888, 0);
            }
            anzObj.addAnzahl(anzahlAufErledigtGesetzt);
        }

        /// <summary>
        /// Removes a number of cases from the waiting states, taking from 310 first and the rest
        /// from 303. Example: 5 with 310 at 3 subtracts 3 from 310 and 2 from 303; 2 with 310 at 3
        /// subtracts 2 from 310 only. Without a 310 entry, the whole amount comes from 303. Without
        /// a 303 entry, the remainder is not subtracted anywhere.
        /// </summary>
        public void substractAnzahlBaKUnerledigt(int anzahlAufErledigtGesetzt)
        {
            int isubstractFromBriefAnKasseKorrekturvorgang303 = anzahlAufErledigtGesetzt;

            Anzahl anzPositionAngelegtKorrekturvorgang310;
            dicZustandAnzahl.TryGetValue(Zustand.ID_PositionAngelegtKorrekturvorgang_310, out anzPositionAngelegtKorrekturvorgang310);
            if (anzPositionAngelegtKorrekturvorgang310 != null)
            {
                int anzPositionAngelegtKorrekturvorgang310_Int = anzPositionAngelegtKorrekturvorgang310.getAnzahl();
                // When the amount covers all of 310, 310 is reduced by exactly its own count, that
                // is to zero, and the excess is left for 303.
                if (anzahlAufErledigtGesetzt >= anzPositionAngelegtKorrekturvorgang310_Int)
                {
                    isubstractFromBriefAnKasseKorrekturvorgang303 = anzahlAufErledigtGesetzt - anzPositionAngelegtKorrekturvorgang310_Int;
                    anzPositionAngelegtKorrekturvorgang310.substractAnzahl(anzahlAufErledigtGesetzt - isubstractFromBriefAnKasseKorrekturvorgang303);
                }
                else
                {
                    anzPositionAngelegtKorrekturvorgang310.substractAnzahl(anzahlAufErledigtGesetzt);
                    isubstractFromBriefAnKasseKorrekturvorgang303 = 0;
                }
            }

            // A zero remainder skips 303.
            if (isubstractFromBriefAnKasseKorrekturvorgang303 > 0)
            {
                Anzahl anzBriefAnKasseKorrekturvorgang303;
                dicZustandAnzahl.TryGetValue(Zustand.ID_BriefAnKasseKorrekturvorgang_303, out anzBriefAnKasseKorrekturvorgang303);
                if (anzBriefAnKasseKorrekturvorgang303 != null)
                {
                    anzBriefAnKasseKorrekturvorgang303.substractAnzahl(isubstractFromBriefAnKasseKorrekturvorgang303);
                }

            }
        }
        public int AnzahlAbgerechnet()
        {
            return getAnzahlForZustand(Zustand.ID_AbgerechnetKorrekturvorgang_312)
                + getAnzahlForZustand(Zustand.ID_AbgerechnetViaReklamation_318);
        }
        public int AnzahlWiderspruch()
        {
            return getAnzahlForZustand(Zustand.ID_WiderspruchKorrekturvorgang_309);
        }
        public int AnzahlWartetAufZahlung()
        {
            return getAnzahlForZustand(Zustand.ID_WartetAufZahlungKorrekturvorgang_307);
        }
        public int AnzahlFaxeAnRZDrucken()
        {
            return getAnzahlForZustand(Zustand.ID_FaxAnRzDruckenKorrekturvorgang_304);
        }
        public int AnzahlFaxeAnRZ()
        {
            return getAnzahlForZustand(Zustand.ID_FaxAnRzKorrekturvorgang_305);
        }
        public int AnzahlFaxeImRZ()
        {
            return getAnzahlForZustand(Zustand.ID_FaxImRZKorrekturvorgang_306);
        }
        public int AnzahlBriefAnKasse()
        {
            return getAnzahlForZustand(Zustand.ID_BriefAnKasseKorrekturvorgang_303);
        }
        public int AnzahlBriefAnKasseErledigt()
        {
            return getAnzahlForZustand(Zustand.ID_BaKerledigtDurchApotheke_888);
        }
        public int AnzahlPositionAngelegt()
        {
            return getAnzahlForZustand(Zustand.ID_PositionAngelegtKorrekturvorgang_310);
        }
        public int AnzahlBriefAnKasseDrucken()
        {
            return getAnzahlForZustand(Zustand.ID_BriefAnKasseDruckenKorrekturvorgang_302)
                   + getAnzahlForZustand(Zustand.ID_RezeptrueckforderungDruckenKorrekturvorgang_301);
        }

        /// <summary>
        /// TryGetValue leaves anzObj null for a missing id, which is reported as 0 rather than as
        /// an error.
        /// </summary>
        private int getAnzahlForZustand(int zustandId)
        {
            Anzahl anzObj;
            dicZustandAnzahl.TryGetValue(zustandId, out anzObj);
            if (anzObj == null)
            {
                return 0;
            }
            return anzObj.getAnzahl();
        }

        /// <summary>
        /// Moves the whole 304 count into 305 and then sets 304 to zero, first creating either
        /// entry with zero if it is missing. Example: 304 at 4 and 305 at 1 end as 0 and 5. The add
        /// must come before the reset, otherwise zero would be moved.
        /// </summary>
        public void setFaxeAnRZDruckenToNull()
        {

            Anzahl anzFaxeAnRZDruckenKorrekturvorgang304;
            dicZustandAnzahl.TryGetValue(Zustand.ID_FaxAnRzDruckenKorrekturvorgang_304, out anzFaxeAnRZDruckenKorrekturvorgang304);
            if (anzFaxeAnRZDruckenKorrekturvorgang304 == null)
            {
                anzFaxeAnRZDruckenKorrekturvorgang304 = addZustand(Zustand.ID_FaxAnRzDruckenKorrekturvorgang_304, 0);
            }
            Anzahl anzFaxeAnRZKorrekturvorgang305;
            dicZustandAnzahl.TryGetValue(Zustand.ID_FaxAnRzKorrekturvorgang_305, out anzFaxeAnRZKorrekturvorgang305);
            if (anzFaxeAnRZKorrekturvorgang305 == null)
            {
                anzFaxeAnRZKorrekturvorgang305 = addZustand(Zustand.ID_FaxAnRzKorrekturvorgang_305, 0);
            }
            anzFaxeAnRZKorrekturvorgang305.addAnzahl(anzFaxeAnRZDruckenKorrekturvorgang304.getAnzahl());
            anzFaxeAnRZDruckenKorrekturvorgang304.setAnzahl(0);
        }
        /// <summary>
        /// Moves the counts of 302 and 301 into 303 and sets both to zero, first creating missing
        /// entries with zero. Example: 302 at 2, 301 at 1 and 303 at 4 end as 0, 0 and 7. Both adds
        /// read the sources before they are reset.
        /// </summary>
        public void setBriefAnKasseDruckenToNull()
        {

            Anzahl anzBriefAnKasseDruckenKorrekturvorgang302;
            dicZustandAnzahl.TryGetValue(Zustand.ID_BriefAnKasseDruckenKorrekturvorgang_302, out anzBriefAnKasseDruckenKorrekturvorgang302);
            if (anzBriefAnKasseDruckenKorrekturvorgang302 == null)
            {
                anzBriefAnKasseDruckenKorrekturvorgang302 = addZustand(Zustand.ID_BriefAnKasseDruckenKorrekturvorgang_302, 0);
            }

            Anzahl anzRezeptrueckforderungDruckenKorrekturvorgang301;
            dicZustandAnzahl.TryGetValue(Zustand.ID_RezeptrueckforderungDruckenKorrekturvorgang_301, out anzRezeptrueckforderungDruckenKorrekturvorgang301);
            if (anzRezeptrueckforderungDruckenKorrekturvorgang301 == null)
            {
                anzRezeptrueckforderungDruckenKorrekturvorgang301 = addZustand(Zustand.ID_RezeptrueckforderungDruckenKorrekturvorgang_301, 0);
            }

            Anzahl anzBriefAnKasseKorrekturvorgang303;
            dicZustandAnzahl.TryGetValue(Zustand.ID_BriefAnKasseKorrekturvorgang_303, out anzBriefAnKasseKorrekturvorgang303);
            if (anzBriefAnKasseKorrekturvorgang303 == null)
            {
                anzBriefAnKasseKorrekturvorgang303 = addZustand(Zustand.ID_BriefAnKasseKorrekturvorgang_303, 0);
            }
            anzBriefAnKasseKorrekturvorgang303.addAnzahl(anzBriefAnKasseDruckenKorrekturvorgang302.getAnzahl());
            anzBriefAnKasseKorrekturvorgang303.addAnzahl(anzRezeptrueckforderungDruckenKorrekturvorgang301.getAnzahl());

            anzBriefAnKasseDruckenKorrekturvorgang302.setAnzahl(0);
            anzRezeptrueckforderungDruckenKorrekturvorgang301.setAnzahl(0);

        }
    }
}
