namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Arten der Kumulierung, wie sie der Konstruktor von Kumulierung als typeOfKumulierung erwartet
    /// (derselbe Wert wie Kumulierung.TYPE_KOSTENTRAEGER_KUMULIERUNG).
    /// </summary>
    public static class KUMULIERUNGSARTEN
    {
        public const byte KOSTENTRAEGER = Kumulierung.TYPE_KOSTENTRAEGER_KUMULIERUNG;
    }
}
