/*
 * Wraps one location item for name editing: the name starts as the item's Content, and each set
 * that TrackSetProperty reports as a change also writes the new value back to the item.
 */
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

internal class OmniportLocationViewModel
    : LocalizationViewModelBase<OmniportLocationViewModel>
{
    private readonly LocationItemDto locationItem;
    private string locationName = string.Empty;

    public OmniportLocationViewModel(LocationItemDto locationItem)
    {
        this.locationItem = locationItem;
        locationName = locationItem.Content;
    }

    public string Name
    {
        get => locationName;
        set
        {
            if (TrackSetProperty(ref locationName, value))
            {
                locationItem.Content = value;
            }
        }
    }
}
