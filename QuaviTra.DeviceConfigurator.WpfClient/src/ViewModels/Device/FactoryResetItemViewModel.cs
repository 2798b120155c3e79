using System;

using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
  /// <summary>
  /// Provides a ViewModel for a single factory reset item.
  /// </summary>
  /// <param name="factoryResetItem">The corresponding information of the factory reset item.</param>
  public class FactoryResetItemViewModel(IFactoryResetItem factoryResetItem) : LocalizationViewModelBase
  {
    private FactoryResetState resetState = FactoryResetState.Start;

    /// <summary>
    /// Gets the corresponding factory reset item.
    /// </summary>
    public IFactoryResetItem FactoryResetItem { get; } = factoryResetItem ?? throw new ArgumentNullException(nameof(factoryResetItem));

    /// <summary>
    /// Gets a value indicating whether this item is exactly nor finished yet.
    /// <para>
    /// That is exactly the case if either the item is not resetted yet or the item is about to get resetted.
    /// </para>
    /// </summary>
    public bool IsNotFinishedYet => resetState is FactoryResetState.Start or FactoryResetState.Running;

    /// <summary>
    /// Gets a value indicating whether the item is about to get reset.
    /// </summary>
    public bool IsRunning => resetState == FactoryResetState.Running;

    /// <summary>
    /// Gets a value indicating whether the item was successfully reset.
    /// </summary>
    public bool IsSuccessfull => resetState == FactoryResetState.Finished;

    /// <summary>
    /// Gets a value indicating whether an error occured while resetting the factory reset item.
    /// </summary>
    public bool IsError => resetState == FactoryResetState.Error;

    /// <summary>
    /// Gets or sets a value indicating whether the divider below the factory reset item is supposed to be shown.
    /// </summary>
    public bool ShowDivider { get; set; }

    /// <summary>
    /// Resets the reset state of this factory reset item.
    /// <para>
    /// After calling this method the item will appear as it is neither resetted nor resetting.
    /// </para>
    /// </summary>
    public void Reset()
    {
      resetState = FactoryResetState.Start;
      RaiseChangedProperties();
    }

    /// <summary>
    /// Advances the current reset state.
    /// <para>
    /// Calling this method inside a completely new item will result the item to appear as it was resetting.<br/>
    /// Calling this method while resetting will result the item to appear as it was successfully resetted.
    /// </para>
    /// </summary>
    public void TransitionToNextState()
    {
      // A state of Error matches no case and stays unchanged; only Reset leaves it.
      switch (resetState)
      {
        case FactoryResetState.Start:
          resetState = FactoryResetState.Running;
          break;

        case FactoryResetState.Running:
          resetState = FactoryResetState.Finished;
          break;

        // Finished wraps back to Start, so a third call makes the item look untouched again.
        case FactoryResetState.Finished:
          resetState = FactoryResetState.Start;
          break;
      }

      RaiseChangedProperties();
    }

    /// <summary>
    /// Transitions the current factory reset item into its error state.
    /// <para>
    /// After calling this method the item will appear as it is not resetted.
    /// </para>
    /// </summary>
    public void TransitionToErrorState()
    {
      resetState = FactoryResetState.Error;

      RaiseChangedProperties();
    }


    protected override void LanguageChanged()
    {
      base.LanguageChanged();
    }

    /// <summary>
    /// All four flags derive from resetState, so each one is raised after any state change.
    /// </summary>
    private void RaiseChangedProperties()
    {
      RaisePropertyChanged(() => IsNotFinishedYet);
      RaisePropertyChanged(() => IsRunning);
      RaisePropertyChanged(() => IsSuccessfull);
      RaisePropertyChanged(() => IsError);
    }
  }
}
