/*
 * Exposes a device's measurement averaging setting for editing. InitializeViewModelAsync must run
 * first: it fetches the averaging object from the device and copies its count into a local field,
 * and until then the averaging field is null, so every property that reads it would fail. Edits to
 * Nr are written straight into that shared averaging object, and SyncConfigurationAsync later
 * sends the whole object back to the device. When the device offers a list of fixed settings
 * instead of a free count, the label, the help text and FixValueLabel switch to that mode.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using System.Linq;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class MeasurementAveragingViewModel : DeviceSubDetailViewModelBase<MeasurementAveragingViewModel>
    {
        #region Fields

        /// <summary>
        /// The device's averaging object. Nr edits are applied to it in place, so it also holds the
        /// pending configuration that SyncConfigurationAsync sends.
        /// </summary>
        private IAveraging averaging = null!;
        private int nrOfMeasurements = 0;

        #endregion Fields


        #region Con[de]structors

        /// <summary>
        /// Initializes a new instance of <see cref="MeasurementAveragingViewModel"/>.
        /// </summary>
        /// <param name="device">Device instance with features</param>
        /// <param name="userInteractionProvider">User interaction provider instance</param>
        public MeasurementAveragingViewModel(
            IEEDevice device,
            IUserInteractionProvider userInteractionProvider)
        :
            base(device, userInteractionProvider)
        {
        }

        #endregion Con[de]structors


        #region Implementation Details

        protected override string LabelKey
        {
            get
            {
                // A non-empty AvailableSettings list means the device chooses from fixed values,
                // so the menu entry uses the response time label instead of the averaging label.
                if (HasFixSettings)
                {
                    return nameof(Strings.DeviceMenu_ResponseTime);
                }

                return nameof(Strings.DeviceMenu_MeasurementAveraging);
            }
        }

        #endregion Implementation Details

        public string FixValueLabel
        {
            get
            {
                // This is the label of the fixed setting whose Value equals Nr, or empty when none
                // matches. SingleOrDefault throws if two settings share the same Value.
                return averaging.AvailableSettings.SingleOrDefault(x => x.Value == Nr)?.Label ?? string.Empty;
            }
        }

        public bool HasFixSettings
        {
            get
            {
                return averaging.AvailableSettings.Length > 0;
            }
        }

        public override IEnumerable<HelpTextLine> HelpTextLines
        {
            get
            {
                // At most one description line applies. The general one shows for free counts, and
                // the model-specific one shows only with fixed settings and a matching device name
                // prefix. A device with fixed settings and another name gets only the header.
                return new[]
                {
                    new HelpTextHeaderLine() { TextResourceKey = LabelKey },
                    new HelpTextLine()
                    {
                        TextResourceKey = nameof(Strings.MeasurementAveraging_Description),
                        IsAvailableFunc = () => !HasFixSettings,
                    },
                    new HelpTextLine()
                    {
                        TextResourceKey = nameof(Strings.MeasurementAveraging_AVS701_Description),
                        IsAvailableFunc = () => HasFixSettings && (device?.DeviceName.StartsWith("AVS701") ?? false),
                    },
                };
            }
        }

        [DynamicRangeValidation(nameof(NrLowerBound), nameof(NrUpperBound),
            ErrorMessageResourceType = typeof(Resources.Strings.Strings),
            ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public int Nr
        {
            get { return nrOfMeasurements; }
            set
            {
                // Only a real change is pushed into the averaging object and refreshes
                // FixValueLabel, which depends on Nr. The setter itself does not check the NrLimit
                // range.
                if (TrackSetProperty(ref nrOfMeasurements, value))
                {
                    averaging.Nr = nrOfMeasurements;
                    RaisePropertyChanged(nameof(FixValueLabel));
                }
            }
        }

        public int NrLowerBound => averaging.NrLimit.Lower;
        public int NrUpperBound => averaging.NrLimit.Upper;

        /// <inheritdoc/>
        public override async Task InitializeViewModelAsync()
        {
            averaging = await device.GetMeasurementAveragingAsync();
            // The field is set directly rather than through Nr, so loading marks nothing as
            // changed and writes nothing back into averaging.
            nrOfMeasurements = averaging.Nr;
        }

        /// <inheritdoc/>
        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync IAveraging:");
            // The averaging object is passed as a structured log argument, so the logged text
            // depends on how that object formats itself.
            logger.LogInformation("{name}: {data}", "IAveraging", averaging);

            await device.SetMeasurementAveragingAsync(averaging);

            logger.LogInformation("Sync averaging successfully completed");
        }
    }
}
