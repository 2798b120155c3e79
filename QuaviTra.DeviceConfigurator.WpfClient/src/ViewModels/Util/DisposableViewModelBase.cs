/*
 * Base view model with the dispose pattern; subclasses override Dispose(bool), which does nothing
 * here.
 */
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

using System;

public abstract class DisposableViewModelBase : NotifyPropertyChanged, IDisposable
{
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) { }
}
