using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Holds one item view model per status entry and reuses those items while the number of entries
/// stays the same.
/// </summary>
public class StatusInformationViewModel : NotifyPropertyChanged, IDisposable
{
    /// <summary>
    /// Gets a value indicating whether any status item exists.
    /// </summary>
    public bool AnyStatusItem => StatusInformationItems.Any();

    /// <inheritdoc />
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Updates the status information.
    /// </summary>
    /// <param name="statusInformation">The status information.</param>
    public void UpdateStatusInformation(IStatusInformation statusInformation)
    {
        // Items are matched by position, so entries are assumed to keep their order whenever the
        // count is unchanged.
        if (statusInformation.StatusInformations.Count != StatusInformationItems.Count)
        {
            // when count changed then recreate or clear list
            DisposeInformationItems();

            // ToArray evaluates the projection once before AddRange; an empty input leaves the
            // list cleared.
            StatusInformationItems.AddRange(
                statusInformation.StatusInformations.Select(x => new StatusItemViewModel(x)).ToArray());
        }
        else
        {
            foreach (var item in statusInformation.StatusInformations.Select(
                         (item, i) => new { Item = item, Index = i }))
            {
                StatusInformationItems[item.Index].Update(item.Item);
            }
        }

        // Raised every time, because the list may have been rebuilt or emptied.
        RaisePropertyChanged(() => AnyStatusItem);
    }

    /// <summary>
    /// Releases unmanaged and - optionally - managed resources.
    /// </summary>
    /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        DisposeInformationItems();
    }

    private void DisposeInformationItems()
    {
        foreach (StatusItemViewModel containedChild in StatusInformationItems)
        {
            containedChild.Dispose();
        }

        StatusInformationItems.Clear();
    }

    /// <summary>
    /// Gets the status information items.
    /// </summary>
    public ObservableCollection<StatusItemViewModel> StatusInformationItems { get; } =
        new ObservableCollection<StatusItemViewModel>();
}

/// <summary>
/// Status item view model.
/// </summary>
public class StatusItemViewModel : LocalizationViewModelBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="StatusItemViewModel" /> class.
    /// </summary>
    /// <param name="informationListItem">The status information list item.</param>
    public StatusItemViewModel(StatusInformationListItem informationListItem)
    {
        Update(informationListItem);
    }

    /// <summary>
    /// Gets or sets the status information item.
    /// </summary>
    public StatusInformationListItem Item { get; private set; }

    /// <summary>
    /// Gets the description.
    /// Appends the status code to the description for error items.
    /// </summary>
    public string Description =>
        Item.Type == StatusInformationType.Error ? $"{Item.Description} (0x{Item.StatusCode:X})" : Item.Description;

    /// <summary>
    /// Updates the status information.
    /// </summary>
    /// <param name="informationListItem">The status information list item.</param>
    public void Update(StatusInformationListItem informationListItem)
    {
        Item = informationListItem;
        RaisePropertyChanged(() => Item);
        RaisePropertyChanged(() => Description);
    }

    /// <inheritdoc />
    /// <summary>
    /// Handle language changed.
    /// </summary>
    protected override void LanguageChanged()
    {
        base.LanguageChanged();

        // Raised again so that bindings read text that depends on the current language again.
        RaisePropertyChanged(() => Item);
        RaisePropertyChanged(() => Description);
    }
}
