using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Represents the viewmodel for probe simulation.
/// </summary>
public class ProbeSimulationViewModel : DeviceDetailViewModelBase<ProbeSimulationViewModel>
{
    #region Fields

    /// <summary>
    /// This field holds the selected value from the combox which represents the type of probe simulation
    /// e.g. dewpoint, measurement frequency, ...
    /// </summary>
    private ISelectableProbeSimulation selectedProbeSimulation;

    /// <summary>
    /// Holds the selected value from the combox which represents the provided values
    /// the probe simulation will return. This depends on <see cref="selectedProbeSimulation"/>
    /// value settings.
    /// </summary>
    private IProbeSimulationMVRangeValue selectedProbeSimulationMVRangeValue;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public ProbeSimulationViewModel(IComDeviceManager comDeviceManager)
        : base(comDeviceManager)
    { }

    #endregion

    #region Public Properties

    /// <inheritdoc />
    public override IEnumerable<HelpTextLine> HelpTextLines
        => new[]
        {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine
            {
                TextResourceKey = nameof(Strings.ProbeSimulation_DescriptionText),
                IsAvailableFunc = () => true
            },
        };

    /// <summary>
    /// Gets communication settings view model.
    /// </summary>
    public ComSettingsViewModel ComSettingsViewModel { get; private set; }

    /// <summary>
    /// Gets probe simulation configuration from device.
    /// </summary>
    public IProbeSimulation ProbeSimulation { get; private set; }

    /// <summary>
    /// Gets <see cref="IProbeSimulationMVRange"/> of <see cref="SelectedProbeSimulation"/>.
    /// </summary>
    public IProbeSimulationMVRange ProbeSimulationMVRange => SelectedProbeSimulation?.SimulationMeasurementRange;

    /// <summary>
    /// Gets/sets selected probe simulation.
    /// </summary>
    public ISelectableProbeSimulation SelectedProbeSimulation
    {
        get => selectedProbeSimulation;
        set
        {
            if (TrackSetProperty(ref selectedProbeSimulation, value))
            {
                // Setting the bus address goes through the BusAddress setter, so switching the
                // simulation also records a dirty entry and writes the new default into the
                // customer interface settings.
                BusAddress = selectedProbeSimulation.DefaultBusAddress;

                //semantical change and not a real property
                RaisePropertyChanged(nameof(ProbeSimulationMVRange));

                //if we select a new probe simulation
                //we select the default value
                selectedProbeSimulationMVRangeValue = value.SimulationMeasurementRange?.SelectedRange;
                // The backing field is written directly instead of through the property setter, so
                // resetting the range to the simulation's default is not tracked as a separate
                // change.
                RaisePropertyChanged(nameof(SelectedProbeSimulationMVRangeValue));

                //change description text
                RaisePropertyChanged(nameof(SimulationMeasurementRangeLabelText));

                // change to new bus address factory default
                RaisePropertyChanged(nameof(BusAddressFactoryDefaultText));
            }
        }
    }

    /// <summary>
    /// Gets/sets selected probe simulation mv value whichs represents
    /// a value return of the probe simulation.
    /// </summary>
    public IProbeSimulationMVRangeValue SelectedProbeSimulationMVRangeValue
    {
        get => selectedProbeSimulationMVRangeValue;
        set
        {
            TrackSetProperty(ref selectedProbeSimulationMVRangeValue, value);
        }
    }

    [DynamicRangeValidation(
        nameof(BusAddressLowerBound),
        nameof(BusAddressUpperBound),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public int BusAddress
    {
        // Without customer interface settings the address reads as 0, yet the setter dereferences
        // those settings directly, so they must exist before any value is written.
        get => ProbeSimulation.CustomerInterfaceSettings?.BusAddress ?? 0;
        set
        {
            // The dirty info is recorded before the device object is changed, because the current
            // value is read back from that object.
            HandleDirtyInfo<int>(nameof(BusAddress), BusAddress, value);
            // The cast to ushort keeps only the low 16 bits: 65536 is stored as 0 and -1 as 65535.
            // Range validation reports such values but does not prevent the write.
            ProbeSimulation.CustomerInterfaceSettings.BusAddress = (ushort)value;
            RaisePropertyChanged(() => BusAddress);
        }
    }

    public int BusAddressLowerBound
        => ProbeSimulation.CustomerInterfaceSettings?.BusAddressRange.Lower ?? 0;

    public int BusAddressUpperBound
        => ProbeSimulation.CustomerInterfaceSettings?.BusAddressRange.Upper ?? 0x00000FF;

    /// <summary>
    /// Gets a text with e.g. Simulation measurement range (Temperature) (Celsius)
    /// </summary>
    public string SimulationMeasurementRangeLabelText
    {
        get
        {
            if (ProbeSimulationMVRange != null)
            {
                return string.Format(
                    FromTranslation(
                        nameof(Strings.ProbeSimulation_Label_SimulationMeasurementRange),
                        nameof(SimulationMeasurementRangeLabelText)),
                    StringLoader.MVClassString(ProbeSimulationMVRange.RangeClass));
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Reading this needs a selected simulation; it is raised only after InitializeViewModel has
    /// set one.
    /// </summary>
    public string BusAddressFactoryDefaultText =>
        string.Format(FromTranslation(nameof(Strings.ProbeSimulation_Label_BusAddressFactoryDefault), nameof(BusAddressFactoryDefaultText)),
        SelectedProbeSimulation.DefaultBusAddress);

    /// <inheritdoc />
    public override bool HasChangedData
        => base.HasChangedData || ComSettingsViewModel.HasChangedData;

    /// <inheritdoc />
    public override bool HasValidationErrors
        => !string.IsNullOrEmpty(Error);

    /// <inheritdoc />
    protected override string LabelKey => "DeviceMenu_ProbeSimulation";

    /// <inheritdoc />
    protected override DeviceFeature[] RequiredDeviceFeatures
        => new[]
            {
                DeviceFeature.ProbeSimulation,
            };

    #endregion

    #region Public Methods

    /// <inheritdoc />
    public override void ClearChanges()
    {
        base.ClearChanges();
        this.ComSettingsViewModel.ClearChanges();
    }

    /// <inheritdoc />
    public override void InitializeViewModel()
    {
        ProbeSimulation = Device.ProbeSimulationSettings;

        // The fields are assigned directly so that loading from the device does not run the
        // setter, which would record dirty info and overwrite the device's bus address with the
        // factory default.
        selectedProbeSimulation = ProbeSimulation.SelectedSimulation;
        selectedProbeSimulationMVRangeValue =
            ProbeSimulation.SelectedSimulation.SimulationMeasurementRange?.SelectedRange;

        // This is created before RaisePropertiesChanged and before HasChangedData or ClearChanges
        // can run, because both use it without a null check.
        ComSettingsViewModel = new ComSettingsViewModel(ProbeSimulation.CustomerInterfaceSettings);

        RaisePropertiesChanged();
    }

    /// <inheritdoc />
    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        // Before initialization ProbeSimulation is null, so syncing returns without doing
        // anything.
        if (!IsInitialized)
        {
            return;
        }

        try
        {
            logger.LogInformation("Sync ProbeSimulationViewModel started ...");

            //assign selected probe simulation and mv range to value to device
            ProbeSimulation.SelectedSimulation = SelectedProbeSimulation;
            // Simulations without a measurement range keep their range unset, and the selected
            // range value is not written.
            if (ProbeSimulation.SelectedSimulation.SimulationMeasurementRange != null)
            {
                ProbeSimulation.SelectedSimulation.SimulationMeasurementRange.SelectedRange
                    = SelectedProbeSimulationMVRangeValue;
            }
            await Device.SetProbeSimulationAsync(ProbeSimulation);

            logger.LogInformation("Sync ProbeSimulationViewModel successfully completed");
            // Changes are cleared only after the device write succeeds; on failure they stay
            // pending and the exception is rethrown to the caller.
            ClearChanges();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Sync ProbeSimulationViewModel aborted");
            throw;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Property changed method for all probe simulation properties
    /// </summary>
    private void RaisePropertiesChanged()
    {
        RaisePropertyChanged(nameof(SimulationMeasurementRangeLabelText));
        RaisePropertyChanged(nameof(ProbeSimulationMVRange));
        RaisePropertyChanged(nameof(SelectedProbeSimulationMVRangeValue));
        RaisePropertyChanged(nameof(BusAddressFactoryDefaultText));
    }

    #endregion
}
