/*
 * Base for Omniport detail pages whose loading may require a device PIN. Asynchronous
 * initialization calls InitializeViewModelWithPinRequestAsync. If that throws
 * OmniportNeedsPinException, it asks the user for a PIN through the dialog service, authenticates
 * at user level and calls the hook once more, while synchronous initialization does nothing.
 */
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Devices.Common;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

internal abstract class OmniportDetailViewModelBase<TViewModel> : DeviceDetailViewModelBase<TViewModel>
    where TViewModel : NotifyPropertyChanged
{
    protected readonly IDialogService dialogService;

    protected OmniportDetailViewModelBase(IComDeviceManager deviceManager, IDialogService dialogService) : base(deviceManager)
    {
        this.dialogService = dialogService ?? throw new System.ArgumentNullException(nameof(dialogService));
    }

    public override void InitializeViewModel() { }

    public override async Task InitializeViewModelAsync()
    {
        try
        {
            await InitializeViewModelWithPinRequestAsync();
        }
        catch (OmniportNeedsPinException)
        {
            var pin = await dialogService.OpenDevicePinDialogAsync();

            await Device.AuthenticateAsync(AuthLevel.User, pin);
            // A second PIN exception or a failed authentication is not caught here and reaches the
            // caller.
            await InitializeViewModelWithPinRequestAsync();
        }
    }

    public virtual Task InitializeViewModelWithPinRequestAsync() => Task.CompletedTask;
}
