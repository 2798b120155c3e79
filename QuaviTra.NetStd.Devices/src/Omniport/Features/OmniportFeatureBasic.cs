using System;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Omniport.Features
{
    /// <summary>
    /// Properties and methods for all Omniports.
    /// </summary>
    /// <remarks>
    /// This is a basic information about device characteristics.<br />
    /// This feature can and will be assigned to any device.
    /// </remarks>
    internal class OmniportFeatureBasic : OmniportFeature
    {
        /// <summary>
        /// Returns <see cref="DeviceFeature"/>.Basic.
        /// </summary>
        public override DeviceFeature DeviceFeature
        {
            get { return DeviceFeature.Basic; }
        }

        public LabeledValue SerialNumber
        {
            get;
            private set;
        }

        public string Type
        {
            get;
            private set;
        }

        public FirmwareInfo FirmwareRev
        {
            get;
            private set;
        }

        public OmniportManufacturer Manufacturer
        {
            get;
            private set;
        }

        /// <summary>
        /// Sends one device-information command and fills every property from its reply; the reply
        /// is returned to the caller.
        /// </summary>
        internal override async Task<OmniportCommandResult> ReadFromDeviceAsync(IOmniportProtocol protocol, OmniportFeatureBasic basicInformation = null)
        {
            GetDeviceInformationResult result = await protocol.SendCommandAsync(new GetDeviceInformation());

            SerialNumber = new LabeledValue
            {
                PropertyName = nameof(SerialNumber),
                Value = result.Serial,
            };

            FirmwareRev = new FirmwareInfo
            {
                Rev = new LabeledValue
                {
                    PropertyName = nameof(FirmwareRev),
                    Value = result.Version
                }
            };

            // The default is QuaviTra; only a first manufacturer field equal to "Pall" in any case
            // selects Pall.
            Manufacturer = OmniportManufacturer.QuaviTra;

            // Throws if the reply carries no first manufacturer field.
            if (result.Manufacturer1.Equals("Pall", StringComparison.OrdinalIgnoreCase))
            {
                Manufacturer = OmniportManufacturer.Pall;
            }

            Type = result.Type;

            return result;
        }
    }
}
