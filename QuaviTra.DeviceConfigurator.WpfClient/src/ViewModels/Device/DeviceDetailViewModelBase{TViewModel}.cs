/*
 * Adds IDataErrorInfo validation to device detail view models. Error and the column indexer are
 * routed to a ValidationHandler built over the instance itself, cast to TViewModel.
 */
using System.ComponentModel;

using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;



public abstract class DeviceDetailViewModelBase<TViewModel> : DeviceDetailViewModelBase, IDataErrorInfo
  where TViewModel : NotifyPropertyChanged
{

  #region Public Constructors

  protected DeviceDetailViewModelBase(IComDeviceManager deviceManager) : base(deviceManager)
  {
    ValidationHandler = new(this as TViewModel);
  }

  #endregion

  #region Public Properties

  public ValidationHandler<TViewModel> ValidationHandler { get; }

  /// <inheritdoc/>
  public string Error => ValidationHandler.Error!;

  /// <summary>
  /// True when the handler reports any error text for the whole object.
  /// </summary>
  public bool HasError => ValidationHandler.Error != null;

  /// <inheritdoc/>
  public string this[string columnName] => ValidationHandler[columnName]!;

  #endregion
}
