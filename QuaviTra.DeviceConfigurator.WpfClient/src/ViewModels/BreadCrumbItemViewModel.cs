/*
 * Wraps a content view model as one breadcrumb entry whose label text is computed on demand by the
 * supplied function and re-announced whenever the static LocalizationProvider reports a language
 * change. The subscription made in the constructor holds until Dispose, so owners must dispose the
 * items they drop.
 */
using System;
using System.ComponentModel;
using softaware.ViewPort.Core;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels;

public class BreadCrumbItemViewModel : DisposableViewModelBase
{
    private readonly Func<string> labelFunc;
    private bool                  isActive;

    public BreadCrumbItemViewModel(INotifyPropertyChanged content, Func<string> labelFunc)
    {
        Content = content;
        this.labelFunc = labelFunc;
        LocalizationProvider.LanguageChanged += LocalizationProviderLanguageChanged;
    }

    public INotifyPropertyChanged Content { get; }

    /// <summary>
    /// Re-evaluated on every read, so after a language change the binding gets freshly translated
    /// text.
    /// </summary>
    public string Label => labelFunc.Invoke();

    public bool IsActive
    {
        get => isActive;

        set => SetProperty(ref isActive, value);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // dispose managed state (managed objects).
            LocalizationProvider.LanguageChanged -= LocalizationProviderLanguageChanged;
        }

        base.Dispose(disposing);
    }

    private void LocalizationProviderLanguageChanged(string obj)
    {
        RaisePropertyChanged(() => Label);
    }
}
