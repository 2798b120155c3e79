/*
 * Wraps the device's medium-correction settings, with child view models for process pressure and
 * CO₂ concentration that are created only when the device provides those parts. Error, HasError
 * and HasChangedData combine this view model's own state with whichever children exist.
 * InitializeViewModelAsync also switches the menu label to pressure compensation when only
 * pressure is present. SyncConfigurationAsync sends the MediumCorrection object and then clears
 * the children's change flags.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    internal class MediumCorrectionViewModel : DeviceSubDetailViewModelBase<MediumCorrectionViewModel>
    {
        #region

        /// <summary>
        /// Default label key, replaced during initialization for a device that has pressure but no
        /// CO₂.
        /// </summary>
        string featureDependantLabelKey = "DeviceMenu_Medium";

        #endregion

        #region ctor

        public MediumCorrectionViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider) : base(device, userInteractionProvider)
        {
        }

        #endregion ctor

        #region public properties

        public string ErrorsCombined
        {
            get
            {
                // Missing children or messages become empty entries, and trimming drops commas at
                // the ends, so null, "P" and null give "P".
                List<string> errors = [base.Error, ProcessPressure?.Error, CO2Concentration?.Error];
                return string.Join(',', errors).Trim(',');
            }
        }

        /// <summary>
        /// Empty text is returned as null, so having no errors reads as no error at all.
        /// </summary>
        public override string Error => string.IsNullOrEmpty(ErrorsCombined) ? null : ErrorsCombined;


        /// <summary>
        /// A child that does not exist counts as having no error and no changes.
        /// </summary>
        public override bool HasError => base.HasError || (ProcessPressure?.HasError ?? false) || (CO2Concentration?.HasError ?? false);

        public override bool HasChangedData => base.HasChangedData || (ProcessPressure?.HasChangedData ?? false) || (CO2Concentration?.HasChangedData ?? false);

        /// <summary>
        /// The description line is only available for devices whose name starts with "AVS701".
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines =>
        [
            new HelpTextHeaderLine
            {
                TextResourceKey = LabelKey
            },
            new HelpTextLine
            {
                TextResourceKey = "MediaCorrection_AVS701_Description",
                IsAvailableFunc = () => device?.DeviceName.StartsWith("AVS701") ?? false
            }
        ];

        public IMediumCorrection MediumCorrection { get; set; }

        public SelectableMeasurandViewModel ProcessPressure { get; set; }

        public UnitValueViewModel CO2Concentration { get; set; }
        #endregion public properties

        #region protected properties

        protected override string LabelKey => featureDependantLabelKey;

        #endregion protected properties

        #region public functions

        public async override Task InitializeViewModelAsync()
        {
            MediumCorrection = await device.GetMediumCorrectionAsync();

            if (MediumCorrection.ProcessPressure is not null)
            {
                ProcessPressure = new(MediumCorrection.ProcessPressure);
            }

            if (MediumCorrection.CO2Concentration is not null)
            {
                CO2Concentration = new(MediumCorrection.CO2Concentration);
            }

            // Pressure without CO₂ means the feature is pressure compensation only, so the label
            // key is switched.
            if(ProcessPressure is not null && CO2Concentration is null)
            {
                featureDependantLabelKey = "DeviceMenu_PressureCompensation";
            }
        }

        public async override Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync MediumCorrection:");
            logger.LogInformation("{name}: {model}", nameof(IMediumCorrection), MediumCorrection);

            await device.SetMediumCorrectionAsync(MediumCorrection);

            logger.LogInformation("Sync MediumCorrection successfully completed");

            // The children are cleared only after the device write has completed.
            ProcessPressure?.ClearChanges();
            CO2Concentration?.ClearChanges();
        }

        #endregion public functions
    }
}
