/*
 * Keeps the navigation trail of opened content view models and the one currently shown. Messages
 * delivered through the messenger append crumbs, and a root message first clears and disposes the
 * whole trail. The command jumps back to an earlier crumb, dropping and disposing every crumb
 * after it once pending changes in those crumbs have synced. Each change of the shown content is
 * broadcast as BreadCrumbViewModelChanged.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;
using softaware.ViewPort.Messaging;
using QuaviTra.DeviceConfigurator.WpfClient.Messages;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels;

public class BreadCrumbViewModel: NotifyPropertyChanged,
                                  IReceiver<OpenContentViewModelMessage>
{
    private readonly IMessenger messenger;
    private INotifyPropertyChanged currentVm;

    public BreadCrumbViewModel(IMessenger messenger)
    {
        this.messenger = messenger;
        BreadCrumbs = new ObservableCollection<BreadCrumbItemViewModel>();
        OpenBreadCrumbCommand = new AsyncCommand<BreadCrumbItemViewModel>(OpenBreadCrumbCommandHandler);

        // Registration is what routes OpenContentViewModelMessage to Receive.
        this.messenger.Register(this);
    }

    public ObservableCollection<BreadCrumbItemViewModel> BreadCrumbs { get; set; }

    public INotifyPropertyChanged CurrentVm
    {
        get => currentVm;

        set
        {
            SetProperty(ref currentVm, value);
            // Sent on every assignment, even when the value is unchanged.
            messenger.Send(new BreadCrumbViewModelChanged());
        }
    }

    /// <summary>
    /// Command that should open the content of the selected bread crumb item.
    /// </summary>
    public AsyncCommand<BreadCrumbItemViewModel> OpenBreadCrumbCommand { get; set; }

    public void Receive(OpenContentViewModelMessage message)
    {
        if (message.IsRoot)
        {
            RemoveAllBreadCrumbItems();
        }

        // The new crumb goes to the end and becomes the only active one; earlier crumbs stay in
        // the list but are marked inactive.
        var breadCrumbItem = new BreadCrumbItemViewModel(message.ContentVm, message.BreadcrumbLabel);
        breadCrumbItem.IsActive = true;
        foreach (var item in BreadCrumbs)
        {
            item.IsActive = false;
        }

        BreadCrumbs.Add(breadCrumbItem);
        CurrentVm = message.ContentVm;
    }

    private void RemoveAllBreadCrumbItems()
    {
        foreach (var item in BreadCrumbs)
        {
            item.Dispose();
        }
        BreadCrumbs.Clear();
    }

    private async Task OpenBreadCrumbCommandHandler(BreadCrumbItemViewModel breadCrumbItem)
    {
        // Check if existing breadcrumbs need to fe removed
        var index = BreadCrumbs.IndexOf(breadCrumbItem);
        var breadCrumbsToRemove = new List<BreadCrumbItemViewModel>();
        if(index >= 0)
        {
            // going backwards ensures that also changes of pages in the middle (like a tabcontainer)
            // are found
            for (var i = BreadCrumbs.Count - 1; index < i; i--)
            {
                var bc = BreadCrumbs[i];
                breadCrumbsToRemove.Add(bc);
                if (bc.Content is DirtyHandlingNotifyPropertyChanged dpvm && dpvm.HasChangedData)
                {
                    // A receiver of SyncDeviceMessage must complete this source. A false result
                    // aborts the whole jump and leaves every crumb in place, and a source that is
                    // never completed leaves the command waiting.
                    var completionSource = new TaskCompletionSource<bool>();
                    messenger.Send(new SyncDeviceMessage(completionSource));
                    var syncSucceeded = await completionSource.Task;
                    if (syncSucceeded == false)
                    {
                        return;
                    }
                }
            }
        }
        // Removed crumbs are disposed here, like in RemoveAllBreadCrumbItems, so their language
        // subscriptions end.
        BreadCrumbs.RemoveRange(breadCrumbsToRemove);
        foreach (var item in breadCrumbsToRemove)
        {
            item.Dispose();
        }
        breadCrumbItem.IsActive = true;
        CurrentVm = breadCrumbItem.Content;
    }
}
