/*
 * Edits the device's low flow cut-off: an on/off state plus two measurand values, switch-off and
 * hysteresis. InitializeViewModelAsync loads the settings object and wraps both values in child
 * view models. Error, HasError and HasChangedData combine the page's own state with that of both
 * children. SyncConfigurationAsync writes the whole settings object back and then clears the
 * children's change tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class LowFlowCutOffViewModel : DeviceSubDetailViewModelBase<LowFlowCutOffViewModel>
    {
        private ILowFlowCutOff lowFlowCutOff;
        private bool? isFunctionEnabled;

        public LowFlowCutOffViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider) { }

        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]                                                           {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "LowFlowCutOff_Description" }
        };

        /// <summary>
        /// Joins the child errors with commas and trims extra ones, e.g. "A" and null give "A," and
        /// then "A"; null when neither child has an error.
        /// </summary>
        public override string Error => SwitchOff?.Error == null && Hysteresis?.Error == null
            ? null
            : string.Join(",", new[] { SwitchOff?.Error, Hysteresis?.Error}).Trim(',');
        public override bool HasError => (SwitchOff?.HasError ?? false) || (Hysteresis?.HasError ?? false);
        /// <summary>
        /// A change in either child also counts as unsaved data for this page.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData || (SwitchOff?.HasChangedData ?? false) || (Hysteresis?.HasChangedData ?? false);

        public bool? IsFunctionEnabled
        {
            get => isFunctionEnabled;
            set
            {
                if (TrackSetProperty(ref isFunctionEnabled, value))
                {
                    // Only a real change is written into the settings object, so it holds the new
                    // state when it is synced.
                    lowFlowCutOff.State = value;
                }
            }
        }

        public SelectableMeasurandViewModel SwitchOff { get; private set; }
        public SelectableMeasurandViewModel Hysteresis { get; private set; }


        protected override string LabelKey => "DeviceMenu_LowFlowCutOff";

        public override async Task InitializeViewModelAsync()
        {
            lowFlowCutOff = await device.GetLowFlowCutOffAsync();
            SwitchOff = new SelectableMeasurandViewModel(lowFlowCutOff.SwitchOff);
            Hysteresis = new SelectableMeasurandViewModel(lowFlowCutOff.Hysteresis);
            // Set on the backing field to avoid TrackSetProperty, so loading does not count as a
            // change.
            isFunctionEnabled = lowFlowCutOff.State;
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync LowFlowCutOff:");
            logger.LogInformation($"{nameof(ILowFlowCutOff)}: {lowFlowCutOff}");

            // Sends the whole settings object, including the State written by IsFunctionEnabled.
            await device.SetLowFlowCutOffAsync(lowFlowCutOff);
            logger.LogInformation($"Sync LowFlowCutOff successfully completed");

            SwitchOff.ClearChanges();
            Hysteresis.ClearChanges();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The children are disposed before the base class.
                SwitchOff.Dispose();
                Hysteresis.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
