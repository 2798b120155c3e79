namespace QuaviTra.NetStd.Devices.Features
{
    /// <summary>
    /// Counts how often the sensing element has been exchanged.
    /// </summary>
    public interface ISensingElementExchangeCounter
    {
        /// <summary>
        /// Gets the counter.
        /// </summary>
        int Counter { get; }

        /// <summary>
        /// Gets or sets the value the counter will be reset to.
        /// </summary>
        int? ResetToCounter { get; set; }
    }
}
