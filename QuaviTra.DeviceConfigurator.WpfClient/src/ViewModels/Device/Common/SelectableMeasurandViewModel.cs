/*
 * Wraps a device unit-value object so a value and its unit can be edited together. The constructor
 * copies the current value, wraps each available unit and subscribes to the object's
 * PropertyChanged. Edits flow out through the Value and SelectedUnit setters, which write to the
 * device object only when TrackSetProperty reports a change. Changes made on the device side, such
 * as a value converted after a unit switch or new limits, flow back through the handler. Dispose
 * must be called to drop the subscription, because the device object holds the handler delegate.
 */
using System.ComponentModel;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Edits a value together with its unit; the device object converts the value when the unit
/// changes.
/// </summary>
public class SelectableMeasurandViewModel : DirtyHandlingNotifyPropertyChanged<SelectableMeasurandViewModel>, IDisposable
{
    private readonly ISelectableUnitValue selectableUnitValue;
    private float value;
    private MeasurandViewModel selectedUnit;

    public SelectableMeasurandViewModel(ISelectableUnitValue selectableUnitValue)
    {
        this.selectableUnitValue = selectableUnitValue ?? throw new ArgumentNullException(nameof(selectableUnitValue));
        this.selectableUnitValue.PropertyChanged += SelectableUnitValue_PropertyChanged;

        value = selectableUnitValue.Value;
        Units = selectableUnitValue.AvailableUnits.Select(u => new MeasurandViewModel(u)).ToArray();
        // When no available unit matches the device's selected unit, selectedUnit stays null.
        selectedUnit = Units.FirstOrDefault(u => u.Code == selectableUnitValue.SelectedUnit);
    }

    [DynamicRangeValidation(nameof(ValueLowerBound), nameof(ValueUpperBound),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
    public float Value
    {
        get => value;
        set
        {
            // Only a changed value is written to the device object, which may then raise its own
            // Value change that the handler below takes over.
            if (TrackSetProperty(ref this.value, value))
            {
                selectableUnitValue.Value = this.value;
            }
        }
    }

    /// <summary>
    /// With no ValueLimit, the bounds fall back to float.MinValue and float.MaxValue.
    /// </summary>
    public float ValueLowerBound => selectableUnitValue.ValueLimit?.Lower ?? float.MinValue;

    public float ValueUpperBound => selectableUnitValue.ValueLimit?.Upper ?? float.MaxValue;

    public IEnumerable<MeasurandViewModel> Units { get; }

    public MeasurandViewModel SelectedUnit
    {
        get => selectedUnit;
        set
        {
            // A null coming from the binding is ignored, so the device object never receives a
            // missing unit.
            if (value != null && TrackSetProperty(ref selectedUnit, value))
            {
                selectableUnitValue.SelectedUnit = selectedUnit.Code;
            }
        }
    }

    public void Dispose()
    {
        selectableUnitValue.PropertyChanged -= SelectableUnitValue_PropertyChanged;
    }

    private void SelectableUnitValue_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // The field is assigned directly here rather than through the setter, so the value is not
        // written back to the device object.
        if (e.PropertyName == nameof(ISelectableUnitValue.Value))
        {
            // A unit change converts the value: it is taken over without counting as an edit.
            value = selectableUnitValue.Value;
            RaisePropertyChanged(nameof(Value));
        }
        else if (e.PropertyName == nameof(ISelectableUnitValue.ValueLimit))
        {
            RaisePropertyChanged(nameof(ValueLowerBound));
            RaisePropertyChanged(nameof(ValueUpperBound));
            // Value is raised again so its validation is rerun against the new bounds.
            RaisePropertyChanged(nameof(Value));
        }
    }
}
