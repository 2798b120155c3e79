/*
 * Loads the device's working pressure in InitializeViewModelAsync and wraps its Pressure in a
 * SelectableMeasurandViewModel that writes edits into the loaded object. SyncConfigurationAsync
 * sends that object back and then clears the child's changes. Error, HasError and HasChangedData
 * delegate to the child and give null or false before initialization has created it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Sub-view for the working pressure the device calculates with, edited with its unit.
    /// </summary>
    public class WorkingPressureViewModel : DeviceSubDetailViewModelBase<WorkingPressureViewModel>
    {
        /// <summary>
        /// Device object that the child edits; the same reference is sent on sync.
        /// </summary>
        private IWorkingPressure workingPressure;

        public WorkingPressureViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider) { }

        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
        {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "WorkingPressure_Description" }
        };

        public override string Error => Pressure?.Error;
        public override bool HasError => Pressure?.HasError ?? false;
        public override bool HasChangedData => base.HasChangedData || (Pressure?.HasChangedData ?? false);

        public SelectableMeasurandViewModel Pressure { get; private set; }

        protected override string LabelKey => "DeviceMenu_WorkingPressure";

        public override void ClearChanges()
        {
            base.ClearChanges();
            Pressure?.ClearChanges();
        }

        public override async Task InitializeViewModelAsync()
        {
            workingPressure = await device.GetWorkingPressureAsync();
            // The previous child is disposed so it stops listening to the pressure value loaded
            // before.
            Pressure?.Dispose();
            Pressure = new SelectableMeasurandViewModel(workingPressure.Pressure);
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync WorkingPressure:");
            logger.LogInformation($"{nameof(IWorkingPressure)}: {workingPressure}");

            // The object already holds the child's edits, because the child writes into it
            // directly.
            await device.SetWorkingPressureAsync(workingPressure);
            logger.LogInformation("Sync WorkingPressure successfully completed");

            // Sync needs InitializeViewModelAsync to have run, since Pressure is dereferenced here
            // without a null check.
            Pressure.ClearChanges();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the child removes its handler from the device's pressure object.
                Pressure?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
