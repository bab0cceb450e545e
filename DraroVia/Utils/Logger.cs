using System;

namespace DraroVia.Utils
{
    /// <summary>
    /// Writes each message as one line with its time and level through System.Diagnostics.Trace,
    /// so the application chooses where it goes by adding trace listeners.
    /// </summary>
    public class Logger
    {
        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        static void Write(string level, string message)
        {
            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}");
        }
    }
}
