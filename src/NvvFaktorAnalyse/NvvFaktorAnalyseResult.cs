/*
 * Gathers what one analysis request yields for the period vonJJMM to bisJJMM and the requested
 * pharmacy IKs: evaluation rows, Kostentraeger rows, medication records and Arzneimitteldaten. The
 * period and IK list are fixed at construction, the lists are replaced through setters, and
 * InitArzneimitteldaten loads the drug data from CSV lines. HasNoDataOrNotCompleteDataSet combines
 * the HasNo checks to decide whether the data is complete.
 */
using De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.Entities;
using De.BradeFen.CommonLib.Objects.Online;
using System;
using System.Collections.Generic;
using static De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse.NvvHelper;

namespace De.BradeFen.CommonLib.Objects.NvvFaktorAnalyse
{
    public class NvvFaktorAnalyseResult
    {
        #region properties

        /// <summary>
        /// Stored as two-digit year plus month; VonJJJJMM and BisJJJJMM widen them by adding
        /// 200000.
        /// </summary>
        private readonly short vonJJMM;
        public short VonJJMM { get { return vonJJMM; } }

        private readonly short bisJJMM;
        public short BisJJMM { get { return bisJJMM; } }

        /// <summary>
        /// Kept as passed, not copied, so later changes to the caller's list show through;
        /// IsAnfrageWithDemoFiliale1ApoIK needs it non-null.
        /// </summary>
        private readonly List<ApothekenIK> listOfApothekenIKs;
        public List<ApothekenIK> ListOfApothekenIKs { get { return listOfApothekenIKs; } }

        /// <summary>
        /// The lists start empty but the setters accept null; each HasNo check treats null like an
        /// empty list.
        /// </summary>
        private List<AuswertungsDatensatz> listOfAuswertungsDatensaetze = new List<AuswertungsDatensatz>();
        public List<AuswertungsDatensatz> ListOfAuswertungsDatensaetze
        {
            get { return listOfAuswertungsDatensaetze; }
            set { this.listOfAuswertungsDatensaetze = value; }
        }

        private List<KostentraegerAuswertungsDatensatz> listOfKostentraegerAuswertungsDatensaetze = new List<KostentraegerAuswertungsDatensatz>();
        public List<KostentraegerAuswertungsDatensatz> ListOfKostentraegerAuswertungsDatensaetze
        {
            get { return listOfKostentraegerAuswertungsDatensaetze; }
            set { this.listOfKostentraegerAuswertungsDatensaetze = value; }
        }

        private List<Medikament> listOfMedikamente = new List<Medikament>();
        public List<Medikament> ListOfMedikamente
        {
            get { return listOfMedikamente; }
            set { this.listOfMedikamente = value; }
        }

        private Arzneimitteldaten arzneimitteldaten = null;
        public Arzneimitteldaten Arzneimitteldaten
        {
            get { return this.arzneimitteldaten; }
            set { this.arzneimitteldaten = value; }
        }

        #endregion properties

        #region constructor

        public NvvFaktorAnalyseResult(short vonJJMM, short bisJJMM, List<ApothekenIK> listOfApothekenIKs)
        {
            this.vonJJMM = vonJJMM;
            this.bisJJMM = bisJJMM;
            this.listOfApothekenIKs = listOfApothekenIKs;
        }

        public void InitArzneimitteldaten(string[] arrayOfCSVArzneidaten)
        {
            // Replaces any earlier instance; both current-date strings go through Convert.ToInt32,
            // which throws FormatException if one is not numeric.
            this.arzneimitteldaten = new Arzneimitteldaten(Convert.ToInt32(Tools.getDateNowYYYYMM()), Convert.ToInt32(Tools.getDateNowYYYYMMTT()), arrayOfCSVArzneidaten);
        }

        #endregion constructor

        #region public Methods

        public int VonJJJJMM()
        {
            return this.vonJJMM + 200000;
        }

        public int BisJJJJMM()
        {
            return this.bisJJMM + 200000;
        }

        public int GetAbgabedatumJJJJMMTT()
        {
            // Picks day 15 of the end month, so a BisJJJJMM of 20YYMM yields 20YYMM15.
            return this.BisJJJJMM() * 100 + 15;
        }

        public bool HasNoDataOrNotCompleteDataSet()
        {
            // When the fixed IK is among the requested ones, only the two evaluation lists are
            // required; otherwise medication records and Arzneimitteldaten must be present too.
            if (IsAnfrageWithDemoFiliale1ApoIK())
            {
                return (this.HasNoAuswertungdaten() ||
                    this.HasNoKostentraegerAuswertungsdaten());
            }
            else
            {
                return (this.HasNoAuswertungdaten() ||
                    this.HasNoKostentraegerAuswertungsdaten() ||
                    this.HasNoMedikamentenData() ||
                    this.HasNoArzneimittelData());
            }
        }

        public bool HasApothekenData()
        {
            if (HasNoAuswertungdaten())
            {
                return false;
            }
            // Stops at the first Apotheke row; a null or empty list has already returned false
            // above, so the loop never sees null.
            foreach (AuswertungsDatensatz ds in this.listOfAuswertungsDatensaetze)
            {
                if (ds.typeOfValueId == (int)(TypeOfValue.Apotheke))
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasNoAuswertungdaten()
        {
            return this.listOfAuswertungsDatensaetze == null || this.listOfAuswertungsDatensaetze.Count == 0;
        }

        public bool HasNoKostentraegerAuswertungsdaten()
        {
            return this.listOfKostentraegerAuswertungsDatensaetze == null || this.listOfKostentraegerAuswertungsDatensaetze.Count == 0;
        }

        public bool HasNoMedikamentenData()
        {
            return this.listOfMedikamente == null || this.listOfMedikamente.Count == 0;
        }

        public bool HasNoArzneimittelData()
        {
            // Loaded data whose AnzahlArzneiDatensaetze is 0 counts as missing just like no
            // instance at all.
            return this.arzneimitteldaten == null || this.arzneimitteldaten.AnzahlArzneiDatensaetze == 0;
        }

        public bool IsAnfrageWithDemoFiliale1ApoIK()
        {
            // Returns true as soon as any requested IK equals the fixed value; a null list throws
            // NullReferenceException here, which HasNoDataOrNotCompleteDataSet passes on.
            foreach (var apoIK in this.listOfApothekenIKs)
            {
                if (apoIK.apoIK == 301234562)
                {
                    return true;
                }
            }
            return false;

        }

        #endregion public Methods

    }
}
