using System;
using System.IO;

/// <summary>
/// Declared outside any namespace, so it is visible without a using.
/// </summary>
public enum Platform
{
    Windows,
    Linux,
    Mac,
}

namespace ViceSecurity.System
{
    /// <summary>
    /// Indicates which platform the application is operating on.
    /// </summary>
    /// <example>
    /// This sample shows how to call the <see cref="CurrentPlatform.RunningPlatform"/> field.
    /// <code language="cs">
    /// CurrentPlatform.RunningPlatform();
    /// </code>
    /// </example>
    public class CurrentPlatform
    {
        public static Platform RunningPlatform()
        {
            switch (Environment.OSVersion.Platform)
            {
                // On .NET Core, macOS can also report Unix, so the four macOS root folders decide
                // between Mac and Linux. The non-short-circuit & always checks all four.
                case PlatformID.Unix:
                    // Well, there are chances MacOSX is reported as Unix instead of MacOSX.
                    // Instead of platform check, we'll do a feature checks (Mac specific root folders)
                    if (Directory.Exists("/Applications")
                        & Directory.Exists("/System")
                        & Directory.Exists("/Users")
                        & Directory.Exists("/Volumes"))
                        return Platform.Mac;
                    else
                        return Platform.Linux;

                case PlatformID.MacOSX:
                    return Platform.Mac;

                // Every other PlatformID, including all Win32 values, maps to Windows.
                default:
                    return Platform.Windows;
            }
        }
    }
}
