/*
 * Wraps a chart segment line as an object with four coordinate properties. Each setter stores its
 * value in the base class's property store and copies it to the matching end of ChartLine, so
 * setting a property moves the drawn line. XStart and YStart map to end A, and XStop and YStop map
 * to end B.
 */
namespace DraroVia.Client.Chart
{
    public class LimitLine : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Writing AX, AY, BX or BY on this line directly leaves the four stored properties
        /// unchanged.
        /// </summary>
        public Arction.Wpf.SemibindableCharting.SegmentLine ChartLine;
        /// <summary>
        /// Both ends start at the origin, and none of the four coordinate properties is set here.
        /// </summary>
        internal LimitLine()
        {
            ChartLine = new Arction.Wpf.SemibindableCharting.SegmentLine(0, 0, 0, 0);
        }
        /// <summary>
        /// The args values go into ChartLine and into XStart, XStop, YStart and YStop.
        /// </summary>
        internal LimitLine(LimitLineArgs args)
        {
            // The argument order matches SegmentLine's (AX, AY, BX, BY). SetPropertyValue is
            // called directly because the setters would only write these same values to ChartLine
            // again.
            ChartLine = new Arction.Wpf.SemibindableCharting.SegmentLine(args.StartX, args.StartY, args.StopX, args.StopY);
            SetPropertyValue(args.StartX, "XStart");
            SetPropertyValue(args.StopX, "XStop");
            SetPropertyValue(args.StartY, "YStart");
            SetPropertyValue(args.StopY, "YStop");
        }
        [BralarexProperty()]
        public double XStart
        {
            get { return GetPropertyValue<double>("XStart"); }
            set
            {
                SetPropertyValue(value, "XStart");
                // ChartLine is written on every set, because SetPropertyValue's result is not
                // checked here.
                ChartLine.AX = value;
            }
        }
        [BralarexProperty()]
        public double XStop
        {
            get { return GetPropertyValue<double>("XStop"); }
            set
            {
                SetPropertyValue(value, "XStop");
                ChartLine.BX = value;
            }
        }
        [BralarexProperty()]
        public double YStart
        {
            get { return GetPropertyValue<double>("YStart"); }
            set
            {
                SetPropertyValue(value, "YStart");
                ChartLine.AY = value;
            }
        }
        [BralarexProperty()]
        public double YStop
        {
            get { return GetPropertyValue<double>("YStop"); }
            set
            {
                SetPropertyValue(value, "YStop");
                ChartLine.BY = value;
            }
        }
    }
}
