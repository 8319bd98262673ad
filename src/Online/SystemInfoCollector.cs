/*
 * Builds one SystemInfo transfer object from the machine name, the 64-bit flag, the version data
 * from OsInfoProvider and the TPM probe from TpmChecker, logging before and after. The boolean
 * result of TryGetTpmInfo is not used; only its out values are copied. The raw spec version is
 * also shortened, and the TPM error text is capped before it is stored.
 */
using De.BradeFen.CommonLib.Objects.Online;
using System;

namespace De.BradeFen.CommonLib.Objects.Online {

    public static class SystemInfoCollector {
        private static Log LOG = Log.getInstance();

        public static SystemInfo Collect() {
            LOG.debug(nameof(SystemInfoCollector), "Ermittlen der Systeminfo ...");

            var info = new SystemInfo {
                MachineName = Environment.MachineName,
                Is64BitOperatingSystem = Environment.Is64BitOperatingSystem
            };

            // OS-Daten
            var osInfo = OsInfoProvider.GetOsInfo();
            info.OsDisplayName = osInfo.FriendlyName;
            info.OsMajorVersion = osInfo.Major;
            info.OsMinorVersion = osInfo.Minor;
            info.OsBuildNumber = osInfo.Build;
            info.ServicePackMajor = osInfo.ServicePackMajor;
            info.IsServer = osInfo.IsServer;
            info.IsDomainController = osInfo.IsDomainController;

            // TPM-Daten

            // 1) Aufruf mit allen out-Parametern
            TpmChecker.TryGetTpmInfo(out bool tpmPresent,
                                       out bool tpmEnabled,
                                       out bool tpmActivated,
                                       out bool tpmOwned,
                                       out string rawSpec,
                                       out string tpmExceptionText);

            // 2) Auf das DTO übertragen
            info.TpmPresent = tpmPresent;
            info.TpmEnabled = tpmEnabled;
            info.TpmActivated = tpmActivated;
            info.TpmOwned = tpmOwned;
            info.TpmSpecVersion = rawSpec;
            // rawSpec can be empty or null when no TPM data was found, and ParseShortSpecVersion
            // turns both into an empty string.
            info.TpmSpecVersionShort = ParseShortSpecVersion(rawSpec);

            // Texts longer than 1024 characters are cut to their first 1020 characters, so a
            // 3000-character exception text keeps 1020. Texts of up to 1024 characters, and null,
            // pass through unchanged.
            if(tpmExceptionText != null && tpmExceptionText.Length > 1024) {
                info.TpmExceptionText = tpmExceptionText.Substring(0, 1024 - 4);
            } else {
                info.TpmExceptionText = tpmExceptionText;
            }

            LOG.debug(nameof(SystemInfoCollector), "Ermittlen der Systeminfo erfolgreich.\n\nDTO: " + info.ToString());


            return info;
        }

        /// <summary>
        /// Wandelt z.B. "2.0, 12" in "2.0" um.
        /// Falls rawSpecVersion null oder leer ist, wird ein leerer String zurückgegeben.
        /// </summary>
        private static string ParseShortSpecVersion(string rawSpecVersion) {
            // Whitespace-only input also counts as empty here.
            if(string.IsNullOrWhiteSpace(rawSpecVersion))
                return "";

            // Beispiel-Format: "2.0, 12" 
            // → split auf ',' und erstes Element entnehmen
            var parts = rawSpecVersion.Split(',');
            if(parts.Length == 0)
                return "";

            // parts[0] ist " 2.0" (evtl. mit Leerzeichen), trimmen → "2.0"
            return parts[0].Trim();
        }
    }
}
