/*
 * Binds one measurement trace to a LightningChart ViewXY. Each trace owns an AxisY, a
 * PointLineSeries and a LineCollection, and shares the X axis passed in. A Scale drives the Y
 * range, and markers and limit lines are drawn on top. The constructor creates these chart objects
 * and InitChartObject adds them to the view; RemoveFromChart takes them out again. Chart objects
 * are changed on the ChartView dispatcher. Public methods marshal to it with Invoke, InvokeAsync
 * or CheckAccess, while the Internal variants expect to run there already. At most one marker is
 * highlighted at a time, and each change is reported through HighlightedMarkerChangedAction.
 */
using Arction.Wpf.SemibindableCharting;
using Arction.Wpf.SemibindableCharting.Axes;
using Arction.Wpf.SemibindableCharting.EventMarkers;
using Arction.Wpf.SemibindableCharting.Titles;
using Arction.Wpf.SemibindableCharting.SeriesXY;
using Arction.Wpf.SemibindableCharting.Views.ViewXY;
using DraroVia.Client.Graph;
using DraroVia.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;

namespace DraroVia.Client.Chart
{
    public class Trace : NotifyPropertyChangedObject
    {
        public Trace(int id, SParameterEnum param, SParameterFormatEnum format, ViewXY view, AxisX xAxis, ISParaChart chart = null, double linewidth = 1, bool isstand = false)
        {
            // Chart must be set before InitChartObject runs, because the axis setup and marker
            // creation both take a different path when it is null.
            this.IsStand = isstand;

            this.Chart = chart;
            // ChartSeries does not exist yet, so this width reaches the series only when
            // Foreground is later assigned. InitLineCollection reads it for the limit lines.
            this.LineWidth = linewidth;

            this.ChartView = view;
            this.ChartAxisX = xAxis;
            this.ChartAxisY = new AxisY(this.ChartView);
            this.ChartSeries = new PointLineSeries(this.ChartView, this.ChartAxisX, this.ChartAxisY);
            this.ChartLines = new LineCollection(this.ChartView, this.ChartAxisX, this.ChartAxisY);
            // The axis is created first so the Scale constructor can write its initial range, -50
            // to 0, onto it.
            this.Scale = new Scale(this.ChartAxisY);

            this.InitChartObject();

            this.MeasID = id;
            this.Param = param;
            this.Format = format;

            // Assigned only after the chart objects exist, because this setter touches
            // ChartSeries, ChartLines and MarkersView.
            this.IsVisible = true;
            this.IsMarkersViewVisible = true;

            // Runs last, once the trace is fully built.
            this.MarkersView.Init(this);
        }

        /// <summary>
        /// Creates a trace for S11 in DB format with no ISParaChart, so axis and marker styling
        /// fall back to the built-in defaults.
        /// </summary>
        public Trace(int id, ViewXY view, AxisX xAxis, double linewidth = 1, bool isstand = false)
            : this(id, SParameterEnum.S11, SParameterFormatEnum.DB, view, xAxis, null, linewidth, isstand)
        { }

        [BralarexProperty]
        public bool IsStand
        {
            get => this.GetPropertyValue<bool>();
            private set
            {
                this.SetPropertyValue(value);
                this.TraceName = $"Tr{value}";
            }
        }

        /// <summary>
        /// TraceName follows MeasID; for example, MeasID 3 gives "Tr3".
        /// </summary>
        [BralarexProperty]
        public int MeasID
        {
            get => this.GetPropertyValue<int>();
            private set
            {
                this.SetPropertyValue(value);
                this.TraceName = $"Tr{value}";
            }
        }

        [BralarexProperty]
        public string TraceName
        {
            get => this.GetPropertyValue<string>();
            private set
            {
                this.SetPropertyValue(value);
            }
        }

        [BralarexProperty]
        public SParameterEnum Param
        {
            get => this.GetPropertyValue<SParameterEnum>();
            set
            {
                this.SetPropertyValue(value);
            }
        }

        [BralarexProperty]
        public SParameterFormatEnum Format
        {
            get => this.GetPropertyValue<SParameterFormatEnum>();
            set
            {
                this.SetPropertyValue(value);
            }
        }

        public Scale Scale { get; }

        [BralarexProperty]
        public Marker HighLightedMarker
        {
            get => this.GetPropertyValue<Marker>();
            // Runs on every assignment, even when the marker is the same one, so the old marker is
            // always unhighlighted first and the change action always fires.
            set
            {
                this.OnHighLightedMarkerWillChange();
                this.SetPropertyValue(value);
                this.OnHighLightedMarkerChanged();
            }
        }

        [BralarexProperty]
        public bool IsHighlighted
        {
            get => this.GetPropertyValue<bool>();
            set
            {
                // Only when the stored flag changes is this trace's Y axis shown or hidden to
                // match it.
                if (this.SetPropertyValueSilently(value))
                {
                    this.ChartAxisY.Visible = value;
                }
            }
        }

        [BralarexProperty]
        public bool IsVisible
        {
            get => this.GetPropertyValue<bool>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    // The floating markers view is shown only when both IsVisible and
                    // IsMarkersViewVisible are true.
                    this.ChartSeries.Visible = this.IsVisible;
                    this.ChartLines.Visible = this.IsVisible;
                    this.MarkersView.Visibility = (this.IsMarkersViewVisible && this.IsVisible) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        [BralarexProperty]
        public bool IsMarkersViewVisible
        {
            get => this.GetPropertyValue<bool>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    this.MarkersView.Visibility = (this.IsMarkersViewVisible && this.IsVisible) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        [BralarexProperty]
        public double LineWidth
        {
            get => this.GetPropertyValue<double>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    // Checked because the constructor assigns LineWidth before ChartSeries is
                    // created.
                    if (this.ChartSeries?.LineStyle != null)
                    {
                        this.ChartSeries.LineStyle.Width = (float)value;
                    }
                }
            }
        }

        /// <summary>
        /// Marker IDs act as keys. Each add method moves an existing marker with the same ID
        /// instead of adding a second one.
        /// </summary>
        public ObservableCollection<Marker> MarkerCollection { get; } = new ObservableCollection<Marker>();

        internal ObservableCollection<LimitLine> LimitLineCollection { get; } = new ObservableCollection<LimitLine>();

        internal ISParaChart Chart { get; }

        internal ViewXY ChartView { get; }

        internal AxisX ChartAxisX { get; }
        internal AxisY ChartAxisY { get; }
        internal PointLineSeries ChartSeries { get; }
        internal LineCollection ChartLines { get; }

        [BralarexProperty]
        public SolidColorBrush Foreground
        {
            get => this.GetPropertyValue<SolidColorBrush>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    // Recolors the view, the series and every existing marker. Markers added later
                    // take the current color from GetSeriesEventMarker.
                    this.MarkersView.Foreground = value;
                    this.ChartSeries.LineStyle.Color = value.Color;
                    this.ChartSeries.LineStyle.Width = (float)this.LineWidth;
                    foreach (var marker in this.MarkerCollection)
                    {
                        marker.ChartMarker.Label.Color = value.Color;
                        marker.ChartMarker.Symbol.Color1 = value.Color;
                        marker.ChartMarker.Symbol.Color2 = value.Color;
                        marker.ChartMarker.Symbol.BorderColor = value.Color;
                    }
                }
            }
        }

        internal SParaFloatingMarkersView MarkersView { get; } = new SParaFloatingMarkersView();

        public Statistics Statistics { get; } = new Statistics();

        // thread
        public Dispatcher BackgroundDispatcher { get; internal set; }
        /// <summary>
        /// Called with MeasID and the highlighted marker's ID, or -1 when no marker is highlighted.
        /// </summary>
        internal Action<int, int> HighlightedMarkerChangedAction { get; set; }

        /// <summary>
        /// Clears the Marker objects and the series event markers together so the two stay paired.
        /// Must run on the chart dispatcher thread.
        /// </summary>
        internal void ClearMarkersInternal()
        {
            this.MarkerCollection.Clear();
            this.ChartSeries.SeriesEventMarkers.Clear();
        }
        public async Task ClearMarkersAsync()
        {
            await this.ChartView.Dispatcher.InvokeAsync(() => this.ClearMarkersInternal());
        }

        internal Marker AddMarkerInternal(MarkerArgs args)
        {
            // A repeated ID only moves the existing marker to the new frequency and returns it.
            var m = this.MarkerCollection.FirstOrDefault(y => y.ID == args.ID);
            if (m != null)
            {
                m.X = args.Frequency;
                return m;
            }

            var marker = this.GetSeriesEventMarker(args.ID, this.Foreground.Color, args.Frequency);
            this.ChartSeries.SeriesEventMarkers.Add(marker);

            m = new Marker(marker, args);
            this.MarkerCollection.Add(m);

            // The first marker added to an empty trace becomes highlighted. For example, adding
            // IDs 1 and then 2 leaves 1 highlighted.
            if (this.MarkerCollection.Count == 1)
            {
                this.HighLightedMarker = m;
            }

            return m;
        }

        public Marker AddMarker(int id, double x)
        {
            // When called from another thread, this method runs itself again on the chart
            // dispatcher and blocks until it finishes.
            if (!this.ChartView.CheckAccess())
            {
                return this.ChartView.Dispatcher.Invoke(() => this.AddMarker(id, x));
            }

            var m = this.MarkerCollection.FirstOrDefault(y => y.ID == id);
            if (m != null)
            {
                m.X = x;
                return m;
            }

            var marker = this.GetSeriesEventMarker(id, this.Foreground.Color, x);
            this.ChartSeries.SeriesEventMarkers.Add(marker);

            m = new Marker(marker) { ID = id, X = x };
            this.MarkerCollection.Add(m);

            if (this.MarkerCollection.Count == 1)
            {
                this.HighLightedMarker = m;
            }

            return m;
        }

        internal Marker AddMarkerInternal(MarkerConfig config)
        {
            var m = this.MarkerCollection.FirstOrDefault(y => y.ID == config.ID);
            if (m != null)
            {
                m.X = config.StartX;
                return m;
            }

            var marker = this.GetSeriesEventMarker(config.ID, this.Foreground.Color, config.StartX);
            this.ChartSeries.SeriesEventMarkers.Add(marker);

            m = new Marker(marker) { ID = config.ID, X = config.StartX };
            this.MarkerCollection.Add(m);

            if (this.MarkerCollection.Count == 1)
            {
                this.HighLightedMarker = m;
            }

            return m;
        }

        public Marker AddMarker(MarkerConfig config)
        {
            return this.ChartView.Dispatcher.Invoke(() => this.AddMarkerInternal(config));
        }

        /// <summary>
        /// Does not marshal to the chart dispatcher, so it must be called on that thread.
        /// </summary>
        public Marker AddMarker(MarkerArgs args)
        {
            return this.AddMarkerInternal(args);
        }
        public async Task<Marker> AddMarkerAsync(MarkerArgs args)
        {
            return await this.ChartView.Dispatcher.InvokeAsync(() => this.AddMarkerInternal(args));
        }

        /// <summary>
        /// All arguments are handled in one dispatcher call. Repeated IDs in the input move the
        /// same marker, so the result can contain that Marker more than once.
        /// </summary>
        public async Task<IEnumerable<Marker>> AddMarkerAsync(IEnumerable<MarkerArgs> args)
        {
            return await this.ChartView.Dispatcher.InvokeAsync(() =>
            {
                var results = new List<Marker>();
                foreach (var a in args)
                {
                    results.Add(this.AddMarkerInternal(a));
                }

                return results;
            });
        }

        /// <summary>
        /// Clears both the LimitLine objects and the chart lines so they stay paired.
        /// </summary>
        internal void ClearLimitLineInternal()
        {
            this.LimitLineCollection.Clear();
            this.ChartLines.Clear();
        }
        public async Task ClearLimitLineAsync()
        {
            await this.ChartView.Dispatcher.InvokeAsync(() => this.ClearLimitLineInternal());
        }

        /// <summary>
        /// Point (ax, ay) is the start of the line and (bx, by) is its end.
        /// </summary>
        public LimitLine AddLimitLine(double ax, double ay, double bx, double by)
        {
            if (!this.ChartView.CheckAccess())
            {
                return this.ChartView.Dispatcher.Invoke(() => this.AddLimitLine(ax, ay, bx, by));
            }

            var limitline = new LimitLine()
            {
                XStart = ax,
                XStop = bx,
                YStart = ay,
                YStop = by,
            };
            this.LimitLineCollection.Add(limitline);

            // The chart's line array is rebuilt from the whole collection on every add, not
            // appended to.
            this.ChartLines.Lines = this.LimitLineCollection.Select(x => x.ChartLine).ToArray();

            return limitline;
        }

        internal LimitLine AddLimitLineInternal(LimitLineConfig config)
        {
            var limitline = new LimitLine()
            {
                XStart = config.BeginX,
                XStop = config.EndX,
                YStart = config.BeginY,
                YStop = config.EndY,
            };
            this.LimitLineCollection.Add(limitline);

            this.ChartLines.Lines = this.LimitLineCollection.Select(x => x.ChartLine).ToArray();

            return limitline;
        }
        public LimitLine AddLimitLine(LimitLineConfig config)
        {
            return this.ChartView.Dispatcher.Invoke(() => this.AddLimitLineInternal(config));
        }

        public async Task<LimitLine> AddLimitLineAsync(LimitLineArgs args)
        {
            return await this.ChartView.Dispatcher.InvokeAsync(()=>
            {
                var limitLine = new LimitLine(args);
                this.LimitLineCollection.Add(limitLine);

                this.ChartLines.Lines = this.LimitLineCollection.Select(x => x.ChartLine).ToArray();

                return limitLine;
            });
        }

        public async Task<IEnumerable<LimitLine>> AddLimitLineAsync(IEnumerable<LimitLineArgs> args)
        {
            return await this.ChartView.Dispatcher.InvokeAsync<IEnumerable<LimitLine>>(() =>
            {
                // The list is built before adding so the returned lines are exactly the new ones.
                var result = args.Select(x => new LimitLine(x)).ToList();
                foreach (var item in result)
                {
                    this.LimitLineCollection.Add(item);
                }

                this.ChartLines.Lines = this.LimitLineCollection.Select(x => x.ChartLine).ToArray();

                return result;
            });
        }

        public async Task UpdateSeriesData(double[] x, double[] y)
        {
            // The series redraw on the UI thread and the marker value update on
            // BackgroundDispatcher run in parallel; both are awaited before this returns. Marker
            // updates read a copy of MarkerCollection taken on the UI thread, where it changes.
            var markers = this.ChartView.Dispatcher.Invoke(() => this.MarkerCollection.ToArray());
            var task1 = this.ChartView.Dispatcher.InvokeAsync(() =>
            {
                this.ChartSeries.Clear();
                this.ChartSeries.AddPoints(x, y, false);
            });

            // BackgroundDispatcher must have been assigned before this is called.
            var task2 = this.BackgroundDispatcher.InvokeAsync(() =>
            {
                foreach (var item in markers)
                {
                    item.UpdateValue(x, y);
                }
            });
            await task1;
            await task2;
        }
        public Task UpdateSeriesData(TraceData data)
        {
            // Statistics are updated on the caller's thread before the series and markers are
            // updated.
            this.UpdateStatistics(data);
            return this.UpdateSeriesData(data.X, data.Y);
        }
        /// <summary>
        /// Runs synchronously and must be on the chart dispatcher thread. Unlike UpdateSeriesData,
        /// it does not update marker values.
        /// </summary>
        internal void UpdateFromTraceDataInternal(TraceData data)
        {
            this.UpdateStatistics(data);

            this.ChartSeries.Clear();
            this.ChartSeries.AddPoints(data.X, data.Y, true);
        }
        internal void UpdateStatistics(TraceData data)
        {
            // Enable is always copied, but the values are copied only when statistics are on, so
            // the previous numbers remain otherwise.
            this.Statistics.Enable = data.Statistics;
            if (data.Statistics)
            {
                this.Statistics.Dev = data.Dev;
                this.Statistics.Mean = data.Mean;
                this.Statistics.P2p = data.P2p;
            }
        }

        internal void RemoveFromChart()
        {
            if (!this.ChartView.CheckAccess())
            {
                // From another thread the removal is only queued with BeginInvoke, so this returns
                // before the objects leave the view.
                this.ChartView.Dispatcher.BeginInvoke(new Action(() => this.RemoveFromChart()));
                return;
            }

            this.ChartView.LineCollections.Remove(this.ChartLines);
            this.ChartView.PointLineSeries.Remove(this.ChartSeries);
            this.ChartView.YAxes.Remove(this.ChartAxisY);
        }

        public void ShowStatistics(int measid, bool show)
        {
            this.Statistics.MeasId = measid;
            this.Statistics.Enable = show;
        }

        /// <summary>
        /// Updates the values only; Enable and MeasId are left as they are.
        /// </summary>
        public void UpdateStatistics(double mean, double dev, double p2p)
        {
            this.Statistics.Mean = mean;
            this.Statistics.Dev = dev;
            this.Statistics.P2p = p2p;
        }

        public void HighlightMarker(int mkID)
        {
            // When already on the chart thread, highlights directly, because a synchronous Invoke
            // is not needed there.
            if (this.ChartView.Dispatcher.CheckAccess())
            {
                this._HighlightMarker(mkID);
                return;
            }
            this.ChartView.Dispatcher.Invoke(() =>
            {
                this._HighlightMarker(mkID);
            });
        }

        public Marker GetMarker(int mkID)
        {
            // Reads the collection without marshalling to the chart dispatcher.
            return this.MarkerCollection.FirstOrDefault(x => x.ID == mkID);
        }

        /// <summary>
        /// Adds the Y axis, the series and the line collection to the view, and wires the floating
        /// markers view.
        /// </summary>
        private void InitChartObject()
        {
            this.InitAxisY();
            this.InitPointLineSeries();
            this.InitLineCollection();
            this.InitScale();
            this.InitMarkersView();
        }
        private void InitAxisY()
        {
            // With an ISParaChart, axis styling is delegated to it; otherwise a hidden default
            // axis is used.
            if (this.Chart != null)
            {
                this.Chart.InitAxisY(this.ChartAxisY);
            }
            else
            {
                this.ChartAxisY.Visible = false;
                this.ChartAxisY.AxisThickness = 0;
                this.ChartAxisY.ValueType = AxisValueType.Number;
                this.ChartAxisY.AutoDivSpacing = false;
                this.ChartAxisY.AllowAutoYFit = false;
                // Ten fixed major divisions, kept on range changes, match the default
                // Scale.Divisions. On the -50 to 0 range this gives a gridline every 5, one per
                // PDIV.
                this.ChartAxisY.MajorDivCount = 10;
                this.ChartAxisY.MinorDivCount = 1;
                this.ChartAxisY.KeepDivCountOnRangeChange = true;
                this.ChartAxisY.RangeRevertEnabled = true;
                this.ChartAxisY.Title.Text = "";
                this.ChartAxisY.MinorGrid.Visible = false;
                this.ChartAxisY.MajorGrid.Visible = true;
                this.ChartAxisY.MajorGrid.Pattern = LinePattern.Solid;
                this.ChartAxisY.MajorGrid.Color = Colors.Gray;
            }
            this.ChartView.YAxes.Add(this.ChartAxisY);
        }
        private SeriesEventMarker GetSeriesEventMarker(int id, Color color, double x)
        {
            SeriesEventMarker result = null;
            if (this.Chart != null)
            {
                // With an ISParaChart, marker creation is delegated to it; otherwise an 8x8
                // inverted triangle is built at x, labelled with the ID in the given color, and it
                // cannot be moved by the mouse.
                result = this.Chart.GetMarker(id, color, x);
            }
            else
            {
                var markpointshape = new SeriesMarkerPointShapeStyle(null, SeriesMarkerPointShape.InvertedTriangle, color, color, Colors.Transparent, color, 8.0f, 8.0f, 0, 180, 0, GradientFillPoint.Center, Direction.LeftToRight, null);
                var titleSymbol = new EventMarkerTitle(null, id.ToString(), AlignmentHorizontal.Center, AlignmentVertical.Top, new WpfFont(25), color, 0, 0, null) { Visible = true };
                result = new SeriesEventMarker(null, markpointshape, SeriesEventMarkerVerticalPosition.AxisY, x, 0, titleSymbol)
                {
                    HorizontalPosition = SeriesEventMarkerHorizontalPosition.AxisX,
                    Offset = new PointIntXY(0, -4),
                    MoveByMouse = false,
                    MouseHighlight = MouseOverHighlight.Off,
                };
            }

            return result;
        }

        private void InitPointLineSeries()
        {
            this.ChartSeries.MouseHighlight = MouseOverHighlight.Off;
            this.ChartSeries.MouseInteraction = false;
            this.ChartView.PointLineSeries.Add(this.ChartSeries);
        }

        private void InitLineCollection()
        {
            this.ChartLines.Visible = true;
            // Limit lines are red no matter what Foreground is.
            this.ChartLines.LineStyle.Color = Colors.Red;
            this.ChartLines.LineStyle.Width = (float)this.LineWidth;
            this.ChartView.LineCollections.Add(this.ChartLines);
        }

        private void InitScale()
        {
        }

        private void InitMarkersView()
        {
            this.MarkersView.Foreground = this.Foreground;
            this.MarkersView.Cursor = System.Windows.Input.Cursors.Hand;
            // Activating a marker in the floating view highlights it on this trace, and the view
            // binds to this trace.
            this.MarkersView.RequestActivateMarker = this._HighlightMarker;
            this.MarkersView.DataContext = this;
        }

        /// <summary>
        /// Clears the flag on the outgoing marker before the new value is stored.
        /// </summary>
        private void OnHighLightedMarkerWillChange()
        {
            if (this.HighLightedMarker != null)
            {
                this.HighLightedMarker.IsHilighted = false;
            }
        }
        private void OnHighLightedMarkerChanged()
        {
            if (this.HighLightedMarker != null)
            {
                this.HighLightedMarker.IsHilighted = true;
            }
            this.HighlightedMarkerChangedAction?.Invoke(this.MeasID, this.HighLightedMarker?.ID ?? -1);
        }
        private void _HighlightMarker(int mkID)
        {
            // An unknown ID sets HighLightedMarker to null, which unhighlights the current marker
            // and reports -1.
            this.HighLightedMarker = this.MarkerCollection.FirstOrDefault(x => x.ID == mkID);
        }
    }
}
