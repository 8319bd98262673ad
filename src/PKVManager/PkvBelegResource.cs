using DevExpress.Xpo;
using System.Collections.Generic;
using System.Linq;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    /// <summary>
    /// Clase qui rapresenta una determinata Beleg
    /// a partir del identificatiore del suo Auftrag id.
    /// </summary>
    public class PkvBelegResource
    {
        /// <summary>
        /// Obtener una lista de Belege para la orden especificada.
        /// </summary>
        /// <param name="auftragsId">Identificación de la order.</param>
        /// <returns>Una lista de Belege para la orden.</returns>
        public static List<PkvBeleg> GetPkvBelegeForAuftragsId(long auftragsId)
        {
            // Queries through the default XPO session; if no receipt has this order id, the result
            // is an empty list.
            XPQuery<PkvBeleg> xPQueryPkvBelege = new XPQuery<PkvBeleg>(DevExpress.Xpo.XpoDefault.Session);
            // The order of the results is not fixed; sort by LfdNr wherever the sequence matters.
            return xPQueryPkvBelege.Where(b => b.AuftragsId == auftragsId).ToList();
        }
    }
}
