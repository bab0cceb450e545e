// Stand-in for the LightningChart WPF chart renderer: the styles and plain values that the chart
// code passes to it.
using System.Windows.Media;

namespace Arction.Wpf.SemibindableCharting
{
    public enum MouseOverHighlight
    {
        None,
        Off,
    }

    /// <summary>
    /// A bit mask of the dashes along a line; all bits set draws it solid.
    /// </summary>
    public enum LinePattern : uint
    {
        Solid = 0xFFFFFFFF,
    }

    public enum AlignmentHorizontal
    {
        Center,
        Right,
    }

    public enum AlignmentVertical
    {
        Top,
        Middle,
        Center,
    }

    public enum GradientFillPoint
    {
        Center,
    }

    public enum Direction
    {
        LeftToRight,
    }

    public enum SeriesMarkerPointShape
    {
        Diamond,
        InvertedTriangle,
        DownArrow,
    }

    public class WpfFont
    {
        public WpfFont(double size)
        {
        }
    }

    public struct PointIntXY
    {
        public PointIntXY(int x, int y)
        {
        }
    }

    public class LineStyle
    {
        public Color Color { get; set; }
        public float Width { get; set; } = 1;
    }

    public class SeriesMarkerPointShapeStyle
    {
        public SeriesMarkerPointShapeStyle(object owner, SeriesMarkerPointShape shape, Color color1, Color color2, Color color3, Color borderColor,
            float width, float height, float angle, float gradientAngle, float borderWidth = 0,
            GradientFillPoint gradientFill = GradientFillPoint.Center, Direction direction = Direction.LeftToRight, object bitmap = null)
        {
            Color1 = color1;
            Color2 = color2;
            BorderColor = borderColor;
        }

        public Color Color1 { get; set; }
        public Color Color2 { get; set; }
        public Color BorderColor { get; set; }
    }

    /// <summary>
    /// A line from (AX, AY) to (BX, BY).
    /// </summary>
    public class SegmentLine
    {
        public SegmentLine(double ax, double ay, double bx, double by)
        {
            AX = ax;
            AY = ay;
            BX = bx;
            BY = by;
        }

        public double AX { get; set; }
        public double AY { get; set; }
        public double BX { get; set; }
        public double BY { get; set; }
    }

    public abstract class SeriesBaseXY
    {
        public bool Visible { get; set; } = true;
        public LineStyle LineStyle { get; } = new LineStyle();
        public abstract void Clear();
    }
}
