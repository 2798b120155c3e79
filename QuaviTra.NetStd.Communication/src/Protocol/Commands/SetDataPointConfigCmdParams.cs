/*
 * Builds the 0xEB sub command that configures one data point: which Modbus source register it
 * reads, how often, its data type, scaling, warning limits and unit.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// 0xEB 181 258
/// </summary>
public class SetDataPointConfigCmdParams : EECmd0xEBParamBase
{
    public SetDataPointConfigCmdParams(
        byte dpIdx,
        byte probeIdx,
        DataPointSourceType sourceType,
        ModbusFunc funcCode,
        ushort sourceRegisterAddr,
        ushort requestIntervallMs,
        QuaviTra.Measurement.MVDataType dataType,
        ushort scaleFactor,
        float warningMin,
        float warningMax,
        float limitHysteresis,
        QuaviTra.Measurement.MVCode unit) :
        base(11, // packet length
            181, // wire command code
            258, // wire sub command code
            dpIdx)
    {
        // The 23-byte payload holds probe, source type and function at 0..2, register address at
        // 3, interval at 5, data type at 7, scale at 8, warning min, max and hysteresis floats at
        // 10, 14 and 18, and the unit at 22.
        var next = new byte[23];
        next[0] = probeIdx;
        next[1] = (byte)sourceType;
        next[2] = (byte)funcCode;
        DataTypeConverter.ByteConverter.CopyToArray(sourceRegisterAddr, next, 3);
        DataTypeConverter.ByteConverter.CopyToArray(requestIntervallMs, next, 5);
        next[7] = (byte)dataType;
        DataTypeConverter.ByteConverter.CopyToArray(scaleFactor, next, 8);
        DataTypeConverter.ByteConverter.CopyToArray(warningMin, next, 10);
        DataTypeConverter.ByteConverter.CopyToArray(warningMax, next, 14);
        DataTypeConverter.ByteConverter.CopyToArray(limitHysteresis, next, 18);
        next[22] = (byte)unit;
        AddPayload(next);
    }

    /// <summary>
    /// Only invalidates the caller specified data point.
    /// </summary>
    public static SetDataPointConfigCmdParams InvalidateDataPoint(byte dpIdx)
    {
        // Resets a data point with neutral values: probe 0, master source, an input-register read
        // at address 0, a 1000 ms interval, scale 1, zero limits and the default type and unit.
        return new SetDataPointConfigCmdParams(
            dpIdx,
            0,
            DataPointSourceType.Master,
            ModbusFunc.ReadInputRegister,
            0,
            1000,
            default,
            1,
            0,
            0,
            0,
            default);
    }
}
