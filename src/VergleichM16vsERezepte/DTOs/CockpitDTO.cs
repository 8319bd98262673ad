/*
 * Carries the figures for one jjmm period as mutable properties. Most categories pair an int count
 * (anzahl...) with a decimal euro amount (taxe...), and some counts have no amount partner. One
 * list holds NichtVorhandenesERezeptDTO entries. Identity rests on jjmm alone: Equals and
 * GetHashCode ignore every other value, so two instances for the same jjmm are equal even when all
 * their figures differ. The constructor creates the list, so a fresh instance never has it null.
 * ToString renders every field for logging.
 */
using De.BradeFen.CommonLib.Objects.ERezept.DTOs;
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.VergleichM16vsERezepte.DTOs
{
    public class CockpitDTO
    {
        // Allgemein
        public int jjmm { get; set; }
        /// <summary>
        /// zeitraum is a text label kept next to jjmm. It plays no part in Equals or GetHashCode,
        /// so two objects with the same jjmm but different labels are still equal.
        /// </summary>
        public String zeitraum { get; set; }

        // Anzahl M16
        public int anzahlBtmM16 { get; set; }
        /// <summary>
        /// Amounts use decimal rather than double so that euro sums add exactly. For example, 0.1m
        /// + 0.2m is exactly 0.3m.
        /// </summary>
        public decimal taxeBtmM16InEuro { get; set; }
        //Sprechstunden Bedarf
        public int anzahlSprStBedarfM16 { get; set; }
        public decimal taxeSprStBedarfM16InEuro { get; set; }
        //P302
        public int anzahlP302M16 { get; set; }
        public decimal taxeP302M16InEuro { get; set; }
        // AkpM16

        public int anzahlAkpM16 { get; set; }
        public decimal taxeAkpM16InEuro { get; set; }


        // Anzahl 160 GKV Abgaben
        public int anzahl160GKVVersicherte { get; set; }
        public decimal taxe160GKVVersicherteInEuro { get; set; }

        public int anzahl169direktZuweisungGKVVersicherte { get; set; }
        public decimal taxe169direktZuweisungGKVVersicherteInEuro { get; set; }

        // Anzahl NNFE Belege
        public int anzahlNNFEBelege990 { get; set; }

        // Anzahl leistungspositionen
        public int anzahlPflHimi980 { get; set; }
        /// <summary>
        /// From here the pairs are not kept together: the counts for 980, 920, 911 and 910 come
        /// first or interleaved, and their amounts follow. anzahlNNFEBelege990 above has no amount
        /// field at all.
        /// </summary>
        public int anzahlImpfleistungen920 { get; set; }
        public int anzahlATM911Telemedizin { get; set; }
        public decimal taxeATM911TelemedizinInEuro { get; set; }

        public int anzahlPDL910 { get; set; }
        public decimal taxePflHimi980InEuro { get; set; }
        public decimal taxeImpfleistungen920InEuro { get; set; }
        public decimal taxePDL910InEuro { get; set; }

        // anzahl Fehlerfrei
        public int anzahlFehlerfrei { get; set; }
        public decimal taxeFehlerfrei { get; set; }

        // anzahl mit Hinweis
        public int anzahlMitHinweis { get; set; }
        public decimal taxeMitHinweis { get; set; }

        // anzahl verbesserbare ERezepte
        public int anzahlVerbesserbar { get; set; }
        public decimal taxeVerbesserbar { get; set; }

        // anzahl nicht  abrechenbare ERezepte
        public int anzahlNichtAbrechenbareERezepte { get; set; }
        public decimal taxeNichtAbrechenbareERezepteInEuro { get; set; }

        // anzahl nicht  abrechenbare ERezepte ohne Quittung
        public int anzahlNichtAbrechenbareERezepteOhneQuittung { get; set; }
        public decimal taxeNichtAbrechenbareERezepteOhneQuittungInEuro { get; set; }

        // anzahl zurückgewiesen
        public int anzahlZurueckgewiesen { get; set; }
        public decimal taxeZurueckgewiesen { get; set; }

        // Anzahl der Stornierten 
        public int anzahlStornierte { get; set; }
        public decimal taxeStornierte{ get; set; }

        // Frei verfügbares Verordnungsbudget, vormals 20 % 
        public decimal verfuegbarerApocashBetragInEuro { get; set; }


        /// <summary>
        /// The constructor creates this list empty. The public setter can still replace it with
        /// null, and ToString tolerates that through its null-conditional call.
        /// </summary>
        public List<NichtVorhandenesERezeptDTO> listErneutZuSenden { get; set; }


        // Anzahl nicht abrechenbare M16 (Formblaetter)
        public int anzahlNichtAbrechenbareM16 { get; set; }

        // Anzahl nicht abrechenbare M16 (Formblaetter) im Folgemonat
        public int anzahlNichtAbrechenbareFolgemonatM16 { get; set; }

        // Anzahl ungültige M16 zurück an Apotheke
        public int anzahlNichtAbrechenbareZurueckAnApoM16 { get; set; }


        // Taxe der nicht abrechenbaren M16 (Formblaetter) im Folgemonat
        public decimal taxeNichtAbrechenbareFolgemonatM16InEuro { get; set; }

        // Taxe der ungültigen M16 zurück an Apotheke
        public decimal taxeNichtAbrechenbareZurueckAnApoM16InEuro { get; set; }

        // Taxe der nicht abrechenbaren M16 (Formblaetter)
        public decimal taxeNichtAbrechenbareM16InEuro { get; set; }



        // Anzahl nicht angenommene Hochpreiser M16
        public int anzahlHochpreiserNichtAngenommenM16 { get; set; }

        // Taxe nicht angenommene Hochpreiser M16
        public decimal taxeHochpreiserNichtAngenommenM16InEuro { get; set; }


        // Anzahl nicht angenommene Hochpreiser e-Rezepte
        public int anzahlHochpreiserNichtAngenommenERezepte { get; set; }

        // Taxe nicht angenommene Hochpreiser e-Rezepte
        public decimal taxeHochpreiserNichtAngenommenERezepteInEuro { get; set; }

        public CockpitDTO()
        {
            // Without this line the list would start as null, and adding entries right after
            // construction would throw a NullReferenceException.
            this.listErneutZuSenden = new List<NichtVorhandenesERezeptDTO>();
        }

        /// <summary>
        /// Because equality uses jjmm alone, a HashSet or Dictionary key set holds at most one
        /// cockpit per period. A second instance with the same jjmm counts as a duplicate whatever
        /// its figures are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CockpitDTO dTO &&
                   jjmm == dTO.jjmm;
        }

        /// <summary>
        /// This must stay in step with Equals, so only jjmm feeds the hash. Int32.GetHashCode
        /// returns the value itself, so jjmm 2301 gives -79567017 + 2301 = -79564716.
        /// </summary>
        public override int GetHashCode()
        {
            return -79567017 + jjmm.GetHashCode();
        }

        public override String ToString()
        {
            // The field order here differs from the declaration order; for example, Stornierte
            // follows Fehlerfrei. List<T> does not override ToString, so the list part shows its
            // type name, not its entries, and a null list leaves an empty slot.
            return "CockpitDTO [jjmm=" + jjmm + ", zeitraum=" + zeitraum + ", anzahlBtmM16=" + anzahlBtmM16 + ", taxeBtmM16InEuro=" + taxeBtmM16InEuro + ", anzahlSprStBedarfM16=" + anzahlSprStBedarfM16 + ", taxeSprStBedarfM16InEuro=" + taxeSprStBedarfM16InEuro + ", anzahlP302M16=" + anzahlP302M16 + ", taxeP302M16InEuro=" + taxeP302M16InEuro + ", anzahlAkpM16=" + anzahlAkpM16 + ", taxeAkpM16InEuro=" + taxeAkpM16InEuro + ", anzahl160GKVVersicherte=" + anzahl160GKVVersicherte + ", taxe160GKVVersicherteInEuro=" + taxe160GKVVersicherteInEuro + ", anzahl169direktZuweisungGKVVersicherte=" + anzahl169direktZuweisungGKVVersicherte + ", taxe169direktZuweisungGKVVersicherteInEuro=" + taxe169direktZuweisungGKVVersicherteInEuro + ", anzahlNNFEBelege990=" + anzahlNNFEBelege990 + ", anzahlPflHimi980=" + anzahlPflHimi980 + ", anzahlImpfleistungen920=" + anzahlImpfleistungen920 + ", anzahlATM911Telemedizin=" + anzahlATM911Telemedizin + ", taxeATM911TelemedizinInEuro=" + taxeATM911TelemedizinInEuro + ", anzahlPDL910=" + anzahlPDL910 + ", taxePflHimi980InEuro=" + taxePflHimi980InEuro + ", taxeImpfleistungen920InEuro=" + taxeImpfleistungen920InEuro + ", taxePDL910InEuro=" + taxePDL910InEuro + ", anzahlFehlerfrei=" + anzahlFehlerfrei + ", taxeFehlerfrei=" + taxeFehlerfrei + ", anzahlStornierte=" + anzahlStornierte + ", taxeStornierte=" + taxeStornierte + ", anzahlMitHinweis=" + anzahlMitHinweis + ", taxeMitHinweis=" + taxeMitHinweis + ", anzahlVerbesserbar=" + anzahlVerbesserbar + ", taxeVerbesserbar=" + taxeVerbesserbar + ", anzahlNichtAbrechenbareERezepte=" + anzahlNichtAbrechenbareERezepte + ", taxeNichtAbrechenbareERezepteInEuro=" + taxeNichtAbrechenbareERezepteInEuro + ", anzahlNichtAbrechenbareERezepteOhneQuittung=" + anzahlNichtAbrechenbareERezepteOhneQuittung + ", taxeNichtAbrechenbareERezepteOhneQuittungInEuro=" + taxeNichtAbrechenbareERezepteOhneQuittungInEuro + ", anzahlZurueckgewiesen=" + anzahlZurueckgewiesen + ", taxeZurueckgewiesen=" + taxeZurueckgewiesen + ", anzahlNichtAbrechenbareM16=" + anzahlNichtAbrechenbareM16 + ", anzahlNichtAbrechenbareFolgemonatM16=" + anzahlNichtAbrechenbareFolgemonatM16 + ", anzahlNichtAbrechenbareZurueckAnApoM16=" + anzahlNichtAbrechenbareZurueckAnApoM16 + ", taxeNichtAbrechenbareM16InEuro=" + taxeNichtAbrechenbareM16InEuro + ", taxeNichtAbrechenbareFolgemonatM16InEuro=" + taxeNichtAbrechenbareFolgemonatM16InEuro + ", taxeNichtAbrechenbareZurueckAnApoM16InEuro=" + taxeNichtAbrechenbareZurueckAnApoM16InEuro + ", anzahlHochpreiserNichtAngenommenM16=" + anzahlHochpreiserNichtAngenommenM16 + ", taxeHochpreiserNichtAngenommenM16InEuro=" + taxeHochpreiserNichtAngenommenM16InEuro + ", anzahlHochpreiserNichtAngenommenERezepte=" + anzahlHochpreiserNichtAngenommenERezepte + ", taxeHochpreiserNichtAngenommenERezepteInEuro=" + taxeHochpreiserNichtAngenommenERezepteInEuro + ", verfuegbarerApocashBetragInEuro=" + verfuegbarerApocashBetragInEuro + ", listErneutZuSenden=" + listErneutZuSenden?.ToString() + "]";
        }
    }
}
