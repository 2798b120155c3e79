/*
 * Base device for MCP2221 boards reached over Modbus, holding a nullable protocol shared by its
 * methods. With a null protocol, ReadDeviceInfo leaves ModelText and Serial unset and
 * ReadMeasurandsAsync returns NaN placeholders instead of reading. With a protocol it reads the
 * device name and serial, and the temperature in Celsius, Fahrenheit and Kelvin. The
 * measurement-mode and settings features are not supported here and throw on access.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;

namespace QuaviTra.NetStd.Devices.MCP2221;
internal class McpDeviceBase : IMcpDevice
{
    protected IModbusProtocol? _modbus;
    /// <summary>
    /// AvailableFeatures returns this same set instance, so any change a caller makes to it changes
    /// the device's set.
    /// </summary>
    protected HashSet<Devices.Features.DeviceFeature> _availableFeatures = new HashSet<Devices.Features.DeviceFeature>
                                                                {
                                                                    Devices.Features.DeviceFeature.Basic,
                                                                    Devices.Features.DeviceFeature.CsvDataLogging,

                                                                };

    public McpDeviceBase(IModbusProtocol? modbus)
    {
        _modbus = modbus;
    }
    public virtual HashSet<Devices.Features.DeviceFeature> AvailableFeatures => _availableFeatures;

    public IModbusProtocol? ModbusProtocol => _modbus;

    /// <summary>
    /// Both stay null until ReadDeviceInfo has run with a protocol.
    /// </summary>
    public String ModelText { get; protected set; } = null!;
    public String Serial { get; protected set; } = null!;

    public virtual IReadOnlyCollection<(MVCode mVCode, Common.Limit<double> limit, MVCode? alsoApliesTo)> AvailableMVCodes => [
        (MVCode.Temperature, new Common.Limit<double> (-40, 60), null),
        (MVCode.Humidity, new Common.Limit<double>(-40, 140),null),
        (MVCode.Dewpoint, new Common.Limit<double>(0, (60 + Globals.ZERO_CELCIUS)), null)];

    public IMeasurementModesFeature MeasurementModes => throw new NotSupportedException();

    public Features.SensorSettings.ISensorSettingsFeature SensorSettings => throw new NotSupportedException();

    public async Task ReadDeviceInfo()
    {
        await Task.Run(async () =>
        {
            if (ModbusProtocol is null)
            {
                return;
            }

            // The name is read before the serial; if the serial read throws, ModelText is already
            // set and the exception reaches the awaiting caller.
            ModelText = await DeviceInfo.GetDeviceNameAsync(ModbusProtocol);
            Serial = await DeviceInfo.GetSerialNumberAsync(ModbusProtocol);

            return;
        });
        

        
    }

    /// <summary>
    /// This method is not virtual; EE895EvalBoard hides it with its own method.
    /// </summary>
    public async Task<IReadOnlyDictionary<Measurement.MVCode, double>> ReadMeasurandsAsync()
    {
        if (ModbusProtocol is null)
        { 
            return new Dictionary<MVCode, double>()
            {
                { MVCode.Temperature,Double.NaN},
                { MVCode.Humidity, Double.NaN },
                { MVCode.Dewpoint, Double.NaN },
            }; 
        }

        // The three reads run in sequence, and the result keys come from each read's code, so the
        // initializer throws on a duplicate key.
        var tempC = await MeasurementT.ReadDegreesCelciusAsync(ModbusProtocol);
        var tempF = await MeasurementT.ReadDegreesFarenheitAsync(ModbusProtocol);
        var tempK = await MeasurementT.ReadDegreesKelvinAsync(ModbusProtocol);

        return new Dictionary<MVCode, double>()
        {
            { tempC.mvCode,tempC.measuredValue},
            { tempF.mvCode, tempF.measuredValue },
            { tempK.mvCode, tempK.measuredValue },
        };
    }
}
