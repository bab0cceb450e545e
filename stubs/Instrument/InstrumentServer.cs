// Stand-in for the instrument. A message is split at ';'. "HEADER value" stores the value, text or
// binary block, under the header; "HEADER?" answers the stored value; "*OPC?" answers 1 once the
// commands before it are done; "*RST" clears what is stored. A query of a header never set gets no
// answer, so the caller times out as with a real instrument.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Instrument
{
    public class InstrumentServer : IDisposable
    {
        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public InstrumentServer(int port)
        {
            _Listener = new TcpListener(IPAddress.Loopback, port);
            _Listener.Start();
            Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _ = AcceptClients();
        }

        public int Port { get; }

        public string ResourceString => $"TCPIP0::127.0.0.1::{Port}::SOCKET";

        public void Dispose()
        {
            _Listener.Stop();
        }

        /// <summary>
        /// Ends with an exception once the listener is stopped.
        /// </summary>
        async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client = await _Listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream output = client.GetStream();
                var input = new BufferedStream(output);
                while (ServeMessage(input, output))
                {
                }
            }
        }

        /// <summary>
        /// Carries out one message up to '\n' and sends its answers joined with ';'. Returns false
        /// once the connection is closed.
        /// </summary>
        bool ServeMessage(Stream input, Stream output)
        {
            var answers = new List<byte[]>();
            int end;
            do
            {
                string header = ReadUntil(input, out end, ' ', ';', '\n').Trim();
                if (end == ' ')
                {
                    byte[] value = ReadValue(input, out end);
                    lock (_Values)
                    {
                        _Values[header] = value;
                    }
                }
                else if (header.Equals("*OPC?", StringComparison.OrdinalIgnoreCase))
                {
                    answers.Add(Encoding.ASCII.GetBytes("1"));
                }
                else if (header.Equals("*RST", StringComparison.OrdinalIgnoreCase))
                {
                    lock (_Values)
                    {
                        _Values.Clear();
                    }
                }
                else if (header.EndsWith("?"))
                {
                    lock (_Values)
                    {
                        if (_Values.TryGetValue(header.TrimEnd('?'), out byte[] value))
                        {
                            answers.Add(value);
                        }
                    }
                }
            }
            while (end == ';');
            if (end < 0)
            {
                return false;
            }
            if (answers.Count > 0)
            {
                var answer = new MemoryStream();
                for (int i = 0; i < answers.Count; i++)
                {
                    if (i > 0)
                    {
                        answer.WriteByte((byte)';');
                    }
                    answer.Write(answers[i]);
                }
                answer.WriteByte((byte)'\n');
                output.Write(answer.ToArray());
            }
            return true;
        }

        /// <summary>
        /// Reads a definite-length block #&lt;digits&gt;&lt;length&gt;&lt;bytes&gt; whole, or text
        /// up to ';' or '\n'; end is the byte after the value, or -1 at the end of the connection.
        /// </summary>
        static byte[] ReadValue(Stream input, out int end)
        {
            int first = input.ReadByte();
            if (first != '#')
            {
                return Encoding.ASCII.GetBytes((char)first + ReadUntil(input, out end, ';', '\n'));
            }
            int digits = input.ReadByte() - '0';
            byte[] length = new byte[digits];
            input.ReadExactly(length);
            byte[] block = new byte[2 + digits + int.Parse(Encoding.ASCII.GetString(length))];
            block[0] = (byte)'#';
            block[1] = (byte)('0' + digits);
            length.CopyTo(block, 2);
            input.ReadExactly(block, 2 + digits, block.Length - 2 - digits);
            end = input.ReadByte();
            return block;
        }

        static string ReadUntil(Stream input, out int end, params char[] delimiters)
        {
            var text = new StringBuilder();
            end = input.ReadByte();
            while (end >= 0 && !delimiters.Contains((char)end))
            {
                text.Append((char)end);
                end = input.ReadByte();
            }
            return text.ToString();
        }

        readonly TcpListener _Listener;
        readonly Dictionary<string, byte[]> _Values = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
    }
}
