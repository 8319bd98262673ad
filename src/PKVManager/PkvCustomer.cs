/*
 * Pairs a PkvKunde with its PkvFuersorge, loading the guardian only when the customer reports one.
 */
using DevExpress.Xpo;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public class PkvCustomer
    {
        private PkvKunde pkvKunde;

        private PkvFuersorge pkvFuersorge;

        public PkvCustomer()
        {
        }

        /// <summary>
        /// If the Oid matches no customer, both fields stay null and hasKunde returns false;
        /// OidOfFuersorge is looked up only after the customer's hasFuersorge returns true.
        /// </summary>
        public PkvCustomer(int oidOfPkvKunde)
        {
            pkvKunde = PkvKundenResource.GetPkvKundeByOid(oidOfPkvKunde);
            if ( pkvKunde != null && pkvKunde.hasFuersorge())
            {
                pkvFuersorge = PkvKundenResource.GetPkvFuersorgeById(pkvKunde.OidOfFuersorge);
            }
        }

        public PkvKunde PkvKunde { get => pkvKunde; set => pkvKunde = value; }

        public PkvFuersorge PkvFuersorge { get => pkvFuersorge; set => pkvFuersorge = value; }

        public bool hasKunde()
        {
            return this.pkvKunde != null;
        }

        public bool hasFuersorge()
        {
            return this.pkvFuersorge != null;
        }


    }
}
