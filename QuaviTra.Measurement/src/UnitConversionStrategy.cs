namespace QuaviTra.Measurement
{
    /// <summary>
    /// Selects how values are converted into SI or US units (see <see cref="Conversions.ApplyUnitConversionStrategy"/>).
    /// </summary>
    public enum UnitConversionStrategy
    {
        UNKNOWN = 0,
        DeviceOverLanguageSetting,
        DeviceSetting,
        LanguageSetting,
        FixedSI,
        FixedUS,
    }
}
