/*
 * Provides the device object for devices that carry no configuration, deriving from EEDeviceBase
 * with the general IDeviceConfiguration type argument and implementing IEEDevice. The constructor
 * passes the device's identity text, hardware code, boot and network flags and transmission layer
 * straight to the base class, with null as the final base argument. Every feature property,
 * settings method and protected base-class override declared here throws NotImplementedException,
 * so this type offers only what EEDeviceBase itself provides. Callers working through IEEDevice
 * need to know they hold this type before touching any of these members.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Common implementation for device classes without configurations.
/// </summary>
internal class EEDeviceNoConfig : EEDeviceBase<Configuration.IDeviceConfiguration>, IEEDevice
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EEDeviceNoConfig"/> class.
    /// </summary>
    /// <param name="uniqueID">The unique identifier of the device.</param>
    /// <param name="modelText">The text of the device model.</param>
    /// <param name="serialNumber">The serial number of the device.</param>
    /// <param name="hwCode">The hardware code of the device.</param>
    /// <param name="isBootloader">Flag which indicates the device is in boot mode.</param>
    /// <param name="isNetwork">Flag which indicates the device is a remote (network) device.</param>
    /// <param name="commInterface">The communication interface to use for the device.</param>
    public EEDeviceNoConfig(string uniqueID, string modelText, string serialNumber, ushort hwCode,
        bool isBootloader, bool isNetwork, ITransmissionLayer commInterface)
        : base(uniqueID, modelText, serialNumber, hwCode, isBootloader, isNetwork, commInterface, null)
    { }

    /// <summary>
    /// Each of these properties throws on every read, not at construction, so the object can be
    /// created and passed around freely; the exception appears only when a caller actually reads
    /// one of them through IEEDevice.
    /// </summary>
    public IProbeSimulation ProbeSimulationSettings => throw new NotImplementedException();
    public I2C.Features.Heating.IConstantCurrentHeatingFeature ConstantCurrentHeating => throw new NotImplementedException();
    public I2C.Features.MeasurementMode.IMeasurementModeComplexFeature MeasurementModeComplex => throw new NotImplementedException();
    public I2C.Features.MeasurementMode.IMeasurementModeFeature MeasurementMode => throw new NotImplementedException();
    public MCP2221.Features.MeasurementModes.IMeasurementModesFeature Mcp2221MeasurementModes => throw new NotImplementedException();
    public MCP2221.Features.SensorSettings.ISensorSettingsFeature Mcp2221SensorSettings => throw new NotImplementedException();
    public Ethernet.Features.Probes.IBaseStationProbesFeature BaseStationProbes => throw new NotImplementedException();
    public Ethernet.Features.Transmitters.IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotImplementedException();
    public Ethernet.Features.ConnectedDevices.IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotImplementedException();

    /// <summary>
    /// These methods are not marked async, so the exception is thrown at the moment of the call
    /// rather than stored in a returned Task; a caller that awaits sees it at the call expression
    /// itself, before any await runs.
    /// </summary>
    public Task AuthenticateAsync(AuthLevel authLevel, string authPwd)
    {
        throw new NotImplementedException();
    }

    public Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The getters and setters for analog outputs, customer interface, low-flow cut-off, display,
    /// sensing element, relay outputs, probe simulation and differential pressure settings all
    /// behave the same way, throwing synchronously on every call regardless of the arguments
    /// passed.
    /// </summary>
    public Task<IReadOnlyCollection<Features.IAnalogOutputConfiguration>> GetAnalogOutputsAsync()
    {
        throw new NotImplementedException();
    }

    public ICustomerInterfaceSettings GetCustomerInterfaceSettings()
    {
        throw new NotImplementedException();
    }

    public Task<Features.ILowFlowCutOff> GetLowFlowCutOff()
    {
        throw new NotImplementedException();
    }

    public Task<(Features.IDisplaySettings, IReadOnlyCollection<Features.IDisplayWindowLine>)> GetDisplaySettingsAsync()
    {
        throw new NotImplementedException();
    }

    public Task<Features.ISensingElement> GetSensingElementSettingsAsync()
    {
        throw new NotImplementedException();
    }

    public Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings)
    {
        throw new NotImplementedException();
    }

    public Task SetDisplaySettingsAsync(Features.IDisplaySettings displaySettings, IReadOnlyCollection<Features.IDisplayWindowLine> displayWindowLines)
    {
        throw new NotImplementedException();
    }

    public Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync()
    {
        throw new NotImplementedException();
    }

    public Task SetSensingElementSettingsAsync(Features.ISensingElement sensingElement)
    {
        throw new NotImplementedException();
    }

    public Task SetProbeSimulationAsync(IProbeSimulation probeSimulation)
    {
        throw new NotImplementedException();
    }

    public Task SetDifferentialPressureApplicationSettingsAsync(Features.IDifferentialPressureApplications applicationSettings)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The remaining members override hooks of EEDeviceBase for measurand coding and calibration;
    /// each throws, so any base-class path that reaches one of them fails with
    /// NotImplementedException for this device.
    /// </summary>
    protected override byte GetMVCodeOrIndex(IDataPointConfiguration value)
    {
        throw new NotImplementedException();
    }

    protected override Task SetCalibrationDataAsync(IDataPointConfiguration dataPoint, MVCode mvCode, float offset, float gain, float lower, float upper, DateTime date)
    {
        throw new NotImplementedException();
    }

    protected override Task<IEnumerable<CalibrationData>> GetCalibrationDataAsync()
    {
        throw new NotImplementedException();
    }

    protected override Task<double?> GetMeasurementValueForCalibrationAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib)
    {
        throw new NotImplementedException();
    }
}
