using System;
using System.Runtime.InteropServices;

namespace ViceSecurity.System
{
    /// <summary>
    /// Indicates the system information.
    /// </summary>
    /// <example>
    /// This sample shows how to call the <see cref="SystemInfo.InitAsync"/> field.
    /// <code language="cs">
    /// SystemInfo.InitAsync();
    /// // Get System Id
    /// SystemInfo.SystemId;
    /// // Get Devise name
    /// SystemInfo.DeviseName;
    /// </code>
    /// </example>
    public partial class SystemInfo
    {
        /// <summary>
        /// Retrieves session information for the specified session.  
        /// </summary>
        /// <param name="hServer">A handle to the Remote Desktop Session Host (RD Session Host) server.</param>
        /// <param name="sessionId">A Remote Desktop Services session identifier.</param>
        /// <param name="wtsInfoClass">A value of the WTS_INFO_CLASS enumeration type that indicates the type of information to retrieve in a query.</param>
        /// <param name="ppBuffer">A pointer to a variable that receives a pointer to the requested information. The format and contents of the data depend on the information class specified in the WTSInfoClass parameter.To free the returned buffer, call the WTSFreeMemory function.</param>
        /// <param name="bytesReturned">A pointer to a variable that receives the size, in bytes, of the data returned in ppBuffer.</param>
        /// <returns>If the function succeeds, the return value is nonzero if data is returned; otherwise, the function returns zero and bytesReturned is zero.</returns>
        /// <remarks>
        /// <para>If the Remote Desktop Session Host server does not support Remote Desktop Services or the specified session is not available, this function returns FALSE.</para>
        /// <para>To retrieve information on other Remote Desktop Services sessions, the caller must have the Query Information permission. The user is granted this permission by default.</para>
        /// </remarks>
        /// <see href="https://docs.microsoft.com/en-us/windows/win32/api/wtsapi32/nf-wtsapi32-wtsquerysessioninformationa"/>
        [DllImport("Wtsapi32.dll")]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTSInfoClass wtsInfoClass, out IntPtr ppBuffer, out uint bytesReturned);

        /// <summary>
        /// Buffers returned by WTSQuerySessionInformation must be released here. These imports
        /// resolve only on Windows and throw DllNotFoundException when called elsewhere.
        /// </summary>
        [DllImport("wtsapi32.dll", ExactSpelling = true, SetLastError = false)]
        private static extern void WTSFreeMemory(IntPtr memory);

        /// <summary>
        /// These numbers must match WTS_INFO_CLASS in the Windows API. Renumbering them asks for
        /// other information.
        /// </summary>
        private enum WTSInfoClass
        {
            WTSUserName = 5,
            WTSDomainName = 7
        }

        /// <summary>
        /// Both values stay "SERVER" until InitAsync runs. They are static, so they are shared
        /// across the whole process.
        /// </summary>
        private static string _systemId = "SERVER";
        private static string _deviseName = "SERVER";

        public static string SystemId
        {
            get { return _systemId; }
        }

        public static string DeviseName
        {
            get { return _deviseName; }
        }

        /// <summary>
        /// Runs synchronously. SystemId is set first, so if GetDeviseName throws, SystemId is
        /// already updated while DeviseName keeps its old value.
        /// </summary>
        public static void InitAsync()
        {
            _systemId = GetSystemId();
            _deviseName = GetDeviseName();
        }
    }
}
