/*
 * Drives one measuring device through the _protEE31 protocol object, with the _deviceConfig
 * configuration supplying the per-model differences. InitFeatureAsync for the Basic feature must
 * run first: it discovers the measured codes, derives the calculated ones, builds
 * _MeasurementValues with limits and variants, and finds the analog and relay output ids. The
 * measurement timer then polls the measured codes, derives the calculated ones and fills
 * _MeasurementValues, holding _MeasurementValuesLock for the whole poll. The settings features
 * read and write through the same protocol object. Customer interface and probe simulation
 * settings sit in fields guarded by their own semaphores, and writes to them update the stored
 * copy only after the device accepts the change.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;
using QuaviTra.NetStd.HelperFX;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices
{
	/// <summary>
	/// Model differences are read from _deviceConfig flags and tables at each step, such as which
	/// outputs share settings, which commands count as unsupported and which classes take software
	/// limits.
	/// </summary>
	internal class EEComplexDevice : EEDeviceBase<IDeviceConfiguration>, IEEDevice
	{
		#region Properties

		/// <summary>
		/// Reads and writes go through the base helpers under _probeSimulationLock; the setter is
		/// private, so only SetProbeSimulationAsync replaces the value, and only after all its
		/// device writes have finished.
		/// </summary>
		public IProbeSimulation ProbeSimulationSettings
		{
			get => GetCloneProtected(_probeSimulation, _probeSimulationLock);
			private set => this.SetCloneProtected(ref _probeSimulation, value, _probeSimulationLock);
		}

		#endregion Properties

		#region Member

		private static readonly ILogger Logger = QuaviTra.NetStd.Communication.Logging.LogManager.GetLogger(nameof(EEComplexDevice));
		/// <summary>
		/// Null until GetCustomerInterfaceSettingsFromDeviceAsync runs, during
		/// CustomerInterfaceSettings or ProbeSimulation init;
		/// SetCustomerInterfaceSettingsToDeviceAsync reads its members, so one of those inits must
		/// come first.
		/// </summary>
		private CustomerInterfaceSettings _customerInterfaceSettings;
		private readonly SemaphoreSlim _customerInterfaceSettingsLock = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim _probeSimulationLock = new SemaphoreSlim(1, 1);
		private IProbeSimulation _probeSimulation = new ProbeSimulation();
		/// <summary>
		/// SI/US unit that the measured and calculated code lists were last arranged for; the timer
		/// compares it with CmdConverters.SIUS to detect a unit switch, and Basic init sets both
		/// from the device so the first poll does no swap.
		/// </summary>
		private SIUSUnit _lastMeasurementSIUS = SIUSUnit.SiUnit;

		#endregion Member

		#region Constructor

		public EEComplexDevice(string uniqueID, string modelText, string serialNumber, ushort hwCode, bool isBootloader,
			bool isNetwork, ITransmissionLayer commInterface, IDeviceConfiguration deviceConfig)
			: base(uniqueID, modelText, serialNumber, hwCode, isBootloader, isNetwork, commInterface, deviceConfig)
		{

		}

		#endregion Constructor

		#region Not Supported Properties

		/// <summary>
		/// Interface members this class does not provide; reading any of them throws
		/// NotImplementedException.
		/// </summary>
		public I2C.Features.Heating.IConstantCurrentHeatingFeature ConstantCurrentHeating => throw new NotImplementedException();
		public I2C.Features.MeasurementMode.IMeasurementModeComplexFeature MeasurementModeComplex => throw new NotImplementedException();
		public I2C.Features.MeasurementMode.IMeasurementModeFeature MeasurementMode => throw new NotImplementedException();

		public QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes.IMeasurementModesFeature Mcp2221MeasurementModes => throw new NotImplementedException();

		public QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings.ISensorSettingsFeature Mcp2221SensorSettings => throw new NotImplementedException();

		public Ethernet.Features.Probes.IBaseStationProbesFeature BaseStationProbes => throw new NotImplementedException();
		public Ethernet.Features.Transmitters.IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotImplementedException();
		public Ethernet.Features.ConnectedDevices.IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotImplementedException();

		#endregion Not Supported Properties

		#region Not Supported Functions

		/// <summary>
		/// These methods are not async, so the exception is thrown at the call itself instead of
		/// through a returned task.
		/// </summary>
		public Task AuthenticateAsync(AuthLevel authLevel, string authPwd)
		{
			throw new NotSupportedException("Feature not supported");
		}

		public Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew)
		{
			throw new NotSupportedException("Feature not supported");
		}

		#endregion Not Supported Functions

		#region Feature: Analog outputs

		/// <summary>
		/// Each configured analog output id is read from the device against the limited set of data
		/// points, and the output is then linked to the first listed output according to the
		/// sharing flags in the configuration.
		/// </summary>
		public async Task<IReadOnlyCollection<IAnalogOutputConfiguration>> GetAnalogOutputsAsync()
		{
			IEnumerable<IDataPointConfiguration> availableDataPoints;

			lock (_MeasurementValuesLock)
			{
				availableDataPoints = _deviceConfig.GetLimitedOutputDatapoints(_MeasurementValues.Select(x => x.DataPoint));
			}

			var result = new List<AnalogOutputConfiguration>();

			foreach (var id in _analogOutputIds)
			{
				var analogOutput = new AnalogOutputConfiguration(id);
				await analogOutput.ReadFromDeviceAsync(_protEE31, new OptionalReadFeatureData
				{
					AvailableDataPoints = availableDataPoints,
					DataPointSelector = conf => (byte)conf.Measurand,
					DeviceConfiguration = _deviceConfig
				});
				// Later outputs take their settings from the first output in result. Example with
				// ShareAnalogOutputMode and ids 1 and 2: output 2 gets output 1's mode, whatever
				// mode was read for it. With OutputsNeedDifferentMeasurands the two are linked
				// both ways, so with three outputs the first one ends up linked to the third.
				if(result.Count > 0 && analogOutput != result.First())
				{
					if(_deviceConfig.ShareAnalogOutputMode)
						analogOutput.Mode = result.First().Mode;

					if(_deviceConfig.ShareAnalogOutputMeasurandUnit || _deviceConfig.ShareAnalogOutputUnitSystem)
					{
						analogOutput.SelectedDataPoint = result.First().GetDataPointOfSharedMeasurandOrUnitSystem(analogOutput);
					}

					if(_deviceConfig.OutputsNeedDifferentMeasurands)
					{
						analogOutput.OutputNeedsDifferentMeasurand = result.First();
						result.First().OutputNeedsDifferentMeasurand = analogOutput;
					}
				}

				// A combined output is attached to its partner rather than listed. Single throws
				// unless the partner id is already in result, so the partner must come earlier in
				// _analogOutputIds.
				if(_deviceConfig.OutputIsCombinedWith.TryGetValue(id, out var combinedWithId))
				{
					result.Single(x => x.PortId == combinedWithId).SetCombinedOutput(analogOutput);
				}
				else
				{
					result.Add(analogOutput);
				}
			}
			return result;
		}

		#endregion Feature: Analog outputs

		#region Feature: Customer interface settings

		/// <summary>
		/// Throws unless the feature is initialized, and returns a new instance built from the
		/// stored settings, so edits to it affect the device only through
		/// SetCustomerInterfaceSettingsAsync.
		/// </summary>
		public ICustomerInterfaceSettings GetCustomerInterfaceSettings()
		{
			ThrowIfNotInitialized(DeviceFeature.CustomerInterfaceSettings);

			CustomerInterfaceSettings cloned;

			lock (_customerInterfaceSettingsLock)
			{
				cloned = new CustomerInterfaceSettings(_customerInterfaceSettings);
			}

			return cloned;
		}

		/// <summary>
		/// Timers are stopped for the write and restarted in finally, so polling resumes even when
		/// a bus address or port change throws.
		/// </summary>
		public async Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings)
		{
			ThrowIfInitializing();

			try
			{
				StopTimers();
				await SetCustomerInterfaceSettingsToDeviceAsync(interfaceSettings);
			}
			finally
			{
				StartTimers();
			}
		}

		#endregion Feature: Customer interface settings

		#region Feature: Display settings

		/// <summary>
		/// The current data points are captured under the lock and handed to DisplayWindowLine,
		/// which reads the display settings and lines from the device.
		/// </summary>
		public async Task<(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayedLines)> GetDisplaySettingsAsync()
		{
			IReadOnlyCollection<IDataPointConfiguration> availableDataPoints;
			lock (_MeasurementValuesLock)
			{
				availableDataPoints = _MeasurementValues.Select(x => x.DataPoint).ToList().AsReadOnly();
			}

			return await DisplayWindowLine.ReadLinesAsync(_protEE31, _deviceConfig, availableDataPoints);
		}

		public async Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines)
		{
			ThrowIfInitializing();

			// The argument must be the concrete DisplaySettings type; any other implementation
			// becomes null through the as cast.
			await (displaySettings as DisplaySettings).SaveToDeviceAsync(_protEE31, displayWindowLines);
		}

		#endregion Feature: Display settings

		#region Feature: Heating modes

		/// <summary>
		/// Reads every heating mode listed in the configuration in order; with no configuration the
		/// result is an empty collection.
		/// </summary>
		public override async Task<IReadOnlyCollection<IHeatingMode>> GetHeatingModesAsync()
		{
			var heatingModes = new List<IHeatingMode>();
			foreach(var feature in _deviceConfig?.HeatingModes ?? Enumerable.Empty<HeatingMode>())
				heatingModes.Add(await this.ReadFeatureAsync(feature));
			return heatingModes;
		}

		/// <summary>
		/// Heating modes are written one by one, in collection order.
		/// </summary>
		public override async Task SetHeatingModesAsync(IReadOnlyCollection<IHeatingMode> heatingModes)
		{
			foreach(var heatingMode in heatingModes)
				await this.WriteFeatureAsync<IHeatingMode, HeatingMode>(heatingMode);
		}

		#endregion Feature: Heating modes

		#region Feature: Relay outputs

		/// <summary>
		/// Relay outputs offer only measurands in LimitOutputMVCodes; an empty code list leaves
		/// every current data point available.
		/// </summary>
		public async Task<IReadOnlyCollection<IRelayOutputConfiguration>> GetRelayOutputsAsync()
		{
			IEnumerable<IDataPointConfiguration> availableDataPoints;

			lock (_MeasurementValuesLock)
			{
				availableDataPoints = _MeasurementValues.Select(x => x.DataPoint);
				if(_deviceConfig.LimitOutputMVCodes.Count > 0)
				{
					availableDataPoints = availableDataPoints.Where(x => _deviceConfig.LimitOutputMVCodes.Contains(x.Measurand));
				}
			}

			var result = new List<RelayOutputConfiguration>();

			foreach(var id in _relayOutputIds)
			{
				// Each relay gets its own read-only list built from the same data point sequence.
				var relayOutput = new RelayOutputConfiguration(id)
				{
					AvailableDataPoints = new List<IDataPointConfiguration>(availableDataPoints).AsReadOnly()
				};

				// Same read as for analog outputs, but with error indication turned off for
				// relays.
				await relayOutput.ReadFromDeviceAsync(_protEE31, new OptionalReadFeatureData
				{
					AvailableDataPoints = availableDataPoints,
					DataPointSelector = conf => (byte)conf.Measurand,
					DeviceConfiguration = _deviceConfig,
					SupportsErrorIndictation = false
				});
				result.Add(relayOutput);
			}

			return result;
		}

		#endregion Feature: Relay outputs

		#region Feature: Sensing element settings

		/// <summary>
		/// Passes the configured sensing element to ReadFeatureAsync; with no configuration that
		/// argument is null.
		/// </summary>
		public async Task<ISensingElement> GetSensingElementSettingsAsync()
		{
			return await this.ReadFeatureAsync(_deviceConfig?.SensingElement);
		}

		public async Task SetSensingElementSettingsAsync(ISensingElement sensingElement)
		{
			await this.WriteFeatureAsync<ISensingElement, SensingElement>(sensingElement);
		}

		#endregion Feature: Sensing element settings

		#region Feature: Differential pressure application settings

		/// <summary>
		/// After the application write, the first display line is switched to the first measurand
		/// that the configuration ties to the new application, so the display follows the
		/// application change.
		/// </summary>
		public async Task SetDifferentialPressureApplicationSettingsAsync(IDifferentialPressureApplications applicationSettings)
		{
			await this.WriteFeatureAsync<IDifferentialPressureApplications, DifferentialPressureApplications>(applicationSettings);
			// Stored in the base field right after a successful write; a throwing write leaves the
			// previous id in place.
			_applicationId = applicationSettings.SelectedApplication.Id;

			if(IsFeatureAvailable(DeviceFeature.DisplayLines))
			{
				IReadOnlyCollection<IDataPointConfiguration> availableDataPoints;
				lock (_MeasurementValuesLock)
				{
					availableDataPoints = _MeasurementValues.Select(x => x.DataPoint).ToList().AsReadOnly();
				}

				(var displaySettings, var displayLines) = await DisplayWindowLine.ReadLinesAsync(_protEE31, _deviceConfig, availableDataPoints);
				var firstLine = displayLines.FirstOrDefault();

				// Example: the application maps to codes [A, B] and the first line shows B; if A
				// is among the line's data points, the line is set to A, enabled and written. If
				// the line already shows A, or A is not offered, nothing is written.
				if(firstLine is not null
					&& firstLine.AvailableDataPoints.Count > 0
					&& _deviceConfig.DisplayMVCodesLimitedByApplication.TryGetValue(applicationSettings.SelectedApplication.Id, out var managedMVCodes)
					&& managedMVCodes.Length > 0
					)
				{
					var selectMV = managedMVCodes.First();
					if(selectMV != firstLine.SelectedDataPoint?.Measurand // do not update line if currently active
						&& firstLine.AvailableDataPoints.Any(x => x.Measurand == selectMV) // only update if new mv code is available at all
						)
					{
						firstLine.SelectedDataPoint = firstLine.AvailableDataPoints.Single(x => x.Measurand == selectMV);
						firstLine.Enabled = true;
						await DisplayWindowLine.WriteLinesAsync(_protEE31, displayLines, displaySettings);
						// The display lines on the device changed here, so the display feature is
						// marked as stale.
						InvalidateFeature(DeviceFeature.DisplayLines);
					}
				}
			}
		}

		#endregion Feature: Differential pressure application settings

		#region Feature: Probe simulation

		/// <summary>
		/// Steps run in a fixed order: validate, skip if unchanged, write the model text, apply
		/// interface settings, write the default limits of the new model, write the chosen
		/// simulation range, then store the settings. A throw partway through leaves
		/// ProbeSimulationSettings at its old value while earlier writes have already reached the
		/// device.
		/// </summary>
		public async Task SetProbeSimulationAsync(IProbeSimulation probeSimulation)
		{
			ThrowIfInitializing();

			if(!IsFeatureAvailable(ProbeSimulation.Feature))
				throw new NotSupportedException($"Feature not supported: {ProbeSimulation.Feature}");

			// A simulation must be selected; without one this throws NullReferenceException before
			// any device traffic.
			if(probeSimulation.SelectedSimulation == null)
			{
				throw new NullReferenceException("No selected simulation");
			}

			lock (_probeSimulationLock)
			{
				// An equal configuration returns here without sending anything to the device.
				if(_probeSimulation.Equals(probeSimulation))
				{
					// Probe type is already configured. Skip further changes
					return;
				}
			}

			// The selection holds a display name; it is mapped back to the model text the device
			// expects, and the second output is discarded.
			var modelText = ProbeFactory.GetModelTextFromDisplayName(probeSimulation.SelectedSimulation.ModelText, out var _);
			(await _protEE31.SetModelTextAsync(new SetModelTextCmdParams(modelText))).ThrowOnFailure();

			// Interface settings are applied without stopping the timers, unlike
			// SetCustomerInterfaceSettingsAsync.
			await SetCustomerInterfaceSettingsToDeviceAsync(probeSimulation.CustomerInterfaceSettings);

			// Configuration of the newly simulated model; if none is found only a warning is
			// logged and no default limits are written.
			var config = EEDeviceFactory.GetConfig(modelText);

			if(config == null)
			{
				Logger.LogWarning("No configuration for probe {name}", modelText);
			}
			else
			{
				// One entry per measurand class that has a default range. Example: two default
				// codes of the humidity class yield a single humidity entry.
				var classes = config.DefaultMVCodeRanges.Select(x => x.Key.GetClass()).Distinct();

				foreach (var cls in classes)
				{
					// use STD measurand of class for setting limits
					var stdMV = MVEnumerator.GetFirstCodeOfClass(cls);
					// Only the standard code of each class is written, so a class whose default
					// ranges leave out that code gets no limit write.
					if (config.DefaultMVCodeRanges.TryGetValue(stdMV, out var fallbackRange))
					{
						// ignore write result because it does not matter if
						// writing limit failed. any wrong limit will cause
						// a state caused by device and shall be deleted by
						// setting device to error state error free.
						await _protEE31.SetFactoryLimitsAsync(new SetFactoryLimitsCmdParams(

							0, // do not store value permanent
							stdMV,
							(float)fallbackRange.Lower,
							(float)fallbackRange.Upper));
					}
				}
			}

			// The simulation range is written after the defaults and, unlike them, must succeed;
			// for a class present in both, this range is the last one sent.
			var simCfg = probeSimulation.SelectedSimulation.SimulationMeasurementRange;
			if(simCfg is not null && simCfg.SelectedRange is not null)
			{
				(await _protEE31.SetFactoryLimitsAsync(new SetFactoryLimitsCmdParams(
					0,
					simCfg.RangeClass.GetFirstCodeOfClass(),
					(float)simCfg.SelectedRange.Range.Lower,
					(float)simCfg.SelectedRange.Range.Upper))).ThrowOnFailure();
			}

			// Stored only after every device write above has gone through.
			ProbeSimulationSettings = probeSimulation;
		}

		#endregion Feature: Probe simulation

		#region Method overrides

		/// <summary>
		/// The configuration decides role access; with no configuration every check passes.
		/// </summary>
		protected override bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
		{
			return _deviceConfig?.CheckRoles(feature, roles) ?? true;
		}

		/// <summary>
		/// The base class is disposed first, then the two semaphores owned by this class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if(disposing)
			{
				_customerInterfaceSettingsLock?.Dispose();
				_probeSimulationLock?.Dispose();
			}
		}

		/// <summary>
		/// Runs only after Basic init and holds _MeasurementValuesLock for the whole poll,
		/// including every await, so init and calibration reads cannot rebuild the lists in the
		/// middle of a poll.
		/// </summary>
		protected override async Task MeasurementTimerElapsedAsync()
		{
			if(IsFeatureInitialized(DeviceFeature.Basic))
			{
				await _MeasurementValuesLock.WaitAsync();
				try
				{
					if(_deviceConfig != null)
					{
						// On an SI/US switch each translation pair trades places between the
						// measured and calculated lists. Example: translation X/Y with X measured
						// and Y calculated makes Y measured and X calculated at the same indices,
						// and the reverse on the next switch. Pairs with equal codes, or not
						// present as such a pair, are left alone.
						if(_deviceConfig.CmdConverters?.CfgMVCodeTranslations?.TryGetValue((byte)CustomCmdCode.GetSIUSUnit, out var translations) == true &&
							_deviceConfig.CmdConverters.SIUS != _lastMeasurementSIUS)
						{
							// device informed, update computed lists
							foreach(var translation in translations.Where(x => x.MVCode != x.MVCodeUS))
							{
								// low level stuff : let the measured and calulated Lists:
								// be in sync:
								if(_measuredValues.Contains(translation.MVCode) &&
									_calculatedValues.Contains(translation.MVCodeUS))
								{
									_measuredValues[_measuredValues.IndexOf(translation.MVCode)] =
										translation.MVCodeUS;
									_calculatedValues[_calculatedValues.IndexOf(translation.MVCodeUS)] =
										translation.MVCode;
								}
								else if(_measuredValues.Contains(translation.MVCodeUS) &&
									_calculatedValues.Contains(translation.MVCode))
								{
									_measuredValues[_measuredValues.IndexOf(translation.MVCodeUS)] =
										translation.MVCode;
									_calculatedValues[_calculatedValues.IndexOf(translation.MVCode)] =
										translation.MVCodeUS;
								}
							}
							// Recording the unit makes the swap happen once per switch rather than
							// on every tick.
							_lastMeasurementSIUS = _deviceConfig.CmdConverters.SIUS;
						}

						// Codes are requested as bytes in list order, and the returned values are
						// matched back to the codes by position.
						var mv = _measuredValues.Select(x => (byte)x).ToArray();
						if(mv.Length > 0)
						{
							var result = await GetMeasurementValuesAsync(mv);
							if(result.Count > 0)
							{
								var measurements = new List<MeasValue>();
								for(var i = 0; i < result.Count; i++)
								{
									measurements.Add(new MeasValue(
										(MVCode)mv.ElementAt(i),
										MVOrigin.Measured,
										result.ElementAt(i),
										false));
								}
								// Each calculated code is derived from the values collected so
								// far; measurements grows inside the loop, so later codes can also
								// use earlier derived ones. Codes that cannot be derived are
								// skipped.
								foreach(var c in _calculatedValues)
								{
									if(Conversions.Instance.TryGetMeasValue(c, measurements.ToArray(), out var measurementValue))
									{
										measurements.Add(measurementValue);
									}
								}

								// Variant values are read before the update so UpdateVariants sees
								// fresh data.
								foreach(var measVariant in _deviceConfig.MeasurementVariants)
								{
									await measVariant.Read(_protEE31);
								}

								// Each value is looked up by its Unit code; a code that was
								// neither measured nor derived this tick gets NaN.
								foreach(var value in _MeasurementValues)
								{
									value.CurrentValue = measurements.FirstOrDefault(x => x.Code == value.Unit)?.Value ?? Double.NaN;
									value.UpdateVariants();
								}
								// Every successful poll appends one row for all values to the CSV
								// log.
								await _dataLogging.LogDataToCsv(MeasurementValues.ToDictionary(kvp => kvp.Unit, kvp => kvp.CurrentValue),
									DeviceName, SerialNumber.Value);
							}
						}
					}
				}
				finally
				{
					_MeasurementValuesLock.Release();
				}
			}
		}

		#endregion Method overrides

		#region Device init

		/// <summary>
		/// The base init runs first; the switch then adds the device-specific steps and marks the
		/// feature done.
		/// </summary>
		protected override async Task InitFeatureAsync(DeviceFeature feature, IDeviceFeatureInitData data)
		{
			await base.InitFeatureAsync(feature, data);

			switch (feature)
			{
				case DeviceFeature.Basic:
					// Display lines become available only when the display mode read succeeds and
					// the display is on, or the configuration allows an off display.
					if (!_deviceConfig.SuppressDisplaySettings)
					{
						var result = await _protEE31.GetDisplayModeAsync();
						if ((result.Code == EECmdResultCode.Success) &&
							(result.ModeBits.Mode != DisplayMode.Off || _deviceConfig.DisplayModeOffSupported))
						{
							AvailableFeatures.Add(DeviceFeature.DisplayLines);
						}
					}

					// The unit is read once here so the configuration and _lastMeasurementSIUS
					// agree before the first poll.
					if (_deviceConfig.CmdConverters != null)
					{
						var result = await _protEE31.GetUnitAsync();
						if (result.Code == EECmdResultCode.Success)
						{
							_deviceConfig.CmdConverters.SIUS = result.Unit;
							_lastMeasurementSIUS = result.Unit;
						}
					}

					var meas = await GetAvailableMeasurandsAsync();
					if (meas.supported)
					{
						var measVal = new List<MeasValue>();
						var duplicateMVs = new List<MVClass>();
						foreach (var mvCode in meas.supportedMV)
						{
							// Codes outside the MVCode enum are logged and skipped.
							if (Enum.IsDefined(typeof(MVCode), mvCode))
							{
								var code = (MVCode)mvCode;
								if (_deviceConfig.CheckNanForAvailability.Contains(code))
								{
									// HTP301 always returns '1' as bitfield value. Check result:
									// Only contained in response when sensor is really measuring HTP501 temperature signal
									var result = await GetMeasurementValuesAsync(new[] { mvCode });
									// A code in CheckNanForAvailability is kept only when a single
									// read of it returns exactly one value that is not NaN.
									if (result.Count != 1 || float.IsNaN(result[0]))
									{
										continue;
									}
								}
								// The zero value only lets the conversion check below see which
								// codes are measured; each class is collected once.
								measVal.Add(new MeasValue(code, MVOrigin.Measured, 0));
								duplicateMVs.AddIfNotContains(MVEnumerator.GetClass(code));
							}
							else
							{
								Logger.LogWarning("Found unspecified MVCode: {mv}", mvCode);
							}
						}

						var calculatedMV = new List<MVCode>();
						// A code becomes calculated when a conversion can derive it from the
						// measured set and it is not measured itself. Distinct keeps enum names
						// with equal values from adding the same code twice.
						foreach (var mv in Enum.GetValues<MVCode>().Distinct())
						{
							if (Conversions.Instance.TryGetMeasValue(mv, measVal.ToArray(), out var _) && measVal.FirstOrDefault(x => x.Code == mv) == null)
							{
								calculatedMV.Add(mv);
							}
						}

						foreach (var measVariant in _deviceConfig.MeasurementVariants)
							await measVariant.Init(_protEE31, measVal.Select(x => x.Code));

						// Both code lists and _MeasurementValues are replaced under the same lock
						// the timer holds, so a poll never sees them half rebuilt.
						await _MeasurementValuesLock.WaitAsync();
						try
						{
							_measuredValues = measVal.Select(x => x.Code).ToList();
							_calculatedValues = calculatedMV;

							_MeasurementValues.Clear();
							var measurementValues = new List<MeasurementValue>();

							// Shared cache for limit requests, including failed ones, so each code
							// is asked at most once per init even when classes share codes.
							var mvCodesLimitPending = new Dictionary<MVCode, (bool success, double lower, double upper)>();

							var avgVariants = _deviceConfig.MeasurementVariants.Where(x => x.Type == MVVariant.AverageValue).SelectMany(x => x.Values);
							var maxVariants = _deviceConfig.MeasurementVariants.Where(x => x.Type == MVVariant.MaxValue).SelectMany(x => x.Values);
							var minVariants = _deviceConfig.MeasurementVariants.Where(x => x.Type == MVVariant.MinValue).SelectMany(x => x.Values);

							var availableMvClasses = duplicateMVs;
							// Every measured or calculated code gets a value whose Id is its class
							// number. SingleOrDefault throws if a variant type lists the same code
							// twice.
							foreach (var c in availableMvClasses)
							{
								foreach (var code in c.GetCodesOfClass())
								{
									if (_measuredValues.Contains(code) || _calculatedValues.Contains(code))
									{
										var limit = await GetMeasurandLimitAsync(code, mvCodesLimitPending);
										measurementValues.Add(new MeasurementValue(new DataPointConfiguration
										{
											Id = (int)c,
											Measurand = code,
											MainMeasurand = _deviceConfig.MainMeasurands.Contains(c),
											MeasurandLimit = limit
										})
										{
											VariantAvg = avgVariants.SingleOrDefault(x => x.MVCode == code),
											VariantMax = maxVariants.SingleOrDefault(x => x.MVCode == code),
											VariantMin = minVariants.SingleOrDefault(x => x.MVCode == code),
										});
									}
								}
							}

							// Order measurement values: main measurands first, then by class name
							_MeasurementValues = measurementValues
								.OrderByDescending(m => m.DataPoint.MainMeasurand)
								.ThenBy(m => StringLoader.MVClassString(m.DataPoint.Measurand.GetClass()))
								.ToList();

							UpdateDeviceName(_measuredValues);
						}
						finally
						{
							_MeasurementValuesLock.Release();
						}
					}

					// init all device features which have one single feature handling device
					foreach (var devFunc in _deviceConfig.RequestOutputIds(_measuredValues))
					{
						// An output id counts as analog when the config read fails but a fallback
						// reports support, or when the read succeeds and the output is active with
						// analog data; an active output with available relay data counts as relay.
						var output = await _protEE31.GetOutputConfigAsync(new GetOutputConfigCmdParams(devFunc));
						if (output.Code != EECmdResultCode.Success &&
							(await AnalogOutputFallback.IsSupportedAsync(_protEE31, devFunc) ||
							await (_deviceConfig.AnalogOutputFallback?.IsSupportedAsync(_protEE31) ?? Task.FromResult(false))))
						{
							_analogOutputIds.Add(devFunc);
							AvailableFeatures.Add(DeviceFeature.AnalogOutputInformation);
							// AnalogOutputInformation is always added with an analog id, while
							// writable AnalogOutputs also needs at least one of measurement range
							// or min/max to be writable.
							if (!_deviceConfig.OutputMeasurementRangeReadOnly || !_deviceConfig.OutputMinMaxReadOnly)
							{
								AvailableFeatures.Add(DeviceFeature.AnalogOutputs);
							}
						}
						else if (output.Code == EECmdResultCode.Success && !output.Inactive)
						{
							if (output.AnalogOut != null)
							{
								_analogOutputIds.Add(devFunc);
								AvailableFeatures.Add(DeviceFeature.AnalogOutputInformation);
								if (!_deviceConfig.OutputMeasurementRangeReadOnly || !_deviceConfig.OutputMinMaxReadOnly)
								{
									AvailableFeatures.Add(DeviceFeature.AnalogOutputs);
								}
							}
							else if (output.RelayOut != null && !output.RelayOut.NotAvailable)
							{
								_relayOutputIds.Add(devFunc);
								AvailableFeatures.Add(DeviceFeature.RelayOutputs);
							}
						}
					}
					// Configurations that can hide features remove them after all outputs have
					// been added.
					if (this._deviceConfig is IHideableFeatures hideableFeatures)
					{
						await hideableFeatures.HideFeatureAsync(this.AvailableFeatures, this._protEE31, this._measuredValues);
					}
					if(_deviceConfig.SlaveFirmwareVersions is not null)
					{
						FirmwareRevSlaves = await _deviceConfig.SlaveFirmwareVersions.ReadAsync(_deviceConfig, _protEE31, AvailableFeatures);
					}
					if(_deviceConfig.SlaveSerialNumbers is not null)
					{
						SerialNumberSlaves = await _deviceConfig.SlaveSerialNumbers.ReadAsync(_deviceConfig, _protEE31, AvailableFeatures);
					}
					// CSV logging is offered only together with live values.
					if (IsFeatureAvailable(DeviceFeature.LiveValues))
					{
						AvailableFeatures.Add(DeviceFeature.CsvDataLogging);
					}
					// Basic is marked done last, so the timer does not poll until discovery,
					// limits and outputs are all set up.
					SetFeatureInitDone(DeviceFeature.Basic);
					break;

				case DeviceFeature.CustomerInterfaceSettings:
					await GetCustomerInterfaceSettingsFromDeviceAsync();
					SetFeatureInitDone(DeviceFeature.CustomerInterfaceSettings);
					break;

				// Reads the interface settings and current model text, then builds the fixed list
				// of selectable simulations with their bus addresses and optional range choices.
				case DeviceFeature.ProbeSimulation:
					{
						await GetCustomerInterfaceSettingsFromDeviceAsync();
						var result = await _protEE31.GetModelTextAsync();
						result.ThrowOnFailure();
						var simulationDisplayName = ProbeFactory.GetDisplayNameFromModelText(result.ModelText, "");
						var availableSimulations = new SelectableProbeSimulation[]
						{
						new SelectableProbeSimulation { ModelText = "EE072", DefaultBusAddress = 0xea },
						new SelectableProbeSimulation { ModelText = "EE074", DefaultBusAddress = 0xe9 },
						new SelectableProbeSimulation {
							ModelText = "EE671",
							DefaultBusAddress = 0xee,
							SimulationMeasurementRange = new ProbeSimulationMVRange(
								(MVCode)(byte)MVClass.Humidity_RH_pct,
								new List<Limit<double>>
								{
									new Limit<double>(0.0, 5.0),
									new Limit<double>(0.0, 10.0),
									new Limit<double>(0.0, 15.0),
									new Limit<double>(0.0, 20.0)
								}
							)
						},
						new SelectableProbeSimulation { ModelText = "EE680", DefaultBusAddress = 0x44,
							SimulationMeasurementRange = new ProbeSimulationMVRange(
								(MVCode)(byte)MVClass.Humidity_RH_pct,
								new List<Limit<double>>
								{
									new Limit<double>(0.0, 2.0)
								}
							)
						},
						new SelectableProbeSimulation {
							ModelText = "EE872-M13",
							DefaultBusAddress = 0xed,
							SimulationMeasurementRange = new ProbeSimulationMVRange(
								(MVCode)(byte)MVClass.Pressure_Pa,
								new List<Limit<double>>
								{
									new Limit<double>(0.0, 2000),
									new Limit<double>(0.0, 5000.0),
									new Limit<double>(0.0, 10000.0),
									new Limit<double>(0.0, 30000.0),
									new Limit<double>(0.0, 50000.0)
								}
							)
						},
						new SelectableProbeSimulation { ModelText = "HTP501", DefaultBusAddress = 0x45 },
						new SelectableProbeSimulation { ModelText = "MOP301", DefaultBusAddress = 0x46 },
						new SelectableProbeSimulation { ModelText = "HA010406", DefaultBusAddress = 0xe8 }
						};

						// Only simulations with a range choice are checked. The selected range is
						// the one whose bounds equal the device's factory limits, otherwise the
						// first available one; on a failed read it stays as constructed and the
						// failure is logged only at debug level.
						foreach (var range in availableSimulations.Where(x => x.SimulationMeasurementRange != null).Select(x => x.SimulationMeasurementRange))
						{
							var factoryLimits = await _protEE31.GetFactoryLimitsAsync(new GetFactoryLimitsCmdParams(
								0, // nv only
								range.RangeClass.GetFirstCodeOfClass()));
							if (factoryLimits.Code != EECmdResultCode.Success)
							{
								if (Logger.IsEnabled(LogLevel.Debug)) Logger.LogDebug("Unable to get factory limits for {class} ({code})", range.RangeClass.GetFirstCodeOfClass(), factoryLimits.Code);
							}
							else
							{
								range.SelectedRange = range.AvailableRange.FirstOrDefault(x =>
									x.Range.Lower == factoryLimits.LowerLimit && x.Range.Upper == factoryLimits.UpperLimit)
									?? range.AvailableRange.First();
							}
						}
						// The selection is the first simulation whose model text starts with the
						// display name of the current model. The interface settings are the same
						// instance stored in _customerInterfaceSettings.
						var simulation = new ProbeSimulation
						{
							AvailableSimulations = availableSimulations,
							CustomerInterfaceSettings = _customerInterfaceSettings,
							SelectedSimulation = availableSimulations.FirstOrDefault(x => x.ModelText.StartsWith(simulationDisplayName))
						};
						lock (_probeSimulationLock)
							_probeSimulation = simulation;
						SetFeatureInitDone(DeviceFeature.ProbeSimulation);
					}
					break;

				// These features have nothing left to read at init; Basic already collected their
				// ids and availability.
				case DeviceFeature.AnalogOutputs:
				case DeviceFeature.AnalogOutputInformation:
				case DeviceFeature.RelayOutputs:
				case DeviceFeature.DisplayLines:
				case DeviceFeature.HeatingModeSettings:
				case DeviceFeature.SensingElement:
					SetFeatureInitDone(feature);
					break;

				default:
					break;
			}
		}
		#endregion Device init

		#region Helpers

		/// <summary>
		/// When the configuration marks the enabled-measurands command as unsupported, the codes
		/// come from the SI/US translation table: the US or SI code of each entry, depending on the
		/// current unit, with zero codes dropped. Without that table the result is unsupported and
		/// empty.
		/// </summary>
		private async Task<(bool supported, HashSet<byte> supportedMV)> GetAvailableMeasurandsAsync()
		{
			if(_deviceConfig?.CmdConverters?.LookupOrCreateCmdSpecialTreatment((byte)CustomCmdCode.GetEnabledMeasValue)?.Unsupported ?? false)
			{
				if(_deviceConfig?.CmdConverters?.CfgMVCodeTranslations?.TryGetValue((byte)CustomCmdCode.GetSIUSUnit, out var translations) == true)
				{
					var unitUS = _deviceConfig?.CmdConverters?.SIUS == SIUSUnit.UsUnit;
					var supportedMV = new HashSet<byte>();
					foreach (var code in translations.Select(x => unitUS ? x.MVCodeUS : x.MVCode).Where(x => x != 0))
					{
						supportedMV.Add((byte)code);
					}
					return (true, supportedMV);
				}
				return (false, new HashSet<byte>());
			}
			// A failed plain request is retried once with the Value variant; the success of the
			// last try decides the flag.
			var result = await _protEE31.GetEnabledMeasValuesAsync();
			if (result.Code != EECmdResultCode.Success)
			{
				result = await _protEE31.GetEnabledMeasValuesAsync(MVVariant.Value);
			}
			return (result.Code == EECmdResultCode.Success, result.Enabled.Keys.ToHashSet());
		}

		/// <summary>
		/// CANopen reads only the baud rate; other protocols read the full port parameters. Either
		/// read throws on failure, and the stored settings are marked read-only when the link is an
		/// omniport tunnel.
		/// </summary>
		private async Task GetCustomerInterfaceSettingsFromDeviceAsync()
		{
			ComPortSettings comSettings;
			if(DefaultBusProtocol == BusProtocolType.CANopen)
			{
				var result = await _protEE31.GetCANopenBaudrateAsync();
				result.ThrowOnFailure();
				comSettings = new ComPortSettings
				{
					Baudrate = result.Baudrate
				};
			}
			else
			{
				var result = await _protEE31.GetCommunicationParamsAsync();
				result.ThrowOnFailure();
				comSettings = result.ComSettings;
			}
			lock (_customerInterfaceSettingsLock)
			{
				_customerInterfaceSettings = new CustomerInterfaceSettings(_deviceConfig)
				{
					BusAddress = this._protEE31.DestinationBusAddress,
					BusAddressRange = _deviceConfig.GetBusAddressRange(DefaultBusProtocol),
					ComPortSettings = comSettings,
					IsReadOnly = this.TransmissionLayer.IsOmniportTunnel,
				};
			}
		}

		/// <summary>
		/// Chooses the measurement command or the data command, depending on which one the
		/// configuration marks unsupported. Any failure gives an empty list, so callers check Count
		/// rather than catch.
		/// </summary>
		private async Task<IList<float>> GetMeasurementValuesAsync(byte[] mv)
		{
			if(!(_deviceConfig?.CmdConverters?.LookupOrCreateCmdSpecialTreatment((byte)CustomCmdCode.GetMeasValue)?.Unsupported ?? false))
			{
				var result = await _protEE31.GetMeasurementValueAsync(new GetMeasValueCmdParams(mv));
				if(result.Code == EECmdResultCode.Success)
				{
					return result.Values;
				}
			}
			else
			{
				var result = await _protEE31.GetDataAsync(new GetDataCmdParams(mv));
				if(result.Code == EECmdResultCode.Success)
				{
					return result.Values;
				}
			}
			return new List<float>();
		}

		/// <summary>
		/// Tries the requested code first, then every other code of its class. Example: code X in a
		/// class with codes [A, X, B] is tried as X, A, B, and the first code with a successful
		/// factory read supplies both bounds.
		/// </summary>
		private async Task<Limit<double>> GetMeasurandLimitAsync(MVCode measurand, Dictionary<MVCode, (bool success, double lower, double upper)> cachedLimitRequests)
		{
			MeasValue lower = null;
			MeasValue upper = null;

			// Iterate through all MVCodes of a measurand class to get factory limits
			var mvClass = measurand.GetClass();
			var mvCodesToTry = new List<MVCode> { measurand };

			// There could be other codes than default for a class.
			foreach (var c in mvClass.GetCodesOfClass())
			{
				if (!mvCodesToTry.Contains(c))
				{
					mvCodesToTry.Add(c);
				}
			}

			// Do not ask device for limits when they are unsupported
			if (!_deviceConfig.ForceSoftwareMVLimits.Contains(MVClass.MassFlow_kg_h) && // Irrelevant because no MFC
				!_deviceConfig.ForceSoftwareMVLimits.Contains(mvClass))
			{
				foreach (var mv in mvCodesToTry)
				{
					try
					{
						double factoryLower, factoryUpper;
						bool success;
						if (cachedLimitRequests.TryGetValue(mv, out var limit))
						{
							success = limit.success;
							factoryLower = limit.lower;
							factoryUpper = limit.upper;
						}
						else
						{
							var factoryLimits = await _protEE31.GetFactoryLimitsAsync(new GetFactoryLimitsCmdParams(0, mv));
							success = factoryLimits.Code == EECmdResultCode.Success;
							factoryLower = factoryLimits.LowerLimit;
							factoryUpper = factoryLimits.UpperLimit;
							// Failed reads are cached too, so a later code of the same class does
							// not repeat them.
							cachedLimitRequests.Add(mv, (success, factoryLimits.LowerLimit, factoryLimits.UpperLimit));
						}

						// Can fail, e. g. Temp on HTP801, ArgumentException
						if (!success)
						{
							continue;
						}
						lower = new MeasValue(mv, MVOrigin.Computed, factoryLower, measurand);
						upper = new MeasValue(mv, MVOrigin.Computed, factoryUpper, measurand);
						break;
					}
					catch (ArgumentException) { }
				}
			}

			// Use fallback limits if no ranges could be computed
			if (lower == null && upper == null)
			{
				// Only send default range of requested measurand
				foreach (var c in mvCodesToTry)
				{
					// Default ranges are searched in the same order as the device codes, and the
					// first code with a configured range is used.
					if (_deviceConfig.DefaultMVCodeRanges.TryGetValue(c, out var fallbackRange))
					{
						try
						{
							lower = new MeasValue(c, MVOrigin.Computed, fallbackRange.Lower, measurand);
							upper = new MeasValue(c, MVOrigin.Computed, fallbackRange.Upper, measurand);
							break;
						}
						catch (ArgumentException) { }
					}
				}
			}

			// Without a device or default range the limit is the full double range, which leaves
			// the value unbounded.
			return new Limit<double>(lower?.Value ?? Double.MinValue, upper?.Value ?? Double.MaxValue);
		}

		/// <summary>
		/// The bus address changes first, and the protocol destination is updated right after, so
		/// the following port change is sent to the new address. The semaphore keeps concurrent
		/// writers from reading a half-updated stored state.
		/// </summary>
		private async Task SetCustomerInterfaceSettingsToDeviceAsync(ICustomerInterfaceSettings customerInterfaceSettings)
		{
			await _customerInterfaceSettingsLock.WaitAsync();
			try
			{
				if(customerInterfaceSettings.BusAddress != _customerInterfaceSettings.BusAddress)
				{
					var rng = _deviceConfig.GetBusAddressRange(DefaultBusProtocol);
					// An out-of-range address throws before anything is sent.
					if(!rng.InRange(customerInterfaceSettings.BusAddress))
					{
						throw new Exception($"Bus address is not within the valid range: {rng}");
					}

					var change = await _protEE31.SetBusAddressAsync(new SetBusAddressCmdParams(customerInterfaceSettings.BusAddress));
					change.ThrowOnFailure();

					// update settings and destination address for successive requests
					_customerInterfaceSettings.BusAddress = customerInterfaceSettings.BusAddress;
					_protEE31.DestinationBusAddress = customerInterfaceSettings.BusAddress;
				}

				// The requested settings must be in the device's allowed value sets; CANopen
				// checks and sends only the baud rate.
				if(!customerInterfaceSettings.ComPortSettings.Equals(_customerInterfaceSettings.ComPortSettings))
				{
					var newSettings = new CustomerInterfaceSettings(customerInterfaceSettings);
					if(DefaultBusProtocol == BusProtocolType.CANopen)
					{
						if(!_deviceConfig.ComBaudRates.Contains(customerInterfaceSettings.ComPortSettings.Baudrate))
						{
							throw new Exception($"Baudrate '{customerInterfaceSettings.ComPortSettings.Baudrate}' not allowed by device!");
						}

						// Try to apply, throws exception on failure
						(await _protEE31.SetCANopenBaudrateAsync(customerInterfaceSettings.ComPortSettings.Baudrate)).ThrowOnFailure();
					}
					else
					{
						if(!_deviceConfig.ComBaudRates.Contains(customerInterfaceSettings.ComPortSettings.Baudrate)
							|| !_deviceConfig.ComDataBits.Contains(customerInterfaceSettings.ComPortSettings.Databits)
							|| !_deviceConfig.ComParites.Contains(customerInterfaceSettings.ComPortSettings.Parity)
							|| !_deviceConfig.ComStopBits.Contains(customerInterfaceSettings.ComPortSettings.Stopbits))
						{
							throw new Exception($"Port configuration '{customerInterfaceSettings.ComPortSettings}' not allowed by device!");
						}


						var result = await _protEE31.SetCommunicationParamsAsync(
							ComParamBitsFactory.GetBaudrateBits(customerInterfaceSettings.ComPortSettings),
							ComParamBitsFactory.GetDataBits(customerInterfaceSettings.ComPortSettings),
							ComParamBitsFactory.GetParityBits(customerInterfaceSettings.ComPortSettings),
							ComParamBitsFactory.GetStopBits(customerInterfaceSettings.ComPortSettings));

						var tx = this.TransmissionLayer as ITransmissionLayerUART;
						// When the device answers with an invalid result, the local port is still
						// switched, unless the configuration forbids it, and a parameter read at
						// the new settings must succeed or this throws.
						if(result.Code == EECmdResultCode.InvalidResult) // device rejects request already
						{
							Logger.LogWarning("Invalid communication parameter change response. Trying fallback.");
							if(!this._deviceConfig.ComDoNotUpdatePortSettings && tx is not null)
							{
								tx.UpdatePortSettings(newSettings.ComPortSettings);
							}
							(await _protEE31.GetCommunicationParamsAsync()).ThrowOnFailure();
						}
						else
						{
							result.ThrowOnFailure();
							// Otherwise the local port switches only when the device reports the
							// new settings as saved and applied.
							if(result.SettingsSavedAndApplied && !this._deviceConfig.ComDoNotUpdatePortSettings && tx is not null)
							{
								tx.UpdatePortSettings(newSettings.ComPortSettings);
							}
						}
					}

					// The stored settings are replaced by a new instance built from the argument,
					// so they also take on its other members.
					_customerInterfaceSettings = newSettings;
				}
			}
			finally
			{
				_customerInterfaceSettingsLock.Release();
			}
		}
		#endregion Helpers

		#region Features
		/// <summary>
		/// A null data point maps to code zero; otherwise the measurand code itself is used.
		/// </summary>
		protected override Byte GetMVCodeOrIndex(IDataPointConfiguration dp)
		{
			if(dp == null)
				return 0;

			return (byte)dp.Measurand;
		}

		/// <summary>
		/// The calibration code is read directly first; if that gives nothing, the data point's
		/// measurand is read and converted to the calibration code. Null only when both reads are
		/// empty.
		/// </summary>
		protected override async Task<Double?> GetMeasurementValueForCalibrationAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib)
		{
			var retVal = await this.GetMeasurementValuesAsync(new[] { (byte)mvCodeForCalib });
			if(retVal.Count > 0)
				return retVal[0];

			retVal = await this.GetMeasurementValuesAsync(new[] { (byte)dataPoint.Measurand });
			if(retVal.Count == 0)
				return null;

			return MVConverter.ConvertMeasurement(dataPoint.Measurand, mvCodeForCalib, retVal[0]);
		}

		/// <summary>
		/// Runs under _MeasurementValuesLock and collects one calibration entry per measurand
		/// class, taken from a class adjustment when one is configured, otherwise from the device's
		/// offset/gain and date.
		/// </summary>
		protected override async Task<IEnumerable<CalibrationData>> GetCalibrationDataAsync()
		{
			var calibDatas = new List<CalibrationData>();

			await _MeasurementValuesLock.WaitAsync();
			try
			{
				var measVals = _MeasurementValues.Select(m => m.DataPoint.Measurand).Select(m => m.GetClass()).Distinct();

				if(!(this._deviceConfig is null))
				{
					var lst = new List<MVClass>();

					/*
					 *  event though not all ecisting MVCode have its own calibration there
					 *  may be special SensAdj calibrations on association to one MVCode which has its
					 *  own calibration beside all special cal. requested via 'GatEEData'
					 *
					 *  However, 'this._deviceConfig.LimitMeasurementValuesForCalibration' limits 'MVCode'. Therefore
					 *  following 'select'-expression is required to enhance number of 'IMeasurementValue'.
					 */
					var calibrationTypes = new[]
					{
						DeviceFeature.CustomerCalibrationOffsetOnly,
						DeviceFeature.CustomerCalibrationOnePoint,
						DeviceFeature.CustomerCalibrationTwoPoints,
					};
					foreach (var calType in calibrationTypes)
					{
						// With a configuration, the classes are the union of those it allows for
						// the offset-only, one-point and two-point calibration types.
						lst.AddRange(this._deviceConfig
							.LimitMeasurementValuesForCalibration(calType, this._MeasurementValues)
							.Select(m => m.DataPoint.Measurand.GetClass()));
					}
					measVals = lst.Distinct();
				}

				foreach(var mvc in measVals)
				{
					var mv = _measuredValues.Where(x => x.GetClass() == mvc);
					// First throws when the class has no measured code, so every class handled
					// here must be measured and not only calculated.
					var mvForAdjOrCalib = _measuredValues.First(x => x.GetClass() == mvc);
					var availableDp = _MeasurementValues.SingleOrDefault(x => x.DataPoint.Measurand == mvForAdjOrCalib)?.DataPoint;
					var calib = new CalibrationData(mv, availableDp);
					var mvCodeForCalib = calib.CalibrationMVCode;


					//
					// Get calibration for special CalibrationMVCode when there
					// is a suitable, special class AsicAdjustment.
					//
					// Otherwise it is required to Adj with all MVs of the class
					// as done for MFC.
					//

					if(!(availableDp is null) && this._deviceConfig?.AsicAdjustments.TryGetValue(mvc, out var asicAdjustment) == true)
					{
						// A configured class adjustment supplies the whole entry; a null result
						// means the class gets no entry.
						var retVal = await asicAdjustment.GetCalibrationDataAsync(_protEE31, availableDp);
						if(retVal == null)
							continue;
						calibDatas.Add(retVal);
						continue;
					}
					else if(!(availableDp is null) && this._deviceConfig?.SelfAdjustments?.Adjustments.TryGetValue(mvc, out var selfAdjustment) == true)
					{
						var retVal = await selfAdjustment.GetCalibrationDataAsync(_protEE31, this._deviceConfig?.CmdConverters?.SIUS, availableDp);
						calibDatas.Add(retVal);
						continue;
					}

					// Code zero gets no entry. Otherwise the entry is added when either read
					// succeeds, and its fields are copied from both results either way.
					if(mvCodeForCalib != 0)
					{
						var result = await _protEE31.GetCalibrationOffsetGainAsync(new GetCalibrationOffsetGainCmdParams(mvCodeForCalib));
						var date = await _protEE31.GetCalibrationDateAsync(new GetCalibrationDateCmdParams(mvCodeForCalib));
						if(result.Code == EECmdResultCode.Success || date.Code == EECmdResultCode.Success)
						{
							calib.Offset = result.Offset;
							calib.Gain = result.Gain;
							calib.LowerPt = result.LowerPt;
							calib.UpperPt = result.UpperPt;
							calib.Timestamp = date.CalibrationDate;
							calib.OptionalWarningMessage = this._deviceConfig?.CalibrationWarningMessage;
							calibDatas.Add(calib);
						}
					}
				}
			}
			finally
			{
				_MeasurementValuesLock.Release();
			}

			return calibDatas;
		}

		protected override async Task SetCalibrationDataAsync(IDataPointConfiguration dataPoint, MVCode mvCodeForCalib, float offset, float gain, float lower, float upper, DateTime date)
		{
			// A failed offset/gain write is logged and thrown, so the caller does not take the
			// adjustment as stored. A failed date write is only logged.
			var calibRes = await _protEE31.SetCalibrationOffsetGainAsync(new SetCalibrationOffsetGainCmdParams(mvCodeForCalib, offset, gain, lower, upper));
			if(calibRes.Code != EECmdResultCode.Success)
			{
				Logger.LogWarning("Unable to set calibration data for {mv} ({offset:F2}, {gain:F2}, {lower:F2}, {upper:F2})",
					mvCodeForCalib, offset, gain, lower, upper);
				calibRes.ThrowOnFailure();
			}
			var dateRes = await _protEE31.SetCalibrationDateAsync(new SetCalibrationDateCmdParams(mvCodeForCalib, date));
			if(dateRes.Code != EECmdResultCode.Success)
			{
				Logger.LogWarning("Unable to set calibration date for {mv} ({date})",
					mvCodeForCalib, date);
			}

		}
		#endregion Features
	}
}
