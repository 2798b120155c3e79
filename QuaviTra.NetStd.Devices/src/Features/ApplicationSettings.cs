/*
 * Reads and writes differential pressure application parameters (K-factor, medium density,
 * cross-section area, filter limits) and the selected application, stored on the device as the
 * mode configuration byte at index EE31_0xD5_Idx. A read fetches all four parameter sets, copies
 * each into every available application that implements the matching interface, then picks the
 * selected application by matching its Id to the mode byte. A write takes values only from the
 * selected application, sends the ones it supplies, and writes the selection last.
 * AvailableApplications must be assigned before reading.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
    internal class ApplicationSettings : IApplicationSettings, IDeviceFeature
    {
        /// <summary>
        /// Static, so changing it redirects every instance and TryGetApplicationIdAsync at once.
        /// </summary>
        public static byte EE31_0xD5_Idx { get; set; } = 1;

        public DeviceFeature Type => DeviceFeature.DifferentialPressureApplications;
        public IReadOnlyCollection<IApplication> AvailableApplications { get; set; }
        public IApplication SelectedApplication { get; set; }

        /// <summary>
        /// Returns null only when the command fails; an undefined byte maps to VolumeFlowRate rather
        /// than failing.
        /// </summary>
        public static async Task<ApplicationId?> TryGetApplicationIdAsync(IEE31Protocol ee31)
        {
            var modeConfResult = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
            if (modeConfResult.Code == EECmdResultCode.Success)
            {
                if (!System.Enum.IsDefined(typeof(ApplicationId), modeConfResult.Value.Byte))
                {
                    // Set VolumeFlowRate as default if invalid
                    return ApplicationId.VolumeFlowRate;
                }
                return (ApplicationId)modeConfResult.Value.Byte;
            }
            return null;
        }

        /// <summary>
        /// All four reads finish before any application is changed, so a failed read leaves the
        /// applications untouched.
        /// </summary>
        public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
        {
            // Read KFactor from device
            var resultKFactor = await ee31.GetKFactorAsync();
            resultKFactor.ThrowOnFailure();

            // Read MediumDensity from device
            var resultMediumDensity = await ee31.GetMediumDensityAsync();
            resultMediumDensity.ThrowOnFailure();

            // Read AreaCrossSection from device
            var resultAreaCrossSection = await ee31.GetAreaCrossSectionAsync();
            resultAreaCrossSection.ThrowOnFailure();

            // Read FilterChange from device
            var resultFilterLimit = await ee31.GetFilterLimitAsync();
            resultFilterLimit.ThrowOnFailure();

            // A null AvailableApplications throws NullReferenceException here.
            foreach (var app in AvailableApplications)
            {
                if (app is IApplicationKFactor kFactorApp)
                {
                    kFactorApp.KFactor = resultKFactor.KFactor;
                }
                if (app is IApplicationMediumDensity mediumDensityApp)
                {
                    mediumDensityApp.MediumDensity = resultMediumDensity.MediumDensity;
                }
                // Runs after the plain medium density block and overwrites it. Example: device
                // 1.20405 and standard 1.2041 differ by 0.00005, which is below 0.0001, so
                // StandardConditions becomes true and the standard value is stored.
                if (app is IApplicationMediumDensityWithStdConditions mediumDensityStdConditions)
                {
                    mediumDensityStdConditions.StandardConditions =
                        System.Math.Abs(resultMediumDensity.MediumDensity - mediumDensityStdConditions.StandardMediumDensity) < 0.0001;

                    mediumDensityStdConditions.MediumDensity = mediumDensityStdConditions.StandardConditions
                        ? mediumDensityStdConditions.StandardMediumDensity
                        : resultMediumDensity.MediumDensity;
                }
                if (app is IApplicationAreaCrossSection areaCrossSectionApp)
                {
                    areaCrossSectionApp.AreaCrossSectionM2 = resultAreaCrossSection.AreaCrossSection;
                }
                if (app is IApplicationFilterValues filterValuesApp)
                {
                    filterValuesApp.FilterChangeValuePa = resultFilterLimit.FilterChangeValue;
                    filterValuesApp.FilterNewValuePa = resultFilterLimit.FilterNewValue;
                }
            }

            // Read Selection
            var resultSelection = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
            // If this read fails, the applications are already updated but SelectedApplication
            // keeps its old value.
            resultSelection.ThrowOnFailure();
            // Null when no application matches the byte; throws InvalidOperationException if two
            // applications share that Id.
            SelectedApplication = AvailableApplications
                .SingleOrDefault(x => (byte)x.Id == resultSelection.Value.Byte);
        }

        public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
        {
            // A value left null is one the selected application does not supply, so it is not
            // sent.
            float? kFactor = null;
            float? mediumDensity = null;
            float? areaCrossSectionM2 = null;
            float? filterChange = null;
            float? filterNew = null;

            if (SelectedApplication is IApplicationKFactor kFactorApp)
            {
                kFactor = kFactorApp.KFactor;
            }
            if (SelectedApplication is IApplicationMediumDensity mediumDensityApp)
            {
                mediumDensity = mediumDensityApp.MediumDensity;
            }
            // Takes precedence over the plain medium density value when both interfaces are
            // implemented.
            if (SelectedApplication is IApplicationMediumDensityWithStdConditions mediumDensityStdCondition)
            {
                mediumDensity = mediumDensityStdCondition.StandardConditions
                    ? mediumDensityStdCondition.StandardMediumDensity
                    : mediumDensityStdCondition.MediumDensity;
            }
            if (SelectedApplication is IApplicationAreaCrossSection areaCrossSectionApp)
            {
                areaCrossSectionM2 = areaCrossSectionApp.AreaCrossSectionM2;
            }
            if (SelectedApplication is IApplicationFilterValues filterValuesApp)
            {
                filterChange = filterValuesApp.FilterChangeValuePa;
                filterNew = filterValuesApp.FilterNewValuePa;
            }

            if (kFactor != null)
            {
                var cmdResult = await ee31.SetKFactorAsync(new SetKFactorCmdParams(kFactor.Value));
                cmdResult.ThrowOnFailure();
            }

            if (mediumDensity != null)
            {
                var cmdResult = await ee31.SetMediumDensityAsync(new SetMediumDensityCmdParams(mediumDensity.Value));
                cmdResult.ThrowOnFailure();
            }

            if (areaCrossSectionM2 != null)
            {
                var cmdResult = await ee31.SetAreaCrossSectionAsync(new SetAreaCrossSectionCmdParams(areaCrossSectionM2.Value));
                cmdResult.ThrowOnFailure();
            }

            // The two filter values are only sent together.
            if (filterChange != null && filterNew != null)
            {
                var cmdResult = await ee31.SetFilterLimitAsync(new SetFilterLimitCmdParams(filterChange.Value, filterNew.Value));
                cmdResult.ThrowOnFailure();
            }

            // Written after the parameters. A null SelectedApplication skips every parameter and
            // throws NullReferenceException here.
            var result = await ee31.SetModeConfAsync(new SetModeConfCmdParams(
                EE31_0xD5_Idx,
                new EE31Value { Byte = (byte)SelectedApplication.Id }));
            result.ThrowOnFailure();
        }
    }
}
