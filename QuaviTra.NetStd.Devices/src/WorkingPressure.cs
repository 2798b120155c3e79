/*
 * Reads and writes the device's working pressure, which travels over EE31 in mbar, converting it
 * to and from the chosen Unit through MeasValue. FactoryUnit, FactoryValue, Units and ValueLimit
 * are plain settable properties that the two transfer methods do not use.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices
{
    internal class WorkingPressure : IWorkingPressure
        , IDeviceFeature
    {
        public DeviceFeature Type
        {
            get { return DeviceFeature.WorkingPressure; }
        }

        public MVCode FactoryUnit { get; set; }

        public double FactoryValue { get; set; }

        public IReadOnlyCollection<MVCode> Units { get; set; }

        public MVCode Unit { get; set; }

        public double Value { get; set; }

        public Limit<double> ValueLimit { get; set; }

        public void ReadFromDevice(IEE31Protocol ee31)
        {
            var r = ee31.GetAirPressure();

            r.ThrowOnFailure();

            var m = new MeasValue(
                MVCode.Process_Pressure_NormUnit_mbar, MVOrigin.Measured,
                r.AirPressureMbar);

            // Converts the mbar reading into the current Unit. Unit is then taken back from
            // m.Code, so it holds whatever code the conversion ended on.
            m.EnsureMVCode(Unit);

            Unit = m.Code;
            Value = m.Value;
        }

        public void WriteToDevice(IEE31Protocol ee31)
        {
            var m = new MeasValue(
                Unit, MVOrigin.Measured, Value);

            // Value is converted from Unit back to mbar and narrowed to float for the command.
            m.EnsureMVCode(MVCode.Process_Pressure_NormUnit_mbar);

            ee31.SetAirPressure(
                    new SetAirPressureCmdParams((float)m.Value))
                .ThrowOnFailure();
        }
    }
}
