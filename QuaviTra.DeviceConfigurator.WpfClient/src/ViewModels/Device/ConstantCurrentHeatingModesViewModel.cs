/*
 * Lets the user pick a constant heating current and heating state for a device's constant-current
 * heater. The choices come from the device's heating feature. Both initialization and sync finish
 * by reading the device's current values back and then clearing tracked changes, so those
 * read-back values never count as user edits.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using QuaviTra.NetStd.Devices;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

public class ConstantCurrentHeatingModesViewModel : DeviceSubDetailViewModelBase<ConstantCurrentHeatingModesViewModel>
{
    private ObservableCollection<HeatingCurrent> availableHeatingCurrents;
    private HeatingCurrent selectedCurrent;

    public ConstantCurrentHeatingModesViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
        : base(device, userInteractionProvider)
    {
    }

    /// <summary>
    /// Plain property without change tracking; it is only filled from the device and sent back on
    /// sync.
    /// </summary>
    public HeatingState HeatingState { get; set; }

    public HeatingCurrent SelectedCurrent
    {
        get => this.selectedCurrent;
        set
        {
            // An unavailable current is ignored silently: the previous selection stays and no
            // change is tracked or raised.
            if (!value.Available)
            {
                return;
            }

            this.TrackSetProperty(ref this.selectedCurrent, value);
        }
    }

    public ObservableCollection<HeatingCurrent> AvailableHeatingCurrents
    {
        get
        {
            // Built once on first access, so later changes to the device's list are not reflected.
            this.availableHeatingCurrents ??= new ObservableCollection<HeatingCurrent>(this.device.ConstantCurrentHeating.AvailableHeatingCurrents);

            return this.availableHeatingCurrents;
        }
    }

    protected override string LabelKey => "DeviceMenu_ConstantCurrentHeating";

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        await this.device.ConstantCurrentHeating.SetHeaterSettingsAsync(this.HeatingState, this.SelectedCurrent);
        // Reading back after the write makes the view show what the device actually accepted.
        await this.GetCurrentHeatingAsync();
        this.ClearChanges();
    }

    public override async Task InitializeViewModelAsync()
    {
        await this.GetCurrentHeatingAsync();
        this.ClearChanges();
    }

    private async Task GetCurrentHeatingAsync()
    {
        // The value goes through the property's availability check, so an unavailable current
        // reported by the device leaves the old selection in place.
        this.SelectedCurrent = await this.device.ConstantCurrentHeating.GetCurrentHeatingCurrentAsync();
        this.HeatingState = await this.device.ConstantCurrentHeating.GetHeatingStateAsync();
    }
}
