// Stand-in for the IVI VISA.NET shared components: a message-based session over a TCP socket.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Ivi.Visa
{
    /// <summary>
    /// Holds a connected TcpClient and buffers its input in _Input, with unread bytes between
    /// _Position and _Count, for the RawIO and FormattedIO objects that share it. A read that waits
    /// past the timeout fails with the network stream's IOException, unlike VISA.NET, which throws
    /// IOTimeoutException.
    /// </summary>
    class SocketSession : IMessageBasedSession
    {
        public SocketSession(string host, int port, int timeoutMilliseconds)
        {
            _Client = new TcpClient();
            try
            {
                _Client.ConnectAsync(host, port).WaitAsync(TimeSpan.FromMilliseconds(timeoutMilliseconds)).GetAwaiter().GetResult();
            }
            catch (Exception)
            {
                _Client.Dispose();
                throw;
            }
            _Stream = _Client.GetStream();
            RawIO = new MessageBasedRawIO(this);
            FormattedIO = new MessageBasedFormattedIO(this);
            TimeoutMilliseconds = timeoutMilliseconds;
        }

        public int TimeoutMilliseconds
        {
            get { return _Client.ReceiveTimeout; }
            set
            {
                _Client.ReceiveTimeout = value;
                _Client.SendTimeout = value;
            }
        }

        public MessageBasedRawIO RawIO { get; }
        public MessageBasedFormattedIO FormattedIO { get; }

        public void Clear()
        {
            FormattedIO.DiscardWriteBuffer();
            _Position = _Count = 0;
            while (_Client.Available > 0)
            {
                _ = _Stream.Read(_Input, 0, _Input.Length);
            }
        }

        public void Dispose()
        {
            _Client.Dispose();
        }

        internal int ReadBufferSize
        {
            get { return _Input.Length; }
            set
            {
                // Bytes already read stay readable in the new buffer.
                byte[] input = new byte[Math.Max(value, _Count - _Position)];
                Array.Copy(_Input, _Position, input, 0, _Count - _Position);
                _Count -= _Position;
                _Position = 0;
                _Input = input;
            }
        }

        internal void Send(byte[] bytes)
        {
            _Stream.Write(bytes, 0, bytes.Length);
        }

        internal byte ReadByte()
        {
            if (_Position == _Count)
            {
                _Count = _Stream.Read(_Input, 0, _Input.Length);
                _Position = 0;
                if (_Count == 0)
                {
                    throw new IOException("The instrument closed the connection.");
                }
            }
            return _Input[_Position++];
        }

        internal byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = ReadByte();
            }
            return bytes;
        }

        /// <summary>
        /// Reads through the '\n' termination character and returns the text with it.
        /// </summary>
        internal string ReadLine()
        {
            var line = new MemoryStream();
            byte b;
            do
            {
                b = ReadByte();
                line.WriteByte(b);
            }
            while (b != '\n');
            return Encoding.ASCII.GetString(line.ToArray());
        }

        readonly TcpClient _Client;
        readonly NetworkStream _Stream;
        byte[] _Input = new byte[4096];
        int _Position;
        int _Count;
    }
}
