namespace De.BradeFen.CommonLib.Objects.ERezept.Entities
{
    /// <summary>
    /// Liefert die Packungsdaten des OnlineArzneimittelDatensatzes
    /// </summary>
    public class ArzneimittelAbgabedaten
    {
        /// <summary>
        /// Anzahl der Packungen
        /// </summary>
        private int packungen;

        /// <summary>
        /// Der abgegebene Arzneimitteldatensatz im Onlineformat
        /// </summary>
        private OnlineArzneimitteldatensatz onlineArzneimitteldatensatz;

        public ArzneimittelAbgabedaten(int packungen, OnlineArzneimitteldatensatz onlineArzneimitteldatensatz)
        {
            this.packungen = packungen;
            this.onlineArzneimitteldatensatz = onlineArzneimitteldatensatz;
        }

        public int Packungen { get => packungen; set => packungen = value; }
        public OnlineArzneimitteldatensatz OnlineArzneimitteldatensatz { get => onlineArzneimitteldatensatz; set => onlineArzneimitteldatensatz = value; }
    }
}
