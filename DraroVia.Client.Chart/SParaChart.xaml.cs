/*
 * A WPF user control that draws S-parameter traces on a LightningChart XY view and keeps them in
 * TraceCollection, keyed by measurement ID. The constructor starts a background dispatcher thread,
 * adds a default trace with ID 1 and binds the range view to the chart's X axis. Each trace
 * created later receives that dispatcher. The async public methods run their work on the control's
 * own Dispatcher, and batch changes sit between BeginUpdate and EndUpdate so the chart redraws
 * once. Selection lives in the SelectedTrace dependency property: a change raises
 * HighlightTraceChanged, and marker highlights reported by traces update the selection and then
 * raise HighlightMarkerChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Windows.Threading;

using DraroVia;

using Arction.Wpf.SemibindableCharting;
using Arction.Wpf.SemibindableCharting.Axes;
using Arction.Wpf.SemibindableCharting.EventMarkers;
using Arction.Wpf.SemibindableCharting.Titles;
using Arction.Wpf.SemibindableCharting.SeriesXY;

namespace DraroVia.Client.Chart
{
    /// <summary>
    /// SParaChart.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SParaChart : UserControl, ISParaChart
    {
        // dependency Properties

        // Selected Trace
        public ObservableCollection<Trace> TraceCollection { get; } = new ObservableCollection<Trace>();

        /// <summary>
        /// Defaults to null. WPF runs SelectedTraceChangedCallback only when the value actually
        /// changes, so assigning the same trace again raises no HighlightTraceChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedTraceProperty = DependencyProperty.Register("SelectedTrace", typeof(Trace), typeof(SParaChart), new PropertyMetadata(null, SelectedTraceChangedCallback));
        public Trace SelectedTrace { 
            get { return (Trace) GetValue(SelectedTraceProperty); }
            set { SetValue(SelectedTraceProperty, value); }
        }

        /// <summary>
        /// Raised from OnSelectedTraceChanged; the MeasID in the args is -1 when the selection
        /// becomes null.
        /// </summary>
        public event EventHandler<HighlightTraceChangedArgs> HighlightTraceChanged;
        /// <summary>
        /// Raised from OnSelectedMarkerChanged after SelectedTrace has already been moved to the
        /// marker's trace.
        /// </summary>
        public event EventHandler<HighlightMarkerChangedArgs> HighlightMarkerChanged;


        // Option Panel IsEnable

        public static readonly DependencyProperty IsOptionPanelEnableProperty = DependencyProperty.Register("IsOptionPanelEnable", typeof(bool), typeof(SParaChart), new PropertyMetadata(true,IsOptionPanelEnableChangedCallback));
        /// <summary>
        /// Defaults to true. Every change runs IsOptionPanelEnableChangedCallback, which sets the
        /// option button's visibility and collapses the panel.
        /// </summary>
        public bool IsOptionPanelEnable {
            get { return (bool) GetValue(IsOptionPanelEnableProperty); }
            set { SetValue(IsOptionPanelEnableProperty, value); }
        }

        public int ChannelID {
            get { return (int)GetValue(ChannelIDProperty); }
            set { SetValue(ChannelIDProperty, value); }
        }
        /// <summary>
        /// Registered as Int32 with a default of 1.
        /// </summary>
        public static readonly DependencyProperty ChannelIDProperty = DependencyProperty.Register("ChannelID", typeof(Int32), typeof(SParaChart),new PropertyMetadata(1));


        // members

        protected Task _BackgroundTask = null;

        // static constructor
        static SParaChart() {
            // A static constructor runs once per type before the first instance is built, so the
            // license is in place before InitializeComponent creates the chart.
            ChartLicense.DeployLicense();
        }

        // constructor

        /// <summary>
        /// SParaChart class wrapping lightning_chart.
        /// It presents S-Parameter form trace data structure called TraceData.
        /// To initialize SParaChart object with some Parameter format pair, use 'AddTrace' method which returns Trace class object.
        /// Trace class object holds TraceData class object and Marker collection.
        /// By adding marker one by one, you can analyze target of every trace object in chart control.
        /// </summary>
        public SParaChart() {
            InitializeComponent();
            // The background dispatcher is started before AddTrace, so the first trace receives it.
            _StartBackgroundTask();
            // The default trace is ID 1, S11 in DB and not standard. Because nothing is selected
            // yet, it becomes SelectedTrace.
            ThisChart.BeginUpdate();
            AddTrace(1);
            ThisChart.EndUpdate();
            RegisterEvents();
            // Needs the chart and its X axis created by InitializeComponent.
            InitSparaRangeView();
        }

        // destructor
        ~SParaChart() {
            // Runs on the finalizer thread and blocks there until the background task has ended.
            UnregisterEvents();
            _TermBackgroundTask();
        }

        // METHODS

        public void BeginUpdate() {
            ThisChart.BeginUpdate();
        }
        public void EndUpdate() {
            ThisChart.EndUpdate();
        }

        /// <summary>
        /// Does nothing if the ID is not found or is already selected, so no change event is raised
        /// in those cases.
        /// </summary>
        public void SelectTrace(int measID) {
            Trace select = TraceCollection.FirstOrDefault(x => x.MeasID == measID);

            if (select != null && SelectedTrace != select) {
                SelectedTrace = select;
            }
        }
        /// <summary>
        /// Adds S11 in DB as a normal trace. If the ID already exists, that trace is switched to
        /// S11/DB instead.
        /// </summary>
        public Trace AddTrace(int id) {
            return AddTrace(id, SParameterEnum.S11, SParameterFormatEnum.DB);
        }
        /// <summary>
        /// Runs on the UI thread. Config IDs that already exist update the existing trace rather
        /// than adding a duplicate, and PDIV, RPOS and RLEV are applied in both cases. The result
        /// is always true once the work finishes.
        /// </summary>
        public async Task<bool> AddTraces(IEnumerable<TraceConfig> configs) {
            await Dispatcher.InvokeAsync(() => {
                BeginUpdate();

                foreach (var conf in configs) {
                    var trace = AddTrace(conf.MeasID, conf.Param, conf.Format, conf.IsStand);

                    trace.Scale.PDIV = conf.PDIV;
                    trace.Scale.RPOS = conf.RPOS;
                    trace.Scale.RLEV = conf.RLEV;
                }

                EndUpdate();
            });
            return true;
        }

        /// <summary>
        /// Add Trace object to SParaChart Object.
        /// </summary>
        /// <param name="id">Measurement ID</param>
        /// <param name="param">Parameter</param>
        /// <param name="format">Format</param>
        /// <param name="isstand">true for standard trace</param>
        /// <returns>Added Trace Object, or the existing one with the same ID updated.</returns>
        public Trace AddTrace(int id, SParameterEnum param, SParameterFormatEnum format, bool isstand = false) {
            // Measurement IDs are unique in the collection: an existing ID only has its parameter
            // and format replaced, and its color, line width and standard flag stay as first
            // created.
            Trace trace = TraceCollection.FirstOrDefault(x => x.MeasID == id);
            // count is the color palette index. A normal trace uses id - 1, so ID 3 gets index 2.
            if (trace == null) {
                double lineWidth = 1;
                int count = id - 1;

                if (isstand) {
                    lineWidth = 0.5;

                    // A standard trace subtracts the number of non-standard traces already
                    // present. With normal traces 1 and 2, standard trace 3 gets 3 - 1 - 2 = 0, so
                    // standard traces count from the start of their own palette; isstand is also
                    // passed to GetColorAtIndex.
                    int? nonStands = TraceCollection.Where(x => x.IsStand == false)?.Count();

                    if (nonStands != null)
                        count -= (int)nonStands;
                }

                // Every new trace shares the chart's single X axis and this chart's ViewXY; the
                // line width is 1 for normal traces and 0.5 for standard traces.
                trace = new Trace(id, param, format, ThisChart.ViewXY, ThisChart.ViewXY.XAxes.First(), this, lineWidth, isstand);

                // The constructor creates the dispatcher before its first AddTrace, so new traces
                // always get a live one while the control exists.
                trace.BackgroundDispatcher = BackgroundDispatcher;

                trace.Foreground = new SolidColorBrush(ColorPool.GetColorAtIndex(count, false, isstand));
                TraceCollection.Add(trace);

                // The trace's marker view is overlaid on the floating canvas. DeleteTrace and
                // DeleteAllTraces remove it again.
                FloatingMakersCanvas.Children.Add(trace.MarkersView);

                // Only the first trace added to an empty selection becomes selected; later traces
                // leave the selection alone.
                if (SelectedTrace == null)
                    SelectedTrace = trace;
            }
            else {
                trace.Param = param;
                trace.Format = format;
            }

            // The handler is set on both the new-trace and the existing-trace paths, so marker
            // highlights on every trace are reported through OnSelectedMarkerChanged.
            if (trace != null) {
                trace.HighlightedMarkerChangedAction = OnSelectedMarkerChanged;
            }

            return trace;
                
        }

        /// <summary>
        /// Sets up a hidden Y axis with exactly 10 major and 1 minor division, kept on range
        /// changes, with no automatic fit. It draws only solid dark-gray major grid lines and has
        /// an empty title.
        /// </summary>
        public void InitAxisY(AxisY ChartAxisY) {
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
            ChartAxisY.MajorGrid.Color = Color.FromRgb(51, 51, 51);
        }

        /// <summary>
        /// Builds a diamond event marker at x, spanning the axis from minimum to maximum. Its title
        /// shows the number id to the right, it is shifted up 7 pixels and it cannot be dragged or
        /// highlighted by the mouse.
        /// </summary>
        public SeriesEventMarker GetMarker(int id, Color color, double x) {
            // 마커
            SeriesMarkerPointShapeStyle markerPoint = new SeriesMarkerPointShapeStyle(null, SeriesMarkerPointShape.Diamond,
                color, color, Colors.Transparent, color, 10, 14, 0, 180, 0,
                default(GradientFillPoint), default(Direction), null);

            EventMarkerTitle title = new EventMarkerTitle(null, id.ToString(), AlignmentHorizontal.Right, AlignmentVertical.Middle, 
                new WpfFont(30), color, 0, 0, null) {
                Visible = true
            };

            var marker = new SeriesEventMarker(null, markerPoint, SeriesEventMarkerVerticalPosition.AxisMinToMax, x, 0, title) {
                HorizontalPosition = SeriesEventMarkerHorizontalPosition.Left,
                Offset = new PointIntXY(0,-7),
                MoveByMouse = false,
                MouseHighlight = MouseOverHighlight.None
            };

            return marker;
        }

        /// <summary>
        /// Returns null when no trace has this measurement ID.
        /// </summary>
        public Trace GetTrace(int id) {
            return TraceCollection.FirstOrDefault(x => x.MeasID == id);
        }
        /// <summary>
        /// Returns only the first trace that matches both parameter and format. Limit lines and
        /// markers added by config therefore go to that trace if several share the pair.
        /// </summary>
        public Trace GetTrace(SParameterEnum param, SParameterFormatEnum format) {
            return TraceCollection.FirstOrDefault(x => x.Param == param && x.Format == format);
        }


        /// <summary>
        /// Detaches the trace from the chart and removes its marker view. A selected trace is
        /// replaced by the first remaining one, or by null when none remain.
        /// </summary>
        public void DeleteTrace(int id) {
            var trace = TraceCollection.FirstOrDefault(x => x.MeasID == id);
            if(trace != null) {
                trace.RemoveFromChart();
                TraceCollection.Remove(trace);

                FloatingMakersCanvas.Children.Remove(trace.MarkersView);

                if(SelectedTrace == trace) {
                    SelectedTrace = TraceCollection.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// The loop only detaches traces and does not change the collection, so the collection is
        /// cleared afterwards. Setting SelectedTrace to null raises HighlightTraceChanged with
        /// MeasID -1.
        /// </summary>
        public void DeleteAllTraces() {
            foreach (var trace in TraceCollection) {
                trace.RemoveFromChart();
                FloatingMakersCanvas.Children.Remove(trace.MarkersView);
            }
            TraceCollection.Clear();

            SelectedTrace = null;
        }
        /// <summary>
        /// x must hold at least one element, because First throws on an empty sequence. The axis
        /// spans from the first to the last element, so the values are expected in ascending order.
        /// The labels use FreqToString, so 1.5e9 shows as "1.5 GHz". This must run on the UI
        /// thread; SetAxisX wraps it for other callers.
        /// </summary>
        public void UpdateAxisX(double[] x) {
            AxisX axis = ThisChart.ViewXY.XAxes.First();
            double xmin = x.First(); //first data
            double xmax = x.Last(); //last data
            axis.Minimum = xmin;
            axis.Maximum = xmax;
            axis.RangeRevertMinimum = xmin; //responds to R key
            axis.RangeRevertMaximum = xmax; //responds to R key

            StartTb.Text = FreqToString(xmin);
            StopTb.Text = FreqToString(xmax);
            PointsTb.Text = x.Length.ToString();
        }

        /// <summary>
        /// Marshals UpdateIFBW onto the control's Dispatcher so it can be called from any thread.
        /// </summary>
        public async Task UpdateIFBWAsync(double ifbw) {
            await Dispatcher.InvokeAsync(() => {
                UpdateIFBW(ifbw);
            });
        }

        public void UpdateIFBW(double ifbw) {
            IfbwTb.Text = FreqToString(ifbw);
        }

        /// <summary>
        /// Unlike UpdateTraceData, this does not refresh markers and does not marshal to the
        /// Dispatcher, so it must be called on the UI thread. Data whose MeasID matches no trace is
        /// skipped.
        /// </summary>
        public void FillTraceDataOnly(IEnumerable<TraceData> dataColl) {
            BeginUpdate();
            foreach (var data in dataColl) {
                var trace = TraceCollection.FirstOrDefault(x => x.MeasID == data.MeasID);
                if (trace != null) {
                    trace.UpdateFromTraceDataInternal(data);
                    
                }
            }
            EndUpdate();
        }
        /// <summary>
        /// Every existing marker of an updated trace is re-evaluated against the new X and Y
        /// arrays. Data for unknown IDs is ignored.
        /// </summary>
        public async Task UpdateTraceData(IEnumerable<TraceData> dataColl) {
            await Dispatcher.InvokeAsync(() => {
                BeginUpdate();
                foreach (var data in dataColl) {
                    var trace = TraceCollection.FirstOrDefault(x => x.MeasID == data.MeasID);
                    if (trace != null) {
                        trace.UpdateFromTraceDataInternal(data);

                        foreach (var marker in trace.MarkerCollection)
                            marker.UpdateValue(data.X, data.Y);
                    }
                }
                EndUpdate();
            });
        }

        /// <summary>
        /// clear limitlines of every trace.
        /// </summary>
        /// <returns></returns>
        public async Task ClearAllLimitLines() {
            // Runs on the UI thread and clears the limit lines of every trace; markers are left as
            // they are.
            await Dispatcher.InvokeAsync(() => {
                foreach (var trace in TraceCollection) {
                    trace.ClearLimitLineInternal();
                }
            });
        }

        /// <summary>
        /// clear markers of every trace.
        /// </summary>
        /// <returns></returns>
        public async Task ClearAllMarkers() {
            // Runs on the UI thread and clears the markers of every trace; limit lines are left as
            // they are.
            await Dispatcher.InvokeAsync(() => {
                foreach (var trace in TraceCollection) {
                    trace.ClearMarkersInternal();
                }
            });
        }

        /// <summary>
        /// Returns the traces in config order. Two configs with the same MeasID yield the same
        /// Trace object twice, and the later config's scale and parameter win. Because
        /// DeleteAllTraces clears the selection, the first config's trace becomes selected.
        /// </summary>
        public async Task<IEnumerable<Trace>> SetTraces(IEnumerable<TraceConfig> configs) {
            List<Trace> ret = new List<Trace>();

            await Dispatcher.InvokeAsync(() => {
                BeginUpdate();

                // Every trace is rebuilt from the configs, so existing markers and limit lines are
                // dropped.
                DeleteAllTraces();
                foreach (var conf in configs) {
                    var trace = AddTrace(conf.MeasID, conf.Param, conf.Format, conf.IsStand);

                    trace.Scale.PDIV = conf.PDIV;
                    trace.Scale.RPOS = conf.RPOS;
                    trace.Scale.RLEV = conf.RLEV;

                    ret.Add(trace);
                }

                EndUpdate();
            });

            return ret;
        }

        /// <summary>
        /// Marshals UpdateAxisX onto the control's Dispatcher so it can be called from any thread.
        /// </summary>
        public async Task SetAxisX(double[] axisX) {
            await Dispatcher.InvokeAsync(() => {
                UpdateAxisX(axisX);
            });
        }

        /// <summary>
        /// The trace is found by parameter and format, not by measurement ID. A null config, or one
        /// that matches no trace, is dropped without any error.
        /// </summary>
        public async Task AddLimitLineAsync(LimitLineConfig config) {
            if (config != null) {
                await Dispatcher.InvokeAsync(() => {
                    Trace trace = GetTrace(config.Param, config.Format);

                    if (trace != null) {
                        trace.AddLimitLineInternal(config);
                    }
                });
            }
        }
        /// <summary>
        /// Works like AddLimitLineAsync: the trace is matched by parameter and format, and
        /// unmatched or null configs are dropped.
        /// </summary>
        public async Task AddMarkerAsync(MarkerConfig config) {
            if (config != null) {
                await Dispatcher.InvokeAsync(() => {
                    Trace trace = GetTrace(config.Param, config.Format);

                    if (trace != null) {
                        
                        trace.AddMarkerInternal(config);
                    }
                });
            }
        }

        /// <summary>
        /// Saves the chart to path on the UI thread. Any exception is turned into false, so callers
        /// only see success or failure.
        /// </summary>
        public async Task<bool> SaveImageAsync(string path) {
            return await Dispatcher.InvokeAsync(() => {
                try {
                    return ThisChart.SaveToFile(path);

                }
                catch(Exception) {
                    return false;
                }
            });
        }

        /// <summary>
        /// A null or empty sequence never reaches the Dispatcher. Configs with no matching
        /// parameter and format are skipped one by one.
        /// </summary>
        public async Task AddLimitLinesAsync(IEnumerable<LimitLineConfig> configs) {
            if (configs != null && configs.Any()) {
                await Dispatcher.InvokeAsync(() => {
                    foreach (var config in configs) {
                        Trace trace = GetTrace(config.Param, config.Format);

                        if (trace != null) {
                            trace.AddLimitLineInternal(config);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Same matching and skipping rules as AddLimitLinesAsync, but for markers.
        /// </summary>
        public async Task AddMarkersAsync(IEnumerable<MarkerConfig> configs) {
            if (configs != null && configs.Any()) {
                await Dispatcher.InvokeAsync(() => {
                    foreach (var config in configs) {
                        Trace trace = GetTrace(config.Param, config.Format);

                        if (trace != null) {

                            trace.AddMarkerInternal(config);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Unlike SelectTrace, an unknown ID sets the selection to null, which raises
        /// HighlightTraceChanged with -1.
        /// </summary>
        public void HightlightTrace(int measID) {
            var selTrace = TraceCollection.FirstOrDefault(x => x.MeasID == measID);

            SelectedTrace = selTrace;

        }
        /// <summary>
        /// An unknown measurement ID is ignored; otherwise the marker highlight is handled by the
        /// trace itself.
        /// </summary>
        public void HightlightMarker(int measID, int mkID) {
            TraceCollection.FirstOrDefault(x => x.MeasID == measID)?.HighlightMarker(mkID);

        }

        /// <summary>
        /// Returns null when no trace has measID. This overload looks up an existing Marker by ID,
        /// while the other GetMarker builds a new chart event marker.
        /// </summary>
        public Marker GetMarker(int measID, int mkID) {
            return GetTrace(measID)?.GetMarker(mkID);
        }

        /// <summary>
        /// Returns null when no trace has measID; otherwise returns the trace's current highlighted
        /// marker.
        /// </summary>
        public Marker GetActiveMarker(int measID) {
            return GetTrace(measID)?.HighLightedMarker;
        }

        /// <summary>
        /// Runs on the UI thread. A missing trace or marker ID leaves everything unchanged.
        /// </summary>
        public async Task SetMarkerData(int measID, int mkID, double x, double y) {
            await Dispatcher.InvokeAsync(() => {
                var marker = TraceCollection.FirstOrDefault(i => i.MeasID == measID)?.MarkerCollection.FirstOrDefault(i => i.ID == mkID);
                if (marker != null) {
                    marker.X = x;
                    marker.Y = y; 
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread; an unknown measurement ID is ignored.
        /// </summary>
        public async Task SetStatisticsEnable(int measID, bool value) {
            await Dispatcher.InvokeAsync(() => {
                var trace = TraceCollection.FirstOrDefault(i => i.MeasID == measID);
                if (trace != null) trace.Statistics.Enable = value;
            });
        }

        /// <summary>
        /// Runs on the UI thread. All three statistics are set together only when the trace exists.
        /// </summary>
        public async Task SetStatisticsData(int measID, double mean, double dev, double p2p) {
            await Dispatcher.InvokeAsync(() => {
                var trace = TraceCollection.FirstOrDefault(i => i.MeasID == measID);
                if(trace != null) {
                    trace.Statistics.Mean = mean;
                    trace.Statistics.Dev = dev;
                    trace.Statistics.P2p = p2p;
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread. All six bandwidth values are written together, and only when both
        /// the trace and the marker are found.
        /// </summary>
        public async Task SetMarkerBandwithData(int measID, int mkID, double bw, double center, double low, double high, double q, double loss) {
            await Dispatcher.InvokeAsync(() => {
                var marker = TraceCollection.FirstOrDefault(i => i.MeasID == measID)?.MarkerCollection.FirstOrDefault(i => i.ID == mkID);
                if (marker != null) {
                    marker.Bandwidth = bw;
                    marker.Center = center;
                    marker.Low = low;
                    marker.High = high;
                    marker.Q = q;
                    marker.Loss = loss;
                }
            });
        }
        // privates

        private void OnSelectedTraceChanged() {
            // Reports -1 when the selection has been cleared.
            HighlightTraceChanged?.Invoke(this, new HighlightTraceChangedArgs {
                MeasID = SelectedTrace?.MeasID ?? -1
            });
        }

        /// <summary>
        /// The selection is set first, so a resulting HighlightTraceChanged fires before
        /// HighlightMarkerChanged. An unknown measID clears the selection.
        /// </summary>
        internal void OnSelectedMarkerChanged(int measID, int mkID) {
            SelectedTrace = GetTrace(measID);
            HighlightMarkerChanged?.Invoke(this, new HighlightMarkerChangedArgs {
                MeasID = measID,
                MakerID = mkID
            });
        }
        private void RegisterEvents() {
        }

        private void UnregisterEvents() {
        }

        /// <summary>
        /// Forwards WPF's static callback to the instance that owns the changed property.
        /// </summary>
        private static void SelectedTraceChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as SParaChart).OnSelectedTraceChanged();
        }

        /// <summary>
        /// Any state other than Collapsed (Visible or Hidden) becomes Collapsed; only Collapsed
        /// becomes Visible.
        /// </summary>
        private void OptionPanelButton_Click(object sender, RoutedEventArgs e) {
            if(OptionPanel.Visibility != Visibility.Collapsed) {
                OptionPanel.Visibility = Visibility.Collapsed;
            }
            else {
                OptionPanel.Visibility = Visibility.Visible;
            }
        }

        private static void IsOptionPanelEnableChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var chart = d as SParaChart;

            // When disabled, the button is Hidden rather than Collapsed, so it keeps its layout
            // space. The panel is collapsed on every change and has to be opened again with the
            // button.
            chart.OptionPanelButton.Visibility = chart.IsOptionPanelEnable == true ? Visibility.Visible : Visibility.Hidden;
            chart.OptionPanel.Visibility = chart.IsOptionPanelEnable == true ? Visibility.Collapsed : Visibility.Collapsed;
        }

        private void InitSparaRangeView() {
            // Points the range view at the chart and its first X axis, the same axis that
            // UpdateAxisX sets.
            if (ThisChart != null) {
                SparaRangeView.Chart = ThisChart;
                SparaRangeView.Axis = ThisChart.ViewXY.XAxes.FirstOrDefault();
            }
        }

        private void _StartBackgroundTask() {
            // Starts a long-running task whose thread owns its own Dispatcher; Dispatcher.Run
            // blocks until InvokeShutdown is called, so this task never completes on its own.
            // The dispatcher is taken from inside the task, so this method waits for it. The task
            // does not capture this chart, so the finalizer can still shut it down.
            Dispatcher dispatcher = null;
            _BackgroundTask = Task.Factory.StartNew(() => {
                dispatcher = Dispatcher.CurrentDispatcher;
                Dispatcher.Run();
            });
            SpinWait.SpinUntil(() => dispatcher != null);
            BackgroundDispatcher = dispatcher;
        }

        /// <summary>
        /// InvokeShutdown makes Dispatcher.Run return, which lets the task finish, so Wait does not
        /// hang. Both fields are reset to null afterwards, so a second call skips the shutdown.
        /// </summary>
        private void _TermBackgroundTask() {
            if (BackgroundDispatcher != null) {
                BackgroundDispatcher.InvokeShutdown();
                _BackgroundTask.Wait(); // Wait for the task's completion
            }

            BackgroundDispatcher = null;
            _BackgroundTask = null;
        }


        /// <summary>
        /// Owned by the task started in _StartBackgroundTask and handed to each new trace; it is
        /// null after termination.
        /// </summary>
        public Dispatcher BackgroundDispatcher { get; private set; } = null;

        /// <summary>
        /// Picks the unit by strict thresholds with up to seven decimals. 5e8 gives "0.5 GHz", 1e8
        /// gives "100 MHz", 2e5 gives "0.2 MHz", 150 gives "0.15 KHz" and 100 or less stays in Hz.
        /// The number is formatted with the current culture.
        /// </summary>
        public static string FreqToString(double f) {
            if (f > 100000000)
                return (f / 1000000000).ToString("0.#######") + " GHz";
            else if (f > 100000)
                return (f / 1000000).ToString("0.#######") + " MHz";
            else if (f > 100)
                return (f / 1000).ToString("0.#######") + " KHz";
            
            return f.ToString("0.#######") + " Hz";
        }
    }
    /// <summary>
    /// Carries the measurement ID of the newly selected trace, or -1 when nothing is selected.
    /// </summary>
    public class HighlightTraceChangedArgs : EventArgs {
        public int MeasID { get; set; }
    }

    public class HighlightMarkerChangedArgs : EventArgs {
        public int MeasID { get; set; }

        /// <summary>
        /// The ID of the highlighted marker within the trace given by MeasID.
        /// </summary>
        public int MakerID { get; set; }
    }
}
