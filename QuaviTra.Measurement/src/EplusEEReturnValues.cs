namespace QuaviTra.Measurement
{
    /// <summary>
    /// Marker values a device returns instead of a measurement value.
    /// </summary>
    public enum EplusEEReturnValues
    {
        /// <summary>The probe did not answer (value not revealed by the code; chosen outside any measuring range).</summary>
        CommError = -9999,
    }
}
