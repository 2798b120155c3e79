/*
 * Holds a measurement interval that is read from and written to the device through the EE31 time
 * configuration at one index. The device stores a raw 16-bit count, and Value is that count scaled
 * by Factor. Label and Unit are looked up from their resource keys on every access, so they follow
 * the current language.
 */
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Communication.Protocol;

namespace QuaviTra.NetStd.Devices
{
    internal class MeasurementIntervalFeature :
            IMeasurementInterval,
            IDeviceFeature
    {
        public DeviceFeature Type
        {
            get { return DeviceFeature.MeasurementInterval; }
        }

        public string Label
        {
            get { return Globals.GetLocalizedString(LabelResourceKey, null); }
        }

        public string LabelResourceKey { get; set; }

        public double Value { get; set; }

        public Limit<double> ValueLimit { get; set; }

        public string Unit
        {
            get { return Globals.GetLocalizedString(UnitResourceKey, null); }
        }

        public string UnitResourceKey { get; set; }

        public byte EE31_0xD6_Idx { get; set; } = 1;

        public double Factor { get; set; } = 1d;


        public void ReadFromDevice(IEE31Protocol ee31)
        {
            var r = ee31.GetTimeConf(EE31_0xD6_Idx);

            r.ThrowOnFailure();

            // Value is the raw count times Factor, so a raw 30 with Factor 60 reads as 1800.
            Value = r.Value.UInt16 * Factor;
        }

        public void WriteToDevice(IEE31Protocol ee31)
        {
            // The range check runs before any device call, so an out-of-range value throws without
            // writing anything.
            if (!ValueLimit.InRange(Value))
            {
                throw new System.ArgumentOutOfRangeException(nameof(Value));
            }
            // Divides by Factor and adds 0.5 so the cast to ushort rounds half up. With Factor 10,
            // a Value of 95 gives 9.5 + 0.5 = 10.
            ee31.SetTimeConf(
                    EE31_0xD6_Idx,
                    new EE31Value
                    {
                        UInt16 = (ushort)((Value / Factor) + 0.5),
                    }
                    ).ThrowOnFailure();
        }
    }
}
