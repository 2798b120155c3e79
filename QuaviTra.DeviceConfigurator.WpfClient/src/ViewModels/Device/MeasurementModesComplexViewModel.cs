/*
 * Edits a sensor's measurement mode together with the frequency and the temperature and humidity
 * resolutions used for periodic measurement. The three Is...Available flags depend on CurrentMode
 * being Periodic, so setting CurrentMode re-raises them for the view. InitializeViewModelAsync
 * reads the full settings from the device only when the device's cached mode is Unknown or
 * Periodic; otherwise it takes just the mode. SyncConfigurationAsync writes the periodic settings
 * first, then starts the selected mode, and reads the settings back after starting periodic
 * measurement.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class MeasurementModesComplexViewModel : DeviceSubDetailViewModelBase<MeasurementModesComplexViewModel>
    {
        private Frequency frequency;
        private BitResoloution resoloutionT;
        private BitResoloution resoloutionRH;

        public MeasurementModesComplexViewModel(
            IEEDevice device,
            IUserInteractionProvider userInteractionProvider)
        :
            base(device, userInteractionProvider)
        {
        }

        public override bool HasChangedData => base.HasChangedData;

        /// <summary>
        /// Temperature resolution is editable only when the device feature allows it and the mode
        /// is periodic.
        /// </summary>
        public bool IsChangeTemperatureResoloutionAvailable =>
            device.MeasurementModeComplex.IsChangeTemperatureResoloutionAvailable
            && CurrentMode == MeasurementModes.Periodic;

        public bool IsChangeHumidityResolutionAvailable =>
            device.MeasurementModeComplex.IsChangeHumidityResolutionAvailable
            && CurrentMode == MeasurementModes.Periodic;

        public bool IsChangeFrequencyAvailable => CurrentMode == MeasurementModes.Periodic;

        private MeasurementModes currentMode;
        public MeasurementModes CurrentMode
        {
            get => currentMode;
            set
            {
                // The result of TrackSetProperty is ignored, so the availability flags are
                // re-raised even when the mode did not change.
                TrackSetProperty(ref currentMode, value);

                // recalulate available settings
                RaisePropertyChanged(nameof(IsChangeFrequencyAvailable));
                RaisePropertyChanged(nameof(IsChangeHumidityResolutionAvailable));
                RaisePropertyChanged(nameof(IsChangeTemperatureResoloutionAvailable));
            }
        }

        public Frequency SelectedFrequency
        {
            get => frequency;
            set
            {
                TrackSetProperty(ref frequency, value);
            }
        }

        public BitResoloution SelectedResoloution_T
        {
            get => resoloutionT;
            set
            {
                TrackSetProperty(ref resoloutionT, value);
            }
        }

        public BitResoloution SelectedResoloution_RH
        {
            get => resoloutionRH;
            set
            {
                // BitResoloution.OneTwo is refused. The field keeps its old value, and the change
                // notification makes the bound control re-read it and show the old value again.
                if (value == BitResoloution.OneTwo)
                {
                    // notify about undifined combination
                    RaisePropertyChanged(nameof(SelectedResoloution_RH));
                    return;
                }
                TrackSetProperty(ref resoloutionRH, value);
            }
        }

        protected override string LabelKey => nameof(Resources.Strings.Strings.DeviceMenu_MeasurementModeComplex);

        public override async Task InitializeViewModelAsync()
        {
            // Only in these two modes is the device queried for its settings. For any other cached
            // mode, frequency and both resolutions keep their default values.
            if (device.MeasurementModeComplex.CurrentMode is MeasurementModes.Unknown or MeasurementModes.Periodic)
            {
                await GetCurrentMeasurementMode();
            }
            else
            {
                CurrentMode = device.MeasurementModeComplex.CurrentMode;
            }

            // Clearing here makes the values read from the device count as unchanged.
            ClearChanges();
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            // The periodic settings are sent before the mode switch in every case, including the
            // single-shot modes.
            await device.MeasurementModeComplex.SetPeriodicMeasurementSettingsAsync(SelectedFrequency, SelectedResoloution_T, SelectedResoloution_RH);

            switch (CurrentMode)
            {
                case MeasurementModes.SingleShot:
                    await device.MeasurementModeComplex.StartSingelShotModeAsync(false);
                    break;
                case MeasurementModes.SingleShot_ClockStreching:
                    await device.MeasurementModeComplex.StartSingelShotModeAsync(true);
                    break;
                // Any mode other than the two single-shot ones, including Unknown, starts periodic
                // measurement.
                default:
                    await device.MeasurementModeComplex.StartPeriodicMeasurementWithCurrentSettingsAsync();
                    // Reads the settings back so the view shows what the device actually uses
                    // after starting.
                    await GetCurrentMeasurementMode();
                    break;
            }

            ClearChanges();
        }

        /// <summary>
        /// Assigning through the properties raises change notifications. If the device reports
        /// OneTwo for RH, the setter rejects it and the previous value stays.
        /// </summary>
        private async Task GetCurrentMeasurementMode()
        {
            var (mode, frequency, resolutionT, resolutionRH) = await device.MeasurementModeComplex.GetMeasurementSettingsAsync();

            SelectedFrequency = frequency;
            SelectedResoloution_T = resolutionT;
            SelectedResoloution_RH = resolutionRH;

            // The mode is set last so the availability flags are recomputed after the settings are
            // in place.
            CurrentMode = mode;
        }
    }
}
