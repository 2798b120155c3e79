/*
 * A float setting with limits, optional unit text and an optional reboot handler. Any real change
 * to Value sets ValueChanged, and Init loads a value and clears the flag.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices;

public class UnitValue
{
  public Limit<float> ValueLimit { get; init; }

  private float _value;
  public float Value
  {
    get => this._value;
    set
    {
      if (value != this._value)
      {
        this.ValueChanged = true;
        this._value = value;
      }
    }
  }

  public RebootHandler? RebootOnChange { get; init; }

  public string? Unit { get; init; }

  internal bool ValueChanged { get; private set; }

  internal void Init(float value)
  {
    this._value = value;
    this.ValueChanged = false;
  }
}
