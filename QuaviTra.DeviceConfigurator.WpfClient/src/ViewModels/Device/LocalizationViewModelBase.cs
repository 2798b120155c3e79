using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Timers;
using System.Windows.Threading;

using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

using softaware.ViewPort.Core;

using Timer = System.Timers.Timer;
#nullable enable
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Base viewmodel providing synchronous <see cref="IDataErrorInfo"/> implementation.
/// </summary>
public class LocalizationViewModelBase<TViewModel> : 
    LocalizationViewModelBase, IDataErrorInfo
    where TViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Initializes a new instance of <see cref="LocalizationViewModelBase{TViewModel}"/>.
    /// </summary>
    protected LocalizationViewModelBase()
    {
        // Requires the derived class to be TViewModel itself; otherwise the cast yields null.
        ValidationHandler = new ValidationHandler<TViewModel>((this as TViewModel)!);
    }

    #region IDataErrorInfo

    /// <summary>
    /// Gets the <see cref="ValidationHandler"/>.
    /// </summary>
    /// 
    [JsonIgnore]
    public ValidationHandler<TViewModel> ValidationHandler { get; }
    /// <inheritdoc/>
    /// 
    [JsonIgnore]
    public string? Error => ValidationHandler.Error;
    /// <summary>
    /// Property indexer for view-binding syncronous Validation.
    /// </summary>
    /// 
    [JsonIgnore]
    public virtual bool HasError => ValidationHandler.Error is not null;
    /// <summary>
    /// Property indexer for view-binding syncronous Validation.
    /// </summary>
    /// 
    [JsonIgnore]
    public string? this[string columnName] => ValidationHandler[columnName]!;
    #endregion IDataErrorInfo
}

/// <summary>
/// Base viewmodel providing localization and translation support.
/// </summary>
public abstract class LocalizationViewModelBase : DirtyHandlingNotifyPropertyChanged, 
    IDisposable, IHelpText
{
    #region fields
    private Timer? updateTimer;
    private bool updateTimerEnabled;
    private HelpTextViewModel? helpTextViewModel;
    private readonly HashSet<string> registeredTranslationProperties = [];
    #endregion

    #region ctor

    /// <summary>
    /// Initializes a new instance of <see cref="LocalizationViewModelBase"/>.
    /// </summary>
    protected LocalizationViewModelBase()
    {
        LocalizationProvider.LanguageChanged += LocalizationProvider_LanguageChanged;

        // AutoReset is off so that only one tick runs at a time; the elapsed handler re-arms the
        // timer after each update has finished.
        updateTimer = new Timer
        {
            AutoReset = false
        };
        updateTimer.Elapsed += UpdateTimer_Elapsed;
    }
    #endregion ctor

    #region IHelpText

    /// <inheritdoc/>
    public HelpTextViewModel? HelpTextViewModel
    {
        get
        {
            // The help viewmodel is created lazily and only when at least one non-header line
            // exists, so a help text made only of headers stays null.
            if (helpTextViewModel is null)
            {
                if (HelpTextLines.Any(x => x is not HelpTextHeaderLine))
                {
                    helpTextViewModel = new HelpTextViewModel(HelpTextLines);
                }
            }
            return helpTextViewModel;
        }
    }

    /// <inheritdoc/>
    public bool IsHelpAvailable => HelpTextLines.Any(
            x => x is not HelpTextHeaderLine && x.IsAvailableFunc());
    /// <inheritdoc/>
    public virtual IEnumerable<HelpTextLine> HelpTextLines { get; } = [];
    #endregion HelpTextService

    #region Timer
    /// <summary>
    /// Gets or sets the value interval in milliseconds.
    /// </summary>
    public int UpdateTimerIntervalMs
    {
        get => (int)updateTimer!.Interval;
        set => updateTimer!.Interval = value;
    }
    /// <summary>
    /// Starts or stops the updatetimer.
    /// </summary>
    public bool UpdateTimerEnabled
    {
        get => updateTimerEnabled;
        set
        {
            if (updateTimerEnabled != value)
            {
                updateTimerEnabled = value;
                // Only the timer's Enabled is changed here; the stored flag is also what the
                // elapsed handler uses to decide whether to re-arm.
                updateTimer!.Enabled = value;
            }
        }
    }
    #endregion

    #region IDisposable

    /// <summary>
    /// Disposes the instance and optionally the managed resources behind it.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion IDisposable

    #region virtual
    /// <summary>
    /// Override this method to process regular update timer event.
    /// </summary>
    protected virtual Task UpdateTimerElapsedAsync() => Task.CompletedTask;
    #endregion

    #region protected
    /// <summary>
    /// Disposes the instance and optionally the managed resources behind it.
    /// </summary>
    /// <param name="disposing">True if this instance is disposing in contrast to a GC run.</param>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (updateTimer is not null)
            {
                // The flag is cleared first, so an elapsed handler that is still running does not
                // re-enable the timer.
                updateTimerEnabled = false;
                updateTimer.Enabled = false;
                updateTimer.Elapsed -= UpdateTimer_Elapsed;
                updateTimer.Dispose();
            }

            // Nulling the timer makes the finally block in the elapsed handler skip re-arming
            // after dispose.
            updateTimer = null;

            LocalizationProvider.LanguageChanged -= LocalizationProvider_LanguageChanged;
        }
    }

    /// <summary>
    /// Returns the viewmodel property value of <paramref name="translationKey"/>.
    /// </summary>
    /// <param name="translationKey">The property key in the <see cref="ResourceDictionary"/>.</param>
    /// <param name="propertyName"></param>
    protected string? FromTranslation(
        string? translationKey, [CallerMemberName] string? propertyName = null)
    {
        // Register this property as one that needs updating when the language changes.
        registeredTranslationProperties.Add(propertyName!);

        // Every property that reads a translation is recorded by its caller name, so a language
        // change can raise PropertyChanged for it.
        return LocalizationProvider.GetLocalizedValue<string>(translationKey);
    }

    /// <inheritdoc/>
    protected virtual void LanguageChanged()
    {
        // Update the registered translations when the language has changed.
        foreach (var property in registeredTranslationProperties)
        {
            RaisePropertyChanged(property);
        }
        HelpTextViewModel?.UpdateHelpText();
    }
    #endregion

    #region Localization_LanguageChanged
    private void LocalizationProvider_LanguageChanged(string obj)
    {
        LanguageChanged();
    }
    #endregion
    #region UpdateTimer_Elapsed
    private async void UpdateTimer_Elapsed(object? sender, ElapsedEventArgs e)
    {
        try
        {
            // The update runs on the UI thread; Invoke returns the lambda's Task, which is awaited
            // so the timer is re-armed only after the update completes.
            await System.Windows.Application.Current.Dispatcher.Invoke(async () =>
            {
                await UpdateTimerElapsedAsync();
            });
        }
        catch (Exception) { }
        finally
        {
            if (updateTimer is not null)
            {
                // Re-arms the timer after each tick, even when the update threw, while updates are
                // still enabled.
                updateTimer.Enabled = updateTimerEnabled;
            }
        }
    }
    #endregion
}
