/*
 * Adds IDataErrorInfo to a data point selection by forwarding Error and the indexer to a
 * ValidationHandler for TViewModel.
 */
using System.ComponentModel;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

public class SelectableDataPointViewModel<TViewModel> : SelectableDataPointViewModel, IDataErrorInfo
    where TViewModel : NotifyPropertyChanged
{
    protected SelectableDataPointViewModel(ISelectableDataPoint selectableDataPoint, bool hasRangeVisualization)
        : base(selectableDataPoint, hasRangeVisualization)
    {
        // The handler reads the validated properties from this instance, so the concrete type is
        // expected to be TViewModel.
        ValidationHandler = new ValidationHandler<TViewModel>(this as TViewModel);
    }

    public ValidationHandler<TViewModel> ValidationHandler { get; }

    public string Error => ValidationHandler.Error;

    public string this[string columnName] => ValidationHandler[columnName];
}
