// Stand-in for the LightningChart WPF chart renderer: the series keep their data and draw nothing.
using System.Collections.Generic;
using Arction.Wpf.SemibindableCharting.Axes;
using Arction.Wpf.SemibindableCharting.EventMarkers;
using Arction.Wpf.SemibindableCharting.Views.ViewXY;

namespace Arction.Wpf.SemibindableCharting.SeriesXY
{
    public class PointLineSeries : SeriesBaseXY
    {
        public PointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
        {
        }

        public MouseOverHighlight MouseHighlight { get; set; }
        public bool MouseInteraction { get; set; } = true;
        public List<SeriesEventMarker> SeriesEventMarkers { get; } = new List<SeriesEventMarker>();

        /// <summary>
        /// Appends the points; invalidate asks the renderer to redraw, and nothing is drawn here.
        /// </summary>
        public void AddPoints(double[] x, double[] y, bool invalidate)
        {
            _X.AddRange(x);
            _Y.AddRange(y);
        }

        public override void Clear()
        {
            _X.Clear();
            _Y.Clear();
        }

        readonly List<double> _X = new List<double>();
        readonly List<double> _Y = new List<double>();
    }

    public class LineCollection : SeriesBaseXY
    {
        public LineCollection(ViewXY owner, AxisX axisX, AxisY axisY)
        {
        }

        public SegmentLine[] Lines { get; set; } = new SegmentLine[0];

        public override void Clear()
        {
            Lines = new SegmentLine[0];
        }
    }
}
