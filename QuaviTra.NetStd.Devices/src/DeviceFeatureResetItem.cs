using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Reset item that hands a whole resettable feature to the feature reset path.
/// </summary>
internal class DeviceFeatureResetItem : IFactoryResetItem
{
    public DeviceFeatureResetItem(IDeviceFeatureResetable feature)
    {
        Feature = feature;
    }

    /// <summary>
    /// Label which describes this <see cref="IFactoryResetItem"/>.
    /// </summary>
    public string Label => Globals.GetLocalizedString(Feature.LabelResourceKey);
    /// <summary>
    /// Type which indicates which reset method should be used for this reset item.
    /// </summary>
    public FactoryResetType Type => FactoryResetType.Feature;
    public IDeviceFeatureResetable Feature { get; set; }
}
