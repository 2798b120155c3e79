using System.Text.Json.Serialization;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices;
/// <summary>
/// Description of how a single measured value is requested from the device and checked against
/// limits.
/// </summary>
internal class DataPointConfiguration : IDataPointConfiguration
{
    /// <summary>
    /// Datatype of data point.
    /// </summary>
    public MVDataType DataType { get; set; } = MVDataType.Float;
    /// <summary>
    /// Function code to use for requesting this data point from device.
    /// </summary>
    public ModbusFunc FuncCode { get; set; } = ModbusFunc.ReadInputRegister;
    /// <summary>
    /// Modbus index/address to use for requesting this data point from device.
    /// </summary>
    public int RegisterNumber { get; set; } = 1;
    /// <summary>
    /// Factor by which the value from device has to be divided to get the actual measurement value.
    /// </summary>
    public ushort ScaleFactor { get; set; } = 1;
    public int Id { get; set; }
    public bool IsReadOnly { get; set; }
    public float LimitHysteresis { get; set; }
    public MVCode Measurand { get; set; }
    /// <summary>
    /// Limits and warning suppression are not serialized, so they must be set again after
    /// deserialization.
    /// </summary>
    [JsonIgnore]
    public Limit<double> MeasurandLimit { get; set; }
    public bool MainMeasurand { get; set; }
    public byte? ProbeId { get; set; }
    public ushort? RequestIntervalMs { get; set; }
    public DataPointSourceType SourceType { get; set; }
    [JsonIgnore]
    public bool SuppressLiveValueWarning { get; set; }
    public float WarningMax { get; set; }
    public float WarningMin { get; set; }
}
