/*
 * Holds one sweep result for the trace with the same MeasID: X and Y arrays plus statistics
 * values.
 */
using System;

namespace DraroVia.Client.Chart
{
    public class TraceData
    {
        public int MeasID { get; set; }
        public SParameterEnum SParam { get; set; }
        public double[] X { get; set; }
        public double[] Y { get; set; }
        public Boolean Statistics { get; set; }
        public double Mean { get; set; }
        public double Dev { get; set; }
        public double P2p { get; set; }
    }
}
