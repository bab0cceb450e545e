// Stand-in for the LightningChart WPF chart renderer: the axes keep their settings and range.
using System.Windows.Media;
using Arction.Wpf.SemibindableCharting.Views.ViewXY;

namespace Arction.Wpf.SemibindableCharting.Axes
{
    public enum AxisValueType
    {
        Number,
    }

    public abstract class AxisBase
    {
        /// <summary>
        /// In this stub the range is only stored; in LightningChart, setting it also redraws the
        /// chart.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        /// <summary>
        /// The range that a range revert returns to.
        /// </summary>
        public double RangeRevertMinimum { get; set; }
        public double RangeRevertMaximum { get; set; }
    }

    public class AxisX : AxisBase
    {
    }

    public class AxisY : AxisBase
    {
        public AxisY(ViewXY owner)
        {
        }

        public bool Visible { get; set; } = true;
        public int AxisThickness { get; set; }
        public AxisValueType ValueType { get; set; }
        public bool AutoDivSpacing { get; set; }
        public bool AllowAutoYFit { get; set; }
        public int MajorDivCount { get; set; }
        public int MinorDivCount { get; set; }
        public bool KeepDivCountOnRangeChange { get; set; }
        public bool RangeRevertEnabled { get; set; }
        public Color LabelsColor { get; set; }
        public AxisTitle Title { get; } = new AxisTitle();
        public AxisGrid MajorGrid { get; } = new AxisGrid();
        public AxisGrid MinorGrid { get; } = new AxisGrid();
    }

    public class AxisTitle
    {
        public string Text { get; set; }
    }

    public class AxisGrid
    {
        public bool Visible { get; set; }
        public LinePattern Pattern { get; set; }
        public Color Color { get; set; }
    }
}
