// Stand-in for the IVI VISA.NET shared components: unformatted text I/O of a session.
using System.Text;

namespace Ivi.Visa
{
    public class MessageBasedRawIO
    {
        internal MessageBasedRawIO(SocketSession session)
        {
            _Session = session;
        }

        /// <summary>
        /// Sends the text as one message, ended with '\n'.
        /// </summary>
        public void Write(string message)
        {
            _Session.Send(Encoding.ASCII.GetBytes(message + "\n"));
        }

        public string ReadString()
        {
            return _Session.ReadLine();
        }

        readonly SocketSession _Session;
    }
}
