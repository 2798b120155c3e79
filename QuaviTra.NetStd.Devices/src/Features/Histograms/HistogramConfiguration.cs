namespace QuaviTra.NetStd.Devices.Features.Histograms
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Represents a histogram configuration.
    /// </summary>
    /// <remarks>
    /// Initializes a new instance of the <see cref="HistogramConfiguration"/> class.
    /// </remarks>
    /// <param name="Title">
    /// The histogram title.
    /// </param>
    /// <param name="UnitX">
    /// The unit x.
    /// </param>
    /// <param name="UnitY">
    /// The unit y.
    /// </param>
    /// <param name="Type">
    /// The type.
    /// </param>
    /// <param name="Categories">
    /// The categories.
    /// </param>
    /// <param name="ResetCmdIndex">
    /// The reset cmd index.
    /// </param>
    /// <param name="ResetMessage">
    /// The reset message.
    /// </param>
    /// <param name="UserResettable">
    /// The user resettable.
    /// </param>
    internal record HistogramConfiguration(
        string Title,
        string UnitX,
        string UnitY,
        HistogramType Type,
        ReadOnlyCollection<(int lower, int upper)>? Categories,
        byte ResetCmdIndex,
        string ResetMessage,
        bool UserResettable);
}
