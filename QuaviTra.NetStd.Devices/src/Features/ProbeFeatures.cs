/*
 * Reads and writes probe features through a host device that tunnels EE31 commands to a probe on
 * its bus. IsAvailable resolves a probe's configuration from its model text and checks whether
 * that configuration lists the requested feature. ReadFeatureAsync and WriteFeatureAsync follow
 * the same sequence when the feature's SwitchToEE31 flag is set: silence the device's Modbus
 * traffic, switch the probe to EE31 slave mode, perform the transfer, switch the probe back to
 * Modbus, and lift the silence. Features without the flag are transferred directly with no
 * switching.
 */
using Microsoft.Extensions.Logging;

using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices.Features
{
   internal static class ProbeFeatures
   {
      private static readonly ILogger _logger = LogManager.GetLogger("ProbeFactory");
      public static bool IsAvailable(string probeModelText, DeviceFeature feature,
                                     out IDeviceConfiguration probeDeviceConfig)
      {
         // A model text with no known configuration yields false and leaves the out parameter
         // null, so callers must check the return value before using the configuration.
         probeDeviceConfig = EEDeviceFactory.GetConfig(probeModelText);
         if (probeDeviceConfig == null)
         {
            _logger.LogWarning("No configuration for probe {probeModelText}", probeModelText);
            return false;
         }
         return probeDeviceConfig.DefaultFeatures.Contains(feature);
      }

      public static async System.Threading.Tasks.Task ReadFeatureAsync(IProbeFeature probeFeature, byte probeBusAddress,
                                                     IEE31Protocol ee31, IDeviceConfiguration deviceConfig,
                                                     byte modbusSubmodule)
      {
         // The outer try/finally ensures Modbus silencing is lifted even if switching or reading
         // throws. It also runs when silencing itself failed.
         try
         {
            if (probeFeature.SwitchToEE31)
            {
               await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, true);
            }
            // The inner finally returns the probe to Modbus before the outer finally lifts the
            // silence, so the probe is back on Modbus before normal traffic resumes.
            try
            {
               if (probeFeature.SwitchToEE31)
               {
                  await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.EE31Slave, modbusSubmodule);
               }
               // ReadFromProbeAsync fills the feature object's own properties from the probe's
               // replies.
               await probeFeature.ReadFromProbeAsync(ee31, probeBusAddress, modbusSubmodule);
            }
            finally
            {
               if (probeFeature.SwitchToEE31)
               {
                  await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.Modbus, modbusSubmodule);
               }
            }
         }
         finally
         {
            if (probeFeature.SwitchToEE31)
            {
               await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, false);
            }
         }
      }

      /// <summary>
      /// Uses the same silence, switch, transfer and restore sequence as ReadFeatureAsync, but
      /// sends the feature's current values to the probe.
      /// </summary>
      public static async System.Threading.Tasks.Task WriteFeatureAsync(IProbeFeature probeFeature, byte probeBusAddress,
                                                      IEE31Protocol ee31, IDeviceConfiguration deviceConfig,
                                                      byte modbusSubmodule)
      {
         try
         {
            if (probeFeature.SwitchToEE31)
            {
               await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, true);
            }
            try
            {
               if (probeFeature.SwitchToEE31)
               {
                  await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.EE31Slave, modbusSubmodule);
               }
               await probeFeature.WriteToProbeAsync(ee31, probeBusAddress, modbusSubmodule);
            }
            finally
            {
               if (probeFeature.SwitchToEE31)
               {
                  await TunnelHelper.SwitchProtocolAsync(ee31, probeBusAddress, BusProtocolType.Modbus, modbusSubmodule);
               }
            }
         }
         finally
         {
            if (probeFeature.SwitchToEE31)
            {
               await TunnelHelper.SilenceModbusCommunicationAsync(ee31, deviceConfig, false);
            }
         }
      }
   }
}
