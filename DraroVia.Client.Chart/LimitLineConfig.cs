namespace DraroVia.Client.Chart
{
    /// <summary>
    /// A limit line from (BeginX, BeginY) to (EndX, EndY) for the trace with this parameter and
    /// format.
    /// </summary>
    public class LimitLineConfig
    {
        public SParameterEnum Param { get; set; }
        public SParameterFormatEnum Format { get; set; }
        public double BeginX { get; set; }
        public double BeginY { get; set; }
        public double EndX { get; set; }
        public double EndY { get; set; }
    }

    public class LimitLineArgs
    {
        public double StartX { get; set; }
        public double StartY { get; set; }
        public double StopX { get; set; }
        public double StopY { get; set; }
    }
}
