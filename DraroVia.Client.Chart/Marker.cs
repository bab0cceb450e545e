/*
 * Pairs a series event marker on the chart with readout values: ID, frequency X, level Y, and
 * bandwidth figures, each with a formatted text form. A Marker wraps a SeriesEventMarker and can
 * be seeded from MarkerArgs with an ID and frequency. When DataSource is Internal, UpdateValue,
 * given a sweep's x and y arrays, finds Y at X by linear interpolation. It then copies X and Y
 * onto ChartMarker. Setting ID relabels the chart marker, and the other setters refresh their text
 * forms.
 */
using System.Linq;
using System.Windows;
using Arction.Wpf.SemibindableCharting;
using Arction.Wpf.SemibindableCharting.Annotations;
using Arction.Wpf.SemibindableCharting.EventMarkers;
using DraroVia;
using DraroVia.Client.Chart;

namespace DraroVia.Client.Chart
{
    /// <summary>
    /// Carries the ID and frequency that the second Marker constructor copies into ID and X.
    /// </summary>
    public class MarkerArgs
    {
        public int ID { get; set; }
        public double Frequency { get; set; }

        public MarkerArgs()
        {

        }
    }
    public class Marker : NotifyPropertyChangedObject
    {
        /// <summary>
        /// A new marker starts with PrettyValue "0.0000", no highlight and an Internal data source.
        /// ID and X are left to the second constructor or the caller.
        /// </summary>
        internal Marker(SeriesEventMarker marker)
        {
            ChartMarker = marker;
            PrettyValue = "0.0000";
            IsHilighted = false;
            DataSource = DataSourceEnum.Internal;
        }
        /// <summary>
        /// The first constructor runs before args are copied, so ChartMarker already exists when
        /// the ID setter writes its label.
        /// </summary>
        internal Marker(SeriesEventMarker marker, MarkerArgs args):this(marker)
        {
            ID = args.ID;
            X = args.Frequency;
        }

        /// <summary>
        /// These three are plain auto-properties, so the ID, X and Y setters announce their changes
        /// with explicit NotifyPropertyChanged calls.
        /// </summary>
        public string PrettyDescription { get; private set; }
        public string PrettyFrequency { get; private set; }
        public string PrettyValue { get; private set; }

        [BralarexProperty]
        public int ID
        {
            get { return GetPropertyValue<int>("ID"); }
            set
            {
                // The label and text change only when SetPropertyValue returns true; X and Y
                // follow the same rule.
                if (SetPropertyValue(value, "ID"))
                {
                    ChartMarker.Label.Text = ID.ToString();
                    PrettyDescription = ID.ToString();
                    NotifyPropertyChanged("PrettyDescription");
                }
            }
        }
        [BralarexProperty]
        public double X
        {
            get { return GetPropertyValue<double>("X"); }
            set
            {
                if (SetPropertyValue(value, "X"))
                {
                    // X is divided by one million with one to three decimals: 2,450,000,000 gives
                    // "2450.0 M" and 1,234,567 gives "1.235 M".
                    PrettyFrequency = (value / 1000 / 1000).ToString("0.0##") + " M";
                    NotifyPropertyChanged("PrettyFrequency");
                }
            }
        }
        [BralarexProperty]
        public double Y
        {
            get { return GetPropertyValue<double>("Y"); }
            set
            {
                if (SetPropertyValue(value, "Y"))
                {
                    // For example, -3.14159 becomes "-3.142".
                    PrettyValue = value.ToString("0.0##");
                    NotifyPropertyChanged("PrettyValue");
                }
            }
        }
        /// <summary>
        /// Set only in the constructor; X and Y reach it through UpdateValue, and the label through
        /// the ID setter.
        /// </summary>
        internal SeriesEventMarker ChartMarker { get; }

        [BralarexProperty]
        public bool IsHilighted
        {
            get { return GetPropertyValue<bool>("IsHilighted"); }
            set { SetPropertyValue(value, "IsHilighted"); }
        }

        [BralarexProperty]
        public DataSourceEnum DataSource
        {
            get { return GetPropertyValue<DataSourceEnum>("DataSource"); }
            set { SetPropertyValue(value, "DataSource"); }
        }

        [BralarexProperty]
        public bool ShowBandwidth
        {
            get { return GetPropertyValue<bool>("ShowBandwidth"); }
            set { SetPropertyValue(value, "ShowBandwidth"); }
        }

        [BralarexProperty]
        public double Bandwidth
        {
            get { return GetPropertyValue<double>("Bandwidth"); }
            set
            {
                // Unlike ID, X and Y, these band setters refresh their text on every set. With
                // length 8 the text has eight decimals, so 1,500,000 gives "1.50000000 MHz".
                SetPropertyValue(value, "Bandwidth");
                PrettyBandwidth = Extention.GetPrettyFrequency(value, 8);
            }
        }

        [BralarexProperty]
        public double Center
        {
            get { return GetPropertyValue<double>("Center"); }
            set
            {
                SetPropertyValue(value, "Center");
                PrettyCenter = Extention.GetPrettyFrequency(value, 8);
            }
        }

        [BralarexProperty]
        public double Low
        {
            get { return GetPropertyValue<double>("Low"); }
            set
            {
                SetPropertyValue(value, "Low");
                PrettyLow = Extention.GetPrettyFrequency(value, 8);
            }
        }

        [BralarexProperty]
        public double High
        {
            get { return GetPropertyValue<double>("High"); }
            set
            {
                SetPropertyValue(value, "High");
                PrettyHigh = Extention.GetPrettyFrequency(value, 8);
            }
        }

        [BralarexProperty]
        public double Q
        {
            get { return GetPropertyValue<double>("Q"); }
            set
            {
                SetPropertyValue(value, "Q");
                PrettyQ = value.ToString("0.0000") + "      ";
            }
        }
        [BralarexProperty]
        public double Loss
        {
            get { return GetPropertyValue<double>("Loss"); }
            set { SetPropertyValue(value, "Loss"); PrettyLoss = value.ToString("0.0000") + "  db"; }
        }
        /// <summary>
        /// The setters are private, so these texts change only through Bandwidth, Center, Low,
        /// High, Q and Loss.
        /// </summary>
        [BralarexProperty]
        public string PrettyBandwidth
        {
            get { return GetPropertyValue<string>("PrettyBandwidth"); }
            private set { SetPropertyValue(value, "PrettyBandwidth"); }
        }
        [BralarexProperty]
        public string PrettyCenter
        {
            get { return GetPropertyValue<string>("PrettyCenter"); }
            private set { SetPropertyValue(value, "PrettyCenter"); }
        }
        [BralarexProperty]
        public string PrettyLow
        {
            get { return GetPropertyValue<string>("PrettyLow"); }
            private set { SetPropertyValue(value, "PrettyLow"); }
        }
        [BralarexProperty]
        public string PrettyHigh
        {
            get { return GetPropertyValue<string>("PrettyHigh"); }
            private set { SetPropertyValue(value, "PrettyHigh"); }
        }
        [BralarexProperty]
        public string PrettyQ
        {
            get { return GetPropertyValue<string>("PrettyQ"); }
            private set { SetPropertyValue(value, "PrettyQ"); }
        }
        [BralarexProperty]
        public string PrettyLoss
        {
            get { return GetPropertyValue<string>("PrettyLoss"); }
            private set { SetPropertyValue(value, "PrettyLoss"); }
        }

        internal void UpdateValue(double[] xAxis,double[] yValue)
        {
            // With any other DataSource, Y keeps whatever was set from outside and is only copied
            // to the chart marker below.
            if (DataSource == DataSourceEnum.Internal)
            {
                // xAxis must be ascending, and First() throws on an empty array. An X outside the
                // first-to-last range sets Y to 0.
                if (X >= xAxis.First() && X <= xAxis.Last())
                {
                    // Neighboring pairs are scanned in order. X equal to the last point is caught
                    // by the second test and interpolates to exactly that point's y. With a
                    // single-point xAxis the loop does not run and Y keeps its old value.
                    for (int i = 0; i < xAxis.Length - 1; i++)
                    {
                        if (xAxis[i] == X)
                        {
                            Y = yValue[i];
                            break;
                        }
                        else if (xAxis[i] < X && xAxis[i + 1] >= X)
                        {
                            // Linear interpolation: with xAxis 100 and 200, yValue -10 and -20,
                            // and X = 150, Y = (-20 - -10) * 50 / 100 + -10 = -15.
                            Y = (yValue[i + 1] - yValue[i]) * (X - xAxis[i]) / (xAxis[i + 1] - xAxis[i]) + yValue[i];
                            break;
                        }
                    }
                }
                else
                {
                    Y = 0;
                }
            }
            // This runs for every DataSource, so X and Y set from outside still reach the chart
            // marker.
            if (ChartMarker.XValue != X)
            {
                ChartMarker.XValue = X;
            }
            if (ChartMarker.YValue != Y)
            {
                ChartMarker.YValue = Y;
            }
        }
    }
}
