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
    /// Represents the viewmodel for the cycle time and freeze time of the automatic adjustment.
    /// </summary>
    internal class AutoAdjustment2ViewModel
        : DeviceSubDetailViewModelBase<AutoAdjustment2ViewModel>
    {
        private IAutoAdjustment2 autoAdjustment2;
        private int cycleTimeHours;
        private int cycleTimeMinutes;
        private int freezeTimeMinutes;
        private int freezeTimeSeconds;

        /// <summary>
        /// Initializes a new instance of the view model
        /// </summary>
        public AutoAdjustment2ViewModel(IEEDevice device, UserInteraction.IUserInteractionProvider userInteractionProvider)
            : base(device, userInteractionProvider)
        {  }

        /// <inheritdoc/>
        public override IEnumerable<HelpTextLine> HelpTextLines =>
        [
            new HelpTextHeaderLine { TextResourceKey = LabelKey },

            new HelpTextLine
            {
                TextResourceKey = "AutoAdjustment2_Description"
                ,IsAvailableFunc = () => true
            }
        ];

        /// <summary>
        /// Gets or sets the lower bound of valid cycle time.
        /// </summary>
        public TimeSpan CycleTimeLowerBound
        { get; set; }

        /// <summary>
        /// Gets or sets the upper bound of valid cycle time.
        /// </summary>
        public TimeSpan CycleTimeUpperBound
        { get; set; }

        /// <summary>
        /// Gets or sets the hours part of cycle time.
        /// </summary>
        [Validation.TimeSpanValidation(actualUnit: Validation.TimeSpanValidationAttribute.TimeUnit.Hours, lowerBoundPropertyName: nameof(CycleTimeLowerBound)
          , upperBoundPropertyName: nameof(CycleTimeUpperBound), minutesValuePropertyName: nameof(CycleTimeMinutes)
          , ErrorMessageResourceType = typeof(QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings)
          , ErrorMessageResourceName = "TimeSpanValidationMessageHours")]
        public int CycleTimeHours
        {
            get => cycleTimeHours;
            set => this.TrackSetProperty(ref cycleTimeHours, value, nameof(CycleTimeHours));
        }
        /// <summary>
        /// Gets or sets the minutes part of cycle time.
        /// </summary>
        [Validation.TimeSpanValidation(actualUnit: Validation.TimeSpanValidationAttribute.TimeUnit.Minutes, lowerBoundPropertyName: nameof(CycleTimeLowerBound)
          , upperBoundPropertyName: nameof(CycleTimeUpperBound), hoursValuePropertyName: nameof(CycleTimeHours)
          , ErrorMessageResourceType = typeof(QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings)
          , ErrorMessageResourceName = "TimeSpanValidationMessageMinutes")]
        public int CycleTimeMinutes
        {
            get => cycleTimeMinutes;
            set => this.TrackSetProperty(ref cycleTimeMinutes, value, nameof(CycleTimeMinutes));
        }

        /// <summary>
        /// Gets or sets the lower bound of valid freeze time.
        /// </summary>
        public TimeSpan FreezeTimeLowerBound
        { get; set; }

        /// <summary>
        /// Gets or sets the upper bound of valid freeze time.
        /// </summary>
        public TimeSpan FreezeTimeUpperBound
        { get; set; }

        /// <summary>
        /// Gets or sets the minutes part of freeze time.
        /// </summary>
        [Validation.TimeSpanValidation(actualUnit: Validation.TimeSpanValidationAttribute.TimeUnit.Minutes, lowerBoundPropertyName: nameof(FreezeTimeLowerBound)
          , upperBoundPropertyName: nameof(FreezeTimeUpperBound), secondsValuePropertyName: nameof(FreezeTimeSeconds)
          , ErrorMessageResourceType = typeof(QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings)
          , ErrorMessageResourceName = "TimeSpanValidationMessageMinutes")]
        public int FreezeTimeMinutes
        {
            get => freezeTimeMinutes;
            set => this.TrackSetProperty(ref freezeTimeMinutes, value, nameof(FreezeTimeMinutes));
        }
        /// <summary>
        /// Gets or sets the seconds part of freeze time.
        /// </summary>
        [Validation.TimeSpanValidation(actualUnit: Validation.TimeSpanValidationAttribute.TimeUnit.Seconds, lowerBoundPropertyName: nameof(FreezeTimeLowerBound)
          , upperBoundPropertyName: nameof(FreezeTimeUpperBound), minutesValuePropertyName: nameof(FreezeTimeMinutes)
          , ErrorMessageResourceType = typeof(QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings)
          , ErrorMessageResourceName = "TimeSpanValidationMessageSeconds")]
        public int FreezeTimeSeconds
        {
            get => freezeTimeSeconds;
            set => this.TrackSetProperty(ref freezeTimeSeconds, value, nameof(FreezeTimeSeconds));
        }

        /// <inheritdoc/>
        protected override string LabelKey => "DeviceMenu_AutoAdjustment2";

        /// <inheritdoc/>
        public override async Task InitializeViewModelAsync()
        {
            autoAdjustment2 = await device.GetAutoAdjustment2Async();

            // The bounds must be set before the values so validation has limits. The fields are
            // set directly so loading does not count as a user change.
            CycleTimeLowerBound = autoAdjustment2.CycleTimeLimit.Lower;
            CycleTimeUpperBound = autoAdjustment2.CycleTimeLimit.Upper;
            FreezeTimeLowerBound = autoAdjustment2.FreezeTimeLimit.Lower;
            FreezeTimeUpperBound = autoAdjustment2.FreezeTimeLimit.Upper;
            // Whole hours (days included) and the Minutes component are kept; any seconds of the
            // cycle time are dropped.
            cycleTimeHours = autoAdjustment2.CycleTime.Days * 24 + autoAdjustment2.CycleTime.Hours;
            cycleTimeMinutes = autoAdjustment2.CycleTime.Minutes;
            // Whole minutes (hours included) and the Seconds component of the freeze time are kept.
            freezeTimeMinutes = (int)autoAdjustment2.FreezeTime.TotalMinutes;
            freezeTimeSeconds = autoAdjustment2.FreezeTime.Seconds;
        }

        /// <inheritdoc/>
        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync AutoAdjustment2ViewModel:");

            // The TimeSpan constructor normalises overflow, so for example 1 h 90 min becomes 2 h
            // 30 min; the range checks rely on the validation attributes.
            autoAdjustment2.CycleTime = new TimeSpan(days: 0, hours: cycleTimeHours, minutes: cycleTimeMinutes, seconds: 0);
            autoAdjustment2.FreezeTime = new TimeSpan(days: 0, hours: 0, minutes: freezeTimeMinutes, seconds: freezeTimeSeconds);

            // If this write throws, ClearChanges is skipped and the edits stay marked as changed.
            await device.SetAutoAdjustment2Async(autoAdjustment2);

            ClearChanges();

            logger.LogInformation("Sync AutoAdjustment2ViewModel successfully completed");
        }
    }
}
