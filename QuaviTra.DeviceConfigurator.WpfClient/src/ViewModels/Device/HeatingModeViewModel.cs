/*
 * Wraps one IHeatingMode for editing. Its on/off switch is written straight into the model and
 * recorded as a change. The name is re-read from the model after a language change.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
  public class HeatingModeViewModel : LocalizationViewModelBase
  {
    private string? name;
    public HeatingModeViewModel(IHeatingMode heatingMode)
    {
      HeatingMode = heatingMode ?? throw new ArgumentNullException(nameof(heatingMode));
      Name = heatingMode.Name;
    }

    public string? Name
    {
      get => name;
      set => SetProperty(ref name, value);
    }

    public bool IsHeatingOn
    {
      get => HeatingMode.Switch;
      set
      {
        // The old value is read before the model is updated, so the change tracking gets both the
        // old and the new value.
        HandleDirtyInfo(nameof(IsHeatingOn), IsHeatingOn, value);
        HeatingMode.Switch = value;
        RaisePropertyChanged(() => IsHeatingOn);
      }
    }

    public IHeatingMode HeatingMode { get; private set; }

    public override string ToString()
    {
      return $"{Name} is heating on {IsHeatingOn}";
    }

    protected override void LanguageChanged()
    {
      base.LanguageChanged();
      Name = HeatingMode.Name;
    }
  }
}
