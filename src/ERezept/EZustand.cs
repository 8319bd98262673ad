/*
 * Defines seven fixed E-Rezept conditions as static readonly instances, each with a German display
 * name and a number from 1 to 7; unlike EStatus, there is no entry with id 0.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    class EZustand
    {
        public static readonly EZustand ABGERECHNET = new EZustand("Abgerechnet", 1);
        public static readonly EZustand EINGEREICHT = new EZustand("Eingereicht", 2);
        public static readonly EZustand IN_ABRECHNUNG = new EZustand("In Abrechnung", 3);
        public static readonly EZustand NICHT_ANGENOMMEN = new EZustand("Nicht zur Abr. angenommen", 4);
        public static readonly EZustand RETAXIERT = new EZustand("Retaxiert", 5);
        public static readonly EZustand STORNIERT = new EZustand("Storniert", 6);
        public static readonly EZustand VORPRUEFUNG = new EZustand("Vorprüfung", 7);

        public string Name { get; private set; }
        public int Id { get;  private set; }

        /// <summary>
        /// Private, so the seven fields above are the only instances, and they compare by
        /// reference.
        /// </summary>
        private EZustand(string name, int id) 
        {
            this.Name = name;
            this.Id = id;
        }

        /// <summary>
        /// Yields all seven in id order 1 to 7; ToString gives the display name.
        /// </summary>
        public static IEnumerable<EZustand> Values
        {
            get
            {
                yield return EZustand.ABGERECHNET;
                yield return EZustand.EINGEREICHT;
                yield return EZustand.IN_ABRECHNUNG;
                yield return EZustand.NICHT_ANGENOMMEN;
                yield return EZustand.RETAXIERT;
                yield return EZustand.STORNIERT;
                yield return EZustand.VORPRUEFUNG;
            }
        }

        public override string ToString() { return this.Name; }
    }
}
