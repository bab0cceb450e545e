/*
 * Wraps a VISA message-based session so callers can send text commands, binary double data and
 * queries to an instrument, and get typed replies back. Connect opens the session through
 * GlobalResourceManager and sets its timeout and buffer sizes, so it must run before any send or
 * query, since those all use _Session. Overloads taking several commands join them with ';'
 * through CombineCommands and then go through the single-string versions. Queries write, read,
 * optionally log both directions and parse the reply. The async variants run the matching
 * synchronous method on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DraroVia.Comm;
using Ivi.Visa;

namespace DraroVia.Comm.Visa
{
    public class VisaCommunicator : CommunicatorBase, IVisaComm
    {
        #region Properties
        /// <summary>
        /// The value is kept in the base class's property store under the property's name, not in a
        /// field here.
        /// </summary>
        [BralarexPropertyAttribute]
        public string ConnectString
        {
            get { return GetPropertyValue<string>(nameof(ConnectString)); }
            set { SetPropertyValue(value, nameof(ConnectString)); }
        }
        [BralarexPropertyAttribute]
        public TimeSpan Timeout
        {
            get { return GetPropertyValue<TimeSpan>(nameof(Timeout)); }
            set { SetPropertyValue(value, nameof(Timeout)); }
        }
        #endregion

        #region Constructor & Destructor
        /// <summary>
        /// Disconnect does nothing unless IsConnected is true, so finalizing a communicator that
        /// never connected has no effect.
        /// </summary>
        ~VisaCommunicator()
        {
            Disconnect();
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return ConnectString;
        }

        public override void Connect()
        {
            // Disconnecting first releases any earlier session, so calling Connect again replaces
            // it rather than leaving it open.
            Disconnect();
            // The timeout is converted to whole milliseconds with a truncating cast, e.g. 2.5 s
            // becomes 2500.
            _Session = GlobalResourceManager.Open(ConnectString, AccessModes.None, (int)Timeout.TotalMilliseconds) as IMessageBasedSession;
            _Session.TimeoutMilliseconds = (int)Timeout.TotalMilliseconds;
            _Session.FormattedIO.WriteBufferSize = 1024;
            _Session.FormattedIO.ReadBufferSize = 51208;
            // IsConnected is set only after the open and all the session settings have succeeded.
            IsConnected = true;
        }

        public override Task ConnectAsync()
        {
            return Task.Run(() =>
            {
                Connect();
            });
        }

        public override void Disconnect()
        {
            // The IsConnected guard makes repeated calls harmless; failures in Clear or Dispose
            // are swallowed so the session is still dropped and the state reset.
            if(IsConnected)
            {
                try
                {
                    _Session.Clear();
                }
                catch(Exception)
                {
                }
                try
                {
                    _Session.Dispose();
                }
                catch(Exception)
                {
                }
                _Session = null;
                IsConnected = false;
                Logger.Info($"Disconnected to {this}");
            }
        }

        public override Task DisconnectAsync()
        {
            return Task.Run(() =>
            {
                Disconnect();
            });
        }

        /// <summary>
        /// Needs a connected session, because _Session is used directly.
        /// </summary>
        public override void ClearBuffer()
        {
            _Session.Clear();
        }

        public override Task ClearBufferAsync()
        {
            return Task.Run(() =>
            {
                ClearBuffer();
            });
        }
        #endregion

        #region SendCommand Methods
        /// <summary>
        /// For example, ["FREQ 1E6", "POW -10"] gives "FREQ 1E6;POW -10", and an empty sequence
        /// gives an empty string.
        /// </summary>
        public static string CombineCommands(IEnumerable<string> commands)
        {
            return string.Join(";", commands.ToArray());
        }

        public void SendCommand(string command)
        {
            // Written through RawIO as given; logging happens only after the write returns.
            _Session.RawIO.Write(command);
            LogMessageIfNeeded(MessageDir.send, command);
        }
        public void SendCommand(IEnumerable<string> commands)
        {
            SendCommand(CombineCommands(commands));
        }
        public void SendCommand(params string[] commands)
        {
            SendCommand(CombineCommands(commands));
        }

        /// <summary>
        /// The *OPC? query blocks until the instrument answers or the session timeout expires. The
        /// timeout set here stays on the session for later calls.
        /// </summary>
        public void WaitUntilDone()
        {
            SetTimeout(Timeout);
            QueryString("*OPC?");
        }
        /// <summary>
        /// Same as above, but the given timeout replaces the session timeout and is not restored
        /// afterwards.
        /// </summary>
        public void WaitUntilDone(TimeSpan timeout)
        {
            SetTimeout(timeout);
            QueryString("*OPC?");
        }

        public void SendCommandAndWaitUntilDone(string command)
        {
            SendCommand(command);
            WaitUntilDone();
        }
        public void SendCommandAndWaitUntilDone(params string[] commands)
        {
            SendCommand(commands);
            WaitUntilDone();
        }

        public void SendCommandAndWaitUntilDone(IEnumerable<string> commands)
        {
            SendCommand(commands);
            WaitUntilDone();
        }

        public void SendCommandAndWaitUntilDone(string command, TimeSpan timeout)
        {
            SendCommand(command);
            WaitUntilDone(timeout);
        }
        public void SendCommandAndWaitUntilDone(IEnumerable<string> commands, TimeSpan timeout)
        {
            SendCommand(commands);
            WaitUntilDone(timeout);
        }

        #endregion

        #region SendData Methods
        /// <summary>
        /// The command header goes out through FormattedIO, followed by the doubles as a binary
        /// block that is then flushed. The log line adds the values as joined text.
        /// </summary>
        public void SendData(string command, double[] data)
        {
            _Session.FormattedIO.Write(command);
            _Session.FormattedIO.WriteBinaryAndFlush(data);
            LogMessageIfNeeded(MessageDir.send, command + " " + data.ToJoinedString());
        }

        public void SendData(IEnumerable<string> commands, double[] data)
        {
            SendData(CombineCommands(commands), data);
        }

        /// <summary>
        /// Sends only size values starting at offset, and logs the same range.
        /// </summary>
        public void SendData(string command, double[] data, int offset, int size)
        {
            _Session.FormattedIO.Write(command);
            _Session.FormattedIO.WriteBinaryAndFlush(data, offset, size);
            LogMessageIfNeeded(MessageDir.send, command + " " + data.ToJoinedString(offset, size));
        }

        public void SendData(IEnumerable<string> commands, double[] data, int offset, int size)
        {
            SendData(CombineCommands(commands), data, offset, size);
        }
        #endregion

        #region QueryString Methods
        /// <summary>
        /// The raw reply is logged before trimming. Quotes, spaces, CR and LF are then stripped
        /// from both ends, so "\"ABC\"\n" becomes ABC.
        /// </summary>
        public string QueryString(string command)
        {
            _Session.RawIO.Write(command);
            LogMessageIfNeeded(MessageDir.send, command);
            string res = _Session.RawIO.ReadString();
            LogMessageIfNeeded(MessageDir.receive, res);
            res = res.Trim(new char[]{'"', ' ', '\n', '\r', '\''});
            return res;
        }
        public string QueryString(IEnumerable<string> commands)
        {
            return QueryString(CombineCommands(commands));
        }
        public string QueryString(params string[] commands)
        {
            return QueryString(CombineCommands(commands));
        }

        /// <summary>
        /// Parsing uses the current culture and throws if the trimmed reply is not an integer.
        /// </summary>
        public int QueryInt(string command)
        {
            return int.Parse(QueryString(command));
        }
        public int QueryInt(IEnumerable<string> commands)
        {
            return QueryInt(CombineCommands(commands));
        }
        public int QueryInt(params string[] commands)
        {
            return QueryInt(CombineCommands(commands));
        }

        /// <summary>
        /// Same as QueryInt but for 64-bit values, parsed with the current culture.
        /// </summary>
        public long QueryLong(string command)
        {
            return long.Parse(QueryString(command));
        }
        public long QueryLong(IEnumerable<string> commands)
        {
            return QueryLong(CombineCommands(commands));
        }
        public long QueryLong(params string[] commands)
        {
            return QueryLong(CombineCommands(commands));
        }

        /// <summary>
        /// Converts the trimmed reply with the ToDIO extension.
        /// </summary>
        public DIO QueryDIO(string command)
        {
            return QueryString(command).ToDIO();
        }
        public DIO QueryDIO(IEnumerable<string> commands)
        {
            return QueryDIO(CombineCommands(commands));
        }
        public DIO QueryDIO(params string[] commands)
        {
            return QueryDIO(CombineCommands(commands));
        }

        /// <summary>
        /// Uses the invariant culture, so a reply such as "1.5E3" parses as 1500 whatever the
        /// machine locale.
        /// </summary>
        public double QueryDouble(string command)
        {
            return double.Parse(QueryString(command), CultureInfo.InvariantCulture);
        }
        public double QueryDouble(IEnumerable<string> commands)
        {
            return QueryDouble(CombineCommands(commands));
        }
        public double QueryDouble(params string[] commands)
        {
            return QueryDouble(CombineCommands(commands));
        }

        /// <summary>
        /// Unlike the other queries, the command is sent with FormattedIO.WriteLine, and the reply
        /// is read as a binary block of doubles instead of a string.
        /// </summary>
        public double[] QueryDoubleBlock(string command)
        {
            _Session.FormattedIO.WriteLine(command);
            LogMessageIfNeeded(MessageDir.send, command);
            double[] res = _Session.FormattedIO.ReadLineBinaryBlockOfDouble(true);
            LogMessageIfNeeded(MessageDir.receive, res.ToJoinedString());
            return res;
        }
        public double[] QueryDoubleBlock(IEnumerable<string> commands)
        {
            return QueryDoubleBlock(CombineCommands(commands));
        }
        public double[] QueryDoubleBlock(params string[] commands)
        {
            return QueryDoubleBlock(CombineCommands(commands));
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Truncates to whole milliseconds, like Connect.
        /// </summary>
        protected void SetTimeout(TimeSpan timeout)
        {
            _Session.TimeoutMilliseconds = (int)timeout.TotalMilliseconds;
        }
        #endregion

        #region LogMessage
        enum MessageDir
        {
            send,
            receive,
        }
        /// <summary>
        /// Messages are written at debug level only when NeedsLogMessages is true, tagged with
        /// ToString (the connect string) and an arrow showing the direction.
        /// </summary>
        void LogMessageIfNeeded(MessageDir dir, string message)
        {
            if(NeedsLogMessages == true)
            {
                string dirString = dir == MessageDir.send ? "[--->]" : "[<---]";
                Logger.Debug($"[{this}][{dirString}] {message}");
            }
        }
        #endregion

        protected IMessageBasedSession _Session;
        /// <summary>
        /// This explicit interface implementation forwards to the base property, so setting it
        /// through IVisaComm switches logging for this instance.
        /// </summary>
        bool IVisaComm.NeedsLogMessages
        {
            get
            {
                return base.NeedsLogMessages;
            }
            set
            {
                base.NeedsLogMessages = value;
            }
        }
    }
}
