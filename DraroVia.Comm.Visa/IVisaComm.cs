namespace DraroVia.Comm.Visa
{
    /// <summary>
    /// A communicator that talks to an instrument over VISA.
    /// </summary>
    public interface IVisaComm
    {
        /// <summary>
        /// When true, every message sent and received is written to the log.
        /// </summary>
        bool NeedsLogMessages { get; set; }
    }
}
