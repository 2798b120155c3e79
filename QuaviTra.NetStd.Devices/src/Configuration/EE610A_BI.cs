using System.Collections.Generic;

using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE610A-Series configuration with brain interface</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE610A_BI : EE610A
    {
        ///<inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                        {
                                                                            { 0x60AB, "EE6x0A-BI" } // EE610A-BI
                                                                        };

        ///<inheritdoc />
        public override string ModelText => "EE610A-BI";

        ///<inheritdoc />
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE610A_BI;
    }
}
