namespace De.BradeFen.CommonLib.Objects.ERezept
{
    /// <summary>
    /// Eine Arzneimittelposition eines E-Rezepts mit Abgabedatum, wie EManagerResource sie je
    /// ERezeptId für die Arzneimitteldetails vorhält.
    /// </summary>
    public class PznPositionAbgabedatum
    {
        /// <summary>
        /// JJJJMMTT, 0 wenn kein Abgabedatum vorliegt.
        /// </summary>
        public int AbgabedatumAsYYYYMMDD { get; set; }
        public int Position { get; set; }
        public long Pzn { get; set; }
        public int Packungen { get; set; }
        public short ChargenNr { get; set; }
        public short ChargenPos { get; set; }
        public decimal Faktor { get; set; }
        public bool IsZusatzdatenRow { get; set; }
    }
}
