/*
 * Presents one probe of a device for editing: its bus address, serial number, timeout and retry
 * overrides, and its data points, each wrapped in a DataPointConfigurationViewModel. Edits are
 * written straight into the shared IProbeConfiguration, while IProbeSettings supplies the
 * defaults, the limits and the data point maximum. The constructor seeds the address and the data
 * point list, wires the add and delete commands and starts a one-second update timer. Each tick
 * checks the address, then the probe features, then the status, in that order. Each data point's
 * PropertyChanged is subscribed when the point is added and unsubscribed when it is deleted or on
 * dispose, so the selection summaries and change tracking stay current.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Commands = softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ProbeDetailsViewModel : LocalizationViewModelBase<ProbeDetailsViewModel>
    {
        private readonly IUserInteractionProvider userInteractionProvider;
        private readonly ApplicationSettings applicationSettings;
        /// <summary>
        /// Count of data points outside this probe; it is added to this probe's own count when
        /// checking against ProbeSettings.MaxNrOfDataPoints.
        /// </summary>
        private readonly int nrOfOtherDatapoints;
        private readonly string probeDefaultName;
        private bool isProbeSelected;
        private int? modbusAddress;
        /// <summary>
        /// Set when a new address is written to BusAddr. The next address check then passes false
        /// as its second argument and clears the flag again.
        /// </summary>
        private bool getDataAfterAddressChange = false;
        /// <summary>
        /// Model text seen at the last feature check. The feature lookup repeats only when the
        /// model text changes, and the empty start value lets the first non-empty model text
        /// trigger it.
        /// </summary>
        private string cachedProbeModelText = string.Empty;

        /// <summary>
        /// Holds the result of the last device address check. It starts true, so no address error
        /// shows before the first timer tick.
        /// </summary>
        public bool ValidModbusAddress { get; set; } = true;
        public ObservableCollection<DataPointConfigurationViewModel> DataPointList { get; set; } = new ObservableCollection<DataPointConfigurationViewModel>();

        public ProbeDetailsViewModel(IUserInteractionProvider userInteractionProvider,
            ApplicationSettings applicationSettings,
            IEEDevice complexDevice,
            string probeDefaultName,
            IProbeConfiguration selectedProbeConfiguration,
            int nrOfOtherDatapoints,
            IProbeSettings probeSettings)
        {
            this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(nameof(userInteractionProvider));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));

            Device = complexDevice;
            this.probeDefaultName = probeDefaultName;
            ProbeConfiguration = selectedProbeConfiguration ?? throw new ArgumentNullException(nameof(selectedProbeConfiguration));
            // Must follow the assignment of ProbeConfiguration, because it reads BusAddr from it.
            SetInitialModbusAddress();
            this.nrOfOtherDatapoints = nrOfOtherDatapoints;
            ProbeSettings = probeSettings;
            // Runs after ProbeSettings and nrOfOtherDatapoints are set, since each added point
            // raises DatapointLimitReached, which reads both.
            RefreshDataPointList();
            // AddDataPointAllowed is the command's can-execute check, so adding is blocked once
            // the data point limit is reached.
            AddDataPointCommand = new Commands.Command(() => AddDataPoint(), AddDataPointAllowed);
            DeleteDataPointCommand = new Commands.Command(DeleteSelectedDataPoints);

            // Drives UpdateTimerElapsedAsync about once a second while the timer is enabled.
            UpdateTimerIntervalMs = 1000;
            UpdateTimerEnabled = true;
        }

        #region help texts
        public override IEnumerable<HelpTextLine> HelpTextLines => new List<HelpTextLine>
        {
            new HelpTextLine { TextResourceKey = nameof(Strings.DeviceProbeDetails_DescriptionText), IsAvailableFunc = () => true },
        };
        #endregion

        public IEEDevice Device { get; }

        public IProbeConfiguration ProbeConfiguration { get; }

        public IProbeSettings ProbeSettings { get; }

        #region settings view model
        /// <summary>
        /// Null means no address has been set yet. The setter copies a value into BusAddr only when
        /// one is present.
        /// </summary>
        [Range(1, 247, ErrorMessageResourceName = nameof(Strings.DeviceProbeDetails_ModbusAddress), ErrorMessageResourceType = typeof(Strings))]
        public int? ModbusAddress
        {
            get => modbusAddress;
            set
            {
                if (TrackSetProperty(ref modbusAddress, value, nameof(ModbusAddress)))
                {
                    // Set Modbus address. ModbusAddress must have value, because Address and Delete not required.
                    if (ModbusAddress.HasValue)
                    {
                        // The cast keeps only the low byte, so 300 would become 44; values in the
                        // 1 to 247 range pass through unchanged.
                        ProbeConfiguration.BusAddr = (byte)ModbusAddress.Value;
                        // Makes the next timer tick ask the device with false as the second
                        // argument, after the address was changed here.
                        getDataAfterAddressChange = true;
                    }
                }
            }
        }

        public string ProbeName
        {
            get
            {
                // Falls back to probeDefaultName when DisplayName is null or empty.
                if (!string.IsNullOrEmpty(ProbeConfiguration?.DisplayName))
                {
                    return ProbeConfiguration?.DisplayName;
                }

                return probeDefaultName;
            }
        }

        /// <summary>
        /// Gets or sets SerialNumber. Probe specific serial number here.
        /// </summary>
        public string ProbeConfigurationSerialNumber
        {
            get => ProbeConfiguration?.SerialNumber;
            set
            {
                // Old and new values are handed over before the write, because the old value is
                // gone afterwards.
                HandleDirtyInfo(nameof(ProbeConfiguration.SerialNumber), ProbeConfiguration.SerialNumber, value);
                ProbeConfiguration.SerialNumber = value;
            }
        }

        /// <summary>
        /// For example, BusAddr 5 and name "Probe" give "5 - Probe".
        /// </summary>
        public string ProbeConfigurationName => $"{ProbeConfiguration.BusAddr} - {ProbeName}";
        #endregion

        #region status and errors
        /// <summary>
        /// True only when a status view model exists and holds no items; when it is null, the
        /// null-to-false comparison yields false.
        /// </summary>
        public bool StatusOk => StatusInformationViewModel?.StatusInformationItems.Any() == false;
        /// <summary>
        /// A warning is reported only when there is no error, so at most one of the two flags is
        /// true.
        /// </summary>
        public bool StatusWarning => !StatusError && StatusInformationViewModel?.StatusInformationItems.Any(x => x.Item.Type == StatusInformationType.Warning) == true;
        public bool StatusError => StatusInformationViewModel?.StatusInformationItems.Any(x =>
                    x.Item.Type == StatusInformationType.Error ||
                    x.Item.Type == StatusInformationType.Error) == true;
        public bool StatusNotAvailable => StatusInformationViewModel == null;
        /// <summary>
        /// False when there is no status view model; otherwise true if any item is an error or a
        /// warning.
        /// </summary>
        public bool ShowStatusInformationView => StatusInformationViewModel?.StatusInformationItems.Any(x =>
                    x.Item.Type == StatusInformationType.Error ||
                    x.Item.Type == StatusInformationType.Warning ||
                    x.Item.Type == StatusInformationType.Error)
                == true;
        #endregion

        #region datapoints
        public Commands.Command AddDataPointCommand { get; private set; }
        public Commands.Command DeleteDataPointCommand { get; private set; }

        /// <summary>
        /// For example, 3 other points plus 5 here with a maximum of 8 gives 8 &gt;= 8, which is
        /// true, so adding is blocked.
        /// </summary>
        public bool DatapointLimitReached => nrOfOtherDatapoints + DataPointList.Count >= ProbeSettings.MaxNrOfDataPoints; // true if connected datapoints plus internal datapoints is greater or equal than max. nr of datapoints.

        public bool IsProbeSelected
        {
            get => isProbeSelected;
            set
            {
                if (isProbeSelected == value)
                {
                    return;
                }

                SetProperty(ref isProbeSelected, value);
            }
        }

        public bool IsAllItemsSelected
        {
            // An empty list yields false, so "all selected" never shows for a probe without data
            // points.
            get => DataPointList.Any() && DataPointList.All(p => p.IsDataPointSelected);
            set
            {
                SelectAllDataPoints(value);
                // The getter is derived from the items, so the change is raised explicitly after
                // each item is updated.
                RaisePropertyChanged(nameof(IsAllItemsSelected));
            }
        }

        public bool AnyDataPointSelected => DataPointList.Any(d => d.IsDataPointSelected);
        public string DataPointSelectionStateText
        {
            get
            {
                if (IsAllItemsSelected)
                {
                    return FromTranslation(nameof(Strings.DeviceProbeDetails_DataPointSelState_All), nameof(DataPointSelectionStateText));
                }

                // For example, 2 of 5 selected gives "2 " followed by the translated subset text.
                return $"{DataPointList.Count(p => p.IsDataPointSelected)} {FromTranslation(nameof(Strings.DeviceProbeDetails_DataPointSelState_Subset), nameof(DataPointSelectionStateText))}";
            }
        }
        #endregion

        #region timeout
        public bool IsTimeoutMsOverrideOn
        { 
            // The override counts as on exactly when the configuration holds a non-null value.
            get => ProbeConfiguration.TimeoutMsOverride.HasValue;
            set
            {
                // Records the flag's old value before any of the writes below change it.
                HandleDirtyInfo(nameof(IsTimeoutMsOverrideOn), IsTimeoutMsOverrideOn, value);
                if (!value)
                {
                    // Reset to default.
                    TimeoutMsOverride = ProbeSettings.TimeoutMs;
                    ProbeConfiguration.TimeoutMsOverride = null;
                }
                else
                {
                    // Enabling keeps an existing override value; only a missing one is seeded with
                    // the default.
                    if (!ProbeConfiguration.TimeoutMsOverride.HasValue)
                    {
                        // Currently disabled, enable now.
                        ProbeConfiguration.TimeoutMsOverride = ProbeSettings.TimeoutMs;
                    }
                }
                RaisePropertyChanged(nameof(IsTimeoutMsOverrideOn));
            }
        }

        /// <summary>
        /// The bounds are read at validation time from the two named properties, which come from
        /// ProbeSettings.TimeoutMsLimit.
        /// </summary>
        [DynamicRangeValidation(nameof(TimeoutMsLowerBound), nameof(TimeoutMsUpperBound), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public int TimeoutMsOverride
        {
            get
            {
                // When the override is off, the getter shows the probe default, so the field never
                // displays an empty value.
                if (IsTimeoutMsOverrideOn)
                {
                    return ProbeConfiguration.TimeoutMsOverride.Value;
                }

                return ProbeSettings.TimeoutMs;
            }
            set
            {
                // The old value may be null when the override was off before this write.
                HandleDirtyInfo(nameof(TimeoutMsOverride), ProbeConfiguration.TimeoutMsOverride, value);
                ProbeConfiguration.TimeoutMsOverride = value;
            }
        }

        public int TimeoutMsLowerBound => ProbeSettings.TimeoutMsLimit.Lower;
        public int TimeoutMsUpperBound => ProbeSettings.TimeoutMsLimit.Upper;
        #endregion

        #region retries
        public bool IsNrOfRetriesOverrideOn
        {
            get => ProbeConfiguration.NrOfRetriesOverride.HasValue;
            set
            {
                HandleDirtyInfo(nameof(IsNrOfRetriesOverrideOn), IsNrOfRetriesOverrideOn, value);
                if (!value)
                {
                    // Reset to default.
                    NrOfRetriesOverride = ProbeSettings.NrOfRetries;
                    ProbeConfiguration.NrOfRetriesOverride = null;
                }
                else
                {
                    // Keeps an existing retry override and seeds the default only when none is
                    // set.
                    if (!ProbeConfiguration.NrOfRetriesOverride.HasValue)
                    {
                        // Currently disabled, enable now.
                        ProbeConfiguration.NrOfRetriesOverride = ProbeSettings.NrOfRetries;
                    }
                }
                RaisePropertyChanged(nameof(IsNrOfRetriesOverrideOn));
            }
        }

        /// <summary>
        /// Bounds come from ProbeSettings.NrOfRetriesLimit through the two named properties.
        /// </summary>
        [DynamicRangeValidation(nameof(NrOfRetriesLowerBound), nameof(NrOfRetriesUpperBound), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public int NrOfRetriesOverride
        {
            get
            {
                if (IsNrOfRetriesOverrideOn)
                {
                    return ProbeConfiguration.NrOfRetriesOverride.Value;
                }

                return ProbeSettings.NrOfRetries;
            }
            set
            {
                HandleDirtyInfo(nameof(NrOfRetriesOverride), ProbeConfiguration.NrOfRetriesOverride, value);
                ProbeConfiguration.NrOfRetriesOverride = value;
            }
        }

        public int NrOfRetriesLowerBound => ProbeSettings.NrOfRetriesLimit.Lower;
        public int NrOfRetriesUpperBound => ProbeSettings.NrOfRetriesLimit.Upper;
        #endregion
        
        public StatusInformationViewModel StatusInformationViewModel { get; set; }
        public WaterContentParamsProbeViewModel WaterContentParamsViewModel { get; set; }

        /// <summary>
        /// True if any data point, this view model, or the water content parameters report an
        /// error; a missing water content view model counts as no error.
        /// </summary>
        public bool HasValidationErrors =>
            DataPointList.Any(d => !string.IsNullOrEmpty(d.Error)) ||
            !string.IsNullOrEmpty(Error) ||
            WaterContentParamsViewModel?.HasError == true;

        /// <summary>
        /// Combines the base tracking with every data point and the optional water content view
        /// model.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData ||
            DataPointList.Any(dp => dp.HasChangedData) || WaterContentParamsViewModel?.HasChangedData == true;

        /// <summary>
        /// Read-only configurations turn change tracking off.
        /// </summary>
        public override bool IsTrackingEnabled => !ProbeConfiguration.IsReadOnly;

        public override void ClearChanges()
        {
            base.ClearChanges();

            // Each data point keeps its own change state, so each must be cleared as well.
            foreach (var dataPoint in DataPointList)
            {
                dataPoint.ClearChanges();
            }
        }

        /// <summary>
        /// Runs in sequence: the address check may refresh probe data before features and status
        /// are queried.
        /// </summary>
        protected override async Task UpdateTimerElapsedAsync()
        {
            await CheckModbusAddressWithDeviceAsync();
            await CheckProbeFeaturesAsync();
            await CheckProbeStatusAsync();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the handler from each remaining point so the points no longer call back
                // into this instance.
                foreach (var dataPoint in DataPointList)
                {
                    dataPoint.PropertyChanged -= DataPointConfiguration_PropertyChanged;
                }
            }

            base.Dispose(disposing);
        }

        private void SetInitialModbusAddress()
        {
            // A BusAddr of 0 is treated as unassigned and leaves ModbusAddress null. A nonzero
            // value goes through the setter, which writes BusAddr back and sets
            // getDataAfterAddressChange.
            if (ProbeConfiguration.BusAddr != 0)
            {
                ModbusAddress = ProbeConfiguration.BusAddr;
            }
        }

        private void RefreshDataPointList()
        {
            DataPointList.Clear();
            var datapoints = ProbeConfiguration?.DataPointList;
            if (datapoints != null)
            {
                foreach (var dataPoint in datapoints)
                {
                    // Each configured point is wrapped and then subscribed through AddDataPoint.
                    AddDataPoint(new DataPointConfigurationViewModel(dataPoint, ProbeConfiguration));
                }
            }
        }

        private void DeleteSelectedDataPoints()
        {
            // ToList takes a snapshot, because removing items while enumerating the live
            // collection would throw.
            foreach (var dataPointVm in DataPointList.Where(d => d.IsDataPointSelected).ToList())
            {
                dataPointVm.PropertyChanged -= DataPointConfiguration_PropertyChanged;
                DataPointList.Remove(dataPointVm);
                // The point is removed both from the view list and from the underlying
                // configuration.
                ProbeConfiguration.RemoveDataPoint(dataPointVm.DataPointConfiguration);
            }

            TrackChangedProperty(nameof(DataPointList));
            RaiseDataPointsChanged();
        }

        private void AddDataPoint(DataPointConfigurationViewModel dataPointConfigurationVm = null)
        {
            if (dataPointConfigurationVm == null)
            {
                // Called without an argument, as the add command does, it first appends a new data
                // point to the configuration and wraps it.
                dataPointConfigurationVm = new DataPointConfigurationViewModel(ProbeConfiguration.AppendDataPoint(), ProbeConfiguration);
            }

            dataPointConfigurationVm.PropertyChanged += DataPointConfiguration_PropertyChanged;
            DataPointList.Add(dataPointConfigurationVm);

            RaiseDataPointsChanged();
        }

        private bool AddDataPointAllowed()
        {
            return !DatapointLimitReached;
        }

        private void RaiseDataPointsChanged()
        {
            // These four properties are all derived from the list and its selection, so they are
            // refreshed together.
            RaisePropertyChanged(() => AnyDataPointSelected);
            RaisePropertyChanged(() => DataPointSelectionStateText);
            RaisePropertyChanged(() => IsAllItemsSelected);
            RaisePropertyChanged(() => DatapointLimitReached);
        }

        private void DataPointConfiguration_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of selection refreshes the selection summaries and the limit; a change of
            // HasChangedData bubbles up to this view model.
            if (e.PropertyName == nameof(DataPointConfigurationViewModel.IsDataPointSelected))
            {
                RaiseDataPointsChanged();
            }
            else if (e.PropertyName == nameof(DataPointConfigurationViewModel.HasChangedData))
            {
                RaisePropertyChanged(nameof(HasChangedData));
            }
        }

        private void SelectAllDataPoints(bool value)
        {
            foreach (var datapoint in DataPointList)
            {
                // Setting each item raises its PropertyChanged, which this class handles through
                // DataPointConfiguration_PropertyChanged.
                datapoint.IsDataPointSelected = value;
            }
        }
        
        private async Task CheckModbusAddressWithDeviceAsync()
        {
            if (!ProbeSettings.SensorDiscoveryOn)
            {
                // Use recreated correct address container if no sensor discovery, because sensor discovery assigns address to container, not to recreated container.
                ValidModbusAddress = await Device.GetProbeModbusPropertiesAsync(ProbeConfiguration, !getDataAfterAddressChange);
                getDataAfterAddressChange = false;

                // Update information, because modbus address is used in probe name.
                RaisePropertyChanged(nameof(ValidModbusAddress));
                RaisePropertyChanged(nameof(ProbeName));
                RaisePropertyChanged(nameof(ProbeConfigurationSerialNumber));
            }
        }

        private async Task CheckProbeFeaturesAsync()
        {
            // Runs only for a non-empty model text that differs from the cached one, so the
            // parameters are fetched once per model.
            if (!string.IsNullOrEmpty(ProbeConfiguration?.ModelText) &&
                cachedProbeModelText != ProbeConfiguration.ModelText)
            {
                cachedProbeModelText = ProbeConfiguration.ModelText;

                // Water content is a probe specific feature.
                if (Device.IsProbeFeatureAvailable(ProbeConfiguration, DeviceFeature.WaterContentParams))
                {
                    var waterContentParams = await Device.GetProbeWaterContentParamsAsync(ProbeConfiguration);
                    // Replaced whenever the model changes and the feature is available. If the
                    // feature is missing, any existing instance is kept.
                    WaterContentParamsViewModel = new WaterContentParamsProbeViewModel(waterContentParams, ProbeConfiguration, Device, userInteractionProvider, applicationSettings);
                    RaisePropertyChanged(nameof(WaterContentParamsViewModel));
                }
            }
        }

        private async Task CheckProbeStatusAsync()
        {
            if (Device.IsProbeFeatureAvailable(ProbeConfiguration, DeviceFeature.StatusInformation))
            {
                // The status view model is created lazily the first time the feature is available,
                // and then reused on later ticks.
                if (StatusInformationViewModel == null)
                {
                    StatusInformationViewModel = new StatusInformationViewModel();
                    RaisePropertyChanged(() => StatusInformationViewModel);
                }

                var statusInformation = await Device.GetProbeStatusInformationAsync(ProbeConfiguration);
                StatusInformationViewModel.UpdateStatusInformation(statusInformation);
            }
            else
            {
                // When the feature disappears, the view model is disposed and set to null, so
                // StatusNotAvailable becomes true.
                if (StatusInformationViewModel != null)
                {
                    StatusInformationViewModel.Dispose();
                    StatusInformationViewModel = null;
                    RaisePropertyChanged(() => StatusInformationViewModel);
                }
            }

            // Raised on every tick, because the status items may have changed even when the view
            // model itself did not.
            RaisePropertyChanged(() => StatusOk);
            RaisePropertyChanged(() => StatusWarning);
            RaisePropertyChanged(() => StatusError);
            RaisePropertyChanged(() => StatusNotAvailable);
        }
    }
}
