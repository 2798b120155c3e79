using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Devices
{
    public static class ProbeFactory
    {
        #region Private Fields

        private static readonly Logger logger = LogManager.GetLogger("ProbeFactory");

        /// Probe related values: (defaultModelText, displayName, variant)
        private static readonly IReadOnlyCollection<(string defaultModelText, string displayName, string variant)> ModelText_DisplayName_Variant
            = new List<(string, string, string)>
            {
                ("EE072RHT", "EE072", ""),
                ("EE671D", "EE671", ""),
                ("EE872OM", "EE872", ""),
                ("EE872OM", "EE872-M10", "M10"),
                ("EE872OM", "EE872-M13", "M13"),
                ("EESI10REF", "HA010406", "")
            };

        #endregion Private Fields

        #region Public Methods

        public static string GetModelTextFromDisplayName(string displayText, out string variant)
        {
            var modelText_DisplayName_Variant
                = ModelText_DisplayName_Variant.FirstOrDefault(x => x.displayName == displayText);

            variant = modelText_DisplayName_Variant.variant;

            if (!string.IsNullOrEmpty(modelText_DisplayName_Variant.defaultModelText))
            {
                return modelText_DisplayName_Variant.defaultModelText;
            }

            // Old behavior
            return displayText;
        }

        public static string GetDisplayNameFromModelText(string modelText, string variant = "")
        {
            var modelText_DisplayName_Variant
                = ModelText_DisplayName_Variant.FirstOrDefault(x => x.defaultModelText == modelText && x.variant == variant);

            if (!string.IsNullOrEmpty(modelText_DisplayName_Variant.displayName))
            {
                return modelText_DisplayName_Variant.displayName;
            }

            // Old behavior
            return modelText;
        }

        #endregion Public Methods

        #region Internal Methods

        internal static async Task ReadProbeModbusInfosAsync(IEnumerable<IProbeConfiguration> probes, IEE31Protocol ee31, IDeviceConfiguration config, byte modbusSubmodule)
        {
            Stopwatch stopWatch = logger.IsTraceEnabled ? Stopwatch.StartNew() : null;
            try
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, true);
                foreach (var probe in probes)
                {
                    var modbus = new ModbusHelper(probe.BusAddr);

                    TunnelCmdResult res = await ee31.TunneledDataAsync(new TunnelCmdParams(modbusSubmodule, modbus.CreateRequest_ReadHoldingRegisters(0, 17), 500, 0, 0));
                    if ((res.Code != EECmdResultCode.Success) && (res.Code != EECmdResultCode.ND))
                    {
                        if (logger.IsDebugEnabled)
                        {
                            logger.Debug($"Probe {probe.BusAddr} Modbus tunnel failed with {res.Code}");
                        }
                        continue;
                    }

                    byte[] response = modbus.ReadResponse_ReadHoldingRegistersAsBytes(res.Payload);

                    if (response != null && response.Length >= 34)
                    {
                        string serialNr = StringHelper.ExtractStringContent(response, 0, 16);

                        var fwRev = ByteConverter.ToUInt16(response, 16, false);

                        var modelText = StringHelper.ExtractStringContent(response, 18, 16);

                        // Parse hardware revision to distinct EE872 variants
                        var variant = !string.IsNullOrEmpty(modelText)
                            ? modelText == "EE872OM"
                                // Read hardware revision
                                // M10 not answering version resource
                                // M13 answering version resource
                                ? float.IsNaN(await modbus.RequestValueAsync(ee31, modbusSubmodule, 0x3EA))
                                    ? "M10" // Answer NaN as expected -> M10
                                    : "M13" // Answer 10 -> M13
                                : string.Empty
                            : string.Empty;

                        probe.ModelText = ProbeFactory.GetDisplayNameFromModelText(modelText, variant);
                        probe.SerialNumber = serialNr;
                        probe.FirmwareRev = VersionFormat.FormatFirmwareVersionForDisplay(fwRev);
                    }
                    else
                    {
                        logger.Error("Undefined response from BRINOLIN Modbus probe");
                    }
                }
            }
            finally
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, false);

                if (logger.IsTraceEnabled)
                {
                    stopWatch.Stop();
                    logger.Trace($"Execution time: {stopWatch.ElapsedMilliseconds} ms");
                }
            }
        }
        internal static async Task ReadProbeDataPointsMeasurandLimitsAsync(IEnumerable<IProbeConfiguration> probes, IEE31Protocol ee31, IDeviceConfiguration config, byte modbusSubmodule)
        {
            try
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, true);
                foreach (var p in probes)
                {
                    await ReadDataPointsMeasurandLimitsAsync(p, ee31, modbusSubmodule);
                }
            }
            finally
            {
                await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, false);
            }
        }

        internal static async Task<IEnumerable<IProbeConfiguration>> ReadProbeConfigsFromDeviceAsync(IEE31Protocol ee31, IDeviceConfigScannableProbes config, bool sensorDiscoveryOn, byte modbusSubmodule, bool requestModbusInfos)
        {
            Stopwatch stopWatch = logger.IsTraceEnabled ? Stopwatch.StartNew() : null;
            List<IProbeConfiguration> listProbes = new List<IProbeConfiguration>();
            Dictionary<int, IProbeConfiguration> probesBySlot = new Dictionary<int, IProbeConfiguration>();
            try
            {
                if (sensorDiscoveryOn)
                {
                    var _cmdGetOutputConfigResult = await ee31.GetOutputConfigAsync(new GetOutputConfigCmdParams(1));
                    if (_cmdGetOutputConfigResult.Code != EECmdResultCode.Success
                        || _cmdGetOutputConfigResult.Inactive)
                    {
                        return Array.Empty<IProbeConfiguration>();
                    }
                }

                // Read all available probes by checking bus address validity
                for (byte probeIdx = 0; probeIdx < config.MaxNrOfProbes; probeIdx++)
                {
                    // Read probe configuration
                    GetProbeConfigCmdResult probeConfig =
                        await ee31.GetProbeConfigAsync(
                            new GetProbeConfigCmdParams(
                                probeIdx,
                                ConfigStorageType.Runtime
                            )
                        );
                    if (probeConfig.Code == EECmdResultCode.Success)
                    {
                        // Check if valid slave address read -> valid probe
                        if (probeConfig.BusAddr != 0 &&
                            probeConfig.BusAddr != 255)
                        {
                            var probe =
                                new ProbeConfiguration
                                {
                                    BusAddr = probeConfig.BusAddr,
                                    NrOfRetriesOverride =
                                        probeConfig.NrOfRetries > 0
                                            ? probeConfig.NrOfRetries
                                            : null,
                                    TimeoutMsOverride =
                                        probeConfig.TimeoutMs > 0
                                            ? probeConfig.TimeoutMs
                                            : null,
                                    IsReadOnly = sensorDiscoveryOn
                                };
                            listProbes.Add(probe);
                            probesBySlot[probeIdx] = probe;
                        }
                    }
                }
                // Read all available datapoints
                for (byte dpIdx = 0; dpIdx < config.MaxNrOfDatapoints; dpIdx++)
                {
                    // Read datapoint configuration
                    GetDataPointConfigCmdResult dataPointConfig =
                        await ee31.GetDataPointConfigAsync(
                            new GetDataPointConfigCmdParams(
                                dpIdx,
                                ConfigStorageType.Runtime
                            )
                        );

                    if (dataPointConfig.Code == EECmdResultCode.Success)
                    {
                        // Match to probe looking for id stored in configuration
                        var probeConfig = probesBySlot.TryGetValue(dataPointConfig.ProbeID, out var slotProbe)
                            ? slotProbe
                            : null;

                        if (probeConfig != null &&
                            dataPointConfig.Unit != MVCode.Undefined)
                        {
                            var dataPoint =
                                probeConfig.AppendDataPoint()
                                    as DataPointConfiguration;
                            dataPoint.DataType = dataPointConfig.DataType;
                            dataPoint.FuncCode = dataPointConfig.FuncCode;
                            dataPoint.Id = dpIdx;
                            dataPoint.LimitHysteresis =
                                dataPointConfig.LimitHysteresis;
                            dataPoint.Measurand = dataPointConfig.Unit;
                            // R003 Offset changed on firmware side; to get same behavior on modbus we have to add offset
                            dataPoint.RegisterNumber =
                                (ushort)(dataPointConfig.SourceRegAddr + 1);
                            dataPoint.RequestIntervalMs =
                                dataPointConfig.RequestIntervalMs;
                            dataPoint.ScaleFactor = dataPointConfig.ScaleFactor;
                            dataPoint.SourceType = dataPointConfig.SourceType;
                            dataPoint.WarningMax = dataPointConfig.WarningMax;
                            dataPoint.WarningMin = dataPointConfig.WarningMin;
                            dataPoint.IsReadOnly = sensorDiscoveryOn;
                        }
                    }
                }

                if (requestModbusInfos)
                {
                    await ProbeFactory.ReadProbeModbusInfosAsync(listProbes, ee31, config, modbusSubmodule);
                }
            }
            finally
            {
                if (logger.IsTraceEnabled)
                {
                    stopWatch.Stop();
                    logger.Trace($"Execution time: {stopWatch.ElapsedMilliseconds} ms");
                }
            }
            return listProbes;
        }
        public static void TryLoadFromProbeConfigDb(string modelText, out IProbeConfiguration probeConfigEE)
        {
            probeConfigEE = new ProbeConfiguration();

            try
            {
                using (var stream = typeof(ProbeFactory).Assembly.GetManifestResourceStream("QuaviTra.NetStd.Devices.Probes.ProbeConfigurations.json"))
                {
                    var probeConfigList = JsonConvert.DeserializeObject<ProbeConfiguration[]>(StreamHelper.ReadToEnd(stream), new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.Auto
                    });

                    var probeConfigEEFound = probeConfigList.SingleOrDefault(x => x.ModelText == modelText);

                    if (probeConfigEEFound is null)
                    {
                        logger.Warn("No pre-defined probe found for: " + modelText);
                        return;
                    }

                    probeConfigEEFound.ModelText = ProbeFactory.GetDisplayNameFromModelText(modelText);

                    probeConfigEE = probeConfigEEFound;
                }
            }
            catch (Exception e)
            {
                Globals.ThrowLocalized(DeviceExceptions.Err_LoadProbeConfig, e.Message);
            }
        }
        #endregion Public Methods

        #region Private Methods

        private static async Task ReadDataPointsMeasurandLimitsAsync(IProbeConfiguration probe, IEE31Protocol ee31, byte modbusSubmodule)
        {
            foreach (var dataPoint in probe.DataPointList)
            {
                if (dataPoint.MeasurandLimit is null)
                {
                    MeasValue lower = null;
                    MeasValue upper = null;

                    // If probe model text is empty, request from probe
                    var probeModelText = probe.ModelText;

                    // Build a list of MVCodes to try:
                    // 1. The exact measurand configured for this datapoint.
                    // 2. Then all other MVCodes in the same measurand class, e.g.:
                    //    for AH_GM3 -> AH_GM3_DP, AH_GM3_T, AH_GM3_RH.
                    var mvCodesToTry = new List<MVCode> { dataPoint.Measurand };

                    foreach (var mv in MVEnumerator.GetCodesOfClass(MVEnumerator.GetClass(dataPoint.Measurand)))
                    {
                        if (!mvCodesToTry.Contains(mv))
                        {
                            mvCodesToTry.Add(mv);
                        }
                    }

                    try
                    {
                        // Switch protocol of requested probe to "generic EE31"
                        var switchEmulationResult = await TunnelHelper.SwitchProtocolAsync(
                            ee31,
                            probe.BusAddr,
                            BusProtocolType.Modbus,
                            modbusSubmodule
                        );

                        if (switchEmulationResult.Code == EECmdResultCode.Success)
                        {
                            // Iterate over candidate measurands (main code first, then others in the same class)
                            foreach (var mv in mvCodesToTry)
                            {
                                var getFactoryLimitsRes =
                                    await ee31.TunneledEE31DataAsync<GetFactoryLimitsCmdResult>(
                                        modbusSubmodule,
                                        probe.BusAddr,
                                        new GetFactoryLimitsCmdParams(
                                            0,
                                            mv
                                        )
                                    );

                                if (getFactoryLimitsRes.Code == EECmdResultCode.Success)
                                {
                                    try
                                    {
                                        lower = new MeasValue(
                                            mv,
                                            MVOrigin.Factory,
                                            getFactoryLimitsRes.LowerLimit,
                                            dataPoint.Measurand
#if !HumiCheckUI
                                            , verboseLogging: false
#endif
                                            );

                                        upper = new MeasValue(
                                            mv,
                                            MVOrigin.Factory,
                                            getFactoryLimitsRes.UpperLimit,
                                            dataPoint.Measurand
#if !HumiCheckUI
                                            , verboseLogging: false
#endif
                                            );

                                        // Successful factory limits for one of the candidate measurands
                                        break;
                                    }
                                    catch (ArgumentException ae)
                                    {
                                        // Skip MVCodes that are not applicable to the probe
                                        continue;
                                    }
                                }
                            }

                            if (lower is null && upper is null &&
                                string.IsNullOrEmpty(probeModelText))
                            {
                                var modelTextResult = await ee31.TunneledEE31DataAsync<GetModelTextCmdResult>(
                                    modbusSubmodule,
                                    probe.BusAddr,
                                    new GetModelTextCmdParams()
                                );

                                if (modelTextResult.Code != EECmdResultCode.Success)
                                {
                                    logger.Error($"Unable to get probe ({probe.BusAddr}) model text via EE31 tunnel.");
                                    continue;
                                }

                                probeModelText = modelTextResult.ModelText;
                            }
                        }
                        else
                        {
                            logger.Error($"Probe ({probe.BusAddr}) communication failed.");
                        }
                    }
                    finally
                    {
                        // Switch protocol of requested probe to plug through
                        await TunnelHelper.SwitchProtocolAsync(
                            ee31,
                            probe.BusAddr,
                            BusProtocolType.PlugThrough, // For all probes except BRINOLIN EE31 probes plug through
                            modbusSubmodule
                        );
                    }

                    // If no factory limits return default limits for probe but only for primary measurand and its class
                    if (lower is null && upper is null &&
                        !string.IsNullOrEmpty(probeModelText))
                    {
                        var config = EEDeviceFactory.GetConfig(probeModelText);
                        if (config is null)
                        {
                            logger.Warn("No configuration for probe " + probeModelText);
                            continue;
                        }

                        // First try the configured measurand itself, then other MVCodes of the same class
                        foreach (var mv in mvCodesToTry)
                        {
                            if (config.DefaultMVCodeRanges.TryGetValue(mv, out Limit<double> defaultLimit))
                            {
                                try
                                {
                                    lower = new MeasValue(
                                        mv,
                                        MVOrigin.Factory,
                                        defaultLimit.Lower,
                                        dataPoint.Measurand
#if !HumiCheckUI
                                        , verboseLogging: false
#endif
                                        );

                                    upper = new MeasValue(
                                        mv,
                                        MVOrigin.Factory,
                                        defaultLimit.Upper,
                                        dataPoint.Measurand
#if !HumiCheckUI
                                        , verboseLogging: false
#endif
                                        );

                                    // Found valid limits for one of the candidate measurands
                                    break;
                                }
                                catch (ArgumentException ae)
                                {
                                    // Skip MVCodes that are not applicable to the probe
                                    continue;
                                }
                            }
                        }
                    }

                    (dataPoint as DataPointConfiguration).MeasurandLimit = new Limit<double>(
                        lower is null
                            ? double.MinValue
                            : (double)lower.Value,
                        upper is null
                            ? double.MaxValue
                            : (double)upper.Value);

                    // Prepare for next measurand limits
                    lower = upper = null;
                }
            }
        }

        #endregion Private Methods
    }
}
