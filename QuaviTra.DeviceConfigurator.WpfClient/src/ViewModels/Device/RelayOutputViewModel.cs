/*
 * Binds one relay output's configuration to the UI. Most properties read and write straight
 * through to the IRelayOutputConfiguration, calling HandleDirtyInfo with the old and new value
 * before each write. Changing the mode resets the second switch point and hysteresis to suit the
 * new mode and refreshes the visibility flags. When the selected data point moves to another
 * measurand of the same class, the switch points and hysteresis values are converted into the new
 * unit. The expander state is loaded from application settings under a key built from the port id.
 */
using System.ComponentModel.DataAnnotations;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using QuaviTra.Measurement;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class RelayOutputViewModel : SelectableDataPointViewModel<RelayOutputViewModel>, IPersistableExpander
    {
        private readonly RelayOutputInfoViewModel outputStateViewModel;

        private readonly ApplicationSettings applicationSettings;

        /// <summary>
        /// Held locally because the configuration stores only a bool; the constructor maps true to
        /// Angesteuert and false to Ruhezustand.
        /// </summary>
        private ErrorOutputState selectedErrorOutputState;

        public RelayOutputViewModel(IRelayOutputConfiguration configuration, ApplicationSettings applicationSettings)
            : base(configuration, false)
        {
            // Must be assigned before the info view model and ExpanderId use it below.
            RelayOutputConfiguration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));

            outputStateViewModel = new RelayOutputInfoViewModel(RelayOutputConfiguration);

            selectedErrorOutputState = RelayOutputConfiguration.ErrorIndicationValue
                ? ErrorOutputState.Angesteuert
                : ErrorOutputState.Ruhezustand;

            // Falls back to collapsed when no state has been saved for this port.
            Expanded = applicationSettings.GetExpanderState(ExpanderId, false);
        }

        public bool Expanded { get; set; }

        /// <summary>
        /// For example, PortId 3 gives "RelayOutputViewModel_3", so each port keeps its own
        /// expander state.
        /// </summary>
        public string ExpanderId => $"{nameof(RelayOutputViewModel)}_{RelayOutputConfiguration.PortId}";

        public RelayOutputInfoViewModel OutputStateViewModel => outputStateViewModel;

        public IRelayOutputConfiguration RelayOutputConfiguration { get; }

        public RelayOutputMode SelectedRelayOutputMode
        {
            get => RelayOutputConfiguration.Mode;
            set
            {
                // Selecting the mode that is already set does nothing, so it neither marks the
                // view model dirty nor resets point two.
                if (RelayOutputConfiguration.Mode != value)
                {
                    // Called before the write, because the getter reads the configuration and
                    // would otherwise report the new value as the old one.
                    HandleDirtyInfo(nameof(SelectedRelayOutputMode), SelectedRelayOutputMode, value);
                    RelayOutputConfiguration.Mode = value;

                    RaisePropertySelectedRelayOutputModeChanged();

                    // Only these three modes adjust point two; any other mode leaves the stored
                    // values as they are.
                    switch (RelayOutputConfiguration.Mode)
                    {
                        case RelayOutputMode.ImpulseOperationFrequency:
                            {
                                SetRelayOutputConfigurationPointTwo();

                                break;
                            }
                        case RelayOutputMode.ImpulseOperationVolume:
                            {
                                // Volume mode shows point two, so it gets concrete zeros instead
                                // of null.
                                SetRelayOutputConfigurationPointTwo(0);

                                break;
                            }
                        case RelayOutputMode.ErrorIndicator:
                            {
                                // Written directly rather than through IsErrorIndication, so this
                                // change bypasses HandleDirtyInfo; the notification is raised by
                                // hand.
                                RelayOutputConfiguration.ErrorIndication = true;
                                RaisePropertyChanged(() => IsErrorIndication);
                                SetRelayOutputConfigurationPointTwo();
                                // Error-indicator mode hides data point selection, so any
                                // selection made earlier is dropped.
                                RelayOutputConfiguration.SelectedDataPoint = null;

                                break;
                            }
                    }
                }
            }
        }

        public RelayOutputNormalState SelectedRelayOutputNormalState
        {
            get => RelayOutputConfiguration.NormalState;
            set
            {
                HandleDirtyInfo(nameof(SelectedRelayOutputNormalState), SelectedRelayOutputNormalState, value);
                RelayOutputConfiguration.NormalState = value;
            }
        }

        public ErrorOutputState SelectedErrorOutputState
        {
            get => selectedErrorOutputState;
            set
            {
                HandleDirtyInfo(nameof(SelectedErrorOutputState), SelectedErrorOutputState, value);
                selectedErrorOutputState = value;

                // Any other enum value updates the local field but leaves ErrorIndicationValue
                // unchanged.
                switch (value)
                {
                    case ErrorOutputState.Ruhezustand:
                        RelayOutputConfiguration.ErrorIndicationValue = false;
                        break;
                    case ErrorOutputState.Angesteuert:
                        RelayOutputConfiguration.ErrorIndicationValue = true;
                        break;
                }
            }
        }

        public bool IsErrorIndication
        {
            // Reads false on an output without error-indication support, even after true has been
            // set.
            get => RelayOutputConfiguration.SupportsErrorIndication && RelayOutputConfiguration.ErrorIndication;
            set
            {
                HandleDirtyInfo(nameof(IsErrorIndication), IsErrorIndication, value);
                RelayOutputConfiguration.ErrorIndication = value;
                RaisePropertyChanged(nameof(IsErrorIndication));
            }
        }

        /// <summary>
        /// Point two is shown only in volume mode, while point one and data point selection are
        /// shown in both impulse modes.
        /// </summary>
        public bool IsPointTwoVisible =>
            RelayOutputConfiguration.Mode == RelayOutputMode.ImpulseOperationVolume;

        public bool IsPointOneVisible =>
            RelayOutputConfiguration.Mode == RelayOutputMode.ImpulseOperationFrequency ||
            RelayOutputConfiguration.Mode == RelayOutputMode.ImpulseOperationVolume;

        public bool IsDataPointSelectionVisible =>
            RelayOutputConfiguration.Mode == RelayOutputMode.ImpulseOperationFrequency ||
            RelayOutputConfiguration.Mode == RelayOutputMode.ImpulseOperationVolume;

        public bool IsErrorIndicationMode =>
            RelayOutputConfiguration.Mode == RelayOutputMode.ErrorIndicator;

        /// <summary>
        /// Valid range is taken at run time from the two properties named here.
        /// </summary>
        [DynamicRangeValidation(
            nameof(DataPointMeasurandLowerBound),
            nameof(DataPointMeasurandUpperBound),
            ErrorMessageResourceType = typeof(Resources.Strings.Strings),
            ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float SwitchPoint1
        {
            get => RelayOutputConfiguration.SwitchPoint1;
            set
            {
                HandleDirtyInfo(nameof(SwitchPoint1), SwitchPoint1, value);
                RelayOutputConfiguration.SwitchPoint1 = value;
                RaisePropertyChanged(() => SwitchPoint1);
                // Raised as well because SwitchPoint2LowerBound follows SwitchPoint1 in volume
                // mode.
                RaisePropertyChanged(() => SwitchPoint2);
            }
        }

        /// <summary>
        /// For example, in volume mode with SwitchPoint1 = 10, SwitchPoint2 must be at least 10;
        /// other modes give float.MinValue, which means no practical lower limit.
        /// </summary>
        public float SwitchPoint2LowerBound =>
            RelayOutputConfiguration.Mode == RelayOutputMode.ImpulseOperationVolume ?
                RelayOutputConfiguration.SwitchPoint1 :
                float.MinValue;

        [DynamicRangeValidation(
            nameof(SwitchPoint2LowerBound),
            nameof(DataPointMeasurandUpperBound),
            ErrorMessageResourceType = typeof(Resources.Strings.Strings),
            ErrorMessageResourceName = nameof(Resources.Strings.Strings.Common_Value_Validation))]
        public float SwitchPoint2
        {
            // Point two is null after frequency or error-indicator mode has cleared it, and it
            // reads as 0.
            get => RelayOutputConfiguration.SwitchPoint2 ?? 0;
            set
            {
                HandleDirtyInfo(nameof(SwitchPoint2), SwitchPoint2, value);
                RelayOutputConfiguration.SwitchPoint2 = value;
                RaisePropertyChanged(() => SwitchPoint2);
            }
        }

        public float Hysteresis1
        {
            get => RelayOutputConfiguration.Hysteresis1;
            set
            {
                HandleDirtyInfo(nameof(Hysteresis1), Hysteresis1, value);
                RelayOutputConfiguration.Hysteresis1 = value;
                RaisePropertyChanged(() => Hysteresis1);
            }
        }

        public float Hysteresis2
        {
            get => RelayOutputConfiguration.Hysteresis2 ?? 0;
            set
            {
                HandleDirtyInfo(nameof(Hysteresis2), Hysteresis2, value);
                RelayOutputConfiguration.Hysteresis2 = value;
                RaisePropertyChanged(() => Hysteresis2);
            }
        }

        public override void SelectedDataPointChanged(
            MVCode oldMeasurand,
            MVCode newMeasurand)
        {
            base.SelectedDataPointChanged(oldMeasurand, newMeasurand);

            // Values are converted only between measurands of the same class; a change across
            // classes leaves the numbers as they are.
            if (oldMeasurand != newMeasurand &&
                !MVEnumerator.IsDifferentClass(oldMeasurand, newMeasurand))
            {
                try
                {
                    // Each assignment goes through its setter, so each converted value is passed
                    // to HandleDirtyInfo. If a conversion throws, the values assigned before it
                    // keep their new units and the rest stay unconverted.
                    SwitchPoint1 = (float)MVConverter.ConvertMeasurement(
                        oldMeasurand,
                        newMeasurand,
                        SwitchPoint1);
                    Hysteresis1 = (float)MVConverter.ConvertMeasurement(
                        oldMeasurand,
                        newMeasurand,
                        Hysteresis1);
                    // A cleared point two enters the conversion as 0 and is stored back as a
                    // non-null value.
                    SwitchPoint2 = (float)MVConverter.ConvertMeasurement(
                        oldMeasurand,
                        newMeasurand,
                        SwitchPoint2);
                    Hysteresis2 = (float)MVConverter.ConvertMeasurement(
                        oldMeasurand,
                        newMeasurand,
                        Hysteresis2);
                }
                catch
                {
                    // Do nothing
                }
            }

            // Raised even when nothing was converted, so the bound values refresh after any data
            // point change.
            RaisePropertyChanged(() => SwitchPoint1);
            RaisePropertyChanged(() => Hysteresis1);
            RaisePropertyChanged(() => SwitchPoint2);
            RaisePropertyChanged(() => Hysteresis2);
        }

        /// <summary>
        /// Called with no argument, it clears both fields to null; otherwise it writes the same
        /// value to both.
        /// </summary>
        private void SetRelayOutputConfigurationPointTwo(float? value = null)
        {
            RelayOutputConfiguration.SwitchPoint2 = value;
            RelayOutputConfiguration.Hysteresis2 = value;
        }

        private void RaisePropertySelectedRelayOutputModeChanged()
        {
            RaisePropertyChanged(nameof(SelectedRelayOutputMode));
            RaisePropertyChanged(nameof(IsPointOneVisible));
            RaisePropertyChanged(nameof(IsPointTwoVisible));
            RaisePropertyChanged(nameof(IsDataPointSelectionVisible));
            RaisePropertyChanged(nameof(IsErrorIndicationMode));
            // Included because the mode switch may just have reset SwitchPoint2.
            RaisePropertyChanged(() => SwitchPoint2);
        }
    }
}
