/*
 * Lets the user pick one of the measurement modes a device supports; each mode is a pair of
 * frequency and repeatability wrapped in a MeasurementModeViewModel. InitializeViewModelAsync
 * builds the list from the device's available modes, then asks the device for its current mode and
 * selects the matching entry. A pair not in the list becomes a new entry with Unknown values.
 * Error, change and clear state combine this object with all list entries, and
 * SyncConfigurationAsync writes the selected pair to the device and reads the current mode back.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class MeasurementModesViewModel : DeviceSubDetailViewModelBase<MeasurementModesViewModel>
    {
        /// <summary>
        /// This is null until InitializeViewModelAsync runs, which is why the members below use
        /// null-conditional access on MeasurementModes.
        /// </summary>
        private ObservableCollection<MeasurementModeViewModel> measurementModes;
        private MeasurementModeViewModel selectedMode;


        public MeasurementModesViewModel(
            IEEDevice device,
            IUserInteractionProvider userInteractionProvider)
        :
            base(device, userInteractionProvider)
        {
        }

        public ObservableCollection<MeasurementModeViewModel> MeasurementModes => measurementModes;

        public MeasurementModeViewModel SelectedMode
        {
            get
            {
                // While nothing is selected, reading starts a device query without waiting for it
                // and returns null. The selection arrives later through the property change raised
                // when the query finishes.
                if (selectedMode is null)
                {
                    GetSelectedModeAsync();
                }

                return selectedMode;
            }
            set
            {
                TrackSetProperty(ref selectedMode, value);
            }
        }

        public override string Error
        {
            get
            {
                if (!HasError)
                {
                    return null;
                }

                // When there are errors, the base error and every erroneous entry's error are
                // joined with line breaks.
                return base.Error + Environment.NewLine + string.Join(Environment.NewLine, MeasurementModes?.Where(m => m.HasError).Select(m => m.Error));
            }
        }

        public override bool HasError
        {
            get
            {
                return base.HasError || (MeasurementModes?.Any(m => m.HasError) ?? false);
            }
        }

        public override bool HasChangedData
        {
            get => base.HasChangedData || (MeasurementModes?.Any(m => m.HasChangedData) ?? false);
        }

        protected override string LabelKey => nameof(Resources.Strings.Strings.DeviceMenu_MeasurementMode);

        public override async Task InitializeViewModelAsync()
        {
            await base.InitializeViewModelAsync();

            // Each available mode becomes a new child holding its frequency and repeatability.
            measurementModes = new ObservableCollection<MeasurementModeViewModel>(device.MeasurementMode
                .AvailableMeasurementModes
                .ToList()
                .Select(i => new MeasurementModeViewModel(i.Frequency, i.Repeatability))
            );

            await GetSelectedModeAsync();

            // Clearing here makes the loaded list and selection count as unchanged.
            ClearChanges();
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync MeasurementModesViewModel");

            await device.MeasurementMode.SetCurrentMeasurementModeAsync(SelectedMode.Frequency, SelectedMode.Repeatability);
            await GetSelectedModeAsync();

            ClearChanges();
        }

        /// <inheritdoc/>
        public override void ClearChanges()
        {
            base.ClearChanges();
            // ToList copies the collection so ForEach can be used, and null entries are skipped.
            MeasurementModes?.ToList().ForEach(m => m?.ClearChanges());
        }

        private Task GetSelectedModeAsync()
        {
            // The query and the assignment run on a thread-pool task. A null mode from the device
            // leaves the selection unchanged.
            return Task.Run(async () =>
            {
                var mode = await device.MeasurementMode.GetCurrentMeasurementModeAsync();
                if (mode is not null)
                {
                    // An entry must match on both frequency and repeatability, and the first match
                    // wins. The Unknown fallback is not added to the list.
                    SelectedMode = MeasurementModes
                        .Where(m => m.Frequency == mode.Frequency && m.Repeatability == mode.Repeatability)
                        .FirstOrDefault()
                        ?? new MeasurementModeViewModel(Frequency.Unknown, Repeatability.Unknown);

                    // The notification is raised explicitly, so the view is told even when
                    // TrackSetProperty sees no change.
                    RaisePropertyChanged(nameof(SelectedMode));
                }
            });
        }
    }
}
