/*
 * Maps a configured text value to a choice about hiding e-prescriptions with a missing receipt.
 * The Description attributes hold the German display texts for each option.
 */
using System;
using System.ComponentModel;

namespace De.BradeFen.CommonLib.Objects
{
    public class AuswahlERezeptFehlendeQuittungVisible
    {
        public enum AuswahlOfERezeptFehlendeQuittung
        {
            [Description("Einblenden")]
            Disable,
            [Description("Für Benutzer ohne direkte Zugriffsrechte (eingeschränkte Ansicht) ausblenden")]
            RestrictedUsers,
            [Description("Immer ausblenden")]
            AllUsers,
        };

        /// <summary>
        /// Parsing ignores case and also accepts numeric strings, so "allusers" and "2" both give
        /// AllUsers and return true. RestrictedUsers, Disable, null and unparsable text all return
        /// false.
        /// </summary>
        public static bool IstAusgeblendet(String konfigurierterWert)
        {
            AuswahlOfERezeptFehlendeQuittung auswahl;

            if (Enum.TryParse<AuswahlOfERezeptFehlendeQuittung>(konfigurierterWert, true, out auswahl))
            {
                if (auswahl == AuswahlOfERezeptFehlendeQuittung.AllUsers)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
