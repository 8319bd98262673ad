/*
 * Defines a closed set of message kinds as static readonly instances, each pairing a display name
 * with a number. The private constructor keeps the set fixed, and ERezeptAporadarResult passes
 * Name as the Art value in its count query.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.ERezept
{
    class EMeldungsart
    {
        public static readonly EMeldungsart OHNE_MELDUNG = new EMeldungsart("", 0);
        public static readonly EMeldungsart HINWEIS = new EMeldungsart("Hinweis", 1);
        public static readonly EMeldungsart VERBESSERBAR = new EMeldungsart("Verbesserbar", 2);
        public static readonly EMeldungsart WARNUNG = new EMeldungsart("Warnung", 3);
        public static readonly EMeldungsart FEHLER = new EMeldungsart("Fehler", 4);
        public static readonly EMeldungsart STOERUNG = new EMeldungsart("Störung", 5);

        public string Name { get; private set; }
        public int Id { get; private set; }

        private EMeldungsart(string name, int id)
        {
            this.Name = name;
            this.Id = id;
        }

        /// <summary>
        /// Yields the five reporting kinds in id order 1 to 5. OHNE_MELDUNG, with its empty name
        /// and id 0, is left out.
        /// </summary>
        public static IEnumerable<EMeldungsart> Values
        {
            get
            {
                yield return EMeldungsart.HINWEIS;
                yield return EMeldungsart.VERBESSERBAR;
                yield return EMeldungsart.WARNUNG;
                yield return EMeldungsart.FEHLER;
                yield return EMeldungsart.STOERUNG;
            }
        }

        public override string ToString() { return this.Name; }
    }
}
