/*
 * Formats a frequency in hertz as text, scaled to GHz, MHz, KHz or Hz with a chosen number of
 * decimals.
 */
using System.Windows;
using Arction.Wpf.SemibindableCharting;
using Arction.Wpf.SemibindableCharting.Annotations;
using Arction.Wpf.SemibindableCharting.EventMarkers;
using DraroVia;
using DraroVia.Client.Chart;


namespace DraroVia.Client.Chart
{
    public static class Extention
    {
        public static string GetPrettyFrequency(double value, int length = 4)
        {
            var templ = "0.0000";
            // A length of 5 to 8 adds one zero per step above 4, so 6 gives "0.000000"; any other
            // length keeps four decimals.
            if (length > 4 && length <= 8)
            {
                for (int i = length - 4; i != 0; i--)
                {
                    templ += "0";
                }
            }
            // Each threshold is one tenth of its unit, so 150,000,000 gives "0.1500 GHz" and
            // 250,000 gives "0.2500 MHz".
            if (value >= 100000000)
            {
                return (value / 1000.0 / 1000 / 1000).ToString(templ) + " GHz";
            }
            else if (value >= 100000)
            {
                return (value / 1000.0 / 1000).ToString(templ) + " MHz";
            }
            else if (value >= 100)
            {
                return (value / 1000.0).ToString(templ) + " KHz";
            }
            else
            {
                // Two spaces before Hz make the suffix as wide as the three-letter units.
                return value.ToString(templ) + "  Hz";
            }
        }

    }
}
