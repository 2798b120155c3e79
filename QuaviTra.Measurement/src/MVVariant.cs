namespace QuaviTra.Measurement
{
    /// <summary>
    /// Variant of a measurand (one byte on the wire; 0 = default variant).
    /// </summary>
    public enum MVVariant : byte
    {
        Default = 0,
        Value,
        AverageValue,
        MinValue,
        MaxValue,
        Current,
        UserDefined,
        CommercialUnits,
        Unspecific,
    }
}
