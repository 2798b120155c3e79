using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE660D-Series configuration</summary>
    // ReSharper disable once InconsistentNaming - this is how it is defined in product naming
    internal class EE660D : EE660
    {
        /// <inheritdoc/>
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>();

        ///<inheritdoc/>
        public override IEECmdConverters? CmdConverters { get; } = null;

        /// <summary>default comm port baudrates</summary>
        /// <remarks>removed 300, 600 and 1200</remarks>
        public override IReadOnlyCollection<int> ComBaudRates => [9600, 19200, 38400, 57600, 76800, 115200];

        ///<inheritdoc/>
        public override BusProtocolType CustomerBusProtocol => BusProtocolType.NoneOrCustomerSpecific11;

        ///<inheritdoc/>
        public override string ModelText => "EE660D";

        ///<inheritdoc />
        public override string GetCustomDeviceName(IEnumerable<MVCode>? supportedMeasurands) =>
            AppResources.deviceName_EE660D;

        ///<inheritdoc />
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode>? supportedMeasurands) => [];
    }
}
