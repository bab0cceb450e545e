using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DraroVia.Client.Chart;

namespace DraroVia.Client.Graph
{
    /// <summary>
    /// Lists the markers of one trace over the chart, the highlighted one in bold.
    /// </summary>
    public partial class SParaFloatingMarkersView : UserControl
    {
        public SParaFloatingMarkersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called with the ID of the marker that was clicked.
        /// </summary>
        public Action<int> RequestActivateMarker { get; set; }

        public void Init(Trace trace)
        {
            MarkerList.ItemsSource = trace.MarkerCollection;
        }

        private void MarkerRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var marker = (Marker)((FrameworkElement)sender).DataContext;
            RequestActivateMarker?.Invoke(marker.ID);
        }
    }
}
