/*
 * A Modbus register value with its measurand code and the limits its Value is expected to stay
 * within.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface IModbusMapValue : ICloneable
    {
        ushort RegisterNumber { get; }

        MVCode Code { get; }

        Limit<double> ValueLimits { get; }

        double Value { get; set; }
    }
}
