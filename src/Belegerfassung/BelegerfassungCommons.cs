/*
 * Holds the fixed set of Belegart values and decides which pharmacies take part in each, based on
 * the BundeslandId of their latest Apotheke record. BelegartMap ties display names to Belegart
 * values, and TeilnehmendeBundesländer ties each Belegart to its list of BundeslandId values. Both
 * participation checks load one Apotheke record per key from the database, and they also admit one
 * fixed apoIK whatever its BundeslandId. Anlage is a separate plain data holder.
 */
using De.BradeFen.DBCoreLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.Belegerfassung
{
    public class BelegerfassungCommons
    {
        /// <summary>
        /// Display names are the keys; GetBelegartFor throws KeyNotFoundException for a name that
        /// is not listed here.
        /// </summary>
        private static Dictionary<string, Belegart> BelegartMap = new Dictionary<string, Belegart>()
        {
            { "PoC-Antigen-Tests", Belegart.BA_PoC_Antigentest }
        };

        public enum Belegart
        {
            BA_PoC_Antigentest = 1,         
        };

        public static readonly int[] TeilnehmendeBundesländer_PoC_Antigentests = { 12 }; // Melveria 

        /// <summary>
        /// Every Belegart needs an entry here, or the participation checks throw
        /// KeyNotFoundException when they look it up.
        /// </summary>
        private static readonly Dictionary<Belegart, int[]> TeilnehmendeBundesländer = new Dictionary<Belegart, int[]>()
        {
            { Belegart.BA_PoC_Antigentest, TeilnehmendeBundesländer_PoC_Antigentests }
        };

        private static readonly string CATALOG = "BELEGERFASSUNG";

        public static List<Belegart> GetListeDerBelegarten()
        {
            return BelegartMap.Values.ToList();
        }

        public static List<String> GetListeDerBelegartNamen()
        {
            return BelegartMap.Keys.ToList();
        }


        public static Belegart GetBelegartFor(string belegartname)
        {
            return BelegartMap[belegartname];
        }

        /// <summary>
        /// Keeps the input order and does one database lookup per key; an empty input list gives an
        /// empty result.
        /// </summary>
        public static List<Apotheke> GetTeilnehmendeApotheken(Belegart belegart, List<PrivatePublicOnlineKey> zugriffsberechtigteOnlineApotheken)
        {
            List<Apotheke> apotheken = new List<Apotheke>();

            foreach (PrivatePublicOnlineKey ppok in zugriffsberechtigteOnlineApotheken)
            {
                Apotheke apo = Apotheke.getAktuellestenApothekenDatensatzForApoIK(ppok.ApoIK);
                if (TeilnehmendeBundesländer[belegart].Contains(apo.BundeslandId) || ppok.ApoIK == 301234561) // Hack, um bei unserer Testapotheke das Kreuz zu haben
                {
                    apotheken.Add(apo);
                }
            }

            return apotheken;
        }

        internal static string GetCatalogName()
        {
            return CATALOG;
        }

        /// <summary>
        /// Stops at the first matching key, so later keys are never loaded.
        /// </summary>
        public static bool HatTeilnehmendeApotheke(List<PrivatePublicOnlineKey> ppoks, Belegart belegart)
        {
            foreach (PrivatePublicOnlineKey ppok in ppoks)
            {
                Apotheke apo = Apotheke.getAktuellestenApothekenDatensatzForApoIK(ppok.ApoIK);
                if (TeilnehmendeBundesländer[belegart].Contains(apo.BundeslandId) || ppok.ApoIK == 301234561)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any listed Belegart has a participating pharmacy; with a single Belegart
        /// defined, this equals the two-argument check.
        /// </summary>
        public static bool HatTeilnehmendeApotheke(List<PrivatePublicOnlineKey> ppoks)
        {
            foreach (Belegart belegart in GetListeDerBelegarten())
            {
                if (HatTeilnehmendeApotheke(ppoks, belegart))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A plain data holder; LastChangeDate is nullable, and Belegart is stored as an int, not as
    /// the enum.
    /// </summary>
    public class Anlage
    {
        // Getter / Setter
        public int Belegart { get; set; }
        public int ApoIK { get; set; }
        public DateTime FuerMonat { get; set; }
        public DateTime BelegCreateDate { get; set; }
        public byte[] ZipedPDFByteData { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime? LastChangeDate { get; set; }
    }
}
