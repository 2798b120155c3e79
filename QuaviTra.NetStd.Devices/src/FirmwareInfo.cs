namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Contains additional information about the firmware.
/// </summary>
public class FirmwareInfo
{
    /// <summary>
    /// Firmware build number.
    /// </summary>
    public uint? BuildNumber { get; internal set; }
    /// <summary>
    /// Firmware revision number.
    /// </summary>
    public ILabeledValue Rev { get; internal set; } = new LabeledValue();
    /// <summary>
    /// Is this a production version.
    /// </summary>
    public bool? IsProduction { get; internal set; }
}
