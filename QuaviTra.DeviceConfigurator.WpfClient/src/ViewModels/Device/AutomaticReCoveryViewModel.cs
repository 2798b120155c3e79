/*
 * Edits a device's ARC parameters by splitting each stored duration into separate integer fields,
 * which the user edits and which are validated against limits supplied by the device.
 * InitializeViewModelAsync loads the parameter object, copies its flags and time components into
 * the backing fields without marking them changed, and copies the limits into the bound
 * properties. The three trigger flags are written to the parameter object as soon as they change.
 * The durations are only put back together as TimeSpans in SyncConfigurationAsync, before the
 * object goes back to the device. Every change to a duration part or to cyclic triggering
 * recomputes the smallest allowed interval, and the base class's error updates decide whether
 * TriggerNow can be edited.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    using Resources.Strings;

    internal class AutomaticReCoveryViewModel : ErrorCodeViewModel<AutomaticReCoveryViewModel>
    {
        private IAutomaticReCovery arc;
        private bool triggerNow;
        private bool triggerNowEnabled;
        private bool triggerAtPowerOn;
        private bool triggerCyclic;

        private int heatingMinutes;
        private int heatingSeconds;
        private int recoveryMinutes;
        private int recoverySeconds;
        private int intervalDays;
        private int intervalHours;
        private int intervalMinutes;

        /// <summary>
        /// Passes ErrorCode.BakeOutInProgress to the base class, so ErrorStateUpdate reacts only to
        /// that device error.
        /// </summary>
        public AutomaticReCoveryViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider) : base(
            ErrorCode.BakeOutInProgress, device,
            userInteractionProvider)
        {
        }

        public override IEnumerable<HelpTextLine> HelpTextLines => new[]
        {
            new HelpTextHeaderLine
            {
                TextResourceKey = LabelKey
            },
            new HelpTextLine
            {
                TextResourceKey = "Arc_Description",
                IsAvailableFunc = () => !(device?.ModelText.StartsWith("HTS401") ?? false)
            },
            new HelpTextLine
            {
                TextResourceKey = "Arc_HTS401_Description",
                IsAvailableFunc = () => device?.ModelText.StartsWith("HTS401") ?? false
            }
        };

        public TimeSpan HeatingLowerBound { get; set; }

        public TimeSpan HeatingUpperBound { get; set; }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Minutes,
            nameof(HeatingLowerBound),
            nameof(HeatingUpperBound),
            secondsValuePropertyName: nameof(HeatingDurationSeconds),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageMinutes),
            ErrorMessageResourceType = typeof(Strings))]
        public int HeatingDurationMinutes
        {
            get => heatingMinutes;
            set
            {
                // The minimum interval is recomputed only when TrackSetProperty reports a change,
                // because the interval's lower bound depends on both heating parts.
                if (TrackSetProperty(ref heatingMinutes, value, nameof(HeatingDurationMinutes)))
                {
                    UpdateAllowedMinInterval();
                }
            }
        }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Seconds,
            nameof(HeatingLowerBound),
            nameof(HeatingUpperBound),
            minutesValuePropertyName: nameof(HeatingDurationMinutes),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageSeconds),
            ErrorMessageResourceType = typeof(Strings))]
        public int HeatingDurationSeconds
        {
            get => heatingSeconds;
            set
            {
                if (TrackSetProperty(ref heatingSeconds, value, nameof(HeatingDurationSeconds)))
                {
                    UpdateAllowedMinInterval();
                }
            }

        }

        /// <summary>
        /// Unlike the other bounds, the lower interval bound is overwritten by
        /// UpdateAllowedMinInterval whenever a duration part or the cyclic flag changes.
        /// </summary>
        public TimeSpan IntervalLowerBound { get; set; }

        public TimeSpan IntervalUpperBound { get; set; }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Days,
            nameof(IntervalLowerBound),
            nameof(IntervalUpperBound),
            hoursValuePropertyName: nameof(IntervalHours),
            minutesValuePropertyName: nameof(IntervalMinutes),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageDays),
            ErrorMessageResourceType = typeof(Strings))]
        public int IntervalDays
        {
            get => intervalDays;
            set
            {
                if (TrackSetProperty(ref intervalDays, value, nameof(IntervalDays)))
                {
                    UpdateAllowedMinInterval();
                }
            }
        }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Hours,
            nameof(IntervalLowerBound),
            nameof(IntervalUpperBound),
            daysValuePropertyName: nameof(IntervalDays),
            minutesValuePropertyName: nameof(IntervalMinutes),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageHours),
            ErrorMessageResourceType = typeof(Strings))]
        public int IntervalHours
        {
            get => intervalHours;
            set
            {
                if (TrackSetProperty(ref intervalHours, value, nameof(IntervalHours)))
                {
                    UpdateAllowedMinInterval();
                }
            }
        }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Minutes,
            nameof(IntervalLowerBound),
            nameof(IntervalUpperBound),
            daysValuePropertyName: nameof(IntervalDays),
            hoursValuePropertyName: nameof(IntervalHours),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageMinutes),
            ErrorMessageResourceType = typeof(Strings))]
        public int IntervalMinutes
        {
            get => intervalMinutes;
            set
            {
                if (TrackSetProperty(ref intervalMinutes, value, nameof(IntervalMinutes)))
                {
                    UpdateAllowedMinInterval();
                }
            }
        }

        public TimeSpan RecoveryLowerBound { get; set; }

        public TimeSpan RecoveryUpperBound { get; set; }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Minutes,
            nameof(RecoveryLowerBound),
            nameof(RecoveryUpperBound),
            secondsValuePropertyName: nameof(RecoveryDurationSeconds),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageMinutes),
            ErrorMessageResourceType = typeof(Strings))]
        public int RecoveryDurationMinutes
        {
            get => recoveryMinutes;
            set
            {
                if (TrackSetProperty(ref recoveryMinutes, value, nameof(RecoveryDurationMinutes)))
                {
                    UpdateAllowedMinInterval();
                }
            }
        }

        [TimeSpanValidation(
            TimeSpanValidationAttribute.TimeUnit.Seconds,
            nameof(RecoveryLowerBound),
            nameof(RecoveryUpperBound),
            minutesValuePropertyName: nameof(RecoveryDurationMinutes),
            ErrorMessageResourceName = nameof(Strings.TimeSpanValidationMessageSeconds),
            ErrorMessageResourceType = typeof(Strings))]
        public int RecoveryDurationSeconds
        {
            get => recoverySeconds;
            set
            {
                if (TrackSetProperty(ref recoverySeconds, value, nameof(RecoveryDurationSeconds)))
                {
                    UpdateAllowedMinInterval();
                }
            }
        }

        public bool TriggerNow
        {
            get => triggerNow;
            set
            {
                if (TrackSetProperty(ref triggerNow, value, nameof(TriggerNow)))
                {
                    // Trigger flags go straight into the parameter object when they change, so
                    // SyncConfigurationAsync sends them without rebuilding them.
                    arc.TriggerNow = value;
                }
            }
        }

        /// <summary>
        /// Set here only from ErrorStateUpdate; it uses SetProperty rather than the
        /// TrackSetProperty used by the edited settings.
        /// </summary>
        public bool TriggerNowEnabled
        {
            get => triggerNowEnabled;
            set => SetProperty(ref triggerNowEnabled, value, nameof(TriggerNowEnabled));
        }

        public bool TriggerAtPowerOn
        {
            get => triggerAtPowerOn;
            set
            {
                if (TrackSetProperty(ref triggerAtPowerOn, value, nameof(TriggerAtPowerOn)))
                {
                    arc.TriggerAtPowerOn = value;
                }
            }
        }

        public bool TriggerCyclic
        {
            get => triggerCyclic;
            set
            {
                if (TrackSetProperty(ref triggerCyclic, value, nameof(TriggerCyclic)))
                {
                    arc.TriggerAtInterval = value;
                    UpdateAllowedMinInterval();
                }
            }
        }

        protected override string LabelKey => "DeviceMenu_AutomaticReCovery";

        /// <summary>
        /// Fields are assigned directly rather than through the properties, so loading neither
        /// writes back to the parameter object nor runs the recomputation after each part.
        /// UpdateAllowedMinInterval is called once at the end instead, after the limits it reads
        /// are in place.
        /// </summary>
        public override async Task InitializeViewModelAsync()
        {
            arc = await device.GetARCParameterAsync();
            triggerNow = arc.TriggerNow;
            triggerAtPowerOn = arc.TriggerAtPowerOn;
            triggerCyclic = arc.TriggerAtInterval;


            // Each TimeSpan is split into the parts the editor shows: minutes and seconds for the
            // two durations, and days, hours and minutes for the interval.
            heatingMinutes = arc.BakeOutHoldTime.Minutes;
            heatingSeconds = arc.BakeOutHoldTime.Seconds;
            recoveryMinutes = arc.FreezeTime.Minutes;
            recoverySeconds = arc.FreezeTime.Seconds;
            intervalDays = arc.Interval.Days;
            intervalHours = arc.Interval.Hours;
            intervalMinutes = arc.Interval.Minutes;

            HeatingLowerBound = arc.BakeOutHoldTimeLimit.Lower;
            HeatingUpperBound = arc.BakeOutHoldTimeLimit.Upper;
            IntervalLowerBound = arc.IntervalLimit.Lower;
            IntervalUpperBound = arc.IntervalLimit.Upper;
            RecoveryLowerBound = arc.FreezeTimeLimit.Lower;
            RecoveryUpperBound = arc.FreezeTimeLimit.Upper;

            UpdateAllowedMinInterval();
        }

        public override async Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger)
        {
            logger.LogInformation("Sync AutomaticReCoveryViewModel:");

            // Durations are rebuilt from the edited parts only here, so edits to them stay in the
            // view model until sync; for example, 1 day, 2 hours and 30 minutes becomes an
            // interval of 1.02:30:00.
            arc.BakeOutHoldTime = new TimeSpan(0, heatingMinutes, heatingSeconds);
            arc.FreezeTime = new TimeSpan(0, recoveryMinutes, recoverySeconds);
            arc.Interval = new TimeSpan(intervalDays, intervalHours, intervalMinutes, 0);

            await device.SetARCParameterAsync(arc);
            // Changes are cleared only after the device write completes; if SetARCParameterAsync
            // throws, the edits stay marked.
            ClearChanges();
            logger.LogInformation("Sync AutomaticReCoveryViewModel successfully completed");
        }

        /// <summary>
        /// While the handled error is active, TriggerNow is locked and shown as set. When the error
        /// clears, it is reset to false, and while it stays clear the user's value is kept. The
        /// field is set directly and then announced, so the view shows it without going through the
        /// setter.
        /// </summary>
        public override void ErrorStateUpdate(bool errorState, bool stateChanged)
        {
            TriggerNowEnabled = !errorState;
            if (errorState)
                triggerNow = true;
            else if (stateChanged)
                triggerNow = false;

            RaisePropertyChanged(nameof(TriggerNow));
        }

        /// <summary>
        /// Works out the smallest interval that fits heating plus recovery by adding the whole
        /// minutes and rounding the combined seconds up to a minute. For example, 2:40 heating and
        /// 3:30 recovery give 2 + 3 + ceil(70 / 60) = 7 minutes. With a device minimum of 5 minutes
        /// the lower bound becomes 7 minutes, and with a minimum of 10 it stays 10.
        /// </summary>
        private void UpdateAllowedMinInterval()
        {
            var minimalTargetInterval = heatingMinutes + recoveryMinutes +
                                        (int)Math.Ceiling((heatingSeconds + recoverySeconds) / 60.0);

            IntervalLowerBound =
                TimeSpan.FromMinutes(Math.Max(minimalTargetInterval, arc.IntervalLimit.Lower.TotalMinutes));

            // The interval parts are re-announced so bindings re-read them against the new lower
            // bound.
            RaisePropertyChanged(nameof(IntervalDays));
            RaisePropertyChanged(nameof(IntervalHours));
            RaisePropertyChanged(nameof(IntervalMinutes));
        }
    }
}
