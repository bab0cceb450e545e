// Stand-in for the instrument: listens on 127.0.0.1 at the port given as the argument and prints
// the resource string it serves.
using System;
using System.Threading;

namespace Instrument
{
    static class Program
    {
        static void Main(string[] args)
        {
            var server = new InstrumentServer(int.Parse(args[0]));
            Console.WriteLine(server.ResourceString);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
