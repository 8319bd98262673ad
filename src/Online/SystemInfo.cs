/*
 * Holds a snapshot of the operating system, its server and domain-controller role, bitness, TPM
 * state and the machine name as plain settable properties with no checks. The only logic is
 * ToString, which writes all sixteen values in one bracketed line.
 */
namespace De.BradeFen.CommonLib.Objects.Online
{
    public class SystemInfo
    {
        public string OsDisplayName { get; set; }
        public int OsMajorVersion { get; set; }
        public int OsMinorVersion { get; set; }
        public int OsBuildNumber { get; set; }

        public int ServicePackMajor { get; set; }

        public bool IsServer { get; set; }
        public bool IsDomainController { get; set; }
        public bool Is64BitOperatingSystem { get; set; }
        public bool TpmPresent { get; set; }
        public bool TpmEnabled { get; set; }
        public bool TpmActivated { get; set; }
        public bool TpmOwned { get; set; }
        public string TpmSpecVersion { get; set; }
        public string TpmSpecVersionShort { get; set; }
        public string TpmExceptionText { get; set; }
        public string MachineName {  get; set; }

        public override string ToString()
        {
            // String properties that are null appear empty in the output, because interpolation
            // turns null into an empty string.
            return $"SystemInfo [OsDisplayName={OsDisplayName}, OsMajorVersion={OsMajorVersion}, osMinorVersion={OsMinorVersion}, osBuildNumber={OsBuildNumber}, servicePackMajor={ServicePackMajor}, isServer={IsServer}, isDomainController={IsDomainController}, is64BitOperatingSystem={Is64BitOperatingSystem}, tpmPresent={TpmPresent}, tpmEnabled={TpmEnabled}, tpmActivated={TpmActivated}, tpmOwned={TpmOwned}, tpmSpecVersion={TpmSpecVersion}, tpmSpecVersionShort={TpmSpecVersionShort}, tpmExceptionText={TpmExceptionText}, machineName={MachineName}]";
        }
    }
}
