// Stand-in for the IVI VISA.NET shared components: the session that GlobalResourceManager opens.
using System;

namespace Ivi.Visa
{
    public interface IMessageBasedSession : IDisposable
    {
        /// <summary>
        /// Applies to every later read and write; a read that waits longer throws.
        /// </summary>
        int TimeoutMilliseconds { get; set; }
        MessageBasedRawIO RawIO { get; }
        MessageBasedFormattedIO FormattedIO { get; }
        /// <summary>
        /// Drops buffered input and output.
        /// </summary>
        void Clear();
    }
}
