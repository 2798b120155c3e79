/*
 * Checks whether a probe model's default configuration offers a feature, and runs a feature's read
 * or write against a probe through the Modbus submodule tunnel. Both transfer methods follow the
 * same order: silence on, switch the probe to Modbus, hand control to the IProbeFeature, then
 * switch back to PlugThrough and silence off from finally blocks, in reverse order.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features;
using System.Threading.Tasks;
using NLog;

namespace QuaviTra.NetStd.Devices
{
    static class ProbeFeatures
    {
        #region Private Fields

        private static readonly Logger logger = LogManager.GetLogger("ProbeFactory");

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Returns false, with a null config in the out parameter, when no configuration exists for
        /// the model text. Otherwise it returns true only if every bit of feature is set in
        /// DefaultFeatures. For example, a feature with bits 0b011 against defaults 0b001 gives
        /// false, and a zero feature gives true.
        /// </summary>
        public static bool IsAvailable(string probeModelText, DeviceFeature feature,
            out IDeviceConfiguration probeDeviceConfig)
        {
            probeDeviceConfig = EEDeviceFactory.GetConfig(probeModelText);

            if (probeDeviceConfig is null)
            {
                logger.Warn("No configuration for probe " + probeModelText);
                return false;
            }

            return (probeDeviceConfig.DefaultFeatures & feature) == feature;
        }

        public static async Task ReadFeatureAsync(IProbeFeature probeFeature, byte probeBusAddress, IEE31Protocol ee31, IDeviceConfiguration deviceConfig, byte modbusSubmodule)
        {
            try
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, true);

                // The inner finally restores PlugThrough before the outer finally ends silencing,
                // even when the switch or the feature call throws. The exception still reaches the
                // caller.
                try
                {
                    // Switch protocol of requested probe to "generic EE31"
                    await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.Modbus, modbusSubmodule);

                    await probeFeature.ReadFromProbeAsync(ee31, probeBusAddress, modbusSubmodule);
                }
                finally
                {
                    await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.PlugThrough, modbusSubmodule);
                }
            }
            finally
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, false);
            }
        }

        /// <summary>
        /// Follows the same order of steps as ReadFeatureAsync, with the feature writing to the
        /// probe instead of reading from it.
        /// </summary>
        public static async Task WriteFeatureAsync(IProbeFeature probeFeature, byte probeBusAddress, IEE31Protocol ee31, IDeviceConfiguration deviceConfig, byte modbusSubmodule)
        {
            try
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, true);

                try
                {
                    // Switch protocol of requested probe to "generic EE31"
                    await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.Modbus, modbusSubmodule);

                    await probeFeature.WriteToProbeAsync(ee31, probeBusAddress, modbusSubmodule);
                }
                finally
                {
                    await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.PlugThrough, modbusSubmodule);
                }
            }
            finally
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, false);
            }
        }

        #endregion Public Methods
    }
}
