using System;
using System.Globalization;
using System.Linq;

namespace DraroVia.Comm
{
    /// <summary>
    /// An ON/OFF setting as an instrument reports it.
    /// </summary>
    public enum DIO
    {
        OFF,
        ON,
    }

    public static class Extensions
    {
        /// <summary>
        /// "ON" or "1" gives ON and "OFF" or "0" gives OFF; any other reply throws a
        /// FormatException.
        /// </summary>
        public static DIO ToDIO(this string reply)
        {
            switch (reply)
            {
                case "ON":
                case "1":
                    return DIO.ON;
                case "OFF":
                case "0":
                    return DIO.OFF;
                default:
                    throw new FormatException($"'{reply}' is not an ON/OFF reply.");
            }
        }

        /// <summary>
        /// Joins the values with "," for the message log, e.g. {1.5, 2} gives "1.5,2".
        /// </summary>
        public static string ToJoinedString(this double[] data)
        {
            return data.ToJoinedString(0, data.Length);
        }

        public static string ToJoinedString(this double[] data, int offset, int size)
        {
            return string.Join(",", new ArraySegment<double>(data, offset, size).Select(x => x.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
