/*
 * Connects to the instrument named by the first argument, sets its start frequency and output,
 * reads them back as text, number and ON/OFF, writes three doubles and reads them back as a block,
 * then disconnects, with each message shown on the console.
 */
using System;
using System.Diagnostics;

namespace DraroVia.Comm.Visa.Example
{
    /// <summary>
    /// Talks to the instrument whose resource string is the argument, with the message log shown
    /// on the console.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // The Logger writes through Trace, so without this listener none of its lines would
            // reach the console.
            System.Diagnostics.Trace.Listeners.Add(new ConsoleTraceListener());
            // args[0] throws IndexOutOfRangeException when the program is started with no
            // argument.
            var visa = new VisaCommunicator
            {
                ConnectString = args[0],
                Timeout = TimeSpan.FromSeconds(2),
            };
            ((IVisaComm)visa).NeedsLogMessages = true;

            visa.Connect();
            visa.SendCommandAndWaitUntilDone("SENS:FREQ:STAR 1.5E6", "OUTP ON");
            Console.WriteLine($"QueryString: {visa.QueryString("SENS:FREQ:STAR?")}");
            Console.WriteLine($"QueryDouble: {visa.QueryDouble("SENS:FREQ:STAR?")}");
            Console.WriteLine($"QueryDIO:    {visa.QueryDIO("OUTP?")}");
            visa.SendData("TRAC:DATA ", new double[] { 0.5, -1.25, 3 });
            Console.WriteLine($"QueryDoubleBlock: {string.Join(", ", visa.QueryDoubleBlock("TRAC:DATA?"))}");
            visa.Disconnect();
        }
    }
}
