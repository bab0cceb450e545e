using System.Windows;
using System.Windows.Controls;
using Arction.Wpf.SemibindableCharting;
using Arction.Wpf.SemibindableCharting.Axes;

namespace DraroVia.Client.Chart
{
    /// <summary>
    /// Shows the start and stop of the chart's X axis whenever it becomes visible, and applies
    /// edited values to the axis.
    /// </summary>
    public partial class SParaRangeView : UserControl
    {
        public SParaRangeView()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => ShowRange();
        }

        public LightningChartUltimate Chart { get; set; }

        public AxisX Axis
        {
            get { return _Axis; }
            set
            {
                _Axis = value;
                ShowRange();
            }
        }

        private void ShowRange()
        {
            if (Axis != null)
            {
                StartBox.Text = Axis.Minimum.ToString();
                StopBox.Text = Axis.Maximum.ToString();
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // A value that is not a number leaves the axis as it is.
            if (double.TryParse(StartBox.Text, out double start) && double.TryParse(StopBox.Text, out double stop))
            {
                Chart.BeginUpdate();
                Axis.Minimum = start;
                Axis.Maximum = stop;
                Chart.EndUpdate();
            }
            ShowRange();
        }

        private AxisX _Axis;
    }
}
