namespace QuaviTra.Measurement
{
    /// <summary>
    /// Data type of a measurand value (one byte on the wire).
    /// </summary>
    public enum MVDataType : byte
    {
        Byte = 1,
        Float = 4,
        Double = 8,
    }
}
