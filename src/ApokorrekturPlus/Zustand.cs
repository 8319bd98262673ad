/*
 * Defines numeric state ids in three groups: billing month 1xx, correction fax 2xx, and correction
 * case 3xx plus 888. Each id has a display name, and each range has a group label. An instance
 * carries one id, a name and a group. The int-only constructor looks up the name from the id,
 * while the three-argument constructor and the setters take any values given. The boolean checks
 * compare only zustandId against billing month ids or 888, so their results do not depend on the
 * stored name or group.
 */
namespace De.BradeFen.CommonLib.Objects.ApokorrekturPlus
{
    public class Zustand
    {
        /// <summary>
        /// Public and also settable through setZustandId. Every predicate below reads it directly,
        /// so changing it changes all their results without touching zustandName.
        /// </summary>
        public int zustandId;
        string zustandGruppe;
        /// <summary>
        /// Display text. With the int constructor it follows the id, but nothing keeps it in step
        /// when the id is set later.
        /// </summary>
        string zustandName;

        /// <summary>
        /// Abrechnungsmonate
        /// </summary>
        public const int ID_AktuellAbrechnungsmonat_101 = 101;
        /// <summary>
        /// Of the billing month ids, 101, 102, 104, 105 and 106 have their own predicate below; 103
        /// is only mapped to a name.
        /// </summary>
        public const int ID_AktivAbrechnungsmonat_102 = 102;
        public const int ID_InaktivAbrechnungsmonat_103 = 103;
        public const int ID_SperreAbrechnungsmonat_104 = 104;
        public const int ID_InAbrechnungAbrechnungsmonat_105 = 105;
        public const int ID_NachAbrechnungAbrechnungsmonat_106 = 106;

        /// <summary>
        /// Korrekturfaxe 
        /// </summary>
        public const int ID_NichtZugeordnetKorrekturfax_201 = 201;
        /// <summary>
        /// Fax ids are only mapped to names here; no predicate tests them.
        /// </summary>
        public const int ID_ZugeordnetKorrekturfax_202 = 202;
        public const int ID_NichtErkanntKorrekturfax_203 = 203;
        public const int ID_UngueltigKorrekturfax_204 = 204;

        /// <summary>
        /// Korrekturvorgaenge 
        /// </summary>
        public const int ID_RezeptrueckforderungDruckenKorrekturvorgang_301 = 301;
        /// <summary>
        /// OverviewData groups the case ids into its counts. Ids 308, 311 and 313 to 315 get names
        /// here but appear in none of those sums.
        /// </summary>
        public const int ID_BriefAnKasseDruckenKorrekturvorgang_302 = 302;
        public const int ID_BriefAnKasseKorrekturvorgang_303 = 303;
        public const int ID_FaxAnRzDruckenKorrekturvorgang_304 = 304;
        public const int ID_FaxAnRzKorrekturvorgang_305 = 305;
        public const int ID_FaxImRZKorrekturvorgang_306 = 306;
        public const int ID_WartetAufZahlungKorrekturvorgang_307 = 307;
        public const int ID_ZahlungseingangGebuchtKorrekturvorgang_308 = 308;
        public const int ID_WiderspruchKorrekturvorgang_309 = 309;
        public const int ID_PositionAngelegtKorrekturvorgang_310 = 310;
        public const int ID_TeilzahlungseingangKorrekturvorgang_311 = 311;
        public const int ID_AbgerechnetKorrekturvorgang_312 = 312;
        public const int ID_UnbestimmtKorrekturvorgang_313 = 313;
        public const int ID_BestimmtKorrekturvorgang_314 = 314;
        public const int ID_BestimmungKorrekturvorgang_315 = 315;
        public const int ID_AbgerechnetViaReklamation_318 = 318;
        /// <summary>
        /// 888 lies outside the 3xx range yet is listed and named with the case ids;
        /// isBaKErledigtDurchApotheke tests for it.
        /// </summary>
        public const int ID_BaKerledigtDurchApotheke_888 = 888;

        /// <summary>
        /// Abrechnungsmonate
        /// </summary>
        public const string NAME_AktuellAbrechnungsmonat_101 = "Aktuell";
        /// <summary>
        /// Each name constant pairs with the id constant of the same suffix, and the int
        /// constructor relies on that pairing in its switch.
        /// </summary>
        public const string NAME_AktivAbrechnungsmonat_102 = "Aktiv";
        public const string NAME_InaktivAbrechnungsmonat_103 = "Inaktiv";
        public const string NAME_SperreAbrechnungsmonat_104 = "Sperre/Wartung";
        public const string NAME_InAbrechnungAbrechnungsmonat_105 = "In Abrechnung";
        public const string NAME_NachAbrechnungAbrechnungsmonat_106 = "in Kürze aktiv";

        /// <summary>
        /// Korrekturfaxe 
        /// </summary>
        public const string NAME_NichtZugeordnetKorrekturfax_201 = "Nicht zugeordnet";
        public const string NAME_ZugeordnetKorrekturfax_202 = "Zugeordnet";
        public const string NAME_NichtErkanntKorrekturfax_203 = "Nicht erkannt";
        public const string NAME_UngueltigKorrekturfax_204 = "Ungueltig";

        /// <summary>
        /// Korrekturvorgaenge 
        /// </summary>
        public const string NAME_RezeptrueckforderungDruckenKorrekturvorgang_301 = "Rezeptrueckforderung drucken";
        /// <summary>
        /// Case names are returned by getZustandName for display; for example, new
        /// Zustand(303).getZustandName() gives "Brief an Kasse".
        /// </summary>
        public const string NAME_BriefAnKasseDruckenKorrekturvorgang_302 = "Brief an Kasse drucken";
        public const string NAME_BriefAnKasseKorrekturvorgang_303 = "Brief an Kasse";
        public const string NAME_FaxAnRzDruckenKorrekturvorgang_304 = "Fax an RZ drucken";
        public const string NAME_FaxAnRzKorrekturvorgang_305 = "Fax an RZ ";
        public const string NAME_FaxImRZKorrekturvorgang_306 = "Fax im RZ";
        public const string NAME_WartetAufZahlungKorrekturvorgang_307 = "Wartet auf Zahlung";
        public const string NAME_ZahlungseingangGebuchtKorrekturvorgang_308 = "Zahlungseingang";
        public const string NAME_WiderspruchKorrekturvorgang_309 = "Widerspruch";
        public const string NAME_PositionAngelegtKorrekturvorgang_310 = "Position angelegt";
        public const string NAME_TeilzahlungseingangKorrekturvorgang_311 = "Teilzahlungseingang";
        public const string NAME_AbgerechnetKorrekturvorgang_312 = "Abgerechnet";
        public const string NAME_UnbestimmtKorrekturvorgang_313 = "Unbestimmt";
        public const string NAME_BestimmtKorrekturvorgang_314 = "Bestimmt";
        public const string NAME_BestimmungKorrekturvorgang_315 = "Bestimmung";
        public const string NAME_AbgerechnetViaReklamation_318 = "Abgerechnet via Reklamation";
        public const string NAME_BaKerledigtDurchApotheke_888 = "Brief an Kasse erledigt durch Apotheke";




        /// <summary>
        /// Each group label names the id range of its group. The int constructor does not set the
        /// group, so a Zustand built from an id alone has a null group until setZustandGruppe is
        /// called.
        /// </summary>
        public const string GRUPPE_Abrechnungsmonat = "Abrechnungsmonat_1XX";
        public const string GRUPPE_Korrekturfax = "Korrekturfax_2XX";
        public const string GRUPPE_Korrekturvorgang = "Korrekturvorgang_3XX";

        #region constructor 1
        /// <summary>
        /// For the XML deserialisation of the online DTOs (Abrechnungsmonat.zustand).
        /// </summary>
        public Zustand()
        {
        }
        #endregion

        #region constructor 2

        /// <summary>
        /// Sets the id and picks the matching name constant; the group stays null. An id without a
        /// case, such as 999, still constructs and gets the name "unbekannte Zustand_ID: 999", so
        /// callers cannot rely on an exception to detect bad ids.
        /// </summary>
        public Zustand(int zustandId)
        {
            this.zustandId = zustandId;
            // The switch labels are the const ids above. Adding an id means adding both a constant
            // pair and a case here; otherwise the new id falls to the default name.
            switch (zustandId)
            {
                case ID_AktuellAbrechnungsmonat_101:
                    this.zustandName = NAME_AktuellAbrechnungsmonat_101;
                    break;
                case ID_AktivAbrechnungsmonat_102:
                    this.zustandName = NAME_AktivAbrechnungsmonat_102;
                    break;
                case ID_InaktivAbrechnungsmonat_103:
                    this.zustandName = NAME_InaktivAbrechnungsmonat_103;
                    break;
                case ID_SperreAbrechnungsmonat_104:
                    this.zustandName = NAME_SperreAbrechnungsmonat_104;
                    break;
                case ID_InAbrechnungAbrechnungsmonat_105:
                    this.zustandName = NAME_InAbrechnungAbrechnungsmonat_105;
                    break;
                case ID_NachAbrechnungAbrechnungsmonat_106:
                    this.zustandName = NAME_NachAbrechnungAbrechnungsmonat_106;
                    break;
                case ID_NichtZugeordnetKorrekturfax_201:
                    this.zustandName = NAME_NichtZugeordnetKorrekturfax_201;
                    break;
                case ID_ZugeordnetKorrekturfax_202:
                    this.zustandName = NAME_ZugeordnetKorrekturfax_202;
                    break;
                case ID_NichtErkanntKorrekturfax_203:
                    this.zustandName = NAME_NichtErkanntKorrekturfax_203;
                    break;
                case ID_UngueltigKorrekturfax_204:
                    this.zustandName = NAME_UngueltigKorrekturfax_204;
                    break;
                case ID_RezeptrueckforderungDruckenKorrekturvorgang_301:
                    this.zustandName = NAME_RezeptrueckforderungDruckenKorrekturvorgang_301;
                    break;
                case ID_BriefAnKasseDruckenKorrekturvorgang_302:
                    this.zustandName = NAME_BriefAnKasseDruckenKorrekturvorgang_302;
                    break;
                case ID_BriefAnKasseKorrekturvorgang_303:
                    this.zustandName = NAME_BriefAnKasseKorrekturvorgang_303;
                    break;
                case ID_FaxAnRzDruckenKorrekturvorgang_304:
                    this.zustandName = NAME_FaxAnRzDruckenKorrekturvorgang_304;
                    break;
                case ID_FaxAnRzKorrekturvorgang_305:
                    this.zustandName = NAME_FaxAnRzKorrekturvorgang_305;
                    break;
                case ID_FaxImRZKorrekturvorgang_306:
                    this.zustandName = NAME_FaxImRZKorrekturvorgang_306;
                    break;
                case ID_WartetAufZahlungKorrekturvorgang_307:
                    this.zustandName = NAME_WartetAufZahlungKorrekturvorgang_307;
                    break;
                case ID_ZahlungseingangGebuchtKorrekturvorgang_308:
                    this.zustandName = NAME_ZahlungseingangGebuchtKorrekturvorgang_308;
                    break;
                case ID_WiderspruchKorrekturvorgang_309:
                    this.zustandName = NAME_WiderspruchKorrekturvorgang_309;
                    break;
                case ID_PositionAngelegtKorrekturvorgang_310:
                    this.zustandName = NAME_PositionAngelegtKorrekturvorgang_310;
                    break;
                case ID_TeilzahlungseingangKorrekturvorgang_311:
                    this.zustandName = NAME_TeilzahlungseingangKorrekturvorgang_311;
                    break;
                case ID_AbgerechnetKorrekturvorgang_312:
                    this.zustandName = NAME_AbgerechnetKorrekturvorgang_312;
                    break;
                case ID_UnbestimmtKorrekturvorgang_313:
                    this.zustandName = NAME_UnbestimmtKorrekturvorgang_313;
                    break;
                case ID_BestimmtKorrekturvorgang_314:
                    this.zustandName = NAME_BestimmtKorrekturvorgang_314;
                    break;
                case ID_BestimmungKorrekturvorgang_315:
                    this.zustandName = NAME_BestimmungKorrekturvorgang_315;
                    break;
                case ID_AbgerechnetViaReklamation_318:
                    this.zustandName = NAME_AbgerechnetViaReklamation_318;
                    break;
                case ID_BaKerledigtDurchApotheke_888:
                    this.zustandName = NAME_BaKerledigtDurchApotheke_888;
                    break;
                default:
                    this.zustandName = "unbekannte Zustand_ID: " + zustandId;
                    break;
            }
        }
        #endregion
        #region constructor 4
        /// <summary>
        /// Stores all three values as given, without checking that the name or group match the id.
        /// </summary>
        public Zustand(int zustandId, string zustandName, string zustandGruppe)
        {
            this.zustandId = zustandId;
            this.zustandName = zustandName;
            this.zustandGruppe = zustandGruppe;

        }

        #endregion

        /// <summary>
        /// Gives the same result as isAktiv: true only for id 102.
        /// </summary>
        public bool isApokorrekturPlus()
        {
            return zustandId == ID_AktivAbrechnungsmonat_102;
        }
        /// <summary>
        /// Only the lock state 104 counts as gesperrt. isBearbeitbar does not consult this check,
        /// but it still gives false for 104 because it accepts only 101 and 102.
        /// </summary>
        public bool isGesperrt()
        {
            return zustandId == ID_SperreAbrechnungsmonat_104;
        }
        public bool isAktiv()
        {
            return zustandId == ID_AktivAbrechnungsmonat_102;
        }

        /// <summary>
        /// Id 101 is the only one that OverviewData.isAktuellerMonat reports as current.
        /// </summary>
        public bool isAktuellerMonat()
        {
            return zustandId == ID_AktuellAbrechnungsmonat_101;
        }
        /// <summary>
        /// True only for 105; isNachAbrechung below does the same for 106.
        /// </summary>
        public bool isInAbrechung()
        {
            return zustandId == ID_InAbrechnungAbrechnungsmonat_105;
        }

        public bool isNachAbrechung()
        {
            return zustandId == ID_NachAbrechnungAbrechnungsmonat_106;
        }

        /// <summary>
        /// The only predicate that tests a case-range id rather than a billing month id.
        /// </summary>
        public bool isBaKErledigtDurchApotheke()
        {
            return zustandId == ID_BaKerledigtDurchApotheke_888;
        }


        /// <summary>
        /// True for 101 and 102. Every other month state, and every fax or case id, gives false.
        /// </summary>
        public bool isBearbeitbar()
        {
            return isAktuellerMonat() || isAktiv();
        }

        #region getter/setter
        /// <summary>
        /// The accessors read and write the fields directly. setZustandId does not refresh the
        /// name, so new Zustand(101) after setZustandId(102) still reads "Aktuell" while isAktiv()
        /// returns true.
        /// </summary>
        public int getZustandId()
        {
            return zustandId;
        }

        public void setZustandId(int zustandId)
        {
            this.zustandId = zustandId;
        }

        /// <summary>
        /// Null unless set by the three-argument constructor or setZustandGruppe.
        /// </summary>
        public string getZustandGruppe()
        {
            return zustandGruppe;
        }

        public void setZustandGruppe(string zustandGruppe)
        {
            this.zustandGruppe = zustandGruppe;
        }
        /// <summary>
        /// Returns whatever name was last stored. This may be the fallback text for an unknown id,
        /// or null after the parameterless constructor.
        /// </summary>
        public string getZustandName()
        {
            return zustandName;
        }

        public void setZustandName(string zustandName)
        {
            this.zustandName = zustandName;
        }
        #endregion
    }
}
