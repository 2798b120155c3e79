using System.Collections.Generic;

using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE660-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE660 : EE650
    {
        ///<inheritdoc/>
        public override string ModelText => "EE660";

        /// <inheritdoc/>
        public override bool DisplayLineDisabling => false;

        /// <inheritdoc/>
        public override bool DisplayLinesReadOnly => true;

        /// <inheritdoc/>
        public override bool OutputMeasurementRangeReadOnly => true;

        /// <inheritdoc/>
        public override bool OutputMinMaxReadOnly => false;

        /// <inheritdoc/>
        public override bool OutputMinMaxHideInfo => false;

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE660;

        /// <inheritdoc />
        public override IReadOnlyDictionary<int, string> OutputDescriptionResource { get; } =
            new Dictionary<int, string>
            {
                { 1, "analogOut_Description_Current" },
                { 2, "analogOut_Description_Voltage" }
            };
    }
}
