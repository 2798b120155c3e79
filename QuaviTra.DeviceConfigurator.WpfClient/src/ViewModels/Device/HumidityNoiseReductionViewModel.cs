/*
 * Edits the device's humidity noise reduction switch. InitializeViewModelAsync fetches the setting
 * from the device and copies its Active flag. The user then toggles Active through the tracked
 * setter. SyncConfigurationAsync writes the flag back into the fetched object and sends it to the
 * device, so initialization must run before any sync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class HumidityNoiseReductionViewModel : DeviceSubDetailViewModelBase<HumidityNoiseReductionViewModel>
    {
        private IHumidityNoiseReduction humidityNoiseReduction;
        private bool active;

        public HumidityNoiseReductionViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider)
        {
        }

        /// <summary>
        /// The help text is a header from the menu label followed by one description line.
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines => new List<HelpTextLine>
        {
            new HelpTextHeaderLine { TextResourceKey = this.LabelKey },
            new HelpTextLine { TextResourceKey = "HumidityNoiseReduction_Description" },
        };

        public bool Active
        {
            get => this.active;
            set => this.TrackSetProperty(ref this.active, value);
        }

        protected override string LabelKey => "DeviceMenu_HumidityNoiseReduction";

        public override async Task InitializeViewModelAsync()
        {
            this.humidityNoiseReduction = await this.device.GetHumidityNoiseReductionAsync();
            // The field is assigned directly rather than through TrackSetProperty, so loading the
            // device value is not tracked as an edit.
            this.active = this.humidityNoiseReduction.Active;
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync IHumidityNoiseReduction:");

            // If InitializeViewModelAsync has not run yet, humidityNoiseReduction is still null
            // and this assignment throws.
            this.humidityNoiseReduction.Active = this.Active;
            await this.device.SetHumidityNoiseReductionAsync(this.humidityNoiseReduction);

            logger.LogInformation("Sync IHumidityNoiseReduction successfully completed");
        }
    }
}
