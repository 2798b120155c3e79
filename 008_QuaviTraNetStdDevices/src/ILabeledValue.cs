namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Pairs a display label with a value. Only this assembly can set the value.
    /// </summary>
    public interface ILabeledValue<T>
    {
        string Label { get; }
        /// <summary>
        /// The internal setter keeps outside callers from changing the value.
        /// </summary>
        T Value { get; internal set;}
    }

    public interface ILabeledValue : ILabeledValue<string>
    {
    }
}
