namespace QuaviTra.NetStd.Devices
{
  /// <summary>
  /// List of known device errors comp <see cref="ErrorSeverity"/>.
  /// </summary>
  public enum ErrorCode
  {
    /// <summary>
    /// Currently available errors.
    /// </summary>
    NoError = 0x00,

    /// <summary>
    /// [P][S] Short circuit of voltage output detected.
    /// </summary>
    VoltageOutShortCircuit = 0x01,

    /// <summary>
    /// [P][S] Break of current loop detected (4...20 mA output).
    /// </summary>
    CurrentLoopOpen = 0x02,

    /// <summary>
    /// [S][C] Humidity sensor dirty - clean or exchange sensor!
    /// </summary>
    HumidtySensorDirty = 0x03,

    /// <summary>
    /// [P][S] Misconfiguration of analog output(s).
    /// </summary>
    AnalogOutMisconfig = 0x04,

    /// <summary>
    /// [S] Voltage fault - check power supply and wiring.
    /// </summary>
    InternalVoltageFault = 0x05,

    /// <summary>
    /// [S] Error of external ADC converter.
    /// </summary>
    ExternalADCFault = 0x06,

    /// <summary>
    /// [S][C] Errors of temperature measurement, e.g. offset is too big.
    /// </summary>
    TempMeasFailure = 0x07,

    /// <summary>
    /// [S] Error of humidity frequency measurement, e.g. frequency/communication error.
    /// </summary>
    HumidityFreqMeasFailure = 0x08,

    /// <summary>
    /// [S][C] Errors of humidity sensor measurement, e.g. message id/CRC error.
    /// </summary>
    HumidityMeasFailure = 0x09,

    /// <summary>
    /// [S] Frequency measurement of sensor is unstable.
    /// </summary>
    FreqMeasUnstable = 0x0A,

    /// <summary>
    /// [S] Bake out is in progress, sampling rate is increased.
    /// </summary>
    BakeOutInProgress = 0x0B,

    /// <summary>
    /// [S] Error of resitance sensor (e.d. PT100) measurement.
    /// </summary>
    ResitanceMeasFailure = 0x0C,

    /// <summary>
    /// [S] Device is not factory adjusted.
    /// </summary>
    DeviceNotAdjusted = 0x0D,

    /// <summary>
    /// [S] Pressure measurement failure (reference pressure sensor error).
    /// </summary>
    PressureMeasFailure = 0x0E,

    /// <summary>
    /// [S] CO2 measurement failure (reference CO2 probe error).
    /// </summary>
    CO2MeasFailure = 0x0F,

    /// <summary>
    /// [C] CO2 sensor cell is aging, output is not stable at all, please contact support.
    /// </summary>
    CO2CellAgingInProgress = 0x10,

    /// <summary>
    /// [S] Error of flow measurement, e.g. sensor not connected.
    /// </summary>
    FlowMeasFailure = 0x11,

    /// <summary>
    /// [S] Check configuration of sensor and connectivity (wiring).
    /// </summary>
    SensorMisconfig = 0x12,

    /// <summary>
    /// [S] Possible connectivity issue with the sensor module (e.g. RH/T, Pressure).
    /// </summary>
    SensorNotAvailable = 0x13,

    /// <summary>
    /// [S] Capacity measurement failure (reference capacity sensor error).
    /// </summary>
    CapacityMeasFailure = 0x14,

    /// <summary>
    /// [P][S] Display communication failure - check wiring.
    /// </summary>
    DisplayCommunication = 0x15,

    /// <summary>
    /// [S] Errors of temperature sensor measurement, e.g. offset is too big.
    /// </summary>
    PipeHeaterFailure = 0x16,

    /// <summary>
    /// [P][S] Device is out of operating conditions.
    /// </summary>
    OutOfOperatingConditions = 0x17,

    /// <summary>
    /// [P][S]
    /// </summary>
    SimulationsModeActive = 0x18,

    /// <summary>
    /// [P][S]
    /// </summary>
    CondensationDetected = 0x19,

    /// <summary>
    /// Logging to the memory of the device is active (code not known, next free one).
    /// </summary>
    LogToMemoryActive = 0x1A,

    /// <summary>
    /// [P][S] Power supply (USB) of the device has a failure (not stable).
    /// </summary>
    PowerSupplyFailure = 0x20,

    /// <summary>
    /// Product specific error codes that are not comp EE31
    /// specification.
    /// </summary>
    ProductSpecific = 0x80,

    /// <summary>
    /// The last value of the rang which is reserved for
    /// product specific error codes.
    /// </summary>
    ProductSpecificEnd = 0xff,

    /// <summary>
    /// An unknown error (not comp. to EE31 specification).
    /// </summary>
    Unknown = -1,
  }
}
