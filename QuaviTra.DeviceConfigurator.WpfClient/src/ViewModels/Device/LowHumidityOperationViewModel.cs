/*
 * Edits the device's low humidity operation switch. The flag is loaded into a tracked property,
 * and only at sync is it copied into the settings object and sent to the device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class LowHumidityOperationViewModel : DeviceSubDetailViewModelBase<LowHumidityOperationViewModel>
    {
        private ILowHumidityOperation lowHumidityOperation;
        /// <summary>
        /// Backing field for Enabled.
        /// </summary>
        private bool active;
        public LowHumidityOperationViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider) { }

        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]                                                           {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "LowHumidityOperation_Description" }
        };
        public bool Enabled
        {
            get => active;
            // Only tracks the change; unlike the low flow cut-off page, the device object is not
            // updated until sync.
            set => TrackSetProperty(ref active, value);
        }

        protected override string LabelKey => "DeviceMenu_LowHumidityOperation";

        public override async Task InitializeViewModelAsync()
        {
            lowHumidityOperation = await device.GetLowHumidityOperationAsync();
            // Set on the backing field, so the loaded value is not counted as a change.
            active = lowHumidityOperation.Enabled;
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync ILowHumidityOperation:");
            // The edited flag is copied into the loaded object just before it is sent.
            lowHumidityOperation.Enabled = Enabled;
            await device.SetLowHumidityOperationAsync(lowHumidityOperation);
            logger.LogInformation($"Sync ILowHumidityOperation successfully completed");
        }
    }
}
