// Stand-in for the LightningChart WPF chart renderer: a marker placed on a series.
using Arction.Wpf.SemibindableCharting.Titles;

namespace Arction.Wpf.SemibindableCharting.EventMarkers
{
    public enum SeriesEventMarkerVerticalPosition
    {
        AxisY,
        AxisMinToMax,
        LevelBeforeSeries,
    }

    public enum SeriesEventMarkerHorizontalPosition
    {
        AxisX,
        Left,
        LevelAtCursor,
    }

    public class SeriesEventMarker
    {
        /// <summary>
        /// This stub drops the vertical position and keeps no VerticalPosition property, unlike
        /// LightningChart, which keeps it.
        /// </summary>
        public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol, SeriesEventMarkerVerticalPosition verticalPosition,
            double xValue, double yValue, EventMarkerTitle label)
        {
            Symbol = symbol;
            XValue = xValue;
            YValue = yValue;
            Label = label;
        }

        public SeriesMarkerPointShapeStyle Symbol { get; }
        public EventMarkerTitle Label { get; }
        public double XValue { get; set; }
        public double YValue { get; set; }
        public SeriesEventMarkerHorizontalPosition HorizontalPosition { get; set; }
        public PointIntXY Offset { get; set; }
        public bool MoveByMouse { get; set; }
        public MouseOverHighlight MouseHighlight { get; set; }
    }
}
