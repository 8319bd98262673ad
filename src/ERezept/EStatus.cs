/*
 * Defines nine fixed E-Rezept states as static readonly instances, each with a German display name
 * and a number from 0 to 8. The private constructor keeps the set closed, and ToString returns the
 * display name.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    class EStatus
    {
        public static readonly EStatus VOR_PRUEFUNG = new EStatus("Vor Prüfung", 0);
        public static readonly EStatus ABGERECHNET = new EStatus("Abgerechnet", 1);
        public static readonly EStatus STORNIERT = new EStatus("Storniert (zurückgeholt)", 2);
        public static readonly EStatus RUECKWEISUNG = new EStatus("Rückweisung", 3);
        public static readonly EStatus VOR_ABRECHNUNG = new EStatus("Vor Abrechnung", 4);
        public static readonly EStatus ABRECHENBAR = new EStatus("Abrechenbar", 5);
        public static readonly EStatus HINWEIS = new EStatus("Hinweis", 6);
        public static readonly EStatus VERBESSERBAR = new EStatus("Verbesserbar", 7);
        public static readonly EStatus NICHT_ABRECHENBAR = new EStatus("Nicht abrechenbar", 8);

        public string Name { get; private set; }
        public int Id { get; private set; }

        /// <summary>
        /// Private, so the nine fields above are the only instances.
        /// </summary>
        private EStatus(string name, int id)
        {
            this.Name = name;
            this.Id = id;
        }

        /// <summary>
        /// Yields all nine states in id order 0 to 8. No lookup by id or name exists, and instances
        /// compare by reference because Equals is not overridden.
        /// </summary>
        public static IEnumerable<EStatus> Values
        {
            get
            {
                yield return VOR_PRUEFUNG;
                yield return ABGERECHNET;
                yield return STORNIERT;
                yield return RUECKWEISUNG;
                yield return VOR_ABRECHNUNG;
                yield return ABRECHENBAR;
                yield return HINWEIS;
                yield return VERBESSERBAR;
                yield return NICHT_ABRECHENBAR;
            }
        }

        public override string ToString() { return this.Name; }
    }
}
