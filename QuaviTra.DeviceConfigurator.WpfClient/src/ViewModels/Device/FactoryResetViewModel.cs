/*
 * Lists the device's factory reset items and resets them one at a time. Items are sorted by type
 * and label and wrapped in FactoryResetItemViewModel, with a divider after the last item of each
 * type group. ResetItemCommand moves an item through Start, Running and then Finished, or into
 * Error if the device call throws. Deselecting the view returns every item to Start. A language
 * change disposes the items and rebuilds the list, so the labels appear in the new language. A
 * CustomerAdjustmentInfoViewModel for the device is created beside the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

using Microsoft.Extensions.Logging;

using MoreLinq;

using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
  public class FactoryResetViewModel : DeviceDetailViewModelBase
  {
    /// <summary>
    /// Gets a list of <see cref="FactoryResetItemViewModel"/>, which stand for all factory reset items of the starred device.
    /// </summary>
    public ObservableCollection<FactoryResetItemViewModel> FactorySettings { get; } = [];

    public FactoryResetViewModel(IComDeviceManager deviceManager) : base(deviceManager)
    {
      // The command parameter is the item view model that was clicked.
      ResetItemCommand = new AsyncCommand<FactoryResetItemViewModel>((FactoryResetItemViewModel vm) => ResetItemAsync(vm));
    }

    /// <summary>
    /// Gets or sets a ViewModel representing the <see cref="ICustomerAdjustmentInfo"/> of the current device.
    /// </summary>
    public CustomerAdjustmentInfoViewModel? CustomerCalibrationsViewModel { get; private set; }

    /// <inheritdoc/>
    public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
    {
        new HelpTextHeaderLine
        {
          TextResourceKey = LabelKey
        },
        new HelpTextLine
        {
              TextResourceKey = nameof(ResourceStrings.FactorySettings_ProbeSimulation_Description),
              IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.ProbeSimulation) ?? false
        },
        new HelpTextLine
        {
              TextResourceKey = nameof(ResourceStrings.FactorySettings_Probe_Description),
              IsAvailableFunc = () => Device?.IsFeatureAvailable(DeviceFeature.Probes) ?? false
        }
    };

    /// <inheritdoc/>
    public override bool IsSyncAllowed => false;

    /// <summary>
    /// Gets or sets the command to reset the starred factory reset item.
    /// </summary>
    public AsyncCommand<FactoryResetItemViewModel> ResetItemCommand { get; private set; }

    /// <inheritdoc/>
    protected override string LabelKey => nameof(ResourceStrings.DeviceMenu_FactoryReset);

    /// <inheritdoc/>
    protected override DeviceFeature[] RequiredDeviceFeatures
    {
      get => [DeviceFeature.FactorySettings];
    }

    /// <inheritdoc/>
    public override void InitializeViewModel()
    {
    }

    /// <inheritdoc/>
    public override async Task InitializeViewModelAsync()
    {
      // Both the item list and the customer calibrations are built on each call.
      await InitializeFactoryResetAsync();
    }

    /// <inheritdoc/>
    public override Task SyncConfigurationAsync(ILogger logger)
    {
      return Task.CompletedTask;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Each item view model and the calibration view model are disposed only on explicit
        // disposal.
        FactorySettings?.ForEach(setting => setting.Dispose());

        CustomerCalibrationsViewModel?.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <inheritdoc/>
    protected override void DeselectDetailView()
    {
      // On return to this view, the results of earlier resets are not shown again.
      FactorySettings?.ForEach(setting => setting.Reset());
    }

    /// <inheritdoc/>
    protected override async void LanguageChanged()
    {
      // The old items are disposed here; the rebuild below clears the collection and creates new
      // ones from the device. This is async void, so base.LanguageChanged runs only after the
      // rebuild finishes.
      FactorySettings?.ForEach(setting => setting.Dispose());

      await InitializeViewModelAsync();

      base.LanguageChanged();
    }

    /// <summary>
    /// Initializes the list of factory resets.
    /// </summary>
    private async Task InitializeFactoryResetAsync()
    {
      // The list is emptied before the rebuild; this method does not dispose the removed items.
      FactorySettings.Clear();

      // Sorting by Type first keeps items of one type next to each other, which the divider logic
      // depends on. Without a device the list stays empty.
      foreach (IFactoryResetItem item in Device?.FactorySettings.OrderBy(x => x.Type).ThenBy(x => x.Label) ??
                                         Enumerable.Empty<IFactoryResetItem>())
      {
        // Example: types A, A, B give the second A a divider. The last item never gets one.
        if (FactorySettings.LastOrDefault()?.FactoryResetItem.Type is { } lastType && item.Type != lastType)
        {
          FactorySettings.Last().ShowDivider = true;
        }
        FactorySettings.Add(new FactoryResetItemViewModel(item));
      }

      if (Device is not null)
      {
        // Without a device, no calibration view model is created and the property keeps its
        // previous value.
        CustomerCalibrationsViewModel = new CustomerAdjustmentInfoViewModel(Device);
        await CustomerCalibrationsViewModel.InitializeCustomerCalibrationsAsync();
      }
    }

    /// <summary>
    /// Executes the reset procedure of a factory reset item.
    /// </summary>
    /// <param name="vm">The <see cref="FactoryResetItemViewModel"/> which shall be reseted.</param>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Transition into error state.")]
    private async Task ResetItemAsync(FactoryResetItemViewModel vm)
    {
      try
      {
        // Reset comes first because TransitionToNextState has no case for Error; from Start, the
        // next call moves the item to Running.
        vm.Reset();
        vm.TransitionToNextState();

        await Device!.ApplyFactorySettingsAsync(vm.FactoryResetItem).ConfigureAwait(true);

        // Reached only if the device call succeeded: Running becomes Finished.
        vm.TransitionToNextState();
      }
      catch (Exception)
      {
        // Any failure leaves the item in Error until the next attempt or deselection.
        vm.TransitionToErrorState();
      }
    }
  }
}
