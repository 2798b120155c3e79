/*
 * Lets the user edit a device's condensation guard settings: whether it is enabled, a
 * relative-humidity set point and a lock time entered as separate minutes and seconds.
 * InitializeViewModelAsync reads one parameter object from the device and copies its values into
 * private fields. The properties edit those fields with change tracking, except the lock-time
 * on/off switch, which writes straight into the parameter object. SyncConfigurationAsync writes
 * the fields back into that same object and sends it to the device. InitializeViewModelAsync must
 * finish before any property that reads the parameter object is used.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal class CondensationGuardViewModel : DeviceSubDetailViewModelBase<CondensationGuardViewModel>
{
    /// <summary>
    /// Parameter object from the device, kept between load and sync; the lock-time disable flag
    /// lives only here.
    /// </summary>
    private ICondensationGuard condensationGuard;

    /// <summary>
    /// The lock time is held as separate minutes and seconds fields that are joined into one span
    /// on sync.
    /// </summary>
    private int lockTimeMinutes;

    private int lockTimeSeconds;
    private float setPointRH;
    private bool enabled;

    public CondensationGuardViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
        : base(device, userInteractionProvider)
    {
    }

    public override IEnumerable<HelpTextLine> HelpTextLines
    {
        get
        {
            // Exactly one description line is shown: the generic one applies to every model whose
            // text starts with neither "H50_RENVENIA" nor "HTS401".
            return new HelpTextLine[]
            {
                new HelpTextHeaderLine() { TextResourceKey = this.LabelKey },
                new HelpTextLine()
                {
                    TextResourceKey = "CondensationGuard_Description",
                    IsAvailableFunc = () => !(this.device?.ModelText.StartsWith("H50_RENVENIA") ?? false) &&
                                            !(this.device?.ModelText.StartsWith("HTS401") ?? false),
                },
                new HelpTextLine()
                {
                    TextResourceKey = "CondensationGuard_H50_RENVENIA_Description",
                    IsAvailableFunc = () => (this.device?.ModelText.StartsWith("H50_RENVENIA") ?? false),
                },
                new HelpTextLine()
                {
                    TextResourceKey = "CondensationGuard_HTS401_Description",
                    IsAvailableFunc = () => (this.device?.ModelText.StartsWith("HTS401") ?? false),
                },
            };
        }
    }

    public bool Enabled
    {
        get => this.enabled;
        set => this.TrackSetProperty(ref this.enabled, value);
    }

    /// <summary>
    /// True only when the device reports a disable flag at all; a null flag means the lock time
    /// cannot be switched off.
    /// </summary>
    public bool LockTimeCanBeDisabled
    {
        get => this.condensationGuard.IntervalDisabled.HasValue;
    }

    public bool LockTimeEnabled
    {
        // A null flag reads as enabled, so devices without the flag always show the lock time as
        // active.
        get => !this.condensationGuard.IntervalDisabled ?? true;
        set
        {
            // Does nothing when the device has no disable flag, so the switch cannot create one.
            if (this.condensationGuard.IntervalDisabled.HasValue)
            {
                this.condensationGuard.IntervalDisabled = !value;
                // The value goes into the parameter object instead of a backing field, so the
                // change is tracked and announced by hand.
                this.TrackChangedProperty(nameof(this.LockTimeEnabled));
                this.RaisePropertyChanged(nameof(this.LockTimeEnabled));
                // Switching on with a zero lock time seeds it from the lower bound, e.g. a bound
                // of 0:45 gives 0 minutes and 45 seconds.
                if (value && (this.lockTimeMinutes == 0) && (this.lockTimeSeconds == 0))
                {
                    this.lockTimeMinutes = this.LockTimeLowerBound.Minutes;
                    this.lockTimeSeconds = this.LockTimeLowerBound.Seconds;
                }

                // Both parts are raised even when they are not reseeded, so their bindings and
                // validation re-evaluate against the new switch state.
                this.RaisePropertyChanged(nameof(this.LockTimeMinutes));
                this.RaisePropertyChanged(nameof(this.LockTimeSeconds));
            }
        }
    }

    public bool LockTimeValidation
    {
        // False only when the lock time can be disabled and currently is; the time-span attributes
        // below name this property.
        get => !this.LockTimeCanBeDisabled || this.LockTimeEnabled;
    }

    public TimeSpan LockTimeLowerBound { get; set; }

    public TimeSpan LockTimeUpperBound { get; set; }

    /// <summary>
    /// Each part's attribute names the bounds, this condition and the other part's property, in
    /// different argument slots.
    /// </summary>
    [TimeSpanValidation(
        TimeSpanValidationAttribute.TimeUnit.Minutes, nameof(LockTimeLowerBound), nameof(LockTimeUpperBound),
        nameof(LockTimeValidation), null, null, null, nameof(LockTimeSeconds),
        ErrorMessageResourceType = typeof(Resources.Strings.Strings),
        ErrorMessageResourceName = "TimeSpanValidationMessageMinutes")]
    public int LockTimeMinutes
    {
        get => this.lockTimeMinutes;
        set => this.TrackSetProperty(ref this.lockTimeMinutes, value);
    }

    [TimeSpanValidation(
        TimeSpanValidationAttribute.TimeUnit.Seconds, nameof(LockTimeLowerBound), nameof(LockTimeUpperBound),
        nameof(LockTimeValidation), null, null, nameof(LockTimeMinutes), null,
        ErrorMessageResourceType = typeof(Resources.Strings.Strings),
        ErrorMessageResourceName = "TimeSpanValidationMessageSeconds")]
    public int LockTimeSeconds
    {
        get => this.lockTimeSeconds;
        set => this.TrackSetProperty(ref this.lockTimeSeconds, value);
    }

    public float SetPointLowerBound
    {
        // Set-point limits come from the device's parameter object, so they are only valid after
        // initialization.
        get => this.condensationGuard.SetPointLimit.Lower;
    }

    public float SetPointUpperBound
    {
        get => this.condensationGuard.SetPointLimit.Upper;
    }

    /// <summary>
    /// The range check reads both bounds by property name.
    /// </summary>
    [DynamicRangeValidation(
        nameof(SetPointLowerBound), nameof(SetPointUpperBound), ErrorMessageResourceType = typeof(Resources.Strings.Strings),
        ErrorMessageResourceName = "Common_Value_Validation")]
    public float SetPointRH
    {
        get => this.setPointRH;
        set => this.TrackSetProperty(ref this.setPointRH, value);
    }

    protected override string LabelKey => "DeviceMenu_CondensationGuard";

    public override async Task InitializeViewModelAsync()
    {
        this.condensationGuard = await this.device.GetCondensationGuardParameterAsync();
        // Minutes and Seconds are TimeSpan components, so an interval of 2:15 gives 2 and 15.
        this.lockTimeMinutes = this.condensationGuard.Interval.Minutes;
        this.lockTimeSeconds = this.condensationGuard.Interval.Seconds;
        // Bounds are set through their properties, but the editable values go to fields directly,
        // so loading is not recorded as a user change.
        this.LockTimeLowerBound = this.condensationGuard.IntervalLimit.Lower;
        this.LockTimeUpperBound = this.condensationGuard.IntervalLimit.Upper;
        this.setPointRH = this.condensationGuard.SetPointRH;
        this.enabled = this.condensationGuard.Enabled;
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        logger.LogInformation("Sync CondensationGuardViewModel:");
        // TimeSpan normalizes its parts, so 2 minutes and 15 seconds becomes 00:02:15, and 90
        // seconds becomes 00:01:30. The disable flag is already in the object and is sent with it.
        this.condensationGuard.Interval = new TimeSpan(0, this.lockTimeMinutes, this.lockTimeSeconds);
        this.condensationGuard.SetPointRH = this.SetPointRH;
        this.condensationGuard.Enabled = this.enabled;
        await this.device.SetCondensationGuardParameterAsync(this.condensationGuard);
        // Changes are cleared only after the device write returns; if it throws, they stay
        // tracked.
        this.ClearChanges();
        logger.LogInformation("Sync CondensationGuardViewModel successfully completed");
    }
}
