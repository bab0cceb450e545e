using System.Windows.Media;
using Arction.Wpf.SemibindableCharting.Axes;
using Arction.Wpf.SemibindableCharting.EventMarkers;

namespace DraroVia.Client.Chart
{
    /// <summary>
    /// The chart that a trace draws on: it styles the trace's Y axis and builds its marker glyphs.
    /// </summary>
    public interface ISParaChart
    {
        void InitAxisY(AxisY axis);
        SeriesEventMarker GetMarker(int id, Color color, double x);
    }
}
