/*
 * Holds a relay output's description, port id and current state, and the state can be updated
 * later. A state change also raises ShowCurrentState and IsActive, because both are derived from
 * the state.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class RelayOutputInfoViewModel : NotifyPropertyChanged
{
    private RelayOutputState currentState;

    public RelayOutputInfoViewModel(IRelayOutputConfiguration configuration)
    {
        this.currentState = configuration.CurrentState;
        this.Description = configuration.Description;
        this.PortId = configuration.PortId;
    }

    public RelayOutputState CurrentState
    {
        get => this.currentState;
        set
        {
            if (this.SetProperty(ref this.currentState, value))
            {
                this.currentState = value;
                this.RaisePropertyChanged(nameof(this.ShowCurrentState));
                this.RaisePropertyChanged(nameof(this.IsActive));
            }
        }
    }

    public string Description { get; }

    public byte PortId { get; }

    /// <summary>
    /// A NotAvailable state hides the state display, and only Active counts as active.
    /// </summary>
    public bool ShowCurrentState => this.currentState != RelayOutputState.NotAvailable;

    public bool IsActive => this.currentState == RelayOutputState.Active;
}
