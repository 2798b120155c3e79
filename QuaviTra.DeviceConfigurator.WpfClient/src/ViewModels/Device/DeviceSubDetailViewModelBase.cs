using System.ComponentModel;
using System.Windows.Input;

using QuaviTra.DeviceConfigurator.Services.Extensions;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;

using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

using QuaviTra.NetStd;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Base viewmodel for sub-detail-viewmodel properties inside the detailviewmodel of
/// a corresponding device feature. 
/// <see href="DeviceSubDetailViewModelBase_ViewModel_TFeature"/>
/// </summary>
/// <typeparam name="TViewModel">The type of the <see cref="DeviceSubDetailViewModelBase"/>.</typeparam>
public abstract class DeviceSubDetailViewModelBase<TViewModel> : 
    DeviceSubDetailViewModelBase, IDataErrorInfo
    where TViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Initializes a new instance of <see cref="DeviceSubDetailViewModelBase"/>.
    /// </summary>
    /// <param name="device">The <see cref="IEEDevice"/> instance.</param>
    /// <param name="userInteractionProvider">The user interaction provider for showing dialogs.</param>
    protected DeviceSubDetailViewModelBase(IEEDevice device, IUserInteractionProvider userInteractionProvider)
        : base(device, userInteractionProvider)
    {
        // If the derived class is not TViewModel, the cast yields null and the handler receives
        // null despite the null-forgiving operator.
        ValidationHandler = new ValidationHandler<TViewModel>((this as TViewModel)!);
    }

    #region IDataErrorInfo
    /// <summary>
    /// Gets the <see cref="ValidationHandler"/>.
    /// </summary>
    public ValidationHandler<TViewModel> ValidationHandler { get; }
    /// <inheritdoc/>
    public virtual string Error => ValidationHandler.Error!;
    /// <inheritdoc/>
    public string this[string columnName] => ValidationHandler[columnName]!;
    /// <inheritdoc/>
    public virtual bool HasError => ValidationHandler.Error is not null;
    #endregion
}

/// <summary>
/// Base viewmodel for sub-detail-viewmodel properties inside the detailviewmodel of
/// a corresponding device feature. 
/// <see href="DeviceSubDetailViewModelBase_ViewModel_TFeature"/>
/// </summary>
public abstract class DeviceSubDetailViewModelBase : LocalizationViewModelBase
{
    #region fields
    /// <summary>
    /// The <see cref="IEEDevice"/> instance.
    /// </summary>
    protected readonly IEEDevice device;
    /// <summary>
    /// The user interaction provider for showing dialogs.
    /// </summary>
    protected readonly IUserInteractionProvider userInteractionProvider;
    #endregion

    #region ctor
    /// <summary>
    /// Initializes a new instance of <see cref="DeviceSubDetailViewModelBase"/>.
    /// </summary>
    /// <param name="device">The <see cref="IEEDevice"/> instance.</param>
    /// <param name="userInteractionProvider">The user interaction provider for showing dialogs.</param>
    public DeviceSubDetailViewModelBase(IEEDevice device, IUserInteractionProvider userInteractionProvider)
    {
        this.device = device ?? throw new ArgumentNullException(nameof(device));
        this.userInteractionProvider = userInteractionProvider ?? throw new ArgumentNullException(
            nameof(userInteractionProvider));

        // The help window receives this viewmodel, so help content comes from its own
        // HelpTextLines.
        this.ShowHelpCommand = new Command(() => this.userInteractionProvider.ShowHelpWindow(this));

        // Every sub-detail viewmodel starts with a one-second refresh interval; the timer stays
        // off until UpdateTimerEnabled is set.
        UpdateTimerIntervalMs = 1000;
    }
    #endregion

    #region properties
    /// <inheritdoc/>
    /// <remarks>Uses the LabelKey to get the translation.</remarks>
    public virtual string? Label => FromTranslation(LabelKey);
    /// <summary>
    /// Gets the show help dialog command.
    /// </summary>
    public ICommand ShowHelpCommand { get; }
    /// <inheritdoc/>
    protected virtual string? LabelKey { get; }
    #endregion

    #region abstract
    /// <summary>
    /// Abstract common updateroutine, has to implemented in all derived classes
    /// to support the validation and reset functionality.
    /// Used by the <see cref="System.Timers.Timer"/> and in <see cref="GenericConfigurationViewModel"/>.
    /// </summary>
    /// <param name="logger">A <see cref="Microsoft.Extensions.Logging.ILogger"/> instance.</param>
    public abstract Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger);
    #endregion

    #region virtual
    /// <summary>
    /// Gets called when initialized by the <see cref="NavigationBaseViewModel"/>.
    /// </summary>
    public virtual Task InitializeViewModelAsync() => Task.CompletedTask;
    #endregion
}
