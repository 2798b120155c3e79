using System.Collections.Generic;
using System.IO.Ports;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE671D-Series (UW Water) configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    // ReSharper disable once IdentifierTypo - UW
    internal class EE671D : DeviceConfigurationBase
    {
        ///<inheritdoc/>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>();

        /// <see cref="DeviceConfigurationBase.ComBaudRates"/>
        public override IReadOnlyCollection<int> ComBaudRates => [9600, 19200, 38400];

        /// <see cref="DeviceConfigurationBase.ComStopBits"/>
        public override IReadOnlyCollection<StopBits> ComStopBits => [StopBits.One];

        ///<inheritdoc/>
        public override BusProtocolType CustomerBusProtocol => BusProtocolType.NoneOrCustomerSpecific16;

        /// <inheritdoc/>
        public override IReadOnlyDictionary<MVCode, Common.Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Common.Limit<double>>
                                     {
                                         [MVCode.Temperature] = new Common.Limit<double>(-273.1, 382.2),
                                         [MVCode.Pressure] = new Common.Limit<double>(0, 20),
                                     });

        /// <inheritdoc/>
        public override HashSet<DeviceFeature> DefaultFeatures =>
            base.DefaultFeatures.Append(DeviceFeature.CustomerCalibration,
                                        DeviceFeature.FactorySettings,
                                        DeviceFeature.ImportExport,
                                        DeviceFeature.LiveValues);

        ///<inheritdoc/>
        public override string ModelText => "EE671D";

        ///<inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE671D;
    }
}
