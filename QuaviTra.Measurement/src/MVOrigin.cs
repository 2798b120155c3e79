namespace QuaviTra.Measurement
{
    /// <summary>
    /// Where a measurement value comes from.
    /// </summary>
    public enum MVOrigin
    {
        Any = 0,
        Measured,
        Measurement,
        Calculated,
        Computed,
        Factory,
        OriginalUnit,
        Value,
    }
}
