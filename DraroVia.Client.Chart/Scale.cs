/*
 * Keeps a trace's vertical scale and pushes it to a chart Y axis. Three inputs set the range: PDIV
 * is the value per division, RPOS is the reference division counted up from the bottom, and RLEV
 * is the value at that division. Each valid change to an input runs OnScaleChanged. That method
 * derives Min and Max and writes them to the axis, both as its current range and as its revert
 * range.
 */
using Arction.Wpf.SemibindableCharting.Axes;
using DraroVia.Client.Graph;

namespace DraroVia.Client.Chart
{
    public class Scale : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Shared by every Scale instance. Changing it does not recompute the ranges of existing
        /// scales until one of their inputs changes.
        /// </summary>
        public static int Divisions = 10;

        public Scale(AxisY axis)
        {
            this.ChartAxisY = axis;
            this.SetPropertyValue(5.0d, "PDIV");
            this.SetPropertyValue(10, "RPOS");
            this.SetPropertyValue(0.0d, "RLEV");
            this.OnScaleChanged();
        }

        [BralarexProperty]
        public double PDIV
        {
            get => this.GetPropertyValue<double>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    // A value of zero or less is still stored, but the range is not recomputed.
                    if (value > 0)
                    {
                        this.OnScaleChanged();
                    }
                }
            }
        }
        [BralarexProperty]
        public int RPOS
        {
            get => this.GetPropertyValue<int>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    if (value >= 1 && value <= Divisions)
                    {
                        this.OnScaleChanged();
                    }
                }
            }
        }
        [BralarexProperty]
        public double RLEV
        {
            get => this.GetPropertyValue<double>();
            set
            {
                if (this.SetPropertyValue(value))
                {
                    this.OnScaleChanged();
                }
            }
        }
        [BralarexProperty]
        public double Max
        {
            get => this.GetPropertyValue<double>();
            private set
            {
                this.SetPropertyValue(value);
            }
        }
        [BralarexProperty]
        public double Min
        {
            get => this.GetPropertyValue<double>();
            private set
            {
                this.SetPropertyValue(value);
            }
        }

        internal AxisY ChartAxisY { get; }

        private void OnScaleChanged()
        {
            // A stored PDIV or RPOS outside its valid range keeps the last valid range.
            if (this.PDIV <= 0 || this.RPOS < 1 || this.RPOS > Divisions)
            {
                return;
            }

            // The range always spans PDIV * Divisions, split around RLEV at division RPOS. For
            // example, PDIV 5, RPOS 5, RLEV 0 gives Max 25 and Min -25.
            this.Max = this.RLEV + this.PDIV * (Divisions - this.RPOS);
            this.Min = this.RLEV - this.PDIV * (this.RPOS);

            if (this.ChartAxisY != null)
            {
                this.ChartAxisY.Minimum = this.Min;
                this.ChartAxisY.Maximum = this.Max;
                // The revert range is set to the same limits, so reverting the axis returns it to
                // this scale.
                this.ChartAxisY.RangeRevertEnabled = true;
                this.ChartAxisY.RangeRevertMinimum = this.Min;
                this.ChartAxisY.RangeRevertMaximum = this.Max;
            }
        }
    }
}
