/*
 * Mirrors the device's pressure compensation switch through EE31 mode configuration at a settable
 * index. Reading counts any nonzero byte as enabled, while writing sends one of two configurable
 * values.
 */
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices
{
    internal class PressureCompensation : IPressureCompensation
        , IDeviceFeature
    {
        public DeviceFeature Type
        {
            get { return DeviceFeature.PressureCompensation; }
        }

        public bool Enabled { get; set; }

        public byte EE31_0xD5_Idx { get; set; } = 143;

        public EE31Value EE31_0xD5_EnabledValue { get; set; }
            = new EE31Value { Byte = 2 };

        public EE31Value EE31_0xD5_DisabledValue { get; set; }
            = new EE31Value { Byte = 0 };

        public void ReadFromDevice(IEE31Protocol ee31)
        {
            var r = ee31.GetModeConf(new GetModeConfCmdParams(EE31_0xD5_Idx));

            r.ThrowOnFailure();

            // Any nonzero byte reads as enabled, even one that differs from
            // EE31_0xD5_EnabledValue.
            Enabled = r.Value.Byte != 0;

        }

        public void WriteToDevice(IEE31Protocol ee31)
        {
            // The full configured value is always sent, so reading and then writing replaces any
            // other nonzero device byte with EE31_0xD5_EnabledValue.
            ee31.SetModeConf(new SetModeConfCmdParams(
                EE31_0xD5_Idx,
                Enabled ? EE31_0xD5_EnabledValue : EE31_0xD5_DisabledValue))
                .ThrowOnFailure();

        }
    }
}
