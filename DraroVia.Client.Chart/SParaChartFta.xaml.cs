/*
 * Draws a set of S-parameter traces on one chart and keeps one of them selected. TraceCollection
 * holds the traces, and each lookup matches on MeasID, or on Param plus Format for marker and
 * limit-line configs. The async remote-control methods move their work onto the control's own
 * Dispatcher through InvokeAsync and wrap bulk changes in BeginUpdate and EndUpdate. A second
 * thread running its own Dispatcher is started before the first trace and handed to every trace.
 * Traces report marker highlights back through a callback, which selects the owning trace and
 * raises HighlightMarkerChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Arction.Wpf.SemibindableCharting.Axes;
using Arction.Wpf.SemibindableCharting.EventMarkers;
using Arction.Wpf.SemibindableCharting;
using Arction.Wpf.SemibindableCharting.Titles;
using Arction.Wpf.SemibindableCharting.LegendBoxBuilders;
using Arction.Wpf.SemibindableCharting.ColorBands;
using Arction.Wpf.SemibindableCharting.ChartOperators;
using System.Threading;




namespace DraroVia.Client.Chart
{
    /// <summary>
    /// Interaction logic for SParaChartFta.xaml
    /// </summary>
    public partial class SParaChartFta : UserControl, ISParaChart
    {
        #region dependency property

        /// <summary>
        /// WPF calls SelectedTraceChangedCallback only when the stored value actually changes, so
        /// assigning the current trace again raises no HighlightTraceChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedTraceProperty =
            DependencyProperty.Register(
                "SelectedTrace",
                typeof(Trace),
                typeof(SParaChartFta),
                new PropertyMetadata(null, new PropertyChangedCallback(SelectedTraceChangedCallback))
            );


        /// <summary>
        /// The callback runs only when the value changes, so the default of true alone never
        /// touches the button or the panel.
        /// </summary>
        public static readonly DependencyProperty IsOptionPanelEnableProperty =
            DependencyProperty.Register(
                "IsOptionPanelEnable",
                typeof(Boolean),
                typeof(SParaChartFta),
                new PropertyMetadata(true, new PropertyChangedCallback(IsOptionPanelEnableChangedCallback))
            );

        /// <summary>
        /// A plain value with a default of 1 and no change callback.
        /// </summary>
        public static readonly DependencyProperty ChannelIDProperty =
            DependencyProperty.Register(
                "ChannelID",
                typeof(int),
                typeof(SParaChartFta),
                new PropertyMetadata(1)
            );
        #endregion

        #region properties
        /// <summary>
        /// Get-only and changed only through AddTrace, DeleteTrace and DeleteAllTraces. AddTrace
        /// never adds a second trace with a MeasID already present, so MeasID works as a key here.
        /// </summary>
        public ObservableCollection<Trace> TraceCollection { get; } = new ObservableCollection<Trace>();
        #endregion

        #region standard constructor
        public SParaChartFta()
        {
            InitializeComponent();

            // The background dispatcher must exist before any trace is created, because AddTrace
            // hands BackgroundDispatcher to each new trace.
            _StartBackgroundTask();

            // Batching the first trace means the chart redraws once. That trace is measurement 1
            // as S11 LogMag, and it becomes SelectedTrace because nothing is selected yet.
            ThisChart.BeginUpdate();
            AddTrace(1);
            ThisChart.EndUpdate();
            RegisterEvents();

            // Binds the range view to the chart and its first X axis once the chart content
            // exists.
            InitSparaRangeView();
        }

        static SParaChartFta()
        {
            // A static constructor runs once for the type, before the first instance is built, so
            // the license is deployed before any chart is created.
            ChartLicense.DeployLicense();
        }

        ~SParaChartFta()
        {
            UnregisterEvents();
            // Asks the background dispatcher to shut down and blocks until its thread has returned
            // from Dispatcher.Run.
            _TermBackgroundTask();
        }
        #endregion

        #region event get, set, add,

        public Trace SelectedTrace
        {
            get { return (Trace)GetValue(SelectedTraceProperty); }
            set { SetValue(SelectedTraceProperty, value); }
        }

        public bool IsOptionPanelEnable
        {
            get
            {
                return (bool)GetValue(IsOptionPanelEnableProperty);
            }
            set
            {
                SetValue(IsOptionPanelEnableProperty, value);
            }
        }

        public event EventHandler<HighlightTraceChangedArgs> HighlightTraceChanged;
        public event EventHandler<HighlightMarkerChangedArgs> HighlightMarkerChanged;


        public int ChannelID
        {
            get
            {
                return (int)GetValue(ChannelIDProperty);
            }
            set
            {
                SetValue(ChannelIDProperty, value);
            }
        }
        #endregion

        #region Control methods
        public void BeginUpdate()
        {
            // Only the call to BeginUpdate is inside the lock. Every BeginUpdate in this file is
            // followed by a matching EndUpdate.
            lock (ThisChart)
            {
                ThisChart.BeginUpdate();
            }
        }

        public void EndUpdate()
        {
            ThisChart.EndUpdate();
        }

        public void SelectTrace(int measID)
        {

            // An unknown measID leaves the selection as it is, unlike HightlightTrace, which
            // clears it.
            var t = TraceCollection.FirstOrDefault(x => x.MeasID == measID);
            if (t != null && SelectedTrace != t)
            {
                SelectedTrace = t;
            }
        }

        public Trace AddTrace(int id)
        {
            // A new trace defaults to S11 in LogMag format.
            return AddTrace(id, SParameterEnum.S11, SParameterFormatEnum.LogMag);
        }
        /// <summary>
        /// If the measID already exists, only Param and Format are replaced. The line width, the
        /// colour and the isstand flag keep their first values, because no new Trace is built.
        /// </summary>
        public Trace AddTrace(int id, SParameterEnum param, SParameterFormatEnum format, bool isstand = false)
        {
            var trace = TraceCollection.FirstOrDefault(x => x.MeasID == id);

            if (trace == null)
            {
                double lineWidth = 1.4;
                // The colour index comes from MeasID. For example, id 3 gives index 2.
                int index = id - 1;

                // if is standard, add index uptil now
                if (isstand)
                {
                    lineWidth = 0.5;  // Stand is 0.5
                    // For standards, the count of non-standard traces is subtracted. For example,
                    // with non-standard traces 1 and 2, a standard with id 3 gets 2 - 2 = 0, so
                    // standards get their own colour sequence.
                    var nonStands = TraceCollection.Where(x => !x.IsStand)?.Count();
                    if (nonStands != null) index -= nonStands.Value;
                }

                // The trace is built against the chart's XY view and its first X axis, and it
                // receives this control as its owner.
                trace = new Trace(id, param, format, ThisChart.ViewXY, ThisChart.ViewXY.XAxes.First(), this, lineWidth, isstand);
                trace.BackgroundDispatcher = BackgroundDispatcher;
                trace.Foreground = new SolidColorBrush(ColorPool.GetColorAtIndex(index, true, isstand));
                TraceCollection.Add(trace);
                // The trace's marker overlay lives on the floating canvas. DeleteTrace and
                // DeleteAllTraces remove it again.
                FloatingMakersCanvas.Children.Add(trace.MarkersView);

                if (SelectedTrace == null)
                {
                    // The first trace added to an empty selection becomes selected, which raises
                    // HighlightTraceChanged.
                    SelectedTrace = trace;
                }

            }
            else
            {
                trace.Param = param;
                trace.Format = format;
            }

            // Connects the trace's marker-highlight reports to OnSelectedMarkerChanged on both the
            // new and the reused path.
            if (trace != null)
                trace.HighlightedMarkerChangedAction = OnSelectedMarkerChanged;

            return trace;
        }

        public void InitAxisY(AxisY ChartAxisY)
        {
            // Sets up the given Y axis: it is hidden, uses ten major divisions kept on range
            // changes, does no auto Y fit, and shows a solid light-grey major grid.
            ChartAxisY.LabelsColor = Color.FromArgb(158, 0, 0, 0);
            ChartAxisY.Visible = false;
            ChartAxisY.AxisThickness = 0;
            ChartAxisY.ValueType = AxisValueType.Number;
            ChartAxisY.AutoDivSpacing = false;
            ChartAxisY.AllowAutoYFit = false;
            ChartAxisY.MajorDivCount = 10;
            ChartAxisY.MinorDivCount = 1;
            ChartAxisY.KeepDivCountOnRangeChange = true;
            ChartAxisY.RangeRevertEnabled = true;
            ChartAxisY.Title.Text = "";
            ChartAxisY.MinorGrid.Visible = false;
            ChartAxisY.MajorGrid.Visible = true;
            ChartAxisY.MajorGrid.Pattern = LinePattern.Solid;
            ChartAxisY.MajorGrid.Color = Colors.LightGray;
        }

        public SeriesEventMarker GetMarker(int id, Color color, double x)
        {
            // Down-arrow shape with the given colour used for fill and border.
            var markerPoint = new SeriesMarkerPointShapeStyle(null, SeriesMarkerPointShape.DownArrow, color, color, Colors.Transparent, color, 10.0f, 14.0f, 0f, 180f);

            EventMarkerTitle title = new EventMarkerTitle(null, id.ToString(), AlignmentHorizontal.Center, AlignmentVertical.Center, new WpfFont(25), color);
            title.Visible = true;

            // Created with no owning series, at X equal to x and Y equal to 0. The title shows the
            // id.
            SeriesEventMarker marker = new SeriesEventMarker((SeriesBaseXY)null, markerPoint, SeriesEventMarkerVerticalPosition.LevelBeforeSeries, x, 0, title);

            // The level follows the cursor rather than the given Y, shifted by the offset below.
            // Mouse dragging and hover highlighting are turned off.
            marker.HorizontalPosition = SeriesEventMarkerHorizontalPosition.LevelAtCursor;
            marker.Offset = new PointIntXY(0, -7);

            marker.MoveByMouse = false;
            marker.MouseHighlight = MouseOverHighlight.None;

            return marker;
        }

        public Trace GetTrace(int id)
        {
            // Returns null when no trace has this MeasID.
            return TraceCollection.FirstOrDefault(x => x.MeasID == id);
        }

        public Trace GetTrace(SParameterEnum param, SParameterFormatEnum format)
        {
            // Returns the first match in collection order. If two traces share a Param and Format
            // pair, configs addressed by that pair only ever reach the earlier one.
            return TraceCollection.FirstOrDefault(x => x.Param == param && x.Format == format);
        }

        public void DeleteTrace(int id)
        {
            Trace t = TraceCollection.FirstOrDefault(x => x.MeasID == id);
            // An unknown id does nothing.
            if (t != null)
            {
                t.RemoveFromChart();
                TraceCollection.Remove(t);
                FloatingMakersCanvas.Children.Remove(t.MarkersView);
                // if this trace was highlighted
                if (SelectedTrace == t)
                {
                    // The selection falls to the first remaining trace, or to null when none
                    // remain. The change raises HighlightTraceChanged, with MeasID -1 for null.
                    SelectedTrace = TraceCollection.FirstOrDefault();
                }
            }
        }

        public void DeleteAllTraces()
        {
            // Each trace is detached from the chart and canvas first. The collection is cleared
            // only after the loop, because changing it during the foreach would throw.
            foreach (Trace t in TraceCollection)
            {
                t.RemoveFromChart();
                FloatingMakersCanvas.Children.Remove(t.MarkersView);
            }
            TraceCollection.Clear();
            // If a trace was selected, this raises HighlightTraceChanged with MeasID -1.
            SelectedTrace = null;
        }


        public void UpdateAxisX(double[] x)
        {
            var ax = ThisChart.ViewXY.XAxes.First();
            // Takes the first and last entries as the range, so x must be in ascending order. An
            // empty array throws from First.
            double min = x.First(), max = x.Last();
            ax.Minimum = min;
            ax.Maximum = max;
            // Setting the revert range too means that undoing a zoom returns to the full sweep.
            ax.RangeRevertMinimum = min;
            ax.RangeRevertMaximum = max;
            StartTb.Text = SParaChart.FreqToString(min);
            StopTb.Text = SParaChart.FreqToString(max);
            // For example, a sweep of 201 points from 1e6 to 3e9 sets min 1e6, max 3e9 and shows
            // "201".
            PointsTb.Text = x.Length.ToString();
        }

        public void UpdateIFBW(double ifbw)
        {
            IfbwTb.Text = SParaChart.FreqToString(ifbw);
        }

        #endregion
        #region Remote Control Methods

        /// <summary>
        /// Runs synchronously with no dispatcher hop, so the caller must already be on the UI
        /// thread. Data with an unknown MeasID is skipped. Unlike UpdateTraceData, it leaves
        /// markers alone.
        /// </summary>
        public void FillTraceDataOnly(IEnumerable<TraceData> dataColl)
        {
            BeginUpdate();

            foreach (var data in dataColl)
            {
                var trace = TraceCollection.FirstOrDefault(x => x.MeasID == data.MeasID);

                if (trace != null)
                {
                    trace.UpdateFromTraceDataInternal(data);
                }
            }

            EndUpdate();

        }

        /// <summary>
        /// Like FillTraceDataOnly, but it runs on the UI Dispatcher and also has every marker of an
        /// updated trace re-read its value from the new X and Y arrays.
        /// </summary>
        public async Task UpdateTraceData(IEnumerable<TraceData> dataColl)
        {
            // dataColl is enumerated on the UI thread inside this callback.
            await Dispatcher.InvokeAsync(() =>
            {
                BeginUpdate();

                foreach (var data in dataColl)
                {
                    var trace = TraceCollection.FirstOrDefault(x => x.MeasID == data.MeasID);

                    if (trace != null)
                    {
                        trace.UpdateFromTraceDataInternal(data);

                        foreach (var marker in trace.MarkerCollection)
                        {
                            marker.UpdateValue(data.X, data.Y);
                        }
                    }
                }

                EndUpdate();

            });

        }

        /// <summary>
        /// Clears limit lines on every trace, on the UI thread.
        /// </summary>
        public async Task ClearAllLimitLines()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                foreach (var trace in TraceCollection)
                {
                    trace.ClearLimitLineInternal();
                }
            });
        }

        /// <summary>
        /// Clears markers on every trace, on the UI thread.
        /// </summary>
        public async Task ClearAllMarkers()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                foreach (var trace in TraceCollection)
                {
                    trace.ClearMarkersInternal();
                }
            });
        }

        /// <summary>
        /// Replaces the whole trace set in config order. After DeleteAllTraces the selection is
        /// null, so the first config added becomes selected.
        /// </summary>
        public async Task<IEnumerable<Trace>> SetTraces(IEnumerable<TraceConfig> configs)
        {
            var ret = new List<Trace>();
            await Dispatcher.InvokeAsync(() =>
            {
                BeginUpdate();

                DeleteAllTraces();


                // If two configs share a MeasID, the second one changes Param and Format of the
                // first trace and overwrites its scale, and ret then holds that trace twice.
                foreach (var config in configs)
                {
                    var trace = AddTrace(config.MeasID, config.Param, config.Format, config.IsStand);
                    trace.Scale.PDIV = config.PDIV;
                    trace.Scale.RPOS = config.RPOS;
                    trace.Scale.RLEV = config.RLEV;
                    ret.Add(trace);
                }

                EndUpdate();
            });

            // ret is filled inside the dispatched callback, and the await makes it complete before
            // it is returned.
            return ret;
        }

        /// <summary>
        /// Adds traces without clearing the existing ones. A config whose MeasID already exists
        /// only replaces Param, Format and scale on that trace. The method returns true once the
        /// callback has run.
        /// </summary>
        public async Task<bool> AddTraces(IEnumerable<TraceConfig> configs)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                BeginUpdate();

                foreach (var config in configs)
                {
                    var trace = AddTrace(config.MeasID, config.Param, config.Format, config.IsStand);
                    trace.Scale.PDIV = config.PDIV;
                    trace.Scale.RPOS = config.RPOS;
                    trace.Scale.RLEV = config.RLEV;
                }

                EndUpdate();
            });

            return true;
        }

        /// <summary>
        /// Runs UpdateAxisX on the UI Dispatcher.
        /// </summary>
        public async Task SetAxisX(double[] axisX)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateAxisX(axisX);
            });
        }

        /// <summary>
        /// Runs UpdateIFBW on the UI Dispatcher.
        /// </summary>
        public async Task UpdateIFBWAsync(double ifbw)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateIFBW(ifbw);
            });
        }

        /// <summary>
        /// A null config returns without dispatching. The target trace is found by Param and
        /// Format, not by MeasID, and a config with no matching trace is ignored.
        /// </summary>
        public async Task AddLimitLineAsync(LimitLineConfig config)
        {
            if (config != null)
            {
                await Dispatcher.InvokeAsync(() =>
                {
                    var trace = GetTrace(config.Param, config.Format);
                    if (trace != null)
                    {
                        trace.AddLimitLineInternal(config);
                    }
                });
            }
        }

        public async Task AddMarkerAsync(MarkerConfig config)
        {
            if (config != null)
            {
                await Dispatcher.InvokeAsync(() =>
                {
                    var trace = GetTrace(config.Param, config.Format);
                    if (trace != null)
                    {
                        trace.AddMarkerInternal(config);
                    }
                });
            }
        }

        /// <summary>
        /// Any exception from SaveToFile becomes false. Otherwise the chart's own result is
        /// returned.
        /// </summary>
        public async Task<bool> SaveImageAsync(string path)
        {
            return await Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    return ThisChart.SaveToFile(path);
                }
                catch (Exception)
                {
                    return false;
                }
            });
        }

        #endregion
        #region Mass Remote Control Methods

        /// <summary>
        /// A null or empty sequence skips the dispatch. configs is enumerated twice, once by Any
        /// and once by the loop, and each item is matched by Param and Format as in
        /// AddLimitLineAsync.
        /// </summary>
        public async Task AddLimitLinesAsync(IEnumerable<LimitLineConfig> configs)
        {
            if (configs != null && configs.Any())
            {
                await Dispatcher.InvokeAsync(() =>
                {
                    foreach (var config in configs)
                    {
                        var trace = GetTrace(config.Param, config.Format);
                        if (trace != null)
                        {
                            trace.AddLimitLineInternal(config);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Same rules as AddLimitLinesAsync, applied to markers.
        /// </summary>
        public async Task AddMarkersAsync(IEnumerable<MarkerConfig> configs)
        {
            if (configs != null && configs.Any())
            {
                await Dispatcher.InvokeAsync(() =>
                {
                    foreach (var config in configs)
                    {
                        var trace = GetTrace(config.Param, config.Format);
                        if (trace != null)
                        {
                            trace.AddMarkerInternal(config);
                        }
                    }
                });
            }
        }


        #endregion
        #region Remote Control methods for Trace Highlight

        /// <summary>
        /// Not dispatched, so the caller must be on the UI thread. An unknown measID sets the
        /// selection to null, unlike SelectTrace.
        /// </summary>
        public void HightlightTrace(int measID)
        {
            var t = TraceCollection.FirstOrDefault(x => x.MeasID == measID);
            SelectedTrace = t;
        }

        #endregion
        #region Remote Control methods for Marker Highlight

        public void HightlightMarker(int measID, int mkID)
        {
            // A missing trace is skipped by the null-conditional operator.
            TraceCollection.FirstOrDefault(x => x.MeasID == measID)?.HighlightMarker(mkID);
        }

        /// <summary>
        /// Returns null when either the trace or the marker is not found.
        /// </summary>
        public Marker GetMarker(int measID, int mkID)
        {
            return GetTrace(measID)?.GetMarker(mkID);
        }

        public Marker GetActiveMarker(int measID)
        {
            // Returns null for an unknown measID.
            return GetTrace(measID)?.HighLightedMarker;
        }

        #endregion
        #region Biding with ViewModel

        /// <summary>
        /// An unknown trace or marker id is ignored. X and Y are written on the UI thread.
        /// </summary>
        public async Task SetMarkerData(int measID, int mkID, double x, double y)
        {
           await Dispatcher.InvokeAsync(() =>
            {
                var trace = TraceCollection.FirstOrDefault(i => i.MeasID == measID);
                var mk = trace?.MarkerCollection.FirstOrDefault(i => i.ID == mkID);
                if (mk != null)
                {
                    mk.X = x;
                    mk.Y = y;
                }


            });         
        }

        /// <summary>
        /// An unknown measID is ignored.
        /// </summary>
        public async Task SetStatisticsEnable(int measID, bool value)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                var trace = TraceCollection.FirstOrDefault(i => i.MeasID == measID);
                if(trace != null)
                {
                    trace.Statistics.Enable = value;
                }
            });
        }

        /// <summary>
        /// Writes all three statistics values on the UI thread. An unknown measID is ignored.
        /// </summary>
        public async Task SetStatisticsData(int measID, double mean, double dev, double p2p)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                var trace = TraceCollection.FirstOrDefault(i => i.MeasID == measID);
                if (trace != null)
                {
                    trace.Statistics.Mean = mean;
                    trace.Statistics.Dev = dev;
                    trace.Statistics.P2p = p2p;
                }

            });
        }

        /// <summary>
        /// Writes all bandwidth results to the marker together. An unknown trace or marker id is
        /// ignored.
        /// </summary>
        public async Task SetMarkerBandwithData(int measID, int mkID, double bw, double center, double low, double high, double q, double loss)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                var trace = TraceCollection.FirstOrDefault(i => i.MeasID == measID);
                var mk = trace?.MarkerCollection.FirstOrDefault(i => i.ID == mkID);
                if (mk != null)
                {
                    mk.Bandwidth = bw;
                    mk.Center = center;
                    mk.Low = low;
                    mk.High = high;
                    mk.Q = q;
                    mk.Loss = loss;
                }

            });
        }
        #endregion
        #region event-related methods

        void OnSelectedTraceChanged()
        {
            // Sends MeasID -1 when the selection is null.
            HighlightTraceChanged?.Invoke(this, new HighlightTraceChangedArgs() { MeasID = (SelectedTrace?.MeasID) ?? -1 });
        }


        /// <summary>
        /// Traces call this through HighlightedMarkerChangedAction. Because the owning trace is
        /// selected first, subscribers get HighlightTraceChanged (if the selection changed) before
        /// HighlightMarkerChanged. An unknown measID clears the selection.
        /// </summary>
        internal void OnSelectedMarkerChanged(int measID, int mkID)
        {
            SelectedTrace = GetTrace(measID);
            HighlightMarkerChanged?.Invoke(this, new HighlightMarkerChangedArgs { MeasID = measID, MakerID = mkID });
        }


        void RegisterEvents()
        {
        }

        void UnregisterEvents()
        {
        }

        /// <summary>
        /// A static hook required by the dependency property; it forwards to the instance.
        /// </summary>
        static void SelectedTraceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SParaChartFta)d).OnSelectedTraceChanged();
        }


        private void OptionPanelButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Collapsed, including Hidden, collapses the panel. Only
            // Collapsed opens it.
            if (OptionPanel.Visibility != Visibility.Collapsed)
            {
                OptionPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                OptionPanel.Visibility = Visibility.Visible;
            }
        }

        static private void IsOptionPanelEnableChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            SParaChartFta chart = (SParaChartFta)d;
            // Hidden, unlike Collapsed, keeps the button's layout space when the option panel is
            // disabled.
            chart.OptionPanelButton.Visibility = chart.IsOptionPanelEnable ? Visibility.Visible : Visibility.Hidden;
            chart.OptionPanel.Visibility = chart.IsOptionPanelEnable ? Visibility.Collapsed : Visibility.Collapsed;

        }

        void InitSparaRangeView()
        {
            // Only links the range view when the chart exists. With no X axes, the axis is set to
            // null.
            if(ThisChart != null)
            {
                SparaRangeView.Chart = ThisChart;
                SparaRangeView.Axis = ThisChart.ViewXY.XAxes?.FirstOrDefault();
            }
        }

        #endregion
        #region UI Thread

        /// <summary>
        /// Set once during construction and reset to null by _TermBackgroundTask. Traces created
        /// after that would receive null.
        /// </summary>
        public Dispatcher BackgroundDispatcher { get; private set; }

        /// <summary>
        /// The worker that pumps BackgroundDispatcher. _TermBackgroundTask waits on it.
        /// </summary>
        Task _BackgroundTask = null;
        /// <summary>
        /// A dedicated thread pumps its own Dispatcher. Dispatcher.Run blocks until InvokeShutdown
        /// is called, which ties up that worker thread for the control's lifetime. Returns once
        /// that thread has handed over its dispatcher. The task does not capture this control, so
        /// the finalizer can still shut it down.
        /// </summary>
        void _StartBackgroundTask()
        {
            // The closure writes this local from the worker thread. The constructor's thread reads
            // it once it is set.
            Dispatcher dispatcher = null;
            _BackgroundTask = Task.Factory.StartNew(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                Dispatcher.Run();
            });
            // Busy-waits until the worker has published its dispatcher, so BackgroundDispatcher is
            // never handed out as null.
            SpinWait.SpinUntil(() => dispatcher != null);
            BackgroundDispatcher = dispatcher;
        }
        void _TermBackgroundTask()
        {
            // The guard makes a second call only reset the fields. Wait returns once
            // Dispatcher.Run has exited after the shutdown request.
            if (BackgroundDispatcher != null)
            {
                BackgroundDispatcher.InvokeShutdown();
                _BackgroundTask.Wait();
            }
            BackgroundDispatcher = null;
            _BackgroundTask = null;
        }
        #endregion
    }
}
