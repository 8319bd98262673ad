/*
 * Holds two constant SQL text fragments for statements that filter rows by their columns PZN1 to
 * PZN7; the class has no state and its constructor does nothing.
 */
namespace De.BradeFen.CommonLib.Objects {
    public class PDLHelper {
        /// <summary>
        /// Fixed search text: the marker ###SPZN_REZEPTE### after an AND, padded with spaces on
        /// both sides.
        /// </summary>
        public const string SEARCH_FOR_SPZN_REZEPTE = " AND ###SPZN_REZEPTE### ";
        /// <summary>
        /// Matches a row when any of the seven columns PZN1 to PZN7 holds one of the same eight
        /// listed values; the leading AND lets it follow an existing condition.
        /// </summary>
        public const string SQL_STATEMENT_FOR_SPZN_REZEPT = " AND " +
                                                                "(PZN1 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872) OR " +
                                                                "PZN2 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872) OR " +
                                                                "PZN3 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872) OR " +
                                                                "PZN4 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872) OR " +
                                                                "PZN5 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872) OR " +
                                                                "PZN6 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872) OR " +
                                                                "PZN7 IN (17716783, 17716808, 17716814, 17716820, 17716837, 17716843, 17716866, 17716872)) ";
        public PDLHelper() {
        }
    }
}
