/*
 * Loads the device's heating modes into one HeatingModeViewModel each and writes them back on
 * sync. HasChangedData is true as soon as any mode reports a change. Help lines are chosen by
 * substrings of the device's model text. InitializeViewModelAsync must run before sync, which
 * dereferences the list with !.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
  public class HeatingModesViewModel : DeviceSubDetailViewModelBase<HeatingModesViewModel>
  {
    public HeatingModesViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider) : base(device, userInteractionProvider)
    {
    }

    public IEnumerable<HeatingModeViewModel>? HeatingModeViewModels { get; private set; }

    public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
    {
        new HelpTextHeaderLine(){ TextResourceKey = LabelKey },
        new HelpTextLine()
        {
            TextResourceKey = nameof(ResourceStrings.HeatingMode_EE260_Description),
            IsAvailableFunc = () => device.ModelText.Contains("EE260")
        },
        new HelpTextLine()
        {
            TextResourceKey = nameof(ResourceStrings.HeatingMode_EE872_Description),
            IsAvailableFunc = () => device.ModelText.Contains("EE872")
        },
        new HelpTextLine()
        {
            TextResourceKey = nameof(ResourceStrings.HeatingMode_HTS801_Description),
            IsAvailableFunc = () => device.ModelText.Contains("HTS801") || device.ModelText.Contains("H50_RENVENIA")
        }
    };

    /// <summary>
    /// Before initialization the list is null, so this reports no changes.
    /// </summary>
    public override bool HasChangedData => HeatingModeViewModels?.Any
      (s => s.HasChangedData) ?? false;

    protected override string LabelKey => nameof(ResourceStrings.DeviceMenu_HeatingMode);

    public override async Task InitializeViewModelAsync()
    {
      IReadOnlyCollection<IHeatingMode>? heatingModes = await device.GetHeatingModesAsync();

      // The list is materialized once, so the same view model instances keep their edits until the
      // next initialization.
      HeatingModeViewModels = [.. heatingModes.Select(m => new HeatingModeViewModel(m))];
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
      logger.LogInformation("Sync HeatingModeViewModel started ...");


      logger.LogInformation("Set HeatingMode:");
      // Each mode is logged through HeatingModeViewModel.ToString, with its name and switch state.
      foreach (HeatingModeViewModel vm in HeatingModeViewModels!)
      {
        logger.LogInformation($"{vm}");
      }
      // Every mode is sent to the device, not only the changed ones.
      await device.SetHeatingModesAsync([.. HeatingModeViewModels!.Select(vm => vm.HeatingMode)]);

      logger.LogInformation("Sync HeatingModeViewModel successfully completed");

      // The change markers are cleared only after the device write succeeds; if the write throws,
      // they stay set.
      foreach (HeatingModeViewModel vm in HeatingModeViewModels!)
      {
        vm.ClearChanges();
      }
      ClearChanges();
    }
  }
}
