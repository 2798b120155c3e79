using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE610AAZ-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE610AAZ : EE610A
    {
        ///<inheritdoc/>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                        {
                                                                            { 0xE601, "EE6x0-AZ" } // EE600DAZ, EE610DAZ
                                                                        };

        ///<inheritdoc/>
        public override string ModelText => base.ModelText + "-" + "AZ";

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE610AAZ;

        /// <summary>autozero characteristics of this feature</summary>
        /// <remarks>EE41-AZ Autozero function</remarks>
        public override AutoZero? AutoZeroSettings { get; } = new AutoZero();
    }
}
