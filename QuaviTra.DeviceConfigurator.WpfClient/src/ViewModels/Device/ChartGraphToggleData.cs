namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Parameter of the command that shows or hides the chart of one live measurement.
    /// </summary>
    public class ChartGraphToggleData
    {
        public ChartGraphToggleData(LiveMeasurementValueViewModel viewModel, bool state)
        {
            ViewModel = viewModel;
            State = state;
        }

        public LiveMeasurementValueViewModel ViewModel { get; }

        public bool State { get; }
    }
}
