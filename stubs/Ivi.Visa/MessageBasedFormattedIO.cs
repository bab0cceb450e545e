// Stand-in for the IVI VISA.NET shared components: buffered I/O of a session, with IEEE 488.2
// definite-length blocks of big-endian doubles.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Ivi.Visa
{
    public class MessageBasedFormattedIO
    {
        internal MessageBasedFormattedIO(SocketSession session)
        {
            _Session = session;
        }

        /// <summary>
        /// Buffered output is sent whenever it reaches this size, and at the end of a message.
        /// </summary>
        public int WriteBufferSize { get; set; } = 4096;

        /// <summary>
        /// The most bytes read from the connection at once.
        /// </summary>
        public int ReadBufferSize
        {
            get { return _Session.ReadBufferSize; }
            set { _Session.ReadBufferSize = value; }
        }

        /// <summary>
        /// Buffers the text; it is sent with the write that ends the message.
        /// </summary>
        public void Write(string text)
        {
            Buffer(Encoding.ASCII.GetBytes(text));
        }

        public void WriteLine(string text)
        {
            Write(text + "\n");
            Flush();
        }

        public void WriteBinaryAndFlush(double[] data)
        {
            WriteBinaryAndFlush(data, 0, data.Length);
        }

        /// <summary>
        /// Writes count values from index as #&lt;digits&gt;&lt;length&gt;&lt;bytes&gt; and ends
        /// the message with '\n'.
        /// </summary>
        public void WriteBinaryAndFlush(double[] data, int index, int count)
        {
            ArraySegment<double> values = new ArraySegment<double>(data, index, count);
            string length = (count * sizeof(double)).ToString();
            Write($"#{length.Length}{length}");
            byte[] bytes = new byte[count * sizeof(double)];
            for (int i = 0; i < count; i++)
            {
                BinaryPrimitives.WriteDoubleBigEndian(bytes.AsSpan(i * sizeof(double)), values[i]);
            }
            Buffer(bytes);
            Write("\n");
            Flush();
        }

        /// <summary>
        /// Reads a definite-length block of doubles and then the rest of the line. With
        /// seekToBlock, whatever comes before '#' is skipped.
        /// </summary>
        public double[] ReadLineBinaryBlockOfDouble(bool seekToBlock)
        {
            byte b = _Session.ReadByte();
            while (seekToBlock && b != '#')
            {
                b = _Session.ReadByte();
            }
            if (b != '#')
            {
                throw new FormatException("The reply is not a binary block.");
            }
            int digits = int.Parse(Encoding.ASCII.GetString(_Session.ReadBytes(1)));
            int length = int.Parse(Encoding.ASCII.GetString(_Session.ReadBytes(digits)));
            byte[] bytes = _Session.ReadBytes(length);
            _Session.ReadLine();
            double[] values = new double[length / sizeof(double)];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = BinaryPrimitives.ReadDoubleBigEndian(bytes.AsSpan(i * sizeof(double)));
            }
            return values;
        }

        internal void DiscardWriteBuffer()
        {
            _Output.SetLength(0);
        }

        void Buffer(byte[] bytes)
        {
            _Output.Write(bytes, 0, bytes.Length);
            if (_Output.Length >= WriteBufferSize)
            {
                Flush();
            }
        }

        void Flush()
        {
            _Session.Send(_Output.ToArray());
            DiscardWriteBuffer();
        }

        readonly SocketSession _Session;
        readonly MemoryStream _Output = new MemoryStream();
    }
}
