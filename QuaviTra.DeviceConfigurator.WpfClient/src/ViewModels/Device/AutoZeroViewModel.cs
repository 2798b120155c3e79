/*
 * Presents a device's auto-zero settings for editing, so the user can view and enter the interval
 * in a unit taken from the application settings, while the feature object stores it in minutes.
 * InitializeViewModelAsync fetches the feature object from the device. The property setters change
 * it in place and record dirty state, and SyncConfigurationAsync writes it back and clears the
 * changes. Every interval value goes through GetValueForUnit on read and GetValueMinutes on write,
 * and both depend on the current selectedUnit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class AutoZeroViewModel : DeviceSubDetailViewModelBase<AutoZeroViewModel>
    {
        private readonly ApplicationSettings applicationSettings;

        private AutoZeroIntervalUnits selectedUnit;

        private IAutoZero autoZero;

        public AutoZeroViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider, ApplicationSettings applicationSettings) : base(device, userInteractionProvider)
        {
            this.applicationSettings =
                applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));

            SelectedUnit = this.applicationSettings.AutoZeroIntervalUnits;
        }

        public override IEnumerable<HelpTextLine> HelpTextLines => new[]
        {
            new HelpTextHeaderLine
            {
                TextResourceKey = LabelKey
            },
            new HelpTextLine
            {
                TextResourceKey = "AutoZero_Description"
            }
        };

        /// <summary>
        /// Lower bound in the selected unit, never below 1; for example, a 60-minute device minimum
        /// viewed in Days gives 60 / 24 / 60 = 0, which is raised to 1.
        /// </summary>
        public uint IntervalLowerBound => Math.Max(1, GetValueForUnit(autoZero.IntervalLimit.Lower));

        public uint IntervalUpperBound => GetValueForUnit(autoZero.IntervalLimit.Upper);

        [DynamicRangeValidation(
            nameof(IntervalLowerBound),
            nameof(IntervalUpperBound),
            ErrorMessageResourceName = nameof(Strings.Common_Value_Validation),
            ErrorMessageResourceType = typeof(Strings))]
        public uint Interval
        {
            get => GetValueForUnit(autoZero.Interval);
            set
            {
                HandleDirtyInfo(nameof(Interval), autoZero.Interval, value);

                autoZero.Interval = GetValueMinutes(value);
                RaisePropertyChanged(nameof(Interval));
            }
        }

        public bool IsEnabled
        {
            get => autoZero.IsEnabled;
            set
            {
                HandleDirtyInfo(nameof(IsEnabled), autoZero.IsEnabled, value);

                autoZero.IsEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public AutoZeroIntervalUnits SelectedUnit
        {
            get => selectedUnit;
            set
            {
                // The unit is saved to settings and the three unit-dependent values are
                // re-announced only on an actual change, so the view re-reads Interval and its
                // bounds in the new unit.
                if (SetProperty(ref selectedUnit, value, nameof(SelectedUnit)))
                {
                    applicationSettings.AutoZeroIntervalUnits = value;
                    RaisePropertyChanged(nameof(Interval));
                    RaisePropertyChanged(nameof(IntervalLowerBound));
                    RaisePropertyChanged(nameof(IntervalUpperBound));
                }
            }
        }

        protected override string LabelKey => "DeviceMenu_AutoZero";

        /// <summary>
        /// This must complete before Interval, IsEnabled or the bounds are read, because their
        /// getters dereference autoZero, which stays null until then.
        /// </summary>
        public override async Task InitializeViewModelAsync()
        {
            autoZero = await device.GetAutoZeroAsync();
        }

        public override async Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger)
        {
            logger.LogInformation("Sync AutoZeroViewModel:");
            await device.SetAutoZeroAsync(autoZero);
            ClearChanges();
            logger.LogInformation("Sync AutoZeroViewModel successfully completed");
        }

        /// <summary>
        /// Converts stored minutes to the selected unit. Days divides by 1440 and drops any
        /// remainder, so 2000 minutes gives 1. Hours rounds any partial hour up, so 90 minutes
        /// gives 2 and 120 gives 2. Other units pass the minutes through.
        /// </summary>
        private uint GetValueForUnit(uint minutes)
        {
            return selectedUnit switch
            {
                AutoZeroIntervalUnits.Days => minutes / 24 / 60,
                AutoZeroIntervalUnits.Hours => minutes % 60 > 0 ? minutes / 60 + 1 : minutes / 60,
                _ => minutes
            };
        }

        /// <summary>
        /// Multiplies an entered value back to minutes for the selected unit, so 2 in Hours stores
        /// 120 and 1 in Days stores 1440.
        /// </summary>
        private uint GetValueMinutes(uint value)
        {
            return selectedUnit switch
            {
                AutoZeroIntervalUnits.Days => value * 24 * 60,
                AutoZeroIntervalUnits.Hours => value * 60,
                _ => value
            };
        }
    }
}
