/*
 * Internal contract for an item with a description and an ErrorSeverity. It takes a read-only
 * collection of device errors through DeviceErrorUpdate.
 */
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

#region Interfaces

internal interface IDeviceErrorUpdate
{
    #region Properties

    string Description { get; }

    ErrorSeverity Severity { get; }

    #endregion Properties

    #region Methods

    void DeviceErrorUpdate(IReadOnlyCollection<IDeviceError> deviceErrors);

    #endregion Methods
}

#endregion Interfaces
