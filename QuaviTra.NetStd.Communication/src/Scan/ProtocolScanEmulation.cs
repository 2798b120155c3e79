/*
 * Builds scan results from the built-in emulated device definitions instead of real hardware. Each
 * definition that passes the optional bus address filter gets its own emulation transmission layer
 * and EE31 protocol. The work is synchronous and is wrapped in an already completed task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Scan
{
    internal class ProtocolScanEmulation : ProtocolScanBase
    {
        public ushort? BusAddrToScanFor { get; set; }

        public EmulationSettings Emulation { get; set; }

        protected override Task<ProtocolScanResult> DoScanAsync()
        {
            //Scan all currently supported emulation devices
            var lstEE31TransLayer = new List<ProtocolScanResultEE31>();
            foreach (var emuDev in EmulationDeviceFactory.DeviceDefinitions(false, false))
            {
                // Each emulated device resets the deadline, so this only ends the loop if building
                // one device takes longer than TimeoutMs.
                if (IsTimeout == true)
                {
                    break;
                }

                // A null filter accepts every definition; otherwise only definitions with exactly
                // this bus address are kept.
                if (BusAddrToScanFor != null && emuDev.BusAddr != BusAddrToScanFor)
                {
                    continue;
                }

                // Per-device settings are combined with the shared emulation settings, and the
                // connection is made before the protocol is handed out.
                var tLayerEmulation = TransmissionLayerFactory.GetTransmissionLayerEmulation(
                    new EmulationSettings(emuDev, Emulation));
                tLayerEmulation.EnsureConnection();

                lstEE31TransLayer.Add(new ProtocolScanResultEE31(
                    EmulationDeviceFactory.GetUniqueId(emuDev))
                {
                    ModelText = emuDev.ModelText,
                    HWCode = emuDev.HWCode,
                    IsBootloader = false,
                    EE31 = EECommProtocolFactory.GetEE31Protocol(tLayerEmulation)
                });

                ResetTimeout();
            }

            return Task.FromResult(new ProtocolScanResult(lstEE31TransLayer.ToArray()));
        }
    }
}
