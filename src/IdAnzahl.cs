/*
 * Pairs an integer id with a count for statistics. Two instances count as equal whenever their ids
 * match, whatever their counts.
 */
namespace De.BradeFen.CommonLib.Objects
{
    /// <summary>
    /// Id Anzahl Allgemeines Objekt, dass Id und Anzahl fest codiert
    /// Zur Verwendung in Statistiken gedacht.
    /// </summary>
    public class IdAnzahl
    {
        private int id;
        private int anzahl;

        public IdAnzahl(int id, int anzahl)
        {
            this.id = id;
            this.anzahl = anzahl;
        }

        public int Anzahl { get => anzahl; set => anzahl = value; }
        public int Id { get => id; set => id = value; }

        
        /// <summary>
        /// Anzahl is ignored, so a hash set keeps one entry per id. GetHashCode uses only id so it
        /// stays consistent with this equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            if (!(obj is IdAnzahl idAnzahl))
            {
                return false;
            }

            return id == idAnzahl.id;            
        }
        public override int GetHashCode()
        {
            return 1877310944 + id.GetHashCode();
        }

    }
}
