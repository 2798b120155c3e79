/*
 * Loads the device's Modbus map, wraps each map value in a ModbusMapValueViewModel sorted by the
 * measurand's class text, and writes the map back on sync. Change and validation state for the
 * page is combined from the per-value view models. InitializeViewModelAsync must run before a
 * sync, because sync sends the IModbusMap instance kept from loading rather than a collection
 * rebuilt from the view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ModbusMapViewModel : DeviceDetailViewModelBase
    {
        /// <summary>
        /// Map as read from the device; SyncConfigurationAsync sends this same instance back.
        /// </summary>
        private IModbusMap modbusMap;

        public IEnumerable<ModbusMapValueViewModel> ModbusMapValues { get; set; } = Array.Empty<ModbusMapValueViewModel>();

        public override IEnumerable<HelpTextLine> HelpTextLines =>
            new[]
            {
                new HelpTextLine { TextResourceKey = "ModbusMap_DescriptionText", IsAvailableFunc = () => true }
            };

        /// <summary>
        /// The page counts as changed if the base reports changes or any value view model does; an
        /// empty value list adds nothing.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData || ModbusMapValues.Any(v => v.HasChangedData);

        /// <summary>
        /// Any value with a non-empty Error string counts as a validation error for the whole page.
        /// </summary>
        public override bool HasValidationErrors => ModbusMapValues.Any(value => !string.IsNullOrEmpty(value.Error));

        protected override string LabelKey => "DeviceMenu_ModbusMap";

        protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.ModbusMap };

        public ModbusMapViewModel(IComDeviceManager deviceManager)
            : base(deviceManager)
        {
        }

        public override void ClearChanges()
        {
            base.ClearChanges();
            // After the base state is reset, each value's own tracking is reset too, so
            // HasChangedData turns false.
            foreach (var value in ModbusMapValues)
            {
                value.ClearChanges();
            }
        }

        public override void InitializeViewModel()
        {
        }

        public override async Task InitializeViewModelAsync()
        {
            modbusMap = await Device?.GetModbusMapValuesAsync();
            // ToList materializes the sorted view models once; a deferred query would create new
            // instances on every enumeration and lose their change state.
            ModbusMapValues = modbusMap?.Values.Select(v => new ModbusMapValueViewModel(v)).OrderBy(vm => vm.Measurand.ClassText).ToList();
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            // Does nothing, and logs nothing, until the view model has been initialized.
            if (!IsInitialized)
            {
                return;
            }

            try
            {
                logger.LogInformation("Sync ModbusMapViewModel started ...");

                await Device.SetModbusMapValuesAsync(modbusMap);

                logger.LogInformation("Sync ModbusMapViewModel successfully completed");

                // Changes are cleared only after a successful write; on failure the error is
                // logged and rethrown, so the edits stay flagged.
                ClearChanges();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Sync ModbusMapViewModel aborted");
                throw;
            }
        }
    }
}
