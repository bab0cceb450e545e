// Stand-in for the IVI VISA.NET shared components: it opens TCPIP socket resources only, over a
// real TCP connection.
using System;
using System.Text.RegularExpressions;

namespace Ivi.Visa
{
    public enum AccessModes
    {
        None,
    }

    public static class GlobalResourceManager
    {
        static readonly Regex SocketResource = new Regex(@"^TCPIP\d*::([^:]+)::(\d+)::SOCKET$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Opens a message-based session to a TCPIP[board]::host::port::SOCKET resource; the
        /// connection must be made within the timeout. Any other kind of resource name throws.
        /// </summary>
        public static IMessageBasedSession Open(string resourceName, AccessModes accessModes, int timeoutMilliseconds)
        {
            Match match = SocketResource.Match(resourceName);
            if (!match.Success)
            {
                throw new ArgumentException($"'{resourceName}' is not a TCPIP socket resource.", nameof(resourceName));
            }
            return new SocketSession(match.Groups[1].Value, int.Parse(match.Groups[2].Value), timeoutMilliseconds);
        }
    }
}
