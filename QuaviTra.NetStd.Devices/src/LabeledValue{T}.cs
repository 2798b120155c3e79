using QuaviTra.NetStd.Devices;                       
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Generic labeled value container.
/// Holds a value along with its label (from resources or explicit).
/// </summary>
/// <typeparam name="T">The type of the value.</typeparam>
internal class LabeledValue<T> : ILabeledValue<T>
{
  /// <summary>
  /// Label from resources (Auto-translated).
  /// </summary>
  public string PropertyName { get; set; } = string.Empty;

  /// <summary>
  /// Explicit Label string.
  /// </summary>
  public string FixLabel { get; set; } = string.Empty;

  private readonly string? _configName;

  public LabeledValue()
  {
    _configName = null;
  }

  /// <summary>
  ///  Initializes a new instance of <see cref="LabeledValue"/>.
  /// </summary>
  /// <param name="config">The device configuration, used for translation of the label text.</param>
  public LabeledValue(IDeviceConfiguration? config)
    : this(config?.GetType().Name)
  {
  }

  public LabeledValue(string? configName)
  {
    _configName = configName;
  }

  /// <summary>
  /// Gets the label text.
  /// </summary>
  /// <value>
  /// The label.
  /// </value>
  public string Label
  {
    get
    {
      // A non-empty FixLabel always wins over the resource lookup.
      if (!string.IsNullOrEmpty(FixLabel))
      {
        return FixLabel;
      }
      // Otherwise PropertyName is translated, using the configuration name given at construction.
      return Globals.GetLocalizedString(PropertyName, _configName);
    }
  }

  /// <summary>
  /// Gets or sets the value.
  /// </summary>
  /// <value>
  /// The value.
  /// </value>
  public T Value { get; set; } = default!;
}
