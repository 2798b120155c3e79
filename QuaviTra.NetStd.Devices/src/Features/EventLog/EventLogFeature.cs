/*
 * Reads a device's event log over the EE31 protocol or from a JSON file, caches the full element
 * set, and hands callers a role-filtered view. ReadFromDeviceAsync only stores the protocol
 * object, so it must run before DownloadEvents or ExportEvents reach the device. DownloadEvents
 * and ImportEvents replace the cache, while GetEvents re-filters it without I/O. Every path ends
 * in FilterElements, which attaches a descriptor from the static table to each element and decides
 * by role which elements and which additional info are visible.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Features.EventLog.Parser;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    internal class EventLogFeature : IEventLog, IDeviceFeature
    {
        /// <summary>
        /// Static table shared by all instances mapping each known event id to its descriptor:
        /// whether ordinary users see the event, whether they also see its additional info, the
        /// localized description, and the parser (null where none). Ids absent here get no
        /// descriptor, so only service callers see them, with a null description.
        /// </summary>
        private static readonly IDictionary<EventId, EventLogDescriptor> _defaultDescriptors = new Dictionary<EventId, EventLogDescriptor>
        {
            [EventId.PowerOn] = new(false, false, AppResources.Event_PowerOn, null),
            [EventId.CurrentFirmwareVersion] = new(false, false, AppResources.Event_CurrentFWVersion, new FWVersionParser()),
            [EventId.FirmwareUpdateStarted] = new(true, true, AppResources.Event_FWUpdate, new FWUpdateParser()),
            [EventId.CommSettingsChange] = new(true, true, AppResources.Event_CommSettingsChanged, new CommSettingsParser()),
            [EventId.CurrentUtcTime] = new(false, false, AppResources.Event_CurrentUTC, null),
            [EventId.EventLogSporadicFull] = new(false, false, AppResources.Event_PageSwap, null),
            [EventId.HMC01_RH_SensorShortcut] = new(true, false, AppResources.Event_RHSensorShortCircuit, null),
            [EventId.HMC01_RH_SensorBroken] = new(true, false, AppResources.Event_RHSensorInterrupted, null),
            [EventId.HMC01_T_SensorShortcut] = new(true, false, AppResources.Event_TSensorShortCircuit, null),
            [EventId.HMC01_T_SensorBroken] = new(true, false, AppResources.Event_TSensorInterrupted, null),
            [EventId.PT1000_T_SensorShortcut] = new(true, false, AppResources.Event_PT1000ShortCircuit, null),
            [EventId.PT1000_T_SensorBroken] = new(true, false, AppResources.Event_PT1000Interrupted, null),
            [EventId.TubeHeaterFailure] = new(true, false, AppResources.Event_SensorPipeHeatingFaulty, null),
            [EventId.RH_Sensor_Contamination] = new(true, false, AppResources.Event_RHSensorContaminatedLow, null),
            [EventId.RH_Sensor_Dirty] = new(true, false, AppResources.Event_RHSensorContaminatedMed, null),
            [EventId.RH_Sensor_VeryDirty] = new(true, false, AppResources.Event_RHSensorContaminatedHigh, null),
            [EventId.CP_Misconfiguration] = new(false, false, AppResources.Event_ParallelCapNotConfigured, null),
            [EventId.VoltageOut_Shortcut_1] = new(true, false, AppResources.Event_VOut1ShortCircuit, null),
            [EventId.VoltageOut_Shortcut_2] = new(true, false, AppResources.Event_VOut2ShortCircuit, null),
            [EventId.CurrentOut_OpenLoop_1] = new(true, false, AppResources.Event_COut1OpenClamp, null),
            [EventId.CurrentOut_OpenLoop_2] = new(true, false, AppResources.Event_COut2OpenClamp, null),
            [EventId.DisplayCommunicationError] = new(true, false, AppResources.Event_DisplayCommFaulty, null),
            [EventId.ExtensionModuleError] = new(true, false, AppResources.Event_AdditionalModuleCommFaulty, null),
            [EventId.ARC_BakeoutActive] = new(true, false, AppResources.Event_ARCBakeOutActive, null),
            [EventId.CG_BakeoutActive] = new(true, false, AppResources.Event_CGBakeOutActive, null),
            [EventId.OperatingModeChange] = new(true, false, AppResources.Event_OperatingModeChanged, new ConfigurationBitsParser()),
            [EventId.SmartProbeConnected] = new(true, true, AppResources.Event_SmartProbeConnected, new SmartProbeSerialParser()),
            [EventId.SmartProbeDetached] = new(true, false, AppResources.Event_SmartProbeDetached, null),
            [EventId.ARC_Trigger] = new(true, false, AppResources.Event_ARCTrigger, new BakeOutTemperatureParser()),
            [EventId.ARC_IntervalTrigger] = new(true, false, AppResources.Event_ARCTriggerInterval, new BakeOutTemperatureParser()),
            [EventId.ARC_EnvironmentTrigger] = new(true, false, AppResources.Event_ARCTriggerEnv, new BakeOutTemperatureParser()),
            [EventId.ARC_EmergencyStop] = new(false, false, AppResources.Event_ARCBakeOutEmergencyShutdown, new BakeOutTemperatureParser()),
            [EventId.ARC_NotDoneSinceTooWet] = new(false, false, AppResources.Event_ARCNotStarted, null),
            [EventId.InitialOperatingMode] = new(false, false, AppResources.Event_InitialOperatingMode, new ConfigurationBitsParser()),
            [EventId.Int3V3_Failure] = new(false, false, AppResources.Event_Int3V3Faulty, null),
            [EventId.AD7794_Failure] = new(false, false, AppResources.Event_AD7794CommFaulty, null),
            [EventId.Frequency_Instability] = new(false, false, AppResources.Event_FreqMeasUnstable, null),
            [EventId.CustomerAdjustment] = new(true, true, AppResources.Event_CustomerAdjustWritten, new CustomerAdjustmentParser()),
            [EventId.CustomerAdjustmentDate] = new(true, true, AppResources.Event_CustomerAdjustDateWritten, new CustomerAdjustmentDateParser()),
        };

        /// <summary>
        /// Indented output applies only to export; ImportEvents deserializes with default options.
        /// </summary>
        private readonly JsonSerializerOptions _jsonSerializerOptions = new() { WriteIndented = true };

        /// <summary>
        /// Starts empty so GetEvents before any download or import returns an empty list.
        /// </summary>
        private IReadOnlyCollection<EventLogElement> _allElements = Array.Empty<EventLogElement>();
        /// <summary>
        /// Null until ReadFromDeviceAsync supplies it; DownloadEvents passes it to the page reader
        /// as is.
        /// </summary>
        private IEE31Protocol _ee31Protocol;

        public DeviceFeature Type => DeviceFeature.EventLog;

        /// <summary>
        /// Get or set action to notify about download progress in percent.
        /// </summary>
        public Action<int> UpdateProgress { get; set; }

        /// <summary>
        /// Download event log elements from device.
        /// </summary>
        /// <param name="roles">Roles for filtering event elements.</param>
        /// <returns>Device specific event elements.</returns>
        public async Task<IReadOnlyCollection<EventLogElement>> DownloadEvents(HashSet<QuaviTra.NetStd.Devices.Authentication.PCS10Role> roles)
        {
            // Caches the unfiltered set so later GetEvents calls can apply other roles without
            // reading the device again.
            _allElements = (await EventLogPageMemory.ReadAsync(_ee31Protocol, UpdateProgress)).Elements;
            return FilterElements(_allElements, roles);
        }

        /// <summary>
        /// Export complete event log of device to local jSON file.
        /// </summary>
        /// <param name="filePath">File path for destination jSON file.</param>
        public async Task ExportEvents(string filePath, string deviceName, string serial)
        {
            // Compared case-insensitively, so .JSON also passes; a path without an extension gives
            // an empty string and is rejected.
            if (! Path.GetExtension(filePath).Equals(".json", StringComparison.CurrentCultureIgnoreCase))
            {
                throw new ArgumentException("File extension must be .json!", nameof(filePath));
            }

            // Reads fresh from the device with a role set holding only Service, so the filter's
            // service checks decide what is exported; this download also replaces the cached
            // elements.
            var events = await DownloadEvents(new HashSet<QuaviTra.NetStd.Devices.Authentication.PCS10Role> { QuaviTra.NetStd.Devices.Authentication.PCS10Role.Service });
            // Only Data, Type and AdditionalInfos of each element are written, since its other
            // public properties are marked JsonIgnore; the rest is rebuilt from Data on import.
            var file = new EventLogFileDTO { DeviceName = deviceName, Serial = serial, Elements = events };

            // FileMode.Create overwrites an existing file.
            await using var jsonWriter = new FileStream(filePath, FileMode.Create, FileAccess.Write);

            await JsonSerializer.SerializeAsync(jsonWriter, file, _jsonSerializerOptions);
        }

        /// <summary>
        /// Import device specific event elements from local jSON file.
        /// </summary>
        /// <param name="filePath">Source file path.</param>
        /// <param name="roles">Roles for filtering event elements.</param>
        /// <returns>Device specific event elements.</returns>
        public async Task<IReadOnlyCollection<EventLogElement>> ImportEvents(string filePath, HashSet<QuaviTra.NetStd.Devices.Authentication.PCS10Role> roles)
        {
            await using var jsonReader = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            // Elements are rebuilt through EventLogElement's JsonConstructor, which recomputes
            // CRC, id, timestamp and emptiness from Data; Orphaned is not stored, so imported
            // elements count as not orphaned.
            var file = await JsonSerializer.DeserializeAsync<EventLogFileDTO>(jsonReader);

            // Replaces the cache entirely, so elements from an earlier download are no longer
            // reachable through GetEvents.
            _allElements = file.Elements;

            return FilterElements(_allElements, roles);
        }

        /// <summary>
        /// Only records the protocol object for later downloads; nothing is read here and
        /// optionalFeatureData is ignored.
        /// </summary>
        public Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
        {
            _ee31Protocol = ee31;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Get already imported event log elements.
        /// </summary>
        /// <param name="roles">Roles for filtering event elements.</param>
        /// <returns>Currently imported device specific event elements.</returns>
        public IReadOnlyCollection<EventLogElement> GetEvents(HashSet<QuaviTra.NetStd.Devices.Authentication.PCS10Role> roles)
        {
            // Re-running the filter also overwrites each cached element's descriptor and
            // additional-info visibility for these roles.
            return FilterElements(_allElements, roles);
        }

        public Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a new list but mutates the passed elements by setting Descriptor and
        /// OnlyUserAdditionalInfo on them.
        /// </summary>
        private static List<EventLogElement> FilterElements(IReadOnlyCollection<EventLogElement> elements, HashSet<QuaviTra.NetStd.Devices.Authentication.PCS10Role> roles)
        {
            // Drops elements without the write-finished flag and those marked orphaned.
            var imported = elements.Where(x => x.Flags.HasFlag(ElementFlags.WriteFinished) && ! x.Orphaned);
            var isService = roles.IsElevated(QuaviTra.NetStd.Devices.Authentication.PCS10Role.Service);
            // Hides development-only elements unless the caller is service. The query is lazy, so
            // these predicates run again when the final Where enumerates it.
            var filled = imported.Where(x => !x.Flags.HasFlag(ElementFlags.DevelopmentOnly) | isService);

            foreach (var element in filled)
            {
                // Linear search by numeric id; an id with no table entry yields null.
                var descriptor = _defaultDescriptors.Where(x => (ushort)x.Key == element.Id).Select(x => x.Value).SingleOrDefault();

                // With a descriptor, service callers see all additional info and others only what
                // IsUserAdditionalInfo allows; e.g. OperatingModeChange (user event, no user info)
                // shows parsed configuration bits to service but an empty string to a user.
                // Without one, the prior value stays, initially true.
                element.OnlyUserAdditionalInfo = descriptor == default ? element.OnlyUserAdditionalInfo : !isService;
                // Assigning null clears any descriptor left from an earlier filter run.
                element.Descriptor = descriptor;
            }

            // Non-service callers get only described user events: PowerOn (IsUserEvent false) is
            // hidden, FirmwareUpdateStarted is shown; service callers get every element that
            // passed the earlier steps, unknown ids included.
            return filled.Where(x => (x.Descriptor != default && x.Descriptor.IsUserEvent) | isService).ToList();
        }
    }
}
