namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Stores the result of a calibration operation.
    /// </summary>
    public record CalibrationResult(bool Ok,
                                    string Message)
    {
    }
}
