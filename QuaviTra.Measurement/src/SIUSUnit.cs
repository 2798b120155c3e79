namespace QuaviTra.Measurement
{
    /// <summary>
    /// Unit system of a device or a measurand code. The names of one system are aliases.
    /// </summary>
    public enum SIUSUnit
    {
        Undefined = 0,

        SI = 1,
        Si = SI,
        SIUnits = SI,
        SiUnit = SI,
        Metric = SI,
        EE_METRIC = SI,

        US = 2,
        UsUnit = US,
        ImperialUS = US,
        EE_IMPERIAL = US,

        UK = 3,

        /// <summary>Neither SI nor US (the code has no unit system).</summary>
        Custom = 4,

        INVALID = 5,
        EE_INVALID = INVALID,
    }
}
