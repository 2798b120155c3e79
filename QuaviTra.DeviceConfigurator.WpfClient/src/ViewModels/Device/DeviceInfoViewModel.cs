/*
 * Presents one connected device's information page and writes the page's user text and BACnet
 * edits back to it. InitializeViewModel must run before InitializeViewModelAsync, because the
 * async step uses the customer calibration view model that the synchronous step creates. Values
 * are first read from the device, and then a 1000 ms timer polls device errors, status, output
 * simulation and relay states while the page is selected. SyncConfigurationAsync writes user text
 * and BACnet properties back and clears tracked changes. Firmware update choices are refreshed
 * from the device's FirmwareUpdatesAvailable, both at start and whenever the device reports that
 * property changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.DeviceConfigurator.Services;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.Options;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Omniport.Features;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Messaging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Relies on its base for Device, the update timer, change tracking (TrackSetProperty,
/// ClearChanges) and the initialized flag.
/// </summary>
public class DeviceInfoViewModel : DeviceDetailViewModelBase
{
	private readonly IDialogService dialogService;

	private readonly IMessenger messenger;

	private readonly FirmwareUpdateOptions firmwareUpdateOptions;

	private readonly ApplicationSettings applicationSettings;

	private string busProtocol;

	private IFirmwareUpdateDefinition selectedFirmwareUpdate;

	private string userText;

	private bool isUserTextAvailable;

	private string firmwareRev;

	/// <summary>
	/// Holds the device's FirmwareUpdatesAvailable collection, assigned only by
	/// SetFirmwareUpdateInformation.
	/// </summary>
	private IEnumerable<IFirmwareUpdateDefinition> availableFirmwares;

	/// <summary>
	/// Set by the polling timer to whether the device reports a simulation duration above zero
	/// seconds.
	/// </summary>
	private bool hasActiveOutputSimulation;

	/// <summary>
	/// Starts empty so that Any() and the code comparison in UpdateDeviceErrorListAsync work before
	/// the first poll, and is replaced only when the error codes differ.
	/// </summary>
	public IEnumerable<IDeviceError> DeviceErrorList { get; set; } = Array.Empty<IDeviceError>();

	/// <summary>
	/// Stays empty unless InitializeAnalogOutputListAsync fills it, which it skips when the
	/// device's communication mode is not analogue.
	/// </summary>
	public IReadOnlyCollection<AnalogOutputInfoViewModel> AnalogOutputViewModels { get; set; } = Array.Empty<AnalogOutputInfoViewModel>();

	public IReadOnlyCollection<RelayOutputInfoViewModel> RelayOutputViewModels { get; set; } = Array.Empty<RelayOutputInfoViewModel>();

	public string BusProtocol
	{
		get
		{
			return busProtocol;
		}
		set
		{
			SetProperty(ref busProtocol, value, "BusProtocol");
		}
	}

	public BACnetPropertiesViewModel BACnetViewModel { get; set; }

	/// <summary>
	/// Null when no device is set.
	/// </summary>
	public string DeviceWarningText => base.Device?.DeviceWarning;

	/// <summary>
	/// True when the base has tracked changes, such as an edited UserText, or the BACnet view model
	/// reports changes, and false while BACnetViewModel is still null.
	/// </summary>
	public override bool HasChangedData
	{
		get
		{
			if (!base.HasChangedData)
			{
				return BACnetViewModel?.HasChangedData ?? false;
			}
			return true;
		}
	}

	public override bool HasValidationErrors => base.HasValidationErrors;

	public bool HasActiveOutputSimulation
	{
		get
		{
			return hasActiveOutputSimulation;
		}
		set
		{
			SetProperty(ref hasActiveOutputSimulation, value, "HasActiveOutputSimulation");
		}
	}

	/// <summary>
	/// A new list is built on each read, and each IsAvailableFunc is evaluated later against
	/// whatever Device is current, so lines appear or vanish with the device's features. The
	/// general description is hidden for devices whose name contains "Omniport", in any letter
	/// case.
	/// </summary>
	public override IEnumerable<HelpTextLine> HelpTextLines =>
	[
		new HelpTextHeaderLine
		{
			TextResourceKey = LabelKey
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_Description",
			IsAvailableFunc = () => !(base.Device?.DeviceName.Contains("Omniport", StringComparison.InvariantCultureIgnoreCase) ?? false)
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_UserText_Description",
			IsAvailableFunc = () => base.Device?.IsFeatureAvailable(DeviceFeature.UserText) ?? false
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_BACnet_Description",
			IsAvailableFunc = () => BACnetViewModel?.IsAvailable ?? false
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_AnalogOutput_Probe_Description",
			IsAvailableFunc = () => (base.Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false) && (base.Device?.IsFeatureAvailable(DeviceFeature.AnalogOutputs) ?? false)
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_StatusInformation_Description",
			IsAvailableFunc = () => ShowStatusLabel
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_EE650_AnalogOutDescription",
			IsAvailableFunc = () => (base.Device?.IsFeatureAvailable(DeviceFeature.AnalogOutputs) ?? false) && (base.Device?.DeviceName.StartsWith("EE650") ?? false)
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_FirmwareUpdate_Description",
			IsAvailableFunc = () => base.Device?.IsFeatureAvailable(DeviceFeature.FirmwareUpdate) ?? false
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_Omniport_FirmwareUpdate_Description",
			IsAvailableFunc = () => base.Device?.IsFeatureAvailable(DeviceFeature.OmniportFirmwareUpdate) ?? false
		},
		new HelpTextLine
		{
			TextResourceKey = "DeviceInformation_EthernetDevice_Description",
			IsAvailableFunc = () => base.Device?.IsFeatureAvailable(DeviceFeature.EthernetSettings) ?? false
		}
	];

	/// <summary>
	/// With the user text feature, sync is always allowed; without it, only when a BACnet view
	/// model exists and is writable, since a null view model makes the comparison false.
	/// </summary>
	public override bool IsSyncAllowed
	{
		get
		{
			if (!(base.Device?.IsFeatureAvailable(DeviceFeature.UserText) ?? false))
			{
				return BACnetViewModel?.IsReadOnly == false;
			}
			return true;
		}
	}

	/// <summary>
	/// Goes through TrackSetProperty rather than SetProperty, so edits count toward HasChangedData
	/// and are written back by SyncConfigurationAsync.
	/// </summary>
	public string UserText
	{
		get
		{
			return userText;
		}
		set
		{
			TrackSetProperty(ref userText, value, "UserText");
		}
	}

	public bool IsNetworkDevice => base.Device?.IsNetwork ?? false;

	public bool IsBootloaderDevice => base.Device?.IsBootloader ?? false;

	public bool IsUserTextAvailable
	{
		get
		{
			return isUserTextAvailable;
		}
		set
		{
			SetProperty(ref isUserTextAvailable, value, "IsUserTextAvailable");
		}
	}

	public IFirmwareUpdateDefinition SelectedFirmwareUpdate
	{
		get
		{
			return selectedFirmwareUpdate;
		}
		set
		{
			SetProperty(ref selectedFirmwareUpdate, value, "SelectedFirmwareUpdate");
		}
	}

	/// <summary>
	/// ShowFirmwareBuildInfo is re-raised only when the revision text actually changed.
	/// </summary>
	public string FirmwareRev
	{
		get
		{
			return firmwareRev;
		}
		set
		{
			if (SetProperty(ref firmwareRev, value, "FirmwareRev"))
			{
				RaisePropertyChanged("ShowFirmwareBuildInfo");
			}
		}
	}

	public IEnumerable<IFirmwareUpdateDefinition> AvailableFirmwares
	{
		get
		{
			return availableFirmwares;
		}
		set
		{
			SetProperty(ref availableFirmwares, value, "AvailableFirmwares");
		}
	}

	/// <summary>
	/// True while the device supports firmware updates but has not yet finished initializing that
	/// feature; being computed, it is re-raised by SetFirmwareUpdateInformation.
	/// </summary>
	public bool IsCheckingForFirmwareUpdates
	{
		get
		{
			if (base.Device != null && base.Device.IsFeatureAvailable(DeviceFeature.FirmwareUpdate))
			{
				return !base.Device.IsFeatureInitialized(DeviceFeature.FirmwareUpdate);
			}
			return false;
		}
	}

	public bool AnyOutputViewModels
	{
		get
		{
			if (!AnyAnalogOutputViewModels)
			{
				return AnyRelayOutputViewModels;
			}
			return true;
		}
	}

	public bool AnyAnalogOutputViewModels => AnalogOutputViewModels.Count > 0;

	public bool AnyRelayOutputViewModels => RelayOutputViewModels.Count > 0;

	public CustomerAdjustmentInfoViewModel CustomerCalibrationsViewModel { get; private set; }

	public IMeasurementRange MeasurementRange { get; private set; }

	public OmniportFeatureFirmwareUpdate OmniportFirmwareUpdate { get; private set; }

	public bool OmniportFirmwareUpdateAvailable => OmniportFirmwareUpdate?.IsFirmwareUpdateAvailable ?? false;

	public Command OmniportFirmwareUpdateCommand { get; set; }

	public OutputSimulationInfoViewModel OutputSimulationInfoViewModel { get; private set; }

	public StatusInformationViewModel StatusInformationViewModel { get; private set; }

	/// <summary>
	/// True whenever a status view model exists; otherwise true only for a device with the error
	/// feature and no current errors, e.g. zero errors shows it and one error hides it.
	/// </summary>
	public bool ShowStatusLabel
	{
		get
		{
			if (StatusInformationViewModel == null)
			{
				if (base.Device?.IsFeatureAvailable(DeviceFeature.DeviceErrors) ?? false)
				{
					return !DeviceErrorList.Any();
				}
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// The OK marker shows only for devices with the error feature whose last polled list is empty.
	/// </summary>
	public bool ShowDeviceErrorOk
	{
		get
		{
			if (base.Device?.IsFeatureAvailable(DeviceFeature.DeviceErrors) ?? false)
			{
				return !DeviceErrorList.Any();
			}
			return false;
		}
	}

	/// <summary>
	/// This and SlaveFirmwareInfos project the same FirmwareRevSlaves sequence, so label and value
	/// at the same index belong together; both are empty without a device or slave list.
	/// </summary>
	public IEnumerable<string> SlaveFirmwareInfoLabels
	{
		get
		{
			IEEDevice device = base.Device;
			if (device == null)
			{
				return Array.Empty<string>();
			}
			return device.FirmwareRevSlaves?.Select((ILabeledValue x) => x.Label) ?? Array.Empty<string>();
		}
	}

	public IEnumerable<string> SlaveFirmwareInfos
	{
		get
		{
			IEEDevice device = base.Device;
			if (device == null)
			{
				return Array.Empty<string>();
			}
			return device.FirmwareRevSlaves?.Select((ILabeledValue x) => x.Value) ?? Array.Empty<string>();
		}
	}

	/// <summary>
	/// Paired by index with SlaveSerialNumbers in the same way, both taken from SerialNumberSlaves.
	/// </summary>
	public IEnumerable<string> SlaveSerialNumberLabels
	{
		get
		{
			IEEDevice device = base.Device;
			if (device == null)
			{
				return Array.Empty<string>();
			}
			return device.SerialNumberSlaves?.Select((ILabeledValue x) => x.Label) ?? Array.Empty<string>();
		}
	}

	public IEnumerable<string> SlaveSerialNumbers
	{
		get
		{
			IEEDevice device = base.Device;
			if (device == null)
			{
				return Array.Empty<string>();
			}
			return device.SerialNumberSlaves?.Select((ILabeledValue x) => x.Value) ?? Array.Empty<string>();
		}
	}

	/// <summary>
	/// Hidden when the revision has no build number. With one, it shows when the developer setting
	/// ShowBuildNumberAndReleaseState is on; otherwise only for a non-production revision, and a
	/// missing device counts as production.
	/// </summary>
	public bool ShowFirmwareBuildInfo
	{
		get
		{
			if (base.Device?.FirmwareRev.BuildNumber.HasValue == true)
			{
				if (!(applicationSettings.FWUpdateDevSettings?.ShowBuildNumberAndReleaseState ?? false))
				{
					return !(base.Device?.FirmwareRev.IsProduction ?? true);
				}
				return true;
			}
			return false;
		}
	}

	public ICommand UpdateFirmwareCommand { get; set; }

	public ICommand QuitErrorCommand { get; }

	protected override string LabelKey => "DeviceMenu_Information";

	protected override DeviceFeature[] RequiredDeviceFeatures => new DeviceFeature[1] { DeviceFeature.Basic };

	/// <summary>
	/// Built anew on each read from the current settings. The developer LocalPath wins when
	/// non-empty; otherwise the configured option's LocalPath is used.
	/// </summary>
	protected override IDeviceFeatureInitData[] RequiredDeviceFeatureDatas => new IDeviceFeatureInitData[2]
	{
		new FirmwareUpdateInitData
		{
			AdditionalLocalSearchPaths = (applicationSettings.FWUpdateDevSettings?.AdditionalSearchPaths ?? Array.Empty<string>()),
			LocalPath = (string.IsNullOrEmpty(applicationSettings.FWUpdateDevSettings?.LocalPath) ? firmwareUpdateOptions.LocalPath : applicationSettings.FWUpdateDevSettings.LocalPath),
			OnlineUpdateUrl = firmwareUpdateOptions.OnlineUpdateUrl,
			AllowDowngrade = (applicationSettings.FWUpdateDevSettings?.AllowDowngrade ?? false),
			SkipHWCodeCheck = (applicationSettings.FWUpdateDevSettings?.SkipHWCodeCheck ?? false),
			ShowBuildNumberAndReleaseState = (applicationSettings.FWUpdateDevSettings?.ShowBuildNumberAndReleaseState ?? false)
		},
		new OmniportFirmwareUpdateInitData
		{
			RemoteUrl = firmwareUpdateOptions.OmniportUrl,
			ProductUrl = firmwareUpdateOptions.OmniportProductUrl
		}
	};

	/// <summary>
	/// A null messenger, dialog service, options value or settings throws ArgumentNullException;
	/// deviceManager is handed to the base unchecked here.
	/// </summary>
	public DeviceInfoViewModel(IComDeviceManager deviceManager, IMessenger messenger, IOptions<FirmwareUpdateOptions> firmwareUpdateOptions, ApplicationSettings applicationSettings, IDialogService dialogService)
		: base(deviceManager)
	{
		this.messenger = messenger ?? throw new ArgumentNullException("messenger");
		UpdateFirmwareCommand = new AsyncCommand(UpdateFirmwareAsync);
		QuitErrorCommand = new AsyncCommand<IDeviceError>(QuitErrorAsync);
		OmniportFirmwareUpdateCommand = new Command(OmniportFirmwareUpdateCommandHandler);
		this.dialogService = dialogService ?? throw new ArgumentNullException("dialogService");
		this.firmwareUpdateOptions = firmwareUpdateOptions?.Value ?? throw new ArgumentNullException("firmwareUpdateOptions");
		this.applicationSettings = applicationSettings ?? throw new ArgumentNullException("applicationSettings");
	}

	/// <summary>
	/// Dereferences Device without a null check, so a device must be set. Only devices with the
	/// firmware update feature are subscribed to, which lets later update lists refresh the
	/// selection.
	/// </summary>
	public override void InitializeViewModel()
	{
		FirmwareRev = base.Device.FirmwareRev.Rev.Value;
		IsUserTextAvailable = base.Device.IsFeatureAvailable(DeviceFeature.UserText);
		SetFirmwareUpdateInformation();
		InitializeBusProtocol();
		CustomerCalibrationsViewModel = new CustomerAdjustmentInfoViewModel(base.Device);
		UpdateTimerIntervalMs = 1000;
		if (base.Device?.IsFeatureAvailable(DeviceFeature.FirmwareUpdate) ?? false)
		{
			base.Device.PropertyChanged += DevicePropertyChanged;
		}
	}

	/// <summary>
	/// Steps run one after another in this order; the analog and relay lists come first, and
	/// configuration update dialogs are shown last, once all values are loaded.
	/// </summary>
	public override async Task InitializeViewModelAsync()
	{
		await InitializeAnalogOutputListAsync();
		await UpdateDeviceErrorListAsync();
		await InitializeStatusInformationAsync();
		await InitializeOutputSimulationInformationAsync();
		await CustomerCalibrationsViewModel.InitializeCustomerCalibrationsAsync();
		IBACnetProperties properties = await base.Device.GetBACnetAsync();
		// Created whatever the device returned, and its IsAvailable and IsReadOnly later decide
		// whether it is shown and synced.
		BACnetViewModel = new BACnetPropertiesViewModel(properties);
		UserText = await base.Device.GetUserTextAsync();
		if (base.Device.IsFeatureAvailable(DeviceFeature.MeasurementRange))
		{
			MeasurementRange = await base.Device.GetMeasurementRangeAsync();
		}
		if (base.Device.IsFeatureAvailable(DeviceFeature.OmniportFirmwareUpdate))
		{
			OmniportFirmwareUpdate = await base.Device.GetOmniportFeatureAsync<OmniportFeatureFirmwareUpdate>();
		}
		await CheckAndRunDeviceConfigUpdatesAsync();
	}

	/// <summary>
	/// Does nothing before initialization. Polling is paused while writing so timer reads do not
	/// interleave with the writes. On failure the exception is logged and rethrown, and the timer
	/// is left disabled, since re-enabling happens only after success.
	/// </summary>
	public override async Task SyncConfigurationAsync(ILogger logger)
	{
		if (!IsInitialized)
		{
			return;
		}
		try
		{
			UpdateTimerEnabled = false;
			logger.LogInformation("Sync DeviceInfoViewModel started ...");
			if (IsUserTextAvailable)
			{
				logger.LogInformation("Sync {text}", UserText);
				await base.Device.SetUserTextAsync(UserText);
			}
			if (BACnetViewModel.IsAvailable && !BACnetViewModel.IsReadOnly)
			{
				logger.LogInformation("Sync {vm}", BACnetViewModel);
				await base.Device.SetBACnetAsync(BACnetViewModel.Properties);
			}
			logger.LogInformation("Sync DeviceInfoViewModel successfully completed");
			// Clearing changes only after every write succeeded keeps HasChangedData true if a
			// write throws.
			ClearChanges();
			UpdateTimerEnabled = true;
		}
		catch (Exception ex)
		{
			logger.LogError(ex, "Sync DeviceInfoViewModel aborted");
			throw;
		}
	}

	/// <summary>
	/// Removing the handler is harmless even when InitializeViewModel never attached it, because
	/// removing an unattached event handler has no effect.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			CustomerCalibrationsViewModel?.Dispose();
			StatusInformationViewModel?.Dispose();
			if (base.Device != null)
			{
				base.Device.PropertyChanged -= DevicePropertyChanged;
			}
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Recomputes the bus protocol text after a language change, only when a device is set.
	/// </summary>
	protected override void LanguageChanged()
	{
		base.LanguageChanged();
		if (base.Device != null)
		{
			InitializeBusProtocol();
		}
	}

	/// <summary>
	/// The timer runs only while this page is the selected detail view.
	/// </summary>
	protected override void SelectDetailView()
	{
		UpdateTimerEnabled = true;
	}

	protected override void DeselectDetailView()
	{
		UpdateTimerEnabled = false;
	}

	/// <summary>
	/// Each step returns early when its feature or view model is absent, so polling costs nothing
	/// for devices without them.
	/// </summary>
	protected override async Task UpdateTimerElapsedAsync()
	{
		await UpdateDeviceErrorListAsync();
		await UpdateStatusInformationAsync();
		await UpdateOutputSimulationInformationAsync();
		await UpdateRelayInfoAsync();
	}

	/// <summary>
	/// Only the ordered sequences of CodeValue are compared: codes [3,5] against [3,5] change
	/// nothing, while [5,3] against [3,5] replaces the list. The two derived visibility flags are
	/// raised alongside it.
	/// </summary>
	private async Task UpdateDeviceErrorListAsync()
	{
		if (!(base.Device?.IsFeatureAvailable(DeviceFeature.DeviceErrors) ?? false))
		{
			return;
		}
		IReadOnlyCollection<IDeviceError> deviceErrors = await base.Device.GetDeviceErrorsAsync();
		if (!deviceErrors.Select((IDeviceError x) => x.CodeValue).SequenceEqual(DeviceErrorList.Select((IDeviceError x) => x.CodeValue)))
		{
			DeviceErrorList = deviceErrors;
			RaisePropertyChanged("DeviceErrorList");
			RaisePropertyChanged("ShowStatusLabel");
			RaisePropertyChanged("ShowDeviceErrorOk");
		}
	}

	private async Task UpdateStatusInformationAsync()
	{
		if (StatusInformationViewModel != null)
		{
			IStatusInformation statusInformation = await base.Device.GetStatusInformationAsync();
			StatusInformationViewModel.UpdateStatusInformation(statusInformation);
		}
	}

	/// <summary>
	/// A simulation reporting a current duration of 0 seconds counts as inactive, and 1 or more as
	/// active.
	/// </summary>
	private async Task UpdateOutputSimulationInformationAsync()
	{
		if (OutputSimulationInfoViewModel != null)
		{
			IOutputSimulation outputSimulation = await base.Device.GetOutputSimulationAsync();
			OutputSimulationInfoViewModel.UpdateOutputSimulation(outputSimulation);
			ushort num = await outputSimulation.GetCurrentDurationSecAsync();
			HasActiveOutputSimulation = num > 0;
		}
	}

	private async Task UpdateRelayInfoAsync()
	{
		if (RelayOutputViewModels.Count <= 0 || base.Device == null)
		{
			return;
		}
		// Every relay with a known state is copied over, so one that switches back to off is shown
		// as off.
		foreach (IRelayOutputConfiguration relayConfiguration in from r in await base.Device.GetRelayOutputsAsync()
			where r.CurrentState != RelayOutputState.NotAvailable
			select r)
		{
			// A port not present among the view models is skipped; two view models with the same
			// PortId would make SingleOrDefault throw.
			RelayOutputInfoViewModel relayOutputInfoViewModel = RelayOutputViewModels.SingleOrDefault((RelayOutputInfoViewModel x) => x.PortId == relayConfiguration.PortId);
			if (relayOutputInfoViewModel != null)
			{
				relayOutputInfoViewModel.CurrentState = relayConfiguration.CurrentState;
			}
		}
	}

	/// <summary>
	/// Each configuration update dialog is awaited before the next one opens.
	/// </summary>
	private async Task CheckAndRunDeviceConfigUpdatesAsync()
	{
		foreach (IConfigurationUpdate item in base.Device.ConfigurationUpdates)
		{
			await dialogService.UpdateDeviceConfigurationAsync(item);
		}
	}

	/// <summary>
	/// With the communication mode feature and a mode other than analogue, neither analog nor relay
	/// lists are built. Analog outputs without a selected data point are left out, and a null
	/// collection from the device yields an empty list.
	/// </summary>
	private async Task InitializeAnalogOutputListAsync()
	{
		if (base.Device.IsFeatureAvailable(DeviceFeature.CommunicationMode) && (await base.Device.GetCommunicationModeAsync()).SelectedMode != CommunicationMode.Analogue)
		{
			return;
		}
		if (base.Device.IsFeatureAvailable(DeviceFeature.AnalogOutputs))
		{
			IReadOnlyCollection<IAnalogOutputConfiguration> analogOutputs = await base.Device.GetAnalogOutputsAsync();
			AnalogOutputViewModels = analogOutputs?.Where((IAnalogOutputConfiguration o) => o.SelectedDataPoint != null).Select((IAnalogOutputConfiguration o) => new AnalogOutputInfoViewModel(o)).ToList() ?? new List<AnalogOutputInfoViewModel>();
		}
		if (base.Device.IsFeatureAvailable(DeviceFeature.RelayOutputs))
		{
			IReadOnlyCollection<IRelayOutputConfiguration> relayOutputs = await base.Device.GetRelayOutputsAsync();
			RelayOutputViewModels = relayOutputs?.Select((IRelayOutputConfiguration o) => new RelayOutputInfoViewModel(o)).ToList() ?? new List<RelayOutputInfoViewModel>();
		}
	}

	private void InitializeBusProtocol()
	{
		BusProtocol = Globals.BusProtocolTypeString(base.Device.DefaultBusProtocol);
	}

	/// <summary>
	/// The status view model is created once and filled at once; later calls do not recreate it.
	/// </summary>
	private async Task InitializeStatusInformationAsync()
	{
		if (base.Device == null)
		{
			return;
		}
		if (base.Device.IsFeatureAvailable(DeviceFeature.StatusInformation) && StatusInformationViewModel == null)
		{
			StatusInformationViewModel = new StatusInformationViewModel();
			await UpdateStatusInformationAsync();
		}
	}

	private async Task InitializeOutputSimulationInformationAsync()
	{
		if (base.Device != null && base.Device.IsFeatureAvailable(DeviceFeature.OutputSimulation) && OutputSimulationInfoViewModel == null)
		{
			OutputSimulationInfoViewModel = new OutputSimulationInfoViewModel();
			await UpdateOutputSimulationInformationAsync();
		}
	}

	/// <summary>
	/// The application shuts down only when StartOrDownloadUpdateApp returns true; with no Omniport
	/// feature or a false result nothing happens.
	/// </summary>
	private void OmniportFirmwareUpdateCommandHandler()
	{
		if (OmniportFirmwareUpdate?.StartOrDownloadUpdateApp() ?? false)
		{
			Application.Current.Shutdown();
		}
	}

	/// <summary>
	/// Reacts only to the device's FirmwareUpdatesAvailable property name.
	/// </summary>
	private void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "FirmwareUpdatesAvailable")
		{
			SetFirmwareUpdateInformation();
		}
	}

	/// <summary>
	/// A developer preview needs the user's confirmation, and declining ends here. After the update
	/// dialog the device is sent for rescanning whether or not it succeeded, while the firmware
	/// information is refreshed only on success.
	/// </summary>
	private async Task UpdateFirmwareAsync()
	{
		bool confirmed = true;
		if (selectedFirmwareUpdate.IsDeveloperPreview)
		{
			confirmed = await dialogService.OpenConfirmationDialogAsync(LocalizationProvider.GetLocalizedValue<string>("DeviceInformation_DeveloperPreviewWarning"));
		}
		if (confirmed)
		{
			if (await dialogService.UpdateDeviceFirmwareAsync(base.Device, SelectedFirmwareUpdate))
			{
				SetFirmwareUpdateInformation();
			}
			messenger.Send(new ScanPortMessage
			{
				Device = base.Device
			});
		}
	}

	private void SetFirmwareUpdateInformation()
	{
		// The selection is cleared first, so after a refresh with no updates nothing stays
		// selected and the list is empty. Otherwise the first available update becomes the
		// default choice.
		SelectedFirmwareUpdate = null;
		// The revision is reread too, because a completed update changes it.
		FirmwareRev = base.Device.FirmwareRev.Rev.Value;
		AvailableFirmwares = base.Device.FirmwareUpdatesAvailable;
		if (base.Device.FirmwareUpdatesAvailable.Count != 0)
		{
			SelectedFirmwareUpdate = AvailableFirmwares.First();
		}
		// IsCheckingForFirmwareUpdates is computed rather than stored, so its change is announced
		// here.
		RaisePropertyChanged("IsCheckingForFirmwareUpdates");
	}

	/// <summary>
	/// Polling is paused while the error is quit and re-enabled in finally. Any exception is
	/// discarded, including the one that awaiting a null task raises when error is null.
	/// </summary>
	private async Task QuitErrorAsync(IDeviceError error)
	{
		try
		{
			UpdateTimerEnabled = false;
			await error?.QuitAsync();
		}
		catch
		{
		}
		finally
		{
			UpdateTimerEnabled = true;
		}
	}
}
