namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    /// <summary>
    /// Klasse liefert die anonymisierten Werte eines E-Rezeptes.
    /// </summary>
    public class AnonymisierteFelder
    {
        /// <summary>
        /// Liefert oder setzt die E-Rezept-Id
        /// </summary>
        public string eRezeptId { get; set; }

        /// <summary>
        /// Liefert oder setzt das anonymisierte Geburtsdatum (DD.MM.YYYY)
        /// </summary>
        public string anonymisiertesGeburtsdatumDDpMMpYYYY { get; set; }

        /// <summary>
        /// Liefert oder setzt die anonymisierte Arzt-Nr.
        /// </summary>
        public string anonymisierteArztNr { get; set; }

        /// <summary>
        /// Liefert oder setzt die anonymisierte Betriebsstätten-Nr.
        /// </summary>
        public string anonymisierteBetriebsstaettenNr { get; set; }

        /// <summary>
        /// Liefert oder setzt die anonymisierte Versichrten-Nr.
        /// </summary>
        public string anonymisierteVersNr { get; set; }

        /// <summary>
        /// Standard Konstruktor
        /// </summary>
        public AnonymisierteFelder()
        {
        }

        /// <summary>
        /// The text holds only the anonymised values and the id, so it can go into logs.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[AnonymisierteFelder] E-Rezept-Id: {0}, anonymisiertes Geburtsdatum: {1}, anonymisierte Arzt Nr.: {2}, anonymisierte Betriebsstätten Nr.: {3}, anonymisierte Versicherten Nr.: {4}", eRezeptId, anonymisiertesGeburtsdatumDDpMMpYYYY, anonymisierteArztNr, anonymisierteBetriebsstaettenNr, anonymisierteVersNr);
        }
    }
}
