/*
 * Maps probe model texts to display names and back, loads pre-defined probe settings from an
 * embedded JSON resource, and reads probe and data point settings from a device over EE31.
 * ReadProbeConfigsFromDeviceAsync scans the probe and data point slots and can call
 * ReadProbeModbusInfosAsync to fill identity fields through Modbus tunnel requests.
 * ReadProbeDataPointsMeasurandLimitsAsync fills missing limits per data point. Both tunnelling
 * methods silence the device's Modbus traffic first and restore it in a finally block.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
	/// <summary>
	/// Resolves probe model texts and display names and reads probe configurations.
	/// Pre-defined probe settings are deserialized from ProbeConfigurations.json.
	/// </summary>
	public static class ProbeFactory
	{
		private static readonly Microsoft.Extensions.Logging.ILogger Logger = LogManager.GetLogger("ProbeFactory");
		/// <summary>
		/// Entries are model text, display name and variant; EE872OM maps to three display names,
		/// one each for an empty, M10 and M13 variant.
		/// </summary>
		private static readonly IReadOnlyCollection<(string ModelText, string DisplayName, string Variant)> ModelTextDisplayNameVariant = [
            ("EE072RHT", "EE072", string.Empty),
            ("EE671D", "EE671", string.Empty),
            ("EE872OM", "EE872", string.Empty),
            ("EE872OM", "EE872-M10", "M10"),
            ("EE872OM", "EE872-M13", "M13"),
            ("EESI10REF", "HA010406", string.Empty),
		];

		/// <summary>Returns the model text and variant for the passed display name.
		/// If no model text is defined for it, returns the passed display name.</summary>
		public static string GetModelTextFromDisplayName(string displayText, out string outVariant)
        {
            // With no match FirstOrDefault yields a tuple of nulls, so the display name comes back
            // unchanged and outVariant is null, not empty. Example: "EE872-M13" gives "EE872OM"
            // with variant "M13".
            var (modelText, _, variant) = ModelTextDisplayNameVariant.FirstOrDefault(x => x.DisplayName == displayText);

            outVariant = variant;
            return string.IsNullOrEmpty(modelText) ? displayText : modelText;
		}

		/// <summary>Returns the display name for the passed model text and variant.
		/// If no display name is defined for them, returns the passed model text.</summary>
		public static string GetDisplayNameFromModelText(string modelText, string variant = "")
		{
            // Model text and variant must both match: ("EE872OM", "") gives "EE872", ("EE872OM",
            // "M10") gives "EE872-M10", and an unknown model text is returned as is.
            var displayName = ModelTextDisplayNameVariant.FirstOrDefault(x => x.ModelText == modelText && x.Variant == variant).DisplayName;
			return string.IsNullOrEmpty(displayName) ? modelText : displayName;
		}

		public static void TryLoadFromProbeConfigDb(string modelText, out IProbeConfiguration probeConfigEE)
		{
			// Set first so the out value is an empty configuration, not null, when no entry
			// matches.
			probeConfigEE = new ProbeConfiguration();
			try
			{
				using (Stream stream = typeof(ProbeFactory).Assembly.GetManifestResourceStream("QuaviTra.NetStd.Devices.Features.Probes.ProbeConfigurations.json"))
				{
					// TypeNameHandling.Auto lets the JSON name concrete types where the declared
					// type is not concrete, such as the interface-typed data point list.
					// SingleOrDefault throws when two entries share a model text, which lands in
					// the catch below.
					ProbeConfiguration probe = JsonConvert.DeserializeObject<ProbeConfiguration[]>(
						StreamHelper.ReadToEnd(stream),
						new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto })
						.SingleOrDefault(x => x.ModelText == modelText);

					if (probe != null)
					{
						// DisplayName is set from the model text for the default variant.
						probe.DisplayName = GetDisplayNameFromModelText(modelText);
						probeConfigEE = probe;
					}
					else
					{
						Logger.LogWarning("No pre-defined probe found for: {model}", modelText);
					}
				}
			}
			catch (Exception ex) { Globals.ThrowLocalized(DeviceExceptions.Err_LoadProbeConfig, ex.Message); }
		}

		internal static async Task ReadProbeModbusInfosAsync(
			IEnumerable<IProbeConfiguration> probes,
			IEE31Protocol ee31,
			IDeviceConfiguration config,
			byte modbusSubmodule)
		{
			// The stopwatch exists only with trace logging on; the finally block checks the same
			// level before using it.
			Stopwatch stopWatch = Logger.IsEnabled(LogLevel.Trace) ? Stopwatch.StartNew() : null;
			try
			{
				await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, true);

				// Every probe must be a ProbeConfiguration; any other implementation makes Cast
				// throw InvalidCastException.
				foreach (ProbeConfiguration probe in probes.Cast<ProbeConfiguration>())
				{
					ModbusHelper modbus = new ModbusHelper(probe.BusAddr);
					// Reads 17 holding registers from address 0, i.e. 34 bytes: a 16-byte serial
					// number, a 2-byte firmware revision at offset 16 and a 16-byte model text at
					// offset 18.
					TunnelCmdResult probeData = await ee31.TunneledDataAsync(new TunnelCmdParams(
						modbusSubmodule,
						modbus.CreateRequest_ReadHoldingRegisters(0, 17),
						0x1F4, // Probe firmwares < 1.K.5 requires more than 100ms to respond
						0,
						0));

					// An I2cDataNack result is treated like success, so its payload is still
					// parsed.
					if (probeData.Code == EECmdResultCode.Success || probeData.Code == EECmdResultCode.I2cDataNack)
					{
						byte[] payload = modbus.ReadResponse_ReadHoldingRegistersAsBytes(probeData.Payload);
						if (payload == null || payload.Length < 34)
						{
							Logger.LogError("Undefined response from E+E Modbus probe");
						}
						else
						{
							string serialNr = payload.ExtractStringContent(0, 16);
                            ushort fwRev = DataTypeConverter.ByteConverter.ToUInt16(payload, 16, false);
                            string modelText = payload.ExtractStringContent(18, 16);
                            string variant = string.Empty;
                            if (modelText == "EE872OM")
                            {
                                // Only EE872OM needs a variant: a non-NaN value from register 1002
                                // marks M13, anything else M10, and the variant picks the display
                                // name.
                                if (!float.IsNaN(await modbus.RequestValueAsync(ee31, modbusSubmodule, 1002)))
                                {
                                    variant = "M13";
                                }
                                else
                                {
                                    variant = "M10";
                                }
                            }

                            probe.ModelText = modelText;
                            probe.DisplayName = GetDisplayNameFromModelText(modelText, variant);
                            probe.SerialNumber = serialNr;
                            probe.FirmwareRev = VersionFormat.FormatFirmwareVersionForDisplay(fwRev);
						}
					}
                    else if (Logger.IsEnabled(LogLevel.Debug))
                    {
                        Logger.LogDebug("Probe {addr} Modbus tunnel failed with {code}", probe.BusAddr, probeData.Code);
                    }
				};
			}
			finally
			{
				await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, false);

				if (Logger.IsEnabled(LogLevel.Trace))
				{
					stopWatch.Stop();
					Logger.LogTrace("Execution time: {time} ms", stopWatch.ElapsedMilliseconds);
				}
			}
		}

		internal static async Task ReadProbeDataPointsMeasurandLimitsAsync(
			IEnumerable<IProbeConfiguration> probes,
			IEE31Protocol ee31,
			IDeviceConfiguration config,
			byte modbusSubmodule)
		{
			try
			{
				await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, true);
				foreach (IProbeConfiguration probe in probes)
				{
					await ReadDataPointsMeasurandLimitsAsync(probe, ee31, modbusSubmodule);
				}
			}
			finally
			{
				await TunnelHelper.SilenceModbusCommunicationAsync(ee31, config, false);
			}
		}

		/// <summary>
		/// Should used only when <see cref="IDeviceConfigScannableProbes"/> is available
		/// </summary>
		internal static async Task<IReadOnlyCollection<IProbeConfiguration>> ReadProbeConfigsFromDeviceAsync(
			IEE31Protocol ee31,
			IDeviceConfigScannableProbes config,
			bool sensorDiscoveryOn,
			byte modbusSubmodule,
			bool requestModbusInfos)
		{
			Stopwatch stopWatch = Logger.IsEnabled(LogLevel.Trace) ? Stopwatch.StartNew() : null;
			List<IProbeConfiguration> listProbes = [];
			List<byte> probeSlots = [];

			try
			{
				// With sensor discovery on, output config 1 must read successfully and be active,
				// otherwise no probes are reported; the finally block still runs.
				if (sensorDiscoveryOn)
				{
					GetOutputConfigCmdResult outputConfig = await ee31.GetOutputConfigAsync(new GetOutputConfigCmdParams(1));
					if (outputConfig.Code != EECmdResultCode.Success || outputConfig.Inactive)
						return [];
				}

				//-------probes------//
				for (byte i = 0; i < config.MaxNrOfProbes; ++i)
				{
					GetProbeConfigCmdResult probeConfig = await ee31.GetProbeConfigAsync(
						new GetProbeConfigCmdParams(i, ConfigStorageType.Persistent));

					// Slots whose read fails or whose bus address is 0 or 255 count as empty.
					if (probeConfig.Code != EECmdResultCode.Success || probeConfig.BusAddr == 0 || probeConfig.BusAddr == 255)
						continue;

					// Retry counts and timeouts of zero or less mean no override and become null;
					// discovered probes are read-only.
					listProbes.Add(new ProbeConfiguration()
					{
						BusAddr = probeConfig.BusAddr,
						NrOfRetriesOverride = probeConfig.NrOfRetries <= 0 ? null : probeConfig.NrOfRetries,
						TimeoutMsOverride = probeConfig.TimeoutMs <= 0 ? null : probeConfig.TimeoutMs,
						IsReadOnly = sensorDiscoveryOn,
					});
					// probeSlots stays parallel to listProbes: probeSlots[k] is the slot of
					// listProbes[k], which the data point loop uses to find the owning probe.
					probeSlots.Add(i);
				}

				//-------datapoints------//
				for (byte i = 0; i < config.MaxNrOfDatapoints; ++i)
				{
					GetDataPointConfigCmdResult dataPointConfig = await ee31.GetDataPointConfigAsync(
						new GetDataPointConfigCmdParams(i, ConfigStorageType.Persistent));

					if (dataPointConfig.Code != EECmdResultCode.Success)
						continue;

					// ProbeID is the slot number the probe was read from, not its place in the list.
					int probeIndex = probeSlots.IndexOf(dataPointConfig.ProbeID);
					IProbeConfiguration probe = probeIndex >= 0 ? listProbes[probeIndex] : null;
					// Points whose slot has no listed probe, or whose unit is 0, are skipped.
					if (probe == null || dataPointConfig.Unit == 0)
						continue;

					// AppendDataPoint sets ProbeId to the bus address, not the slot number used
					// above, and creates a DataPointConfiguration, so the cast holds.
					DataPointConfiguration dataPoint = probe.AppendDataPoint() as DataPointConfiguration;
					dataPoint.DataType = dataPointConfig.DataType;
					dataPoint.FuncCode = dataPointConfig.FuncCode;
					dataPoint.Id = i;
					dataPoint.LimitHysteresis = dataPointConfig.LimitHysteresis;
					dataPoint.Measurand = dataPointConfig.Unit;
					// The register number is one above the source address: address 0 becomes
					// register 1, and 65535 wraps to 0 in the unchecked cast.
					dataPoint.RegisterNumber = (ushort)(dataPointConfig.SourceRegAddr + 1);
					dataPoint.RequestIntervalMs = dataPointConfig.RequestIntervalMs;
					dataPoint.ScaleFactor = dataPointConfig.ScaleFactor;
					dataPoint.SourceType = dataPointConfig.SourceType;
					dataPoint.WarningMax = dataPointConfig.WarningMax;
					dataPoint.WarningMin = dataPointConfig.WarningMin;
					dataPoint.IsReadOnly = sensorDiscoveryOn;
				}

				// Model text, display name, serial number and firmware revision stay empty unless
				// this step runs.
				if (requestModbusInfos)
				{
					await ReadProbeModbusInfosAsync(listProbes, ee31, config, modbusSubmodule);
				}
			}
			finally
			{
				if (Logger.IsEnabled(LogLevel.Trace))
				{
					stopWatch.Stop();
					Logger.LogTrace("Execution time: {time} ms", stopWatch.ElapsedMilliseconds);
				}
			}

			return listProbes;
		}

		/// <summary>Reads (slow) the min/max measurand limits from the child probe device.</summary>
		private static async Task ReadDataPointsMeasurandLimitsAsync(IProbeConfiguration probe, IEE31Protocol ee31, byte modbusSubmodule)
		{
			// Points that already have a limit are skipped, so repeated calls fill only what is
			// missing.
			foreach (IDataPointConfiguration dataPoint in probe.DataPointList)
			{
				if (dataPoint.MeasurandLimit == null)
				{
					MeasValue lowerLimit = null;
					MeasValue upperLimit = null;

					// A model text fetched below stays in this local and is not stored on the
					// probe, so each point without limits may fetch it again.
					string probeModelText = probe.ModelText;

					// Try the exact measurand first, then fall back to smaller/base MV codes in the same class.
					List<MVCode> mvCodesToTry = [dataPoint.Measurand];
					// The point's own measurand stays first and the rest of its class follows
					// without duplicates.
					foreach (MVCode sc in MVEnumerator.GetCodesOfClass(MVEnumerator.GetClass(dataPoint.Measurand)))
					{
						if (!mvCodesToTry.Contains(sc))
						{
							mvCodesToTry.Add(sc);
						}
					}

					try
					{
						// The probe is switched to EE31 slave for each point needing limits and
						// back to Modbus in the finally block, also after the continue below.
						var switchProtocol = await TunnelHelper.SwitchProtocolAsync(ee31, probe.BusAddr, BusProtocolType.EE31Slave, modbusSubmodule);

						if (switchProtocol.Code == EECmdResultCode.Success)
						{
							// EP value limits
							foreach (MVCode mv in mvCodesToTry)
							{
								// The first code whose request succeeds and whose two MeasValue
								// objects can be built wins; an ArgumentException moves on to the
								// next code.
								GetFactoryLimitsCmdResult res =
									await ee31.TunneledEE31DataAsync<GetFactoryLimitsCmdResult>
									(modbusSubmodule, probe.BusAddr, new GetFactoryLimitsCmdParams(0, mv));

								if (res.Code == EECmdResultCode.Success)
								{
									try
									{
										lowerLimit = new MeasValue(mv, MVOrigin.Value, res.LowerLimit, dataPoint.Measurand, false);
										upperLimit = new MeasValue(mv, MVOrigin.Value, res.UpperLimit, dataPoint.Measurand, false);
										break;
									}
									catch (ArgumentException)
									{
										// Try fallback MV codes for the same class.
									}
								}
							}

							// The model text is fetched only when no factory limit was found and
							// the probe has none, since only the configured-limit fallback below
							// uses it.
							if (lowerLimit == null && upperLimit == null && string.IsNullOrEmpty(probeModelText))
							{
								//EE model text
								GetModelTextCmdResult modelText = await ee31.TunneledEE31DataAsync<GetModelTextCmdResult>(
									modbusSubmodule, probe.BusAddr, new GetModelTextCmdParams());
								if (modelText.Code != EECmdResultCode.Success)
								{
									Logger.LogError("Unable to get probe ({addr}) model text via EE31 tunnel.", probe.BusAddr);
									// continue leaves this point's limit null, so a later call
									// retries it.
									continue;
								}
								probeModelText = modelText.ModelText;
							}
						}
						else
						{
							Logger.LogError("Probe ({addr}) communication failed.", probe.BusAddr);
						}
					}
					finally
					{
						await TunnelHelper.SwitchProtocolAsync(ee31, probe.BusAddr, BusProtocolType.Modbus, modbusSubmodule);
					}

					// Fallback to the default ranges of the configuration for the model text, in
					// the same code order; when neither source yields a limit, the stored limit
					// spans double.MinValue to double.MaxValue and is not retried.
					if (lowerLimit == null && upperLimit == null && !string.IsNullOrEmpty(probeModelText))
					{
						// Fallback to configured limits
						IDeviceConfiguration deviceConfig = EEDeviceFactory.GetConfig(probeModelText);
						if (deviceConfig == null)
						{
							Logger.LogWarning("No configuration for probe {probeModelText}", probeModelText);
							continue;
						}

						foreach (MVCode mv in mvCodesToTry)
						{
							if (deviceConfig.DefaultMVCodeRanges.TryGetValue(mv, out Limit<double> measurandLimit))
							{
								try
								{
									lowerLimit = new MeasValue(mv, MVOrigin.Value, measurandLimit.Lower, dataPoint.Measurand, false);
									upperLimit = new MeasValue(mv, MVOrigin.Value, measurandLimit.Upper, dataPoint.Measurand, false);
									break;
								}
								catch (ArgumentException)
								{
									// Try a different MV code in the same class.
								}
							}
						}
					}

					(dataPoint as DataPointConfiguration).MeasurandLimit = new Limit<double>(
						lowerLimit?.Value ?? double.MinValue, upperLimit?.Value ?? double.MaxValue);

					lowerLimit = null;
					upperLimit = null;
				}
			}
		}
	}
}
