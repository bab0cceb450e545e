namespace DraroVia.Client.Chart
{
    /// <summary>
    /// The S-parameters of a two-port.
    /// </summary>
    public enum SParameterEnum
    {
        S11,
        S21,
        S12,
        S22,
    }

    public enum SParameterFormatEnum
    {
        DB,
        LogMag,
    }

    /// <summary>
    /// Internal: a marker's Y is computed from its trace. External: Y is set from outside, as
    /// SetMarkerData does.
    /// </summary>
    public enum DataSourceEnum
    {
        Internal,
        External,
    }
}
