namespace De.BradeFen.CommonLib.Objects.ApoAbgleich
{
    /// <summary>
    /// Check categories (PlausiKategorie) of a prescription in the apoabgleich, as FlatRezept
    /// compares them: 1, 2 and 4 are red, 3 is yellow, 0 and 99 are green, 99 is done, and only 4
    /// is not billable.
    /// </summary>
    public enum COKategorienErg : short
    {
        GRUEN = 0,
        ROT = 1,
        APODATEN_ROT = 2,
        ROEKONTROLLE = 3,
        NOCTU_ROT = 4,
        NOKATEGORIE = 99,
        ERLEDIGT = 99
    }
}
