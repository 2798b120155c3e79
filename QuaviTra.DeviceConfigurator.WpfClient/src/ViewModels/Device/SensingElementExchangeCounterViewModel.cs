/*
 * Shows the device's sensing element exchange counter and lets the user request a reset to a
 * chosen value from 0 to 255. Initialization reads the counter object from the device. Sync puts
 * ResetTo into that object only when ResetToEnabled is set, sends it back, and then switches the
 * reset option off again.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class SensingElementExchangeCounterViewModel : DeviceSubDetailViewModelBase<SensingElementExchangeCounterViewModel>
{
    private ISensingElementExchangeCounter exchangeCounter;
    private int counter;
    private int resetTo;
    private bool resetToEnabled = false;

    public SensingElementExchangeCounterViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
        : base(device, userInteractionProvider)
    { }

    public int Counter
    {
        get => counter;
        // The counter is never written back to the device, so it uses plain SetProperty and a
        // private setter rather than the tracked setter.
        private set => SetProperty(ref counter, value);
    }

    [Range(0, 255, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "DefaultRangeValidationMessage")]
    public int ResetTo
    {
        get => resetTo;
        set => TrackSetProperty(ref resetTo, value);
    }

    public bool ResetToEnabled
    {
        get => resetToEnabled;
        set => TrackSetProperty(ref resetToEnabled, value);
    }

    public override IEnumerable<HelpTextLine> HelpTextLines => new[]
    {
        new HelpTextHeaderLine { TextResourceKey = LabelKey },
        new HelpTextLine { TextResourceKey = "SensingElementExchangeCounter_Description" }
    };

    protected override string LabelKey => "DeviceMenu_SensingElementExchangeCounter";

    public override async Task InitializeViewModelAsync()
    {
        exchangeCounter = await device.GetSensingElementExchangeCounterAsync();
        Counter = exchangeCounter.Counter;
        // The default for int is 0, so each load proposes a reset to 0 rather than the current
        // count.
        ResetTo = default;
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        logger.LogInformation(@"Sync SensingElementExchangeCounter:");
        // The nullable field carries the reset value only when the option is enabled:
        // ResetToEnabled true with ResetTo 5 sends 5, while false sends null whatever ResetTo
        // holds.
        exchangeCounter.ResetToCounter = ResetToEnabled ? ResetTo : null;
        await device.SetSensingElementExchangeCounterAsync(exchangeCounter);

        logger.LogInformation(@"Sync SensingElementExchangeCounter successfully completed");
        ClearChanges();

        // Switching the option off after each sync keeps a later sync from sending the reset again
        // unless the user enables it once more.
        ResetToEnabled = false;
    }
}
