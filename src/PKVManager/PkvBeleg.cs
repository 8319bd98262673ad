using DevExpress.Xpo;
using System;
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    /// <summary>
    /// Calse Xpo para representar las Belege de las órdenes PKV.
    /// </summary>
    public class PkvBeleg : XPObject
    {

        /// <summary>
        /// Identificación del Orden PKV para añadir este Beleg.
        /// </summary>
        private long auftragsId;

        /// <summary>
        /// Número de secuencia del Beleg a La Orden PKV.
        /// </summary>
        private int lfdNr;

        /// <summary>
        /// Index del modo de visualización.
        /// 
        /// 0: Zoom
        /// 1: Full view
        /// </summary>
        private int indexOfViewingMode;

        /// <summary>
        /// Anverso de datos Beleg encriptado.
        /// </summary>
        private byte[] cryptedDataFront;

        /// <summary>
        /// Reverso de datos Beleg encriptado.
        /// </summary>
        private byte[] cryptedDataBack;

        /// <summary>
        /// Fecha de creación de Beleg.
        /// </summary>
        private DateTime createDate;

        /// <summary>
        /// Parameterless constructor for XPO; it uses the default session.
        /// </summary>
        public PkvBeleg() :
            base()
        {
        }

        public PkvBeleg(DevExpress.Xpo.Session session) : base(session)
        {
        }

        /// <summary>
        /// Identificación de la order.
        /// </summary>
        public long AuftragsId
        {
            get { return auftragsId; }
            set { SetPropertyValue<long>("AuftragsId", ref auftragsId, value); }
        }

        /// <summary>
        /// Número secuencial del Belege en la orden.
        /// </summary>
        public int LfdNr
        {
            get { return lfdNr; }
            set { SetPropertyValue<int>("LfdNr", ref lfdNr, value); }
        }

        /// <summary>
        /// Index of view mode.
        /// 0: Zoom
        /// 1: Full
        /// </summary>
        public int IndexOfViewingMode
        {
            get { return indexOfViewingMode; }
            set { SetPropertyValue<int>("IndexOfViewingMode", ref indexOfViewingMode, value); }
        }

        /// <summary>
        /// Anverso de datos Beleg encriptado.
        /// </summary>
        public byte[] CryptedDataFront
        {
            get { return cryptedDataFront; }
            set { SetPropertyValue<byte[]>("CryptedDataFront", ref cryptedDataFront, value); }
        }

        /// <summary>
        /// Reverso de datos Beleg encriptado.
        /// </summary>
        public byte[] CryptedDataBack
        {
            get { return cryptedDataBack; }
            set { SetPropertyValue<byte[]>("CryptedDataBack", ref cryptedDataBack, value); }
        }

        /// <summary>
        /// Create date of Beleg.
        /// </summary>
        public DateTime CreateDate
        {
            get { return createDate; }
            set { SetPropertyValue<DateTime>("CreateDate", ref createDate, value); }
        }

        public override bool Equals(object obj)
        {
            // Two receipts are equal only if base equality holds and the Oids match.
            return obj is PkvBeleg belege &&
                   base.Equals(obj) &&
                   Oid == belege.Oid;
        }

        public override int GetHashCode()
        {
            int hashCode = 1448772473;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            return hashCode;
        }
    }
}
