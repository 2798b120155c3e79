namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Pairs a display label with a value. Only this assembly can set the value.
    /// </summary>
    public interface ILabeledValue<T>
    {
        string Label { get; }
        /// <summary>
        /// Read-only here so outside callers cannot change the value through this interface.
        /// </summary>
        T Value { get; }
    }

    public interface ILabeledValue : ILabeledValue<string>
    {
    }
}
