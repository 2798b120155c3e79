/*
 * Holds a float value with limits that follows the selected unit. Changing SelectedUnit converts
 * the value and both limits from the old unit to the new one and passes the unit on to
 * LinkedValueUnit. UpdateValue and SetValue accept input in any unit and convert it into the
 * selected one, while GetValue checks the limits and converts out to the requested unit.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices;

internal class SelectableUnitValue : SelectableUnitBase, ISelectableUnitValue
{
  /// <summary>
  /// Without explicit bounds, the limit spans the whole float range.
  /// </summary>
  public SelectableUnitValue() : this(float.MinValue, float.MaxValue) { }

  public SelectableUnitValue(float minValue, float maxValue)
  {
    this.ValueLimit = new Limit<float>(minValue, maxValue);
  }

  public Limit<float> ValueLimit { get; }

  public float Value { get; set; }

  internal ISelectableUnitValue? LinkedValueUnit { get; set; }

  public void UpdateValue(float value, MVCode unit)
  {
    if (this.SelectedUnit != unit)
    {
      value = (float)MVConverter.ConvertMeasurement(unit, this.SelectedUnit, value);
    }
    if (this.Value != value)
    {
      this.Value = value;
      NotifyPropertyChanged(nameof(Value));
    }
  }

  public void SetValue(float value, MVCode sourceUnit, IReadOnlyDictionary<MVCode, Limit<double>>? limits = null)
  {
    this.Value = (float)MVConverter.ConvertMeasurement(sourceUnit, this.SelectedUnit, value);
    if (limits != null)
    {
      // A unit without an entry in limits gets an unbounded limit, which replaces any earlier
      // bounds.
      if (!limits.TryGetValue(this.SelectedUnit, out var limit))
      {
        limit = new Limit<double>(double.MinValue, double.MaxValue);
      }
      this.ValueLimit.Lower = (float)limit.Lower;
      this.ValueLimit.Upper = (float)limit.Upper;
    }
  }

  public float GetValue(MVCode destinationUnit)
  {
    if (!this.ValueLimit.InRange(this.Value))
      throw new IndexOutOfRangeException($"Value outside of limit ({this.ValueLimit})");
    return (float)MVConverter.ConvertMeasurement(this.SelectedUnit, destinationUnit, this.Value);
  }

  protected override void UnitChanged(MVCode oldUnit, MVCode newUnit)
  {
    // When the old unit is MVCode.Default, the value and limits keep their numbers unchanged and
    // only the linked unit follows.
    if (oldUnit != MVCode.Default)
    {
      var vs = MVConverter.ConvertMeasurements(oldUnit, newUnit, [this.Value, this.ValueLimit.Lower, this.ValueLimit.Upper]).ToArray();
      this.Value = (float)vs[0];
      this.ValueLimit.Lower = (float)vs[1];
      this.ValueLimit.Upper = (float)vs[2];
      this.NotifyPropertyChanged(nameof(Value));
      this.NotifyPropertyChanged(nameof(ValueLimit));
    }
    if (this.LinkedValueUnit != null) this.LinkedValueUnit.SelectedUnit = newUnit;
  }
}
