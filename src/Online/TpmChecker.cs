using De.BradeFen.CommonLib.Objects.Online.Telemetrie;
using System;
using System.Linq;
using System.Management;

namespace De.BradeFen.CommonLib.Objects.Online {

    /// <summary>
    /// Reads TPM status via WMI, with two less detailed fallbacks when WMI access fails.
    /// </summary>
    public static class TpmChecker {
        private static Log LOG = Log.getInstance();

        /// <summary>
        /// Versucht, TPM-Daten aus dem WMI-Namespace ROOT\CIMV2\Security\MicrosoftTpm
        /// über die Win32_Tpm-Klasse auszulesen.  
        /// 
        /// Gibt bei Erfolg true und befüllt die out-Parameter;
        /// bei einem Fehler (ManagementException, UnauthorizedAccess)
        /// werden Alternativmethoden versucht, die nur present und ggf. specVersion befüllen.
        /// </summary>
        /// <param name="present">ob ein TPM-Chip erkannt wurde</param>
        /// <param name="enabled">ob der TPM-Chip im BIOS/UEFI aktiviert ist (IsEnabled_InitialValue == true)</param>
        /// <param name="activated">ob der TPM vollständig aktiv (IsActivated_InitialValue == true)</param>
        /// <param name="owned">ob der TPM im Besitz des Systems/Betriebssystems ist (IsOwned_InitialValue == true)</param>
        /// <param name="specVersion">TPM-Spezifikationsversion (z.B. "2.0, 12" oder "1.2, 2, 2")</param>
        /// <param name="tpmExceptionText">Fehlertext (als "Fehlercode: - Exceptiontext"), falls eine Exception auftritt, bzw. Hinweis auf die genutzte Alternativmethode; sonst leer</param>
        /// <returns>true, falls ein Win32_Tpm-WMI-Objekt gefunden oder der TPM über eine Alternativmethode erkannt wurde; sonst false</returns>
        public static bool TryGetTpmInfo(
            out bool present,
            out bool enabled,
            out bool activated,
            out bool owned,
            out string specVersion,
            out string tpmExceptionText
        ) {
            // Out values are preset so callers get defined results on every return path.
            LOG.debug(nameof(TpmChecker), $"Versuche TPM Modul, Version und weitere Informationen auszulesen...");

            // 1) Vorbelegen, falls später Exception auftritt
            present = false;
            enabled = false;
            activated = false;
            owned = false;
            bool specialTpmMethodNeeded = false;
            tpmExceptionText = "";
            specVersion = "";

            try {
                // 1) WMI-Connection herstellen
                var connOptions = new ConnectionOptions {
                    Timeout = TimeSpan.FromSeconds(5)
                };
                // This namespace normally needs elevated rights; access failures are caught below
                // and lead to the alternative methods.
                var scope = new ManagementScope(@"\\.\ROOT\CIMV2\Security\MicrosoftTpm", connOptions);
                scope.Connect();

                // 2) Enumeration mit Timeout
                var enumOptions = new EnumerationOptions {
                    Timeout = TimeSpan.FromSeconds(5)
                };

                // 3) WMI abfragen
                var query = new ObjectQuery("SELECT * FROM Win32_Tpm");

                using(var searcher = new ManagementObjectSearcher(scope, query, enumOptions)) {
                    // Only the first Win32_Tpm instance is read; the method returns at once.
                    foreach(var mo in searcher.Get().Cast<ManagementObject>()) {
                        // 4) Falls hier eine Exception kommt, hat sich das TPM-Modul schon in ein anderen Zustand zurückgesetzt usw.
                        present = true;                   // hatte Zugriff auf mindestens ein Win32_Tpm-Objekt
                        // The direct casts throw if a property is null; such an exception is not
                        // caught here and reaches the caller.
                        enabled = (bool)mo["IsEnabled_InitialValue"];
                        activated = (bool)mo["IsActivated_InitialValue"];
                        owned = (bool)mo["IsOwned_InitialValue"];
                        specVersion = mo["SpecVersion"]?.ToString();
                        tpmExceptionText = "";
                        return true;
                    }
                }
            } catch(ManagementException mex) {
                ManagementStatus status = mex.ErrorCode;
                // Falls COMException (z.B. RPC_E_SERVERCALL_RETRYLATER) oder WMI-Fehler überwunden wurde,
                // können wir den WMI-Fehlercode auswerten:
                tpmExceptionText = $"Fehlercode: {status} - {mex.ToString()}";

                // The warning is logged only at log level 0; the text is still returned to the
                // caller in every case.
                if(LOG.LogLevel == 0) LOG.warn(nameof(TpmChecker), $"TPM ManagementException: " + tpmExceptionText);

                specialTpmMethodNeeded = true;
            } catch(UnauthorizedAccessException uae) {
                tpmExceptionText = uae.ToString();

                if(LOG.LogLevel == 0) LOG.warn(nameof(TpmChecker), $"TPM UnauthorizedAccessException: " + tpmExceptionText);

                specialTpmMethodNeeded = true;
            }

            // Fallbacks run only after a caught WMI error; an empty but successful query skips
            // them and returns false.
            if(specialTpmMethodNeeded) {
                // Über WMI konnte die TPM Version usw. nicht ermittelt werden, versuche Alternativmethode-1...

                LOG.debug(nameof(TpmChecker), $"Es ist ein Fehler beim Ermitteln der TPM Informationen aufgetreten, versuche Alternativemethode-1...");

                // Alternative 1 sets only present and specVersion; enabled, activated and owned
                // stay false.
                if(TbsTpmInfo.TryGetTpmMajorVersion(out specVersion)) {
                    present = true;
                    tpmExceptionText = $"TPM Modul ermittelt über Alternativmethode-1.";

                    LOG.debug(nameof(TpmChecker), $"Es ist ein Fehler beim Ermitteln der TPM Informationen aufgetreten, versuche Alternativemethode-1 erfolgreich.");

                    return true;
                }

                // Auch über diese Methode konnte es nicht ermittelt werden...

                LOG.debug(nameof(TpmChecker), $"Es ist ein Fehler beim Ermitteln der TPM Informationen aufgetreten, versuche Alternativemethode-2...");

                // Alternative 2 can only detect presence, so specVersion is cleared.
                present = IsTpmDevicePresent();
                specVersion = "";

                if(present) {
                    tpmExceptionText = $"TPM Modul ermittelt über Alternativmethode-2.";

                    LOG.debug(nameof(TpmChecker), $"Es ist ein Fehler beim Ermitteln der TPM Informationen aufgetreten, versuche Alternativemethode-2 erfolgreich.");
                }

                return present;
            } else {
                LOG.debug(nameof(TpmChecker), $"TPM Informationen konnten über alle vorhandenen (Alternativ-)Methoden nicht ermittelt werden.");

                return false;
            }
        }

        /// <summary>
        /// Detects a TPM by device name among Plug-and-Play security devices; any WMI error counts
        /// as no TPM found.
        /// </summary>
        public static bool IsTpmDevicePresent() {
            try {
                using(var searcher = new ManagementObjectSearcher("SELECT Name, PNPClass FROM Win32_PnPEntity WHERE PNPClass = 'SecurityDevices'")) {
                    foreach(ManagementBaseObject device in searcher.Get()) {
                        string name = ((ManagementObject)device)["Name"] as string;
                        // Case-insensitive substring match, so names with extra text around
                        // "Trusted Platform Module" still count.
                        if(!string.IsNullOrEmpty(name) && name.IndexOf("Trusted Platform Module", StringComparison.OrdinalIgnoreCase) >= 0) {
                            return true;
                        }
                    }
                }
            } catch {
                // WMI-Zugriff fehlgeschlagen → kein TPM-Device erkennbar
            }
            return false;
        }
    }
}
