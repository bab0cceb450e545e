using System.Threading.Tasks;
using DraroVia.Utils;

namespace DraroVia.Comm
{
    /// <summary>
    /// The base of every instrument communicator: connection state, the message log switch and the
    /// operations that each transport implements.
    /// </summary>
    public abstract class CommunicatorBase : NotifyPropertyChangedObject
    {
        [BralarexProperty]
        public bool IsConnected
        {
            get { return GetPropertyValue<bool>(); }
            protected set { SetPropertyValue(value); }
        }

        /// <summary>
        /// When true, the communicator writes every message it sends and receives to the Logger.
        /// </summary>
        [BralarexProperty]
        public bool NeedsLogMessages
        {
            get { return GetPropertyValue<bool>(); }
            set { SetPropertyValue(value); }
        }

        protected Logger Logger { get; } = new Logger();

        public abstract void Connect();
        public abstract Task ConnectAsync();
        public abstract void Disconnect();
        public abstract Task DisconnectAsync();
        public abstract void ClearBuffer();
        public abstract Task ClearBufferAsync();
    }
}
