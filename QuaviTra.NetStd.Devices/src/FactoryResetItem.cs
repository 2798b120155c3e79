using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Member to be reseted during factory reset.
/// </summary>
internal class FactoryResetItem : IFactoryResetItem
{
    /// <summary>
    /// Modbus element address or index to reset.
    /// </summary>
    public required ushort Element { get; init; }
    /// <summary>
    /// Modbus address group of member to be reset.
    /// </summary>
    public required ushort Group { get; init; }
    /// <summary>
    /// Label which describes this <see cref="IFactoryResetItem"/>.
    /// </summary>
    public string Label => Globals.GetLocalizedString(LabelResourceKey);
    /// <summary>
    /// Resource key to be translated for Label.
    /// </summary>
    public required string LabelResourceKey { get; init; }
    /// <summary>
    /// Device feature to read current value and write default value.
    /// </summary>
    public DeviceFeature? ResetFeature { get; init; }
    /// <summary>
    /// Type which indicates which reset method should be used for this reset item.
    /// </summary>
    public FactoryResetType Type => FactoryResetType.Parameter;
}
