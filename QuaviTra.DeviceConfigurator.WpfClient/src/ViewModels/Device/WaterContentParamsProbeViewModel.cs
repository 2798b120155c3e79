/*
 * Overrides only the sync step of the water-content view model, whose loading and editing it
 * reuses. SyncConfigurationAsync passes GetWaterContentParameter() and the probe configuration
 * given to the constructor to SetProbeWaterContentParamsAsync, then clears the change flags.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;

using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// View model wrapper around <see cref="IWaterContentParamsAB"/> with ability to
    /// safe changed data, with capabilty to send changed data back to InfraChip / Probe instead of device.
    /// </summary>
    public class WaterContentParamsProbeViewModel : WaterContentParamsViewModel
    {
        #region private fields

        /// <summary>
        /// Identifies the target probe for every sync; it is required, so the constructor rejects
        /// null.
        /// </summary>
        private readonly IProbeConfiguration probeConfiguration;

        #endregion private fields

        #region ctor

        public WaterContentParamsProbeViewModel(
            IWaterContentParamsAB waterContentParams, 
            IProbeConfiguration probeConfiguration,
            IEEDevice device, 
            IUserInteractionProvider userInteractionProvider, 
            ApplicationSettings applicationSettings) 
            : base(device, userInteractionProvider, applicationSettings, waterContentParams)
        {
            this.probeConfiguration = probeConfiguration ?? throw new ArgumentNullException(nameof(probeConfiguration));
        }

        #endregion ctor

        #region functions

        public async override Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync WaterContentParams (probe):");
            logger.LogInformation($"{nameof(IWaterContentParamsAB)}: {GetWaterContentParameter()}");

            // GetWaterContentParameter() is called again here, separately from the call in the log
            // line.
            await device.SetProbeWaterContentParamsAsync(probeConfiguration, GetWaterContentParameter());


            logger.LogInformation("Sync WaterContentParams (probe) successfully completed");

            // Runs only after the probe write has completed, so a failed write keeps the changes
            // pending.
            ClearChanges();
        }

        #endregion functions
    }
}
