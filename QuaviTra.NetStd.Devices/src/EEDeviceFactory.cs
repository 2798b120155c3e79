/*
 * Builds device objects for the supported connection kinds. For the transmission-layer path, it
 * asks the device for its model code and serial number over the EE31 protocol. It then picks a
 * configuration by model code first and by model text second, and returns a device with probes, a
 * configured device, or a device without configuration. The configuration classes are found once
 * by reflection and cached in a static list guarded by one lock, and each lookup creates a new
 * instance. The I²C, Modbus and Ethernet helpers hand off to the device interfaces' factory
 * methods and only log when those return null.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Scan.Omniport;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.I2C;
using QuaviTra.NetStd.Devices.MCP2221;
using QuaviTra.NetStd.Devices.Omniport;
using QuaviTra.NetStd.Devices.Ethernet;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Net.Http;

namespace QuaviTra.NetStd.Devices;

public static class EEDeviceFactory
{
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(EEDeviceFactory));
    /// <summary>
    /// Guards both the one-time fill of deviceConfigs and every read of it; C# lock is re-entrant,
    /// so GetConfig can hold it while LoadConfigs takes it again.
    /// </summary>
    private static readonly object DeviceConfigLock = new();
    /// <summary>
    /// Stays null until the first LoadConfigs call completes, then holds one entry per concrete
    /// configuration class.
    /// </summary>
    private static IReadOnlyCollection<DeviceConfigCreateInfo> deviceConfigs = null;

    #region Public methods

    /// <summary>
    /// Non-Omniport emulations go through the same identification as a real device, with the model
    /// text also serving as the unique ID.
    /// </summary>
    public static async Task<IEEDevice> CreateEmulationDeviceAsync(IEmulationDeviceDefinition emulationDevice, bool emulateTimings, bool isNetwork)
    {
        // Omniport emulations are built directly on a protocol emulation, with no transmission
        // layer.
        if (EmulationDeviceFactory.IsOmniport(emulationDevice))
            return EEComplexDeviceOmniport.Create(new OmniportProtocolEmulation(), emulationDevice.ModelText, emulationDevice.DeviceName, "1234");

        var comm = TransmissionLayerFactory.GetTransmissionLayerEmulation(new EmulationSettings
        {
            EmulationDevice = emulationDevice,
            EmulateTimings = emulateTimings,
            FirstReturnNAK = false // Important with the emulation
        });

        // The link must be up before CreateDeviceAsync sends its EE31 queries.
        comm.EnsureConnection();
        return await CreateDeviceAsync(emulationDevice.ModelText, emulationDevice.ModelText,
                                       emulationDevice.HWCode, false, isNetwork, comm);
    }

    /// <summary>
    /// Device queries that throw are only logged, so a silent device still yields a device object,
    /// at worst an EEDeviceNoConfig with an empty serial.
    /// </summary>
    public static async Task<IEEDevice> CreateDeviceAsync(string uniqueID, string modelText, ushort hwCode,
        bool isBootloader, bool isNetwork, ITransmissionLayer commInterface)
    {
        if (String.IsNullOrEmpty(uniqueID))
            throw new ArgumentNullException(nameof(uniqueID));

        ArgumentNullException.ThrowIfNull(commInterface);

        IDeviceConfiguration config = null;
        var ee31 = EECommProtocolFactory.GetEE31Protocol(commInterface);
        try
        {
            var modelcodeCmdRes = await ee31.GetModelCodeAsync();
            // Any result code other than Success leaves config null, which triggers the model-text
            // fallback below.
            if (modelcodeCmdRes.Code == EECmdResultCode.Success)
                config = GetConfig(modelcodeCmdRes.ModelCode);
        }
        catch (Exception x)
        {
            Logger.LogError(x, "Failed to get ModelCode of device");
        }

        var serialNumber = String.Empty;
        try
        {
            serialNumber = (await ee31.GetSerialAsync(new GetSerialCmdParams(false, false))).Serial;
        }
        catch (Exception x)
        {
            Logger.LogError(x, "Failed to get Serial number of device");
        }

        // Also reached when a model code was read but no configuration declares it.
        if (config == null)
            config = GetConfig(modelText);

        if (config != null)
        {
            // Configurations that can scan probes get the probe-aware device type; all others get
            // the plain configured device.
            if(config is IDeviceConfigScannableProbes scannableConfig)
                return new EEComplexDeviceWithProbes(uniqueID, modelText, serialNumber, hwCode, isBootloader, isNetwork, commInterface, scannableConfig);
            else
                return new EEComplexDevice(uniqueID, modelText, serialNumber, hwCode, isBootloader, isNetwork, commInterface, config);
        }

        if (Logger.IsEnabled(LogLevel.Debug))
            Logger.LogDebug("No configuration for device {modelText}", modelText);


        // Only for an unconfigured bootloader: its model text is replaced by the name that the
        // configurations map to this hardware code, when that name is unambiguous.
        if (isBootloader)
        {
            modelText = GetBootloaderModelTextFromHWCode(hwCode, modelText);
            if (Logger.IsEnabled(LogLevel.Debug))
                Logger.LogDebug("Bootloader model text identified: {modelText}", modelText);
        }

        return new EEDeviceNoConfig(uniqueID, modelText, serialNumber, hwCode, isBootloader, isNetwork, commInterface);
    }

    /// <summary>
    /// Resolves an Omniport-attached sensor by model text only, with hardware code 0, not a
    /// bootloader and network set. It returns null when no configuration exists or when the
    /// configuration needs probe scanning.
    /// </summary>
    public static IEEDevice CreateDeviceAsync(ProtocolScanResultOmniportAttachedSensor sensor)
    {
        ArgumentNullException.ThrowIfNull(sensor);

        if (String.IsNullOrEmpty(sensor.UniqueID))
            throw new ArgumentNullException(nameof(sensor.UniqueID));

        IDeviceConfiguration config = null;

        if (config == null)
            config = GetConfig(sensor.ModelText);

        if (config != null)
        {
            if (config is IDeviceConfigScannableProbes)
                Logger.LogWarning("Invalid device: {modelText}", sensor.ModelText);
            else
                return new EEComplexDevice(sensor.UniqueID, sensor.ModelText, sensor.SerialNumber, 0, false, true, sensor.TransmissionLayer, config);
        }
        else Logger.LogWarning("No configuration for device {modelText}", sensor.ModelText);

        return null;
    }

    #endregion Public methods

    // Internal used methods
    #region I²C

    internal static async Task<II2CDevice> CreateDeviceAsync(string uniqueID, II2CProtocol i2cProtocol)
    {
        // The uniqueID is passed through unchecked; a null device from the factory is logged and
        // returned as is.
        ArgumentNullException.ThrowIfNull(i2cProtocol);

        var device = await II2CDevice.CreateAsync(i2cProtocol, uniqueID);
        if (device == null)
            Logger.LogWarning("Unable to create unknown device ({id})", uniqueID);
        return device;
    }

    #endregion I²C

    #region Modbus

    internal static async Task<IMcpDevice> CreateDeviceAsync(IModbusProtocol modbus)
    {
        ArgumentNullException.ThrowIfNull(modbus);

        // A null result is returned to the caller, so callers must handle an unknown device.
        var device = await IMcpDevice.Create(modbus);
        if (device == null && Logger.IsEnabled(LogLevel.Debug))
            Logger.LogWarning("Unable to create unknown device (Modbus)");
        return device;
    }

    #endregion Modbus

    #region Ethernet

    internal static async Task<IEthernetDevice> CreateDeviceAsync(string baseUrl, BaseStationInfoData infoData, IEthernetProtocol ethernet)
    {
        // Arguments go through unchecked; the Ethernet device factory decides whether the base
        // station is known.
        var device = await IEthernetDevice.Create(baseUrl, infoData, ethernet);
        if (device == null && Logger.IsEnabled(LogLevel.Debug))
            Logger.LogDebug("Unable to create unknown device (Ethernet)");
        return device;
    }

    #endregion Ethernet

    #region Configuration helper

    /// <summary>
    /// Matches by exact, case-sensitive model text; SingleOrDefault returns null when there is no
    /// match and throws InvalidOperationException if two configurations share the text.
    /// </summary>
    internal static IDeviceConfiguration GetConfig(string modelText)
    {
        lock (DeviceConfigLock)
        {
            LoadConfigs();
            return CreateConfig(deviceConfigs.SingleOrDefault(x => x.ModelText == modelText));
        }
    }

    private static IDeviceConfiguration GetConfig(ushort? modelCode)
    {
        // Returns early without touching the cache when the device reported no model code.
        if (!modelCode.HasValue)
            return null;

        lock (DeviceConfigLock)
        {
            LoadConfigs();
            // Entries that declare no model code can never match here.
            return CreateConfig(deviceConfigs.SingleOrDefault(x => x.ModelCode != null && x.ModelCode == modelCode));
        }
    }

    /// <summary>
    /// Example: two configurations both mapping hardware code 5 to "A" collapse to one name through
    /// Distinct, and "A" is returned; if they map it to "A" and "B", the given modelText is kept.
    /// </summary>
    private static string GetBootloaderModelTextFromHWCode(ushort hwCode, string modelText)
    {
        lock (DeviceConfigLock)
        {
            LoadConfigs();
            var text = deviceConfigs.Where(x => x.BootloaderHWCode.ContainsKey(hwCode))
                                    .Select(x => x.BootloaderHWCode[hwCode])
                                    .Distinct()
                                    .ToList();
            if (text.Count == 1) return text.First();
        }
        return modelText;
    }

    private static void LoadConfigs()
    {
        lock (DeviceConfigLock)
        {
            // Filled only once; later calls return at once under the same lock.
            if (deviceConfigs == null)
            {
                var configs = new List<DeviceConfigCreateInfo>();
                // Takes every non-abstract class in the assembly that defines
                // IDeviceConfiguration; each must have a public parameterless constructor, or
                // Activator.CreateInstance throws.
                var types = typeof(IDeviceConfiguration).GetTypeInfo().Assembly.DefinedTypes
                    .Where(x => x.ImplementedInterfaces.Contains(typeof(IDeviceConfiguration)) && !x.IsAbstract && x.IsClass);

                foreach (var tipo in types)
                {
                    // The throwaway instance is only read for its matching keys; only the type is
                    // kept.
                    var c = Activator.CreateInstance(tipo) as IDeviceConfiguration;
                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug("Available configuration: {model}", c.ModelText);
                    configs.Add(new DeviceConfigCreateInfo(tipo, c.ModelText, c.ModelCode, c.BootloaderHWCode));
                }
                // Assigned only after the whole scan succeeds, so an exception leaves the cache
                // null and the next call scans again.
                deviceConfigs = configs;
            }
        }
    }

    private static IDeviceConfiguration CreateConfig(DeviceConfigCreateInfo createInfo)
    {
        // Each call returns a separate instance; null info yields null.
        return (createInfo != null) ? Activator.CreateInstance(createInfo.ConfigType) as IDeviceConfiguration : null;
    }

    /// <summary>
    /// Caches the type together with the keys used for matching, so lookups need no instances.
    /// </summary>
    private record DeviceConfigCreateInfo(TypeInfo ConfigType, string ModelText, ushort? ModelCode, IDictionary<ushort, string> BootloaderHWCode);

    #endregion Configuration helper
}
