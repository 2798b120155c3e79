/*
 * Builds a list of oil rows from the device's water content parameters. Row 0 is bound to the
 * device object and unlocked for input. The device's default oils follow, then the oils stored in
 * the settings when the oil library is enabled. Every row's PropertyChanged goes to one handler,
 * so selecting any other row copies its description and A–E into row 0 and deselects it again. On
 * sync, row 0 is copied into the stored device object, which is then sent. InitOilParameters can
 * run again and first unhooks and disposes the rows it built before.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;

using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Sub-view for the water content coefficients (A–E) of the oil the device measures in. The
    /// first row holds the device's coefficients; the device's default oils and, with the oil
    /// library enabled, the oils stored in the settings follow. Activating one of those rows copies
    /// it into the first row.
    /// </summary>
    public class WaterContentParamsViewModel : DeviceSubDetailViewModelBase<WaterContentParamsViewModel>
    {
        #region private fields

        /// <summary>
        /// Provides the oil library flag and the stored library oils.
        /// </summary>
        private readonly ApplicationSettings applicationSettings;
        /// <summary>
        /// Parameter object most recently loaded; GetWaterContentParameter writes row 0 into it
        /// before each send.
        /// </summary>
        private IWaterContentParamsAB waterContentParams;
        /// <summary>
        /// Row 0, the target of every copy; among the rows, only its changes count toward
        /// HasChangedData.
        /// </summary>
        private OilParameterViewModel deviceParameter;

        #endregion private fields

        #region ctor

        public WaterContentParamsViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider, ApplicationSettings applicationSettings)
            : base(device, userInteractionProvider)
        {
            this.applicationSettings = applicationSettings ?? throw new ArgumentNullException(nameof(applicationSettings));
        }

        /// <summary>
        /// Builds the rows at once from parameters the caller already has, without asking the
        /// device.
        /// </summary>
        public WaterContentParamsViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider, ApplicationSettings applicationSettings, IWaterContentParamsAB waterContentParams)
            : this(device, userInteractionProvider, applicationSettings)
        {
            InitOilParameters(waterContentParams ?? throw new ArgumentNullException(nameof(waterContentParams)));
        }

        #endregion ctor

        #region properties

        public override IEnumerable<HelpTextLine> HelpTextLines => new HelpTextLine[]
        {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "WaterContentParams_Description" }
        };

        public ObservableCollection<OilParameterViewModel> OilParameters { get; } = new();

        /// <summary>
        /// If two rows have errors, both messages are returned, separated by a line break.
        /// </summary>
        public override string Error => OilParameters.Any(p => p.HasError)
            ? string.Join(Environment.NewLine, OilParameters.Where(p => p.HasError).Select(p => p.Error))
            : null;

        public override bool HasError => OilParameters.Any(p => p.HasError);

        /// <summary>
        /// Edits in default or library rows never mark this viewmodel as changed.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData || (deviceParameter?.HasChangedData ?? false);

        protected override string LabelKey => "DeviceMenu_WaterContentParams";

        #endregion properties

        #region functions

        public override void ClearChanges()
        {
            base.ClearChanges();
            deviceParameter?.ClearChanges();
        }

        public override async Task InitializeViewModelAsync()
        {
            InitOilParameters(await device.GetWaterContentParamsAsync());
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync WaterContentParams:");
            // GetWaterContentParameter runs twice, once for the log and once for the send; the
            // second call writes the same row 0 values again.
            logger.LogInformation($"{nameof(IWaterContentParamsAB)}: {GetWaterContentParameter()}");

            await device.SetWaterContentParamsAsync(GetWaterContentParameter());

            logger.LogInformation("Sync WaterContentParams successfully completed");

            // Resets both this viewmodel's own change state and row 0's.
            ClearChanges();
        }

        /// <summary>
        /// Gets the device's parameter object holding the values of the first row.
        /// </summary>
        protected IWaterContentParamsAB GetWaterContentParameter()
        {
            // Needs InitOilParameters to have run, since deviceParameter and waterContentParams
            // are set there.
            waterContentParams.OilDescription = deviceParameter.Description;
            waterContentParams.A = deviceParameter.A;
            waterContentParams.B = deviceParameter.B;
            waterContentParams.C = deviceParameter.C;
            waterContentParams.D = deviceParameter.D;
            waterContentParams.E = deviceParameter.E;
            return waterContentParams;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var oilParameter in OilParameters)
                {
                    oilParameter.PropertyChanged -= OilParameter_PropertyChanged;
                    oilParameter.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitOilParameters(IWaterContentParamsAB waterContentParams)
        {
            this.waterContentParams = waterContentParams;

            // Old rows are unhooked and disposed before clearing, so no stale row can still copy
            // into the new row 0.
            foreach (var oilParameter in OilParameters)
            {
                oilParameter.PropertyChanged -= OilParameter_PropertyChanged;
                oilParameter.Dispose();
            }
            OilParameters.Clear();

            // These three flags are computed once from the device object and passed to every row
            // alike.
            var hasC = waterContentParams.C.HasValue;
            var hasD = waterContentParams.D.HasValue;
            var hasE = waterContentParams.E.HasValue;

            // Each row's index equals its position in the list: row 0 gets 0, and later rows get
            // the current count. For example, with two default oils, those get 1 and 2, and the
            // first library oil gets 3.
            deviceParameter = new OilParameterViewModel(0, waterContentParams, true, false, hasC, hasD, hasE) { InputsUnlocked = true };
            OilParameters.Add(deviceParameter);

            // A null DefaultParams adds no default rows.
            foreach (var defaultParameter in waterContentParams.DefaultParams ?? [])
            {
                OilParameters.Add(new OilParameterViewModel(OilParameters.Count, defaultParameter, false, true, hasC, hasD, hasE));
            }

            if (applicationSettings.Temporary.EnableOilLibrary)
            {
                foreach (var settings in applicationSettings.OilParameterSettings)
                {
                    // Library oils take their lower and upper limits from the device object's
                    // ValueLimit.
                    OilParameters.Add(new OilParameterViewModel(OilParameters.Count, settings, false,
                        waterContentParams.ValueLimit.Lower, waterContentParams.ValueLimit.Upper, hasC, hasD, hasE));
                }
            }

            // Handlers are attached only after all rows exist; row 0 is hooked too, but the
            // handler ignores it.
            foreach (var oilParameter in OilParameters)
            {
                oilParameter.PropertyChanged += OilParameter_PropertyChanged;
            }

            // Raised after the rebuild so bindings read the list again.
            RaisePropertyChanged(nameof(OilParameters));
        }

        /// <summary>
        /// Activating a default or library oil takes its coefficients over into the device row.
        /// </summary>
        private void OilParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Setting IsSelected back to false below raises this handler again, but the IsSelected
            // check then fails, so the copy does not repeat.
            if (e.PropertyName == nameof(OilParameterViewModel.IsSelected)
                && sender is OilParameterViewModel selected && selected.IsSelected && selected != deviceParameter)
            {
                deviceParameter.Description = selected.Description;
                deviceParameter.A = selected.A;
                deviceParameter.B = selected.B;
                deviceParameter.C = selected.C;
                deviceParameter.D = selected.D;
                deviceParameter.E = selected.E;
                selected.IsSelected = false;
                // Row 0 has just changed, which can change HasChangedData.
                RaisePropertyChanged(nameof(HasChangedData));
            }
        }

        #endregion functions
    }
}
