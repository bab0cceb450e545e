namespace DraroVia.Client.Chart
{
    /// <summary>
    /// A marker for the trace with this parameter and format, placed at frequency StartX.
    /// </summary>
    public class MarkerConfig
    {
        public int ID { get; set; }
        public SParameterEnum Param { get; set; }
        public SParameterFormatEnum Format { get; set; }
        public double StartX { get; set; }
    }
}
