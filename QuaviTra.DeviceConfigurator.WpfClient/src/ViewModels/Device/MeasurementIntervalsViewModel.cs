/*
 * Presents all measurement intervals of a device as a list of MeasurementIntervalViewModel
 * children and sends them back as one array. InitializeViewModelAsync must run before Error,
 * HasError or SyncConfigurationAsync, because those enumerate MeasurementIntervalViewModels, which
 * is null until then; only HasChangedData tolerates null. Change state, error state and error text
 * are gathered from the children, since edits happen there. A sync clears the dirty state of each
 * child and of this object.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class MeasurementIntervalsViewModel : DeviceSubDetailViewModelBase<MeasurementIntervalsViewModel>
    {
        #region Fields

        /// <summary>
        /// These are the intervals as the device returned them. The child view models wrap these
        /// same objects.
        /// </summary>
        private IReadOnlyCollection<IMeasurementInterval> measurementIntervals = null!;

        #endregion Fields


        #region Con[de]structors

        /// <summary>
        /// Initializes a new instance of <see cref="MeasurementIntervalsViewModel"/>.
        /// </summary>
        /// <param name="device">Device instance with features</param>
        /// <param name="userInteractionProvider">User interaction provider instance</param>
        public MeasurementIntervalsViewModel(
            IEEDevice device,
            IUserInteractionProvider userInteractionProvider)
        :
            base(device, userInteractionProvider)
        {
        }

        #endregion Con[de]structors


        #region Properties

        public IEnumerable<MeasurementIntervalViewModel> MeasurementIntervalViewModels
        {
            get;
            private set;
        } = null!;

        #endregion Properties


        #region Overrides

        /// <summary>
        /// Only the children's changes count here; the base class's own flag is not consulted.
        /// </summary>
        public override bool HasChangedData
        {
            get
            {
                var measurementIntervals = MeasurementIntervalViewModels;
                return measurementIntervals is not null
                    && measurementIntervals.Any(s => s.HasChangedData);
            }
        }

        public override string Error
        {
            get
            {
                // Returns null when no child has an error. Otherwise the child messages are joined
                // with commas, so errors "A" and "B" give "A,B".
                if (!(MeasurementIntervalViewModels.Any(m => m.Error is not null)))
                {
                    return null;
                }

                return string.Join(",", MeasurementIntervalViewModels.Where(m => m.Error is not null).Select(m => m.Error));
            }
        }

        public override bool HasError
        {
            get
            {
                return base.HasError || MeasurementIntervalViewModels.Any(m => m.HasError);
            }
        }

        #endregion Overrides


        #region Implementation Details

        protected override string LabelKey => nameof(Resources.Strings.Strings.DeviceMenu_MeasurementInterval);

        /// <inheritdoc/>
        public override async Task InitializeViewModelAsync()
        {
            measurementIntervals = await device.GetMeasurementIntervalsAsync();

            // ToList builds the children once. A lazy Select would create new view models on each
            // enumeration and lose their edits and dirty state.
            MeasurementIntervalViewModels = measurementIntervals.Select(m => new MeasurementIntervalViewModel(m)).ToList();
            // Clearing here makes the values just loaded count as unchanged.
            ClearChanges();
        }

        /// <inheritdoc/>
        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync MeasurementIntervalsViewModel:");

            // Sends the wrapped interval objects, which already carry the edits made through the
            // children.
            var measurementIntervalsArray = MeasurementIntervalViewModels.Select(x => x.Interval).ToArray();
            await device.SetMeasurementIntervalsAsync(measurementIntervalsArray);

            // Dirty flags are reset only after the device call returns. If that call throws, the
            // changes stay marked.
            foreach (var mv in MeasurementIntervalViewModels)
            {
                mv.ClearChanges();
            }
            ClearChanges();

            logger.LogInformation("Sync MeasurementIntervalsViewModel successfully completed");
        }

        #endregion Implementation Details
    }
}
