/*
 * Finds the running Windows version by calling RtlGetVersion in ntdll.dll through P/Invoke. It
 * turns the native OSVERSIONINFOEX data into an OsInfo object, and Identify maps the version
 * numbers to a readable name. Every failure, whether a non-zero NTSTATUS or an exception such as a
 * missing entry point, leads to a fallback object with -1 numbers and the name Others, so callers
 * always receive a non-null result. The LOG instance is the only shared state.
 */
using De.BradeFen.CommonLib.Objects.Online;
using De.BradeFen.CommonLib.Objects.Online.Telemetrie;
using System;
using System.Management;
using System.Runtime.InteropServices;

namespace De.BradeFen.CommonLib.Objects.Online {
    internal static class OsInfoProvider {
        private static Log LOG = Log.getInstance();

        // ----------------------------------------
        // 1) Konstanten & Strukturen für RtlGetVersion
        // ----------------------------------------

        private const byte VER_NT_WORKSTATION = 0x00000001;
        private const byte VER_NT_DOMAIN_CONTROLLER = 0x00000002;
        private const byte VER_NT_SERVER = 0x00000003;

        /// <summary>
        /// Sequential Unicode layout with an inline 128-character string mirrors the native
        /// OSVERSIONINFOEXW, so the order, types and sizes of these fields must match it exactly
        /// for the call to fill them correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct OSVERSIONINFOEX {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        // P/Invoke-Deklaration
        [DllImport("ntdll.dll", EntryPoint = "RtlGetVersion")]
        private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

        // ----------------------------------------
        // 2) public DTO (wird von Aufrufern genutzt)
        // ----------------------------------------
        public class OsInfo {
            public int Major;
            public int Minor;
            public int Build;
            public int ServicePackMajor;
            public bool IsServer;
            public bool IsDomainController;
            public string FriendlyName;
        }

        // ----------------------------------------
        // 3) Öffentliche API: GetOsInfo()
        // ----------------------------------------
        public static OsInfo GetOsInfo() {
            LOG.debug(nameof(OsInfoProvider), $"Ermittlung der OS-Info...");

            try {
                var rawInfo = new OSVERSIONINFOEX();
                // The native function reads this size to tell which structure variant it was
                // given, so it has to be set to the marshalled size of this struct before the
                // call.
                rawInfo.dwOSVersionInfoSize = Marshal.SizeOf(rawInfo);

                // The return value is an NTSTATUS, where 0 means success; any other code skips all
                // parsing.
                int status = RtlGetVersion(ref rawInfo);
                if(status != 0) {
                    // Bei unerwartetem Fehlcode: Fallback…
                    LOG.debug(nameof(OsInfoProvider), $"RtlGetVersion lieferte NTSTATUS {status}, verwende Fallback.");
                    return CreateFallbackOsInfo();
                }

                // Domain controllers count as servers too, so a domain controller gets both
                // IsServer and IsDomainController set to true.
                bool isServer = rawInfo.wProductType == VER_NT_SERVER ||
                                rawInfo.wProductType == VER_NT_DOMAIN_CONTROLLER;

                var result = new OsInfo {
                    Major = rawInfo.dwMajorVersion,
                    Minor = rawInfo.dwMinorVersion,
                    Build = rawInfo.dwBuildNumber,
                    ServicePackMajor = rawInfo.wServicePackMajor,
                    IsServer = isServer,
                    IsDomainController = rawInfo.wProductType == VER_NT_DOMAIN_CONTROLLER
                };

                result.FriendlyName = Identify(
                    result.Major,
                    result.Minor,
                    result.Build,
                    isServer,
                    result.ServicePackMajor);

                LOG.debug(nameof(OsInfoProvider), $"Ermittlung der OS-Info erfolgreich.");

                return result;
            } catch(Exception ex) {
                // Sehr unwahrscheinlich, dass wir hier landen, aber zur Sicherheit abfangen
                LOG.warn(nameof(OsInfoProvider), $"Unerwarteter Fehler bei GetOsInfo: {ex}");
                return CreateFallbackOsInfo();
            }
        }

        // ----------------------------------------
        // 4) Fallback, wenn etwas schiefgeht
        // ----------------------------------------
        private static OsInfo CreateFallbackOsInfo() {
            // IsServer and IsDomainController keep their default false here, so a failed lookup
            // always reads as a non-server with the name Others.
            return new OsInfo {
                Major = -1,
                Minor = -1,
                Build = -1,
                ServicePackMajor = -1,
                FriendlyName = "Others"
            };
        }

        // ----------------------------------------
        // 5) Interne Identify(): überträgt Zahlen zu Marketingnamen
        // ----------------------------------------
        private static string Identify(int major, int minor, int build, bool isServer, int sp) {
            // Example: major 10, minor 0, build 22631 on a workstation gives Windows 11, while the
            // same numbers on a server fall to the 20348 check and give Windows Server 2022.
            switch(major) {
                case 6:
                    if(minor == 3 && !isServer) return "Windows 8.1";
                    if(minor == 3 && isServer) return "Windows Server 2012 R2";
                    if(minor == 2 && !isServer) return "Windows 8";
                    if(minor == 2 && isServer) return "Windows Server 2012";
                    // The service pack level affects only the name for 6.1 workstations. Every
                    // other branch ignores sp.
                    if(minor == 1 && !isServer && sp >= 1) return "Windows 7 mit SP1";
                    if(minor == 1 && !isServer) return "Windows 7 OHNE SP1";
                    if(minor == 1 && isServer) return "Windows Server 2008 R2";
                    if(minor == 0 && !isServer) return "Windows Vista";
                    if(minor == 0 && isServer) return "Windows Server 2008";
                    break;

                case 5:
                    // A 5.2 workstation counts as the 64-bit XP only when the OS itself is 64-bit.
                    // A 32-bit 5.2 workstation falls through to the plain Windows XP result below.
                    if(minor == 2 && !isServer && Environment.Is64BitOperatingSystem)
                        return "Windows XP 64-Bit SP2";
                    if(minor == 2 && isServer) return "Windows Server 2003";
                    if(minor == 2) return "Windows XP";
                    if(minor == 1) return "Windows XP";
                    if(minor == 0) return "Windows 2000";
                    break;

                case 10:
                    // Wird von RtlGetVersion korrekt gemeldet, im Gegensatz zu GetVersionEx
                    if(minor == 0 && !isServer && build >= 22000) return "Windows 11";
                    if(minor == 0 && !isServer) return "Windows 10";
                    // Server build thresholds are tested from the highest down, so each build gets
                    // the newest name it reaches. Server builds below 14393 on 10.0 leave the
                    // switch.
                    if(minor == 0 && isServer && build >= 26100) return "Windows Server 2025";
                    if(minor == 0 && isServer && build >= 20348) return "Windows Server 2022";
                    if(minor == 0 && isServer && build >= 17763) return "Windows Server 2019";
                    if(minor == 0 && isServer && build >= 14393) return "Windows Server 2016";
                    break;
            }

            // Fallback: unbekannte Version → wir geben entweder "Others" oder eine allgemeine Meldung zurück
            return isServer
                ? $"Windows Server (unbekannte Version, NT {major}.{minor}, Build {build})"
                : "Others";
        }
    }
}
