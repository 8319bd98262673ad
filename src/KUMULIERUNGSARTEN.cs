namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Arten der Kumulierung, wie sie der Konstruktor von Kumulierung als typeOfKumulierung erwartet
    /// (dieselben Werte wie Kumulierung.TYPE_..._KUMULIERUNG).
    /// </summary>
    public static class KUMULIERUNGSARTEN
    {
        public const byte APOTHEKE         = (byte)0;
        public const byte ARZT             = (byte)1;
        public const byte BETRIEBSSTAETTE  = (byte)2;
        public const byte KOSTENTRAEGER    = (byte)3;
    }
}
