using System;
using System.Runtime.InteropServices;

namespace De.BradeFen.CommonLib.Objects.Online.Telemetrie
{
    /// <summary>
    /// Reads the TPM major version through the Windows TPM Base Services for usage reporting; every
    /// failure path returns false instead of throwing.
    /// </summary>
    public static class TbsTpmInfo
    {
        private const uint TBS_SUCCESS = 0;
        private const uint TBS_E_TPM_NOT_FOUND = 0x8028400F; // kein TPM vorhanden

        private static Log LOG = Log.getInstance();

        [StructLayout(LayoutKind.Sequential)]
        private struct TPM_DEVICE_INFO
        {
            public uint structVersion;
            public uint tpmVersion;    // gibt die TPM-Version an (1 oder 2)
            public uint tpmInterfaceType;
            public uint tpmImpRevision;
        }

        [DllImport("Tbs.dll", EntryPoint = "Tbsi_GetDeviceInfo")]
        private static extern uint Tbsi_GetDeviceInfo(uint size, out TPM_DEVICE_INFO info);

        /// <summary>
        /// Fragt die TBS-API ab, ob ein TPM vorhanden ist und in welcher Version.
        /// Rückgabe: true wenn ein TPM vorhanden ist und die MajorVersion gesetzt ist.
        /// </summary>
        public static bool TryGetTpmMajorVersion(out string tpmSpecVersion)
        {
            // The out value is set to an empty string first, so callers always get a non-null
            // value even when false is returned.
            tpmSpecVersion = "";

            int tpmVersion = 0;

            try
            {

                TPM_DEVICE_INFO info = new TPM_DEVICE_INFO();

                // The size passed must match the managed struct layout, so fields added to
                // TPM_DEVICE_INFO change what the native call is told to fill.
                uint res = Tbsi_GetDeviceInfo((uint)Marshal.SizeOf(typeof(TPM_DEVICE_INFO)), out info);

                if (res == TBS_SUCCESS)
                {
                    tpmVersion = (int)info.tpmVersion;

                    switch (tpmVersion)
                    {
                        case 1:
                            tpmSpecVersion = "1.2";
                            break;
                        case 2:
                            tpmSpecVersion = "2.0";
                            break;
                        default:
                            // Versions other than 1 and 2 are passed through as their bare number,
                            // for example 3 becomes "3", and still count as success.
                            tpmSpecVersion = tpmVersion + "";
                            break;
                    }

                    return true;
                }
                else
                {
                    // TBS_E_TPM_NOT_FOUND oder anderer Fehler -> kein TPM
                    return false;
                }
            }
            catch (DllNotFoundException)
            {
                // Tbs.dll nicht vorhanden -> Windows-Version zu alt
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                // Tbsi_GetDeviceInfo nicht vorhanden -> Windows-Version zu alt oder kein TPM
                return false;
            }
            catch (Exception ex)
            {
                // Jeder andere Fehler
                LOG.debug("TbsTpmInfo", string.Format("Unerwarteter Fehler bei Tbsi_GetDeviceInfo: {0}", ex));
                // Any other failure is only logged at debug level, so a missing TPM and a broken
                // call look the same to the caller.
                return false;
            }
        }
    }
}
