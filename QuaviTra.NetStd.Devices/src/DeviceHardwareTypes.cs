namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// Device models (names used as model texts) and the hardware component type of a main board.
  /// </summary>
  public enum DeviceType : byte
  {
    MB = 1,
    HTP501,
    HTS201,
    HTS401A,
    HTS401D,
  }

  /// <summary>
  /// Component of a hardware configuration entry (command GetHardwareConf).
  /// </summary>
  public enum DeviceHardwareComponent : byte
  {
    RelayOut = 1,
    ModbusSubdevice = 0,
  }

  /// <summary>
  /// Category of a RelayOut hardware component.
  /// </summary>
  public enum RelayType : byte
  {
    Relay = 0,
    AnalogOut = 1,
  }

  /// <summary>
  /// Category of a Modbus subdevice hardware component.
  /// </summary>
  public enum DeviceCategory : byte
  {
    Undefined = 0,
  }

  /// <summary>
  /// Type of a Modbus subdevice hardware component.
  /// </summary>
  public enum SubdeviceType : byte
  {
    RootProbe = 0,
  }

  /// <summary>
  /// Source type of a data point configuration.
  /// </summary>
  public enum ModbusRegisterType : byte
  {
    Invalid = 0xFF,
  }
}
