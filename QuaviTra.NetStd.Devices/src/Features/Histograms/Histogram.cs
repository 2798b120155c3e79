namespace QuaviTra.NetStd.Devices.Features.Histograms
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    /// <summary>
    /// Represents a histogram.
    /// </summary>
    internal class Histogram : IHistogram
    {
        #region Fields

        /// <summary>
        /// Title, units, type, reset message and the user-resettable flag are all read through from
        /// this record.
        /// </summary>
        private readonly HistogramConfiguration _configuration;

        /// <summary>
        /// Null when the device has no reset command.
        /// </summary>
        private readonly Func<byte, Task>? _resetFunc;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Histogram"/> class.
        /// </summary>
        /// <param name="nr">
        /// The histogram number.
        /// </param>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        /// <param name="values">
        /// The values.
        /// </param>
        /// <param name="resetFunc">
        /// The reset function.
        /// </param>
        public Histogram(
            int nr,
            HistogramConfiguration configuration,
            IReadOnlyCollection<HistogramValueDTO> values,
            Func<byte, Task>? resetFunc)
        {
            this.Nr = nr;
            this._configuration = configuration;
            this.Values = values;
            this._resetFunc = resetFunc;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the histogram number.
        /// </summary>
        public int Nr { get; }

        /// <summary>
        /// Gets the reset message.
        /// </summary>
        [NotNull]
        public string ResetMessage => this._configuration.ResetMessage;

        /// <summary>
        /// Gets the histogram title.
        /// </summary>
        [NotNull]
        public string Title => this._configuration.Title;

        /// <summary>
        /// Gets the histogram type.
        /// </summary>
        public HistogramType Type => this._configuration.Type;

        /// <summary>
        /// Gets the unit X.
        /// </summary>
        [NotNull]
        public string UnitX => this._configuration.UnitX;

        /// <summary>
        /// Gets the unit Y.
        /// </summary>
        [NotNull]
        public string UnitY => this._configuration.UnitY;

        /// <summary>
        /// Gets a value whether the histogram is user resettable.
        /// </summary>
        public bool UserResettable => this._configuration.UserResettable;

        /// <summary>
        /// Gets the values list.
        /// </summary>
        public IReadOnlyCollection<HistogramValueDTO> Values { get; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Resets the histogram values.
        /// </summary>
        /// <exception cref="System.NotSupportedException">
        /// Is thrown if no reset function is set.
        /// </exception>
        public async Task ResetAsync()
        {
            // A missing reset function means the device offers no reset. The call then fails
            // instead of returning quietly, so callers can tell that nothing was cleared.
            if (this._resetFunc == null)
            {
                throw new NotSupportedException();
            }

            // Only the configured command index goes to the device; the supplied function decides
            // how that index becomes a device command. Values is never reassigned, so after the
            // reset completes this object still holds the values read before it.
            await this._resetFunc.Invoke(this._configuration.ResetCmdIndex);
        }

        #endregion
    }
}
