/*
 * Ties a consent record to OidOfKunde and ApoIK, plus its PrintDate.
 */
using System;

namespace De.BradeFen.CommonLib.Objects.PKVManager
{
    public interface IDatenschutzEinwilligung
    {
        int OidOfKunde { get; set; }
        int ApoIK { get; set; }
        DateTime PrintDate { get; set; }
    }
}
