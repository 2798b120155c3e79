/*
 * Pairs an overall changed-data flag with the INotifyDirtyData handler behind it.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

public interface IDirtyInfo
{
    #region Properties

    public bool HasChangedData { get; }

    public INotifyDirtyData DirtyHandler { get; }

    #endregion Properties
}
