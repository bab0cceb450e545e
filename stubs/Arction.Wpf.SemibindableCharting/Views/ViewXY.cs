// Stand-in for the LightningChart WPF chart renderer: the XY view holds the axes and series.
using System.Collections.Generic;
using System.Windows.Threading;
using Arction.Wpf.SemibindableCharting.Axes;
using Arction.Wpf.SemibindableCharting.SeriesXY;

namespace Arction.Wpf.SemibindableCharting.Views.ViewXY
{
    /// <summary>
    /// Belongs to the thread that creates it, as the chart objects must be touched there.
    /// </summary>
    public class ViewXY : DispatcherObject
    {
        public List<AxisX> XAxes { get; } = new List<AxisX>();
        public List<AxisY> YAxes { get; } = new List<AxisY>();
        public List<PointLineSeries> PointLineSeries { get; } = new List<PointLineSeries>();
        public List<LineCollection> LineCollections { get; } = new List<LineCollection>();
    }
}
