using QuaviTra.NetStd.Devices;                       
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices;

internal class LabeledValue : LabeledValue<string>, ILabeledValue
{
  public LabeledValue()
  {
    this.Value = string.Empty;
  }

  /// <summary>
  ///   Initializes a new instance of <see cref="LabeledValue"/>.
  /// </summary>
  /// <param name="config">The device configuration, used for translation of the label text.</param>
  public LabeledValue(IDeviceConfiguration? config)
    : this(config?.GetType().Name)
  {
    this.Value = string.Empty;
  }

  public LabeledValue(string? configName)
    : base(configName)
  {
    this.Value = string.Empty;
  }

  // Generic creation for float-valued labeled entries
  public static LabeledValue<float> CreateFloat(string propertyName, float value)
  {
    // Created without a configuration name, so the label is translated without a device context.
    return new LabeledValue<float> { PropertyName = propertyName, Value = value };
  }

  public static LabeledValue NotAvailable(IDeviceConfiguration config, string labelResourceName)
  {
    // The label comes from the resource name, and the value is the localized not-available text.
    return new LabeledValue(config) { PropertyName = labelResourceName, Value = AppResources.NotAvailable };
  }
}
