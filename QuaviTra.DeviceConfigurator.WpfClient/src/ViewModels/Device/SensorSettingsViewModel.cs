/*
 * Edits three MCP2221 sensor settings: the measurement interval, the CO2 coefficient and the CO2
 * offset. Each one is held in a SensorSettingItemViewModel that pairs the device's setting
 * description, with its value limits, and the current value. InitializeViewModelAsync reads each
 * value, wraps it in an item and then clears change state. SyncConfigurationAsync writes back
 * every item that passes validation, converting the double to the device's integer type. The
 * parent's error and change flags combine its own with those of the three items, and sync relies
 * on initialization having created the items.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.SensorSettings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class SensorSettingsViewModel : DeviceSubDetailViewModelBase<SensorSettingsViewModel>
    {
        private SensorSettingItemViewModel measurementInterval;
        private SensorSettingItemViewModel co2Coefficient;
        private SensorSettingItemViewModel co2Offset;

        public SensorSettingsViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider)
        { }

        public SensorSettingItemViewModel MeasurementInterval
        {
            get => measurementInterval;
            private set => TrackSetProperty(ref measurementInterval, value);
        }

        public SensorSettingItemViewModel Co2Coefficient
        {
            get => co2Coefficient;
            private set => TrackSetProperty(ref co2Coefficient, value);
        }

        public SensorSettingItemViewModel Co2Offset
        {
            get => co2Offset;
            private set => TrackSetProperty(ref co2Offset, value);
        }

        public override string Error => GetErrorText();

        /// <summary>
        /// The null-conditional with false keeps these checks usable before initialization, while
        /// the items are still null.
        /// </summary>
        public override bool HasError
            => base.HasError
               || (MeasurementInterval?.HasError ?? false)
               || (Co2Coefficient?.HasError ?? false)
               || (Co2Offset?.HasError ?? false);

        public override bool HasChangedData
            => base.HasChangedData
               || (MeasurementInterval?.HasChangedData ?? false)
               || (Co2Coefficient?.HasChangedData ?? false)
               || (Co2Offset?.HasChangedData ?? false);

        protected override string LabelKey => "DeviceMenu_SensorSettings";

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            try
            {
                // Each setting is written on its own: an item with a validation error is skipped
                // while the others are still sent.
                if (!MeasurementInterval.HasError)
                {
                    // Value is a double and the cast drops the fraction, so 10.7 is sent as 10.
                    await device.Mcp2221SensorSettings.SetMeasurementIntervalAsync((ushort)MeasurementInterval.Value);
                }
                if (!Co2Offset.HasError)
                {
                    // The offset is signed (short) while the interval and coefficient are
                    // unsigned, matching the types their getters return in GetSettings.
                    await device.Mcp2221SensorSettings.SetCustomerCo2OffsetAsync((short)Co2Offset.Value);
                }
                if (!Co2Coefficient.HasError)
                {
                    await device.Mcp2221SensorSettings.SetCo2CoefficientAsync((ushort)Co2Coefficient.Value);
                }
                // Changes are cleared only when every write succeeded; the catch below passes
                // any exception on to the caller, so a failed write leaves the data marked changed.
                ClearChanges();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the parent's own tracked changes and each item's, so HasChangedData can turn
        /// false as a whole; items that are still null are skipped.
        /// </summary>
        public override void ClearChanges()
        {
            base.ClearChanges();
            MeasurementInterval?.ClearChanges();
            Co2Offset?.ClearChanges();
            Co2Coefficient?.ClearChanges();
        }

        /// <inheritdoc />
        public override async Task InitializeViewModelAsync()
        {
            await base.InitializeViewModelAsync();
            // The three items are assigned through TrackSetProperty, and each item's constructor
            // sets Value the same way, so the ClearChanges below makes the freshly loaded values
            // the unchanged state.
            await GetSettings();

            ClearChanges();
        }

        private async Task GetSettings()
        {
            ISensorSettingsFeature measurementSettings = device.Mcp2221SensorSettings;

            ISensorSetting setting = measurementSettings.MeasurementIntervalSetting;
            // The interval and coefficient are read as ushort and the offset as short; each is
            // widened to double for its item without loss.
            ushort value = await measurementSettings.GetMeasurementIntervalAsync();
            MeasurementInterval = new SensorSettingItemViewModel(setting, value);

            setting = measurementSettings.Co2CoefficientSetting;
            value = await measurementSettings.GetCo2CoefficientAsync();
            Co2Coefficient = new SensorSettingItemViewModel(setting, value);

            setting = measurementSettings.Co2OffsetSetting;
            short val = await measurementSettings.GetCustomerCo2OffsetAsync();
            Co2Offset = new SensorSettingItemViewModel(setting, val);
        }

        private string GetErrorText()
        {
            // A null result means there is no error at all; when errors exist, the text starts
            // empty and gathers one message for each failing part.
            string result = null;
            if (!HasError)
            {
                return result;
            }

            result = string.Empty;
            if (base.HasError)
            {
                result = base.Error + Environment.NewLine;
            }

            if (MeasurementInterval?.HasError ?? false)
            {
                result += MeasurementInterval.Error + Environment.NewLine;
            }

            if (Co2Coefficient?.HasError ?? false)
            {
                result += Co2Coefficient.Error + Environment.NewLine;
            }

            if (Co2Offset?.HasError ?? false)
            {
                // The offset message comes last and gets no line break: if only the coefficient
                // and the offset fail, the result is the coefficient message, a newline, then the
                // offset message.
                result += Co2Offset.Error;
            }

            return result;
        }    
    }
}

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.SensorSettings
{
    /// <summary>
    /// Pairs one sensor setting's description with an editable value; the setting's ValueLimit
    /// supplies the range that the Value validation checks against.
    /// </summary>
    public class SensorSettingItemViewModel : DirtyHandlingNotifyPropertyChanged<SensorSettingItemViewModel>
    {
        private ISensorSetting setting;
        private double value;

        public SensorSettingItemViewModel(ISensorSetting setting, double value)
        {
            this.setting = setting;
            // The setting goes straight to the field while Value uses the tracked setter;
            // SensorSettingsViewModel calls ClearChanges after creating its items.
            Value = value;
        }

        public ISensorSetting Setting
        {
            get => setting;
            set => TrackSetProperty(ref setting, value);
        }

        /// <summary>
        /// The bounds are read from Setting each time, so assigning a Setting with different limits
        /// changes the allowed range without rebuilding the item.
        /// </summary>
        public double ValueLowerBound => Setting.ValueLimit.Lower;

        public double ValueUpperBound => Setting.ValueLimit.Upper;
        
        [DynamicRangeValidation(nameof(ValueLowerBound), nameof(ValueUpperBound),
            ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public double Value
        {
            get => value;
            set => TrackSetProperty(ref this.value, value);
        }
    }
}
