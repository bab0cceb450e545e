/*
 * Runs VisaCommunicator against a local InstrumentServer over TCP. Each test gets a new server on
 * a free port, a communicator connected to it with a two-second timeout, and a trace listener that
 * gathers log lines; Dispose undoes these in reverse order. The listener sees every line written
 * through Trace, so LogOfThisInstrument keeps only the lines that name this server's resource
 * string, leaving out lines from other tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Instrument;
using Xunit;

namespace DraroVia.Comm.Visa.Tests
{
    public class VisaCommunicatorTests : IDisposable
    {
        readonly InstrumentServer _Instrument = new InstrumentServer(0);
        readonly LogLines _Log = new LogLines();
        readonly VisaCommunicator _Visa;

        public VisaCommunicatorTests()
        {
            System.Diagnostics.Trace.Listeners.Add(_Log);
            _Visa = new VisaCommunicator { ConnectString = _Instrument.ResourceString, Timeout = TimeSpan.FromSeconds(2) };
            _Visa.Connect();
        }

        public void Dispose()
        {
            _Visa.Disconnect();
            System.Diagnostics.Trace.Listeners.Remove(_Log);
            _Instrument.Dispose();
        }

        List<string> LogOfThisInstrument => _Log.Lines.Where(x => x.Contains(_Instrument.ResourceString)).ToList();

        [Fact]
        public void ConnectAgainReplacesTheSessionAndDisconnectIsLogged()
        {
            _Visa.SendCommand("A 1");
            _Visa.Connect();
            Assert.True(_Visa.IsConnected);
            // A second Connect logs one disconnect of the old session, and the value set before it
            // is still answered because the server keeps its values across connections.
            Assert.Single(LogOfThisInstrument, x => x.EndsWith($"Disconnected to {_Instrument.ResourceString}"));
            Assert.Equal("1", _Visa.QueryString("A?"));

            _Visa.Disconnect();
            Assert.False(_Visa.IsConnected);
            // The explicit Disconnect adds the second logged disconnect.
            Assert.Equal(2, LogOfThisInstrument.Count(x => x.Contains("Disconnected to")));
        }

        [Fact]
        public void SendCommandJoinsListAndParamsWithSemicolons()
        {
            _Visa.SendCommand(new List<string> { "A 1", "B 2" });
            _Visa.SendCommand("C 3", "D 4");
            // The server answers the four queries of one message joined with ';', so this reply
            // shows that all four commands arrived in order.
            Assert.Equal("1;2;3;4", _Visa.QueryString("A?", "B?", "C?", "D?"));
        }

        [Fact]
        public void SendCommandAndWaitUntilDoneConsumesTheOpcReply()
        {
            _Visa.SendCommandAndWaitUntilDone("A 5", "B 6");
            _Visa.SendCommandAndWaitUntilDone("C 7", TimeSpan.FromSeconds(1));
            // If the reply to the completion query were left unread, this query would first read
            // "1" instead of 5;6;7.
            Assert.Equal("5;6;7", _Visa.QueryString("A?;B?;C?"));
        }

        [Fact]
        public void SendDataWholeAndSliceReadBackAsBlocks()
        {
            // Very large and very small values check that no digits are lost between SendData and
            // QueryDoubleBlock.
            double[] data = { 1.5, -2.25, 1e9, double.Epsilon };
            _Visa.SendData("WHOLE ", data);
            // Offset 1 and size 2 send only -2.25 and 1e9.
            _Visa.SendData(new[] { "SLICE " }, data, 1, 2);
            Assert.Equal(data, _Visa.QueryDoubleBlock("WHOLE?"));
            Assert.Equal(new[] { -2.25, 1e9 }, _Visa.QueryDoubleBlock("SLICE?"));
        }

        [Fact]
        public void QueryStringTrimsOuterQuotesAndLineEnds()
        {
            // The server stores the text up to the line end, quotes and trailing \r included, so
            // QueryString has to strip both to give it's.
            _Visa.SendCommand("NAME \"it's\"\r");
            Assert.Equal("it's", _Visa.QueryString("NAME?"));
        }

        [Fact]
        public void TypedQueriesParseTheReplyOrThrowFormatException()
        {
            // ON is stored as 1 and OFF as OFF to cover both spellings; BAD holds abc, which is
            // neither a number nor an ON/OFF reply.
            _Visa.SendCommand("I 42;L 12345678901;D -2.5;ON 1;OFF OFF;BAD abc");
            Assert.Equal(42, _Visa.QueryInt("I?"));
            Assert.Equal(12345678901L, _Visa.QueryLong("L?"));
            Assert.Equal(-2.5, _Visa.QueryDouble("D?"));
            Assert.Equal(DIO.ON, _Visa.QueryDIO("ON?"));
            Assert.Equal(DIO.OFF, _Visa.QueryDIO("OFF?"));
            Assert.Throws<FormatException>(() => _Visa.QueryInt("BAD?"));
            Assert.Throws<FormatException>(() => _Visa.QueryDIO("BAD?"));
        }

        [Fact]
        public void QueryDoubleReadsTheDotUnderACommaCulture()
        {
            // Under this culture ',' is the decimal separator, so a reply parsed with the current
            // culture would not give 1.5e6; the finally restores the culture for the rest of the
            // thread.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            var before = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = comma;
            try
            {
                _Visa.SendCommand("D 1.5E6");
                Assert.Equal(1.5e6, _Visa.QueryDouble("D?"));
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public void ClearBufferDropsAnUnreadReply()
        {
            _Visa.SendCommand("A 1;B 2");
            _Visa.SendCommand("A?");
            // The reply to A? is left unread; the pause lets it arrive so ClearBuffer has
            // something to drop, otherwise B? would read 1.
            Thread.Sleep(300);
            _Visa.ClearBuffer();
            Assert.Equal("2", _Visa.QueryString("B?"));
        }

        [Fact]
        public void MessageLogFollowsTheSettingThroughIVisaComm()
        {
            _Visa.SendCommand("A 1");
            // Message logging is off until it is switched on, so a plain send writes no message
            // line.
            Assert.DoesNotContain(LogOfThisInstrument, x => x.Contains("[--->]"));

            ((IVisaComm)_Visa).NeedsLogMessages = true;
            // Setting it through the interface changes the same property the class exposes.
            Assert.True(_Visa.NeedsLogMessages);
            _Visa.QueryString("A?");
            Assert.Contains(LogOfThisInstrument, x => x.Contains("[[--->]] A?"));
            Assert.Contains(LogOfThisInstrument, x => x.Contains("[[<---]] 1"));
        }

        [Fact]
        public void QueryWithoutReplyThrowsAfterTimeout()
        {
            _Visa.Timeout = TimeSpan.FromMilliseconds(200);
            // The reconnect opens the session with the 200 ms timeout.
            _Visa.Connect();
            var watch = Stopwatch.StartNew();
            // The server never answers a header that was not set, so the read waits out the
            // timeout; 150 to 1900 ms allows slack around 200 ms while staying under the
            // two-second timeout.
            Assert.ThrowsAny<IOException>(() => _Visa.QueryString("NEVER?"));
            Assert.InRange(watch.ElapsedMilliseconds, 150, 1900);
        }

        /// <summary>
        /// Keeps whole lines only: Write is ignored, and the Logger writes each message with
        /// Trace.WriteLine.
        /// </summary>
        class LogLines : TraceListener
        {
            public List<string> Lines { get; } = new List<string>();

            public override void Write(string message)
            {
            }

            public override void WriteLine(string message)
            {
                // Trace can call the listener from several threads at once, so additions are
                // locked.
                lock (Lines)
                {
                    Lines.Add(message);
                }
            }
        }
    }
}
