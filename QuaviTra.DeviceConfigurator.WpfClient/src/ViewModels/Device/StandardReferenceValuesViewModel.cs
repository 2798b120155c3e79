/*
 * Loads the device's standard reference temperature and pressure in InitializeViewModelAsync and
 * wraps each in a SelectableMeasurandViewModel. Those child viewmodels write their edits into the
 * loaded object, and SyncConfigurationAsync sends that object back to the device. Error, HasError,
 * HasChangedData and ClearChanges combine the two children. Until initialization has run, both
 * children are null, and the combined members treat them as having no error and no change. In
 * Error, if only Pressure reports "x", the join gives ",x" and Trim(',') leaves "x".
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
    /// Sub-view for the standard reference temperature and pressure of the device, each edited with
    /// its unit.
    /// </summary>
    public class StandardReferenceValuesViewModel : DeviceSubDetailViewModelBase<StandardReferenceValuesViewModel>
    {
        /// <summary>
        /// Device object whose Temperature and Pressure parts the children edit; the same reference
        /// is sent back on sync.
        /// </summary>
        private IRefTempAndPressureValue standardReferenceValues;

        public StandardReferenceValuesViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider) { }

        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
        {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "StandardReferenceValues_Description" }
        };

        /// <summary>
        /// Joins the child errors with commas, leaving out a missing one.
        /// </summary>
        public override string Error => Temperature?.Error == null && Pressure?.Error == null
            ? null
            : string.Join(",", new[] { Temperature?.Error, Pressure?.Error }).Trim(',');
        /// <summary>
        /// The null checks keep these members usable before InitializeViewModelAsync has created
        /// the children.
        /// </summary>
        public override bool HasError => (Temperature?.HasError ?? false) || (Pressure?.HasError ?? false);
        public override bool HasChangedData => base.HasChangedData || (Temperature?.HasChangedData ?? false) || (Pressure?.HasChangedData ?? false);

        public SelectableMeasurandViewModel Temperature { get; private set; }
        public SelectableMeasurandViewModel Pressure { get; private set; }

        protected override string LabelKey => "DeviceMenu_StandardReferenceValues";

        public override void ClearChanges()
        {
            base.ClearChanges();
            Temperature?.ClearChanges();
            Pressure?.ClearChanges();
        }

        public override async Task InitializeViewModelAsync()
        {
            standardReferenceValues = await device.GetStandardRefValuesAsync();
            // Previous children are disposed before being replaced, so they stop listening to the
            // device objects loaded earlier.
            Temperature?.Dispose();
            Pressure?.Dispose();
            Temperature = new SelectableMeasurandViewModel(standardReferenceValues.Temperature);
            Pressure = new SelectableMeasurandViewModel(standardReferenceValues.Pressure);
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync StandardReferenceValues:");
            // The device object is logged through its ToString.
            logger.LogInformation($"{nameof(IRefTempAndPressureValue)}: {standardReferenceValues}");

            // Sends the object the children have been editing, so it already carries every edit.
            await device.SetStandardRefValuesAsync(standardReferenceValues);
            logger.LogInformation("Sync StandardReferenceValues successfully completed");

            // Sync needs InitializeViewModelAsync to have run, because the children are
            // dereferenced here without null checks.
            Temperature.ClearChanges();
            Pressure.ClearChanges();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the children removes their handlers from the device objects.
                Temperature?.Dispose();
                Pressure?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
