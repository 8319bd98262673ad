/*
 * Integer codes for the kind of service an order runs under. VerarbeitungsAuftrag stores one in
 * its byte typeOfService field and tests that field against these codes.
 */
namespace De.BradeFen.CommonLib.Objects.ApoAbgleich {
    public class TypeOfService {
        public const int ALL = -1;
        public const int APOABGLEICH = 0;
        public const int FIVERX_2_0 = 1;
        public const int FIVERX_EXTENSION_V3_1_ArztPlausi = 2;
        public const int FIVERX_EXTENSION_V3_2_GesamtPlausi = 3;
        public const int APOABGLEICH_PRIVAT = 4;
        public const int FIVERX_SEND_IMAGE = 5;
    }
}
