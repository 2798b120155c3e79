using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

using Microsoft.Extensions.Logging;

using softaware.ViewPort.Core;                                     // NotifyPropertyChanged

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Represents the viewmodel for updating AutoAdjustmentBehavior.
    /// </summary>
    public class AutoAdjustmentBehaviorViewModel
        : DeviceSubDetailViewModelBase
    {
        /// <summary>
        /// Set only by InitializeViewModelAsync. LabelTrue and LabelFalse throw before that, while
        /// Label and the help text tolerate null.
        /// </summary>
        private IAutoAdjustmentBehavior autoAdjustmentBehavior;
        private bool switchState;

        /// <summary>
        /// Initializes a new instance of the view model
        /// </summary>
        public AutoAdjustmentBehaviorViewModel(IEEDevice device, UserInteraction.IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider)
        {  }

        /// <inheritdoc/>
        public override IEnumerable<HelpTextLine> HelpTextLines =>
        [
            new HelpTextHeaderLine { Text = this.Label },

            new HelpTextLine
            {
                Text = autoAdjustmentBehavior?.HelpText
                ,IsAvailableFunc = () => !string.IsNullOrEmpty(autoAdjustmentBehavior?.HelpText)
            },
        ];

        /// <summary>
        /// Gets the label for the "true" case of the switch. 
        /// </summary>
        public string LabelTrue => autoAdjustmentBehavior.LabelTrue;

        /// <summary>
        /// Gets the label for the "false" case of the switch. 
        /// </summary>
        public string LabelFalse => autoAdjustmentBehavior.LabelFalse;

        /// <inheritdoc/>
        public override string Label => autoAdjustmentBehavior?.LabelTitle;

        /// <summary>
        /// Gets or sets the state of the switch display: 
        /// <c>true</c> for "1" or "locked", <c>false</c> for "0" or "unlocked" (see <see cref="LabelTrue"/> and <see cref="LabelFalse"/>.
        /// </summary>
        public bool SwitchState
        {
            get => switchState;
            set => this.TrackSetProperty(ref switchState, value, nameof(SwitchState));
        }

        /// <inheritdoc/>
        public override async Task InitializeViewModelAsync()
        {
            autoAdjustmentBehavior = await device.GetAutoAdjustmentBehaviorAsync();
            // Assigned to the field so the initial state read from the device is not tracked as a
            // user change.
            switchState = autoAdjustmentBehavior.SwitchState;
        }

        /// <inheritdoc/>
        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync AutoAdjustmentBehaviorViewModel:");

            // The whole object read from the device is written back, so its labels and help text
            // are returned unchanged along with the new state.
            autoAdjustmentBehavior.SwitchState = switchState;

            await device.SetAutoAdjustmentBehaviorAsync(autoAdjustmentBehavior);

            ClearChanges();

            logger.LogInformation("Sync AutoAdjustmentBehaviorViewModel successfully completed");
        }
    }
}
