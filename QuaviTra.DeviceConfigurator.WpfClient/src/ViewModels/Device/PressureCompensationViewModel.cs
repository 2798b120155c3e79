/*
 * Shows a device's pressure compensation as one on/off flag and writes it back to the device.
 * InitializeViewModelAsync must run first: it fetches the IPressureCompensation object that the
 * property and SyncConfigurationAsync both use, and until then that field is null. The UI toggle
 * changes only that in-memory object. The device itself changes only when SyncConfigurationAsync
 * sends the whole object back.
 */
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class PressureCompensationViewModel : DeviceSubDetailViewModelBase<PressureCompensationViewModel>
    {
        /// <summary>
        /// Used only as the comparison value for TrackSetProperty; the getter reads the model
        /// object instead.
        /// </summary>
        private bool isPressureCompensationEnabled;
        /// <summary>
        /// Shared model object, fetched during initialization and later sent whole to the device
        /// during sync.
        /// </summary>
        private IPressureCompensation pressureCompensation;
        public PressureCompensationViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider)
        {
        }

        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
        {
            new HelpTextHeaderLine() { TextResourceKey = LabelKey },
            new HelpTextLine() { TextResourceKey = "PressureCompensation_Description" },
        };
        public bool IsPressureCompensationEnabled
        {
            // Reads the live model value, so the getter always matches what sync will send, not
            // the tracking field.
            get => pressureCompensation.Enabled;
            set
            {
                // Use TrackSetProperty for the ViewModel property
                if (this.TrackSetProperty(ref isPressureCompensationEnabled, value, nameof(IsPressureCompensationEnabled)))
                {
                    // Update the underlying model object after the property change.
                    pressureCompensation.Enabled = value;
                }
            }
        }
        protected override string LabelKey { get => "DeviceMenu_PressureCompensation"; }

        public override async Task InitializeViewModelAsync()
        {
             pressureCompensation = await device.GetPressureCompensationAsync();
            // Seeds the tracking field so that the first toggle is compared against the device's
            // real state.
            isPressureCompensationEnabled = pressureCompensation.Enabled;
        }

        public override async Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger)
        {
            logger.LogInformation($"Sync PressureCompensation:");
            logger.LogInformation($"{nameof(IPressureCompensation)}: {pressureCompensation}");

            // Sends the model as it stands, whether or not the flag was changed.
            await device.SetPressureCompensationAsync(pressureCompensation);

            logger.LogInformation($"Sync PressureCompensation successfully completed");
        }
    }
}
