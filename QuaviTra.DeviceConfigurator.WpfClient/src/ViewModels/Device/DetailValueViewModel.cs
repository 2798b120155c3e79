
/*
 * A labelled value with a warning check, passing 0 as the base's third constructor argument.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;


public class DetailValueViewModel : ValueWithWarningViewModel
{
    public DetailValueViewModel(string labelResource, double value, Func<bool> isWarning) :
        base(labelResource, value, 0, isWarning)
    { }
}
