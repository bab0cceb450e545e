/*
 * Plain settings for one trace: measurement ID, stand flag, parameter, format and scale values.
 * PDIV defaults to 5 and RPOS to 10.
 */
namespace DraroVia.Client.Chart
{
    public class TraceConfig
    {
        public int MeasID { get; set; }
        public bool IsStand { get; set; }
        public SParameterEnum Param { get; set; }
        public SParameterFormatEnum Format { get; set; }
        public double RLEV { get; set; }
        public double PDIV { get; set; } = 5;
        public int RPOS { get; set; } = 10;
    }
}
