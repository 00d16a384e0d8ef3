using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace ViceSecurity.System
{
    public partial class SystemInfo
    {
        /// <summary>
        /// Get the stable unique id of the machine.
        /// </summary>
        /// <returns>The machine id of the running platform.</returns>
        private static string GetSystemId()
        {
            // Only Linux and Mac have their own cases, so Windows and every other value fall
            // through to the registry branch.
            switch (CurrentPlatform.RunningPlatform())
            {
                case Platform.Linux:
                    string machineIdPath = File.Exists("/etc/machine-id") ? "/etc/machine-id" : "/var/lib/dbus/machine-id";
                    // Trim drops surrounding whitespace such as a trailing newline, so the id
                    // equals the file's trimmed text.
                    return File.ReadAllText(machineIdPath).Trim();

                case Platform.Mac:
                    ProcessStartInfo startInfo = new ProcessStartInfo("ioreg", "-rd1 -c IOPlatformExpertDevice")
                    {
                        RedirectStandardOutput = true
                    };
                    using (Process ioreg = Process.Start(startInfo))
                    {
                        // The output is read to its end before WaitForExit, so a full pipe cannot
                        // hold the process open while we wait.
                        string output = ioreg.StandardOutput.ReadToEnd();
                        ioreg.WaitForExit();
                        // Group 1 is the quoted text after "IOPlatformUUID" =, so a line
                        // "IOPlatformUUID" = "ABC" yields ABC; with no match, Value is an empty
                        // string.
                        return Regex.Match(output, "\"IOPlatformUUID\"\\s*=\\s*\"([^\"]+)\"").Groups[1].Value;
                    }

                default:
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                    {
                        return (string)key.GetValue("MachineGuid");
                    }
            }
        }

        /// <summary>
        /// Get the name of the current session as domain\user.
        /// </summary>
        /// <returns>The devise name of the running platform.</returns>
        private static string GetDeviseName()
        {
            if (CurrentPlatform.RunningPlatform() != Platform.Windows)
            {
                return Environment.UserDomainName + "\\" + Environment.UserName;
            }

            string QuerySession(WTSInfoClass wtsInfoClass)
            {
                // Current server, current session.
                WTSQuerySessionInformation(IntPtr.Zero, -1, wtsInfoClass, out IntPtr buffer, out uint bytesReturned);
                // The ANSI text is copied into a managed string before WTSFreeMemory releases the
                // buffer, so the order of these two lines matters.
                string value = Marshal.PtrToStringAnsi(buffer);
                WTSFreeMemory(buffer);
                return value;
            }

            return QuerySession(WTSInfoClass.WTSDomainName) + "\\" + QuerySession(WTSInfoClass.WTSUserName);
        }
    }
}
