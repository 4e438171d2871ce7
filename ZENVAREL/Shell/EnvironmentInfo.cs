using System;

namespace ZENVAREL.Shell
{
    /// <summary>
    /// Environment information. This class is to be used instead of direct calls to environment
    /// such as <code>System.Environment.OSVersion.Platform</code> because it allows for following
    /// a single definition of platform in the complete application.
    /// </summary>
    public static class EnvironmentInfo
    {
        public static bool IsWindows()
        {
            switch (System.Environment.OSVersion.Platform)
            {
                // All Windows families count, legacy Win32S, Win9x and CE included; any other
                // PlatformID, such as Unix or MacOSX, falls through to false.
                case PlatformID.Win32S:
                case PlatformID.Win32Windows:
                case PlatformID.WinCE:
                case PlatformID.Win32NT:
                    return true;
            }

            return false;
        }
    }
}
