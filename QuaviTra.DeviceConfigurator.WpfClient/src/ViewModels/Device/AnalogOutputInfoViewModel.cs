/*
 * Wraps one analog output configuration for display and pairs it with a DataPointViewModel built
 * once from the data point that configuration had selected at construction time.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class AnalogOutputInfoViewModel
    {
        public AnalogOutputInfoViewModel(IAnalogOutputConfiguration configuration)
        {
            this.Configuration = configuration;
            this.DataPoint = new DataPointViewModel(configuration.SelectedDataPoint);
        }

        public IAnalogOutputConfiguration Configuration { get; }

        public DataPointViewModel DataPoint { get; }
    }
}
