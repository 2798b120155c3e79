using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE610A_BI configuration with autozero</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE610A_BI_AZ : EE610A_BI
    {
        /// <inheritdoc />
        public override string ModelText => base.ModelText + "-AZ";

        ///<inheritdoc />
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE610A_BI_AZ;

        /// <summary>autozero characteristics of this feature</summary>
        /// <remarks>EE41-AZ Autozero function</remarks>
        public override AutoZero? AutoZeroSettings { get; } = new AutoZero();
    }
}
