/*
 * Holds four constant condition fragments, each starting with " AND " and a marker framed by ###,
 * to be appended to existing WHERE clause text.
 */
namespace De.BradeFen.CommonLib.Objects
{
    public class Covid19Helper
    {
        public const string SEARCH_FOR_FFP2_MASKEN = " AND ###FFP2_MASKEN###";

        public const string SEARCH_FOR_FFP2_MASKEN_RUECKLAEUFER =
            " AND ###FFP2_MASKEN_RUECKLAEUFER###";

        public const string SEARCH_FOR_COVID19_IMPFSTOFF_REZEPTE =
            " AND ###COVID19_IMPFSTOFF_REZEPTE### ";

        public const string SEARCH_FOR_COVID19_IMPFSTOFF_ZERTIFIKATE =
            " AND ###COVID19_IMPFSTOFF_ZERTIFIKATE### ";
    }
}
