namespace QuaviTra.NetStd.Devices
{
  using QuaviTra.Measurement;
  using QuaviTra.NetStd.Communication.Protocol;
  using QuaviTra.NetStd.Communication.Protocol.Commands;
  using QuaviTra.NetStd.Devices.Common;

  /// <summary>
  /// Represents a readable configuration of a data point.
  /// </summary>
  /// <seealso cref="QuaviTra.NetStd.Devices.Common.IReadOnlyConfiguration" />
  public interface IDataPointConfiguration : IReadOnlyConfiguration
  {
    /// <summary>
    /// Gets or sets the measurand type.
    /// </summary>
    /// <value>
    /// The measurand <see cref="MVCode"/>.
    /// </value>
    MVCode Measurand { get; set; }

    /// <summary>
    /// Gets the possible limit of the measurand.
    /// </summary>
    /// <value>
    /// The <see cref="Limit{double}"/> object.
    /// </value>
    Limit<double> MeasurandLimit { get; }

    /// <summary>
    /// Indicates, if the measurand is the main value of the device.
    /// </summary>
    /// <value>
    /// <c>true</c> if this instance is the main value; otherwise, <c>false</c>.
    /// </value>
    /// <remarks>
    /// The main value is the most important measured value of the device.
    /// </remarks>
    bool MainMeasurand { get; }

    /// <summary>
    /// Gets the probe Id of sensors that have multiple probes.
    /// </summary>
    /// <value>
    /// The probe Id. It can be <c>NULL</c> if the device does not
    /// support multiple probes for sensors.
    /// </value>
    byte? ProbeId { get; }

    /// <summary>
    /// Gets or sets a value indicating whether to suppress the live value warning.
    /// </summary>
    /// <value>
    ///   <c>true</c> if the live value warning is to suppress; otherwise, <c>false</c>.
    /// </value>
    bool SuppressLiveValueWarning { get; set; }

    /// <summary>
    /// Gets or sets the request interval in ms.
    /// </summary>
    /// <value>
    /// The request interval in ms.
    /// </value>
    ushort? RequestIntervalMs { get; set; }

    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    int Id { get; }

    /// <summary>
    /// Gets or sets the type of the data.
    /// </summary>
    /// <value>
    /// The type of the data.
    /// </value>
    MVDataType DataType { get; set; }

    /// <summary>
    /// Gets or sets the modbus function code.
    /// </summary>
    /// <value>
    /// The modbus function code.
    /// </value>
    ModbusFunc FuncCode { get; set; }

    /// <summary>
    /// Gets or sets the hysteresis for limit checking in percent.
    /// </summary>
    /// <value>
    /// The hysteresis in percent for synchronous limit checking.
    /// </value>
    /// <remarks>
    /// Hysteresis percentage should be set if a data point shall be checked for limits synchronously with the corresponding live value or
    /// if a user is supposed to decide for enabling of limit checking (kind of an advanced setting). <br/>
    /// <br/>
    /// The limit hysteresis setting is also persisted with the loaded device configuration stored on the PC.
    /// </remarks>
    float LimitHysteresis { get; set; }

    /// <summary>
    /// Gets or sets the register number.
    /// Can be 16 bit or 32 bit wide (= two registers).
    /// </summary>
    /// <value>
    /// The register number.
    /// </value>
    int RegisterNumber { get; set; }

    /// <summary>
    /// Gets or sets the scale factor for calculation of measurand and param values.
    /// </summary>
    /// <value>
    /// The scale factor.
    /// </value>
    ushort ScaleFactor { get; set; }

    /// <summary>
    /// Gets or sets the type of the data source.
    /// </summary>
    /// <value>
    /// The type of the data source.
    /// </value>
    DataPointSourceType SourceType { get; set; }

    /// <summary>
    /// Gets or sets the warning minimum value for sensor or output data points.
    /// HINT: Warning Min and Max are used as scaling values for output and relay data points.
    /// </summary>
    /// <value>
    /// The warning minimum.
    /// </value>
    float WarningMin { get; set; }

    /// <summary>
    /// Gets or sets the warning maximum value for sensor or output data points.
    /// HINT: Warning Min and Max are used as scaling values for output and relay data points.
    /// </summary>
    /// <value>
    /// The warning maximum.
    /// </value>
    float WarningMax { get; set; }
  }
}
