/*
 * Holds one .NET Framework install entry (path, target, version string, release number), read-only
 * after construction. getVersionAsLong turns the version string into a number, and ToString
 * includes that number.
 */
using System;

namespace De.BradeFen.CommonLib.Objects
{
    public class DotNetVersion
    {
        public const int MIN_RELEASE_NR = 379893;

        public const int MIN_VERSION_NR = 4030;

        private string targetVersion;
        private string installPath;
        private string version;
        private int release;

        public string TargetVersion { get { return targetVersion; } }

        public string InstallPath { get { return installPath; } }

        public string Version { get { return version; } }

        public int Release { get { return release; } }

        public DotNetVersion(string installPath, string targetVersion, string version, int release)
        {
            this.installPath = installPath;
            this.targetVersion = targetVersion;
            this.version = version;
            this.release = release;
        }

        public override string ToString()
        {
            return ("InstallPath=" + installPath + "\ntargetVersion=" + targetVersion + "\nversion=" + version
                    + "\nrelease=" + release + "\nVersionAsLong=" + getVersionAsLong());
        }

        // Diese Methode konvertiert die Version von
        // der Form x.y.a  => long
        public long getVersionAsLong()
        {
            try
            {
                // Keeps the first six characters and drops the dots, so "4.7.03062" gives
                // "4.7.03", then "4703", then 4703.
                return Convert.ToInt64(version.Substring(0, 6).Replace(".", ""));
            }
            catch
            {
                // Any failure gives 0, for example a null version or one shorter than six
                // characters such as "4.8".
                return 0;
            }
        }
    }
}
