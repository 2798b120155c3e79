using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
///     This viewmodel holds value of UnitValue object.
///     Since it is not easy to implement INotifyPropertyChanged on UnitValue object
///     the value is copied in local variable and these property is wrapped in viewmodel.
///     To make it clear what happens in case of value update (by user the value of
///     UnitValue is also updated.
/// </summary>
public class UnitValueViewModel : DirtyHandlingNotifyPropertyChanged<UnitValueViewModel>
{
    private readonly UnitValue unitValue;
    private float        value;

    public UnitValueViewModel(UnitValue unitValue)
    {
        this.unitValue = unitValue;
        value          = unitValue.Value;
    }

    public string Unit => unitValue.Unit;

    [DynamicRangeValidation(nameof(ValueLowerBound), nameof(ValueUpperBound), nameof(HasRange),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public float Value
    {
        get => value;
        set
        {
            // The wrapped UnitValue is written only when the value actually changed, so setting an
            // equal value leaves the model untouched and the view model not dirty.
            if (TrackSetProperty(ref this.value, value))
            {
                unitValue.Value = this.value;
            }
        }
    }

    /// <summary>
    /// Without a limit the bounds widen to the full float range; HasRange tells the validator
    /// whether to check them at all.
    /// </summary>
    public float ValueLowerBound => unitValue.ValueLimit?.Lower ?? float.MinValue;

    public float ValueUpperBound => unitValue.ValueLimit?.Upper ?? float.MaxValue;

    public bool HasRange => unitValue.ValueLimit != null;
}
