/*
 * Edits a device's optical status indication: an on/off state plus a set of mode ranges, each with
 * a lower value, an upper value and a selectable unit. OpticalStatusIndicationViewModel loads the
 * IOpticalStatusIndication, wraps each of its ranges in an OpticalStatusIndicationRangeViewModel
 * and sends the whole object back on sync. Each range view model mirrors its range in both
 * directions: its setters write into the range, and the range's PropertyChanged events feed back
 * into those setters. Range view models hold an event subscription and are disposed by the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Omniport.Features;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using Strings =QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Keeps From no higher than the current upper value and To no lower than the current lower value
/// by recomputing the validation bounds after every change.
/// </summary>
public sealed class OpticalStatusIndicationRangeViewModel :
    DirtyHandlingNotifyPropertyChanged<OpticalStatusIndicationRangeViewModel>, IDisposable
{
    private MeasurandViewModel selectedUnit;

    private float fromValue;
    private float fromLowerBound;
    private float fromUpperBound;

    private float toValue;
    private float toLowerBound;
    private float toUpperBound;

    public OpticalStatusIndicationRangeViewModel(IOpticalStatusIndicationRange opticalStatusIndicationRange)
    {
        OpticalStatusIndicationRange = opticalStatusIndicationRange
                                       ?? throw new ArgumentNullException(nameof(opticalStatusIndicationRange));

        // This subscription links the instance to the range until Dispose removes it.
        OpticalStatusIndicationRange.PropertyChanged += OpticalStatusIndicationRange_PropertyChanged;

        // The fields are set directly so that the initial values are not recorded as changes.
        fromValue = opticalStatusIndicationRange.Lower;
        toValue = opticalStatusIndicationRange.Upper;

        Units = opticalStatusIndicationRange.AvailableUnits
            .Select(u => new MeasurandViewModel(u)).ToArray();

        // First throws if none of the available units has the range's selected code.
        selectedUnit = Units.First(u => u.Code == OpticalStatusIndicationRange.SelectedUnit);

        // Computes the initial validation bounds. The bound fields start at zero, so a
        // notification is raised only when the computed bounds differ from zero.
        UpdateValueRanges();
    }

    [DynamicRangeValidation(nameof(FromLowerBound), nameof(FromUpperBound), ErrorMessageValueFormat = "F2",
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation_NewLine))]
    public float From
    {
        get => fromValue;
        set
        {
            if(TrackSetProperty(ref fromValue, value))
            {
                // Writing Lower can make the range raise PropertyChanged, whose handler assigns
                // the same value back to this setter. The write-through only runs when
                // TrackSetProperty returns true.
                OpticalStatusIndicationRange.Lower = fromValue;
                // Changing From moves the lower bound for To, so all bounds are recomputed.
                UpdateValueRanges();
            }
        }
    }

    public float FromLowerBound => fromLowerBound;

    public float FromUpperBound => fromUpperBound;

    /// <summary>
    /// This is the class text of the first unit, or null when there are no units.
    /// </summary>
    public string Measurand => Units.FirstOrDefault()?.ClassText;

    public IOpticalStatusIndicationRange OpticalStatusIndicationRange { get; }

    public IEnumerable<MeasurandViewModel> Units { get; }

    public MeasurandViewModel SelectedUnit
    {
        get => selectedUnit;
        set
        {
            if(TrackSetProperty(ref selectedUnit, value))
            {
                OpticalStatusIndicationRange.SelectedUnit = selectedUnit.Code;
            }
        }
    }

    [DynamicRangeValidation(nameof(ToLowerBound), nameof(ToUpperBound), ErrorMessageValueFormat = "F2",
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation_NewLine))]
    public float To
    {
        get => toValue;
        set
        {
            if(TrackSetProperty(ref toValue, value))
            {
                OpticalStatusIndicationRange.Upper = toValue;
                UpdateValueRanges();
            }
        }
    }

    public float ToLowerBound => toLowerBound;

    public float ToUpperBound => toUpperBound;

    public void Dispose()
    {
        OpticalStatusIndicationRange.PropertyChanged -= OpticalStatusIndicationRange_PropertyChanged;
    }

    /// <summary>
    /// From may range from the limit's lower value up to the smaller of Upper and the limit's upper
    /// value. To may range from the larger of Lower and the limit's lower value up to the limit's
    /// upper value. A missing ValueLimit falls back to float.MinValue or float.MaxValue. Example: a
    /// limit of 0..100 with Lower 20 and Upper 60 gives From 0..60 and To 20..100.
    /// </summary>
    private void UpdateValueRanges()
    {
        var lowerBound = OpticalStatusIndicationRange.ValueLimit?.Lower ?? float.MinValue;
        var upperBound = Math.Min(OpticalStatusIndicationRange.Upper,
            OpticalStatusIndicationRange.ValueLimit?.Upper ?? float.MaxValue);

        // A notification is raised only when one of the two bounds actually moved.
        if(lowerBound != fromLowerBound ||
           upperBound != fromUpperBound)
        {
            fromLowerBound = lowerBound;
            fromUpperBound = upperBound;

            RaisePropertyChanged(nameof(From));
        }

        lowerBound = Math.Max(OpticalStatusIndicationRange.Lower,
            OpticalStatusIndicationRange.ValueLimit?.Lower ?? float.MinValue);
        upperBound = OpticalStatusIndicationRange.ValueLimit?.Upper ?? float.MaxValue;

        if(lowerBound != toLowerBound ||
           upperBound != toUpperBound)
        {
            toLowerBound = lowerBound;
            toUpperBound = upperBound;

            RaisePropertyChanged(nameof(To));
        }
    }

    /// <summary>
    /// Relays changes made on the range itself, for example by ResetValues, into this view model.
    /// Values pass through the public setters, so they are tracked and the bounds are recomputed.
    /// </summary>
    private void OpticalStatusIndicationRange_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if(e.PropertyName == nameof(OpticalStatusIndicationRange.Lower))
        {
            From = OpticalStatusIndicationRange.Lower;
        }
        else if(e.PropertyName == nameof(OpticalStatusIndicationRange.Upper))
        {
            To = OpticalStatusIndicationRange.Upper;
        }
        else if(e.PropertyName == nameof(OpticalStatusIndicationRange.ValueLimit))
        {
            UpdateValueRanges();
        }
        else if (e.PropertyName == nameof(OpticalStatusIndicationRange.SelectedUnit))
        {
            // First throws if no available unit has the new code.
            SelectedUnit = Units.First(u => u.Code == OpticalStatusIndicationRange.SelectedUnit);
        }
    }
}

public class OpticalStatusIndicationViewModel : DeviceSubDetailViewModelBase<OpticalStatusIndicationViewModel>
{
    private IOpticalStatusIndication opticalStatusIndication;

    private bool isFunctionEnabled;

    public OpticalStatusIndicationViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
        : base(device, userInteractionProvider)
    {
        SetDefaultsCommand = new Command(() => SetDefaults());
    }

    /// <summary>
    /// With a null device neither description is available, because == false turns null into false
    /// and ?? false does the same. A device name starting with "AVS701" shows only the AVS701 line;
    /// any other name shows only the general one.
    /// </summary>
    public override IEnumerable<HelpTextLine> HelpTextLines =>
    [
        new HelpTextHeaderLine
        {
            TextResourceKey = LabelKey
        },
        new HelpTextLine
        {
            TextResourceKey = "OpticalStatusIndication_Description",
            IsAvailableFunc = () => device?.DeviceName.StartsWith("AVS701") == false
        },
        new HelpTextLine
        {
            TextResourceKey = "OpticalStatusIndication_AVS701_Description",
            IsAvailableFunc = () => device?.DeviceName.StartsWith("AVS701") ?? false
        }
    ];

    public override string Error
    {
        get
        {
            // Returns null when no range has an error; otherwise it joins the range errors with
            // commas, so errors "e1" and "e2" give "e1,e2".
            return !ModeRanges.Any(m => m.Error != null)
                ? null
                : string.Join(",", ModeRanges.Where(m => m.Error != null).Select(m => m.Error));
        }
    }

    public override bool HasError => base.HasError || ModeRanges.Any(x => x.HasError);

    public override bool HasChangedData => base.HasChangedData || ModeRanges.Any(x => x.HasChangedData);


    public bool IsFunctionEnabled
    {
        get => isFunctionEnabled;
        set
        {
            if(TrackSetProperty(ref isFunctionEnabled, value))
            {
                // State on the indication is written only when TrackSetProperty returns true;
                // initialization sets the field directly instead.
                opticalStatusIndication.State = value;
            }
        }
    }

    public IEnumerable<OpticalStatusIndicationRangeViewModel> ModeRanges { get; private set; } =
        [];

    public Command SetDefaultsCommand { get; }

    protected override string LabelKey => "DeviceMenu_OpticalStatusIndication";

    public override async Task InitializeViewModelAsync()
    {
        // Order matters here: the indication must be loaded before its State is copied and its
        // ranges are wrapped.
        opticalStatusIndication = await device.GetOpticalStatusIndicationAsync();
        isFunctionEnabled = opticalStatusIndication.State;

        InitModeRanges();
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        logger.LogInformation("Sync OpticalStatusIndication:");
        logger.LogInformation("{name}: {value}", nameof(IOpticalStatusIndication), opticalStatusIndication);

        // Sends the whole indication object, which already holds every range edit written through
        // by the range view models.
        await device.SetOpticalStatusIndicationAsync(opticalStatusIndication);

        logger.LogInformation("Sync OpticalStatusIndication successfully completed");

        // This loop runs only after a successful write. An exception from the device call
        // propagates and leaves the ranges marked as changed.
        foreach(var modeRanges in ModeRanges)
        {
            modeRanges.ClearChanges();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if(disposing)
        {
            // Detaches each range view model from its range's PropertyChanged event.
            foreach(var modeRange in ModeRanges)
            {
                modeRange.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    private void InitModeRanges()
    {
        // The sequence is replaced by a new array, so the notification is needed for bindings to
        // see it.
        ModeRanges = opticalStatusIndication.ModeRanges.Select(m => new OpticalStatusIndicationRangeViewModel(m)).ToArray();
        this.RaisePropertyChanged(() => ModeRanges);
    }

    private void SetDefaults()
    {
        // ResetValues works on the indication itself. The loop then pushes the reset values
        // through the view model setters so they are tracked as changes.
        opticalStatusIndication.ResetValues();

        foreach(var vm in ModeRanges)
        {
            // Matching is by reference, so the indication must still hold the same range instances
            // after ResetValues; Single throws if none or more than one matches.
            var orig = opticalStatusIndication.ModeRanges.Single(m => ReferenceEquals(m, vm.OpticalStatusIndicationRange));

            // From is set before To, and each assignment recomputes both sets of bounds.
            vm.From = orig.Lower;
            vm.To = orig.Upper;
        }
    }
}
