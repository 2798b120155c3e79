/*
 * Builds the device's applications page: it reads the differential pressure application settings
 * from the device, wraps each available application in the view model matching its runtime type,
 * and preselects the one the device reports as selected. The child view models write edits
 * straight into the application objects of that settings object, so sync only has to store the
 * selected application and send the whole settings object back. Change tracking and validation
 * state come from this view model plus the currently selected child.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Represents a view model for the device applications
    /// </summary>
    public class  ApplicationsViewModel : DeviceDetailViewModelBase
    {
        private ApplicationViewModelBase selectedApplicationViewModel;
        /// <summary>
        /// Settings object fetched during initialization and sent back during sync; it holds the
        /// application objects the child view models edit.
        /// </summary>
        private IDifferentialPressureApplications differentialPressureApplications;
        /// <summary>
        /// Only handed to the air velocity view model, which stores its tube shape choice there.
        /// </summary>
        private readonly ApplicationSettings applicationsSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationsViewModel" /> class.
        /// </summary>
        /// <param name="comDeviceManager">The com device manager.</param>
        /// <param name="applicationsSettings">The applications settings.</param>
        public ApplicationsViewModel(IComDeviceManager comDeviceManager, ApplicationSettings applicationsSettings) :
            base(comDeviceManager)
        {
            this.applicationsSettings = applicationsSettings ?? throw new ArgumentNullException(nameof(applicationsSettings));
        }

        /// <summary>
        /// this view model contains help content lines to be displayed in the application
        /// </summary>
        public override IEnumerable<HelpTextLine> HelpTextLines => new[]
        {
            new HelpTextHeaderLine { TextResourceKey = LabelKey },
            new HelpTextLine { TextResourceKey = "ApplicationSettings_Description" }
        };

        /// <summary>
        /// Gets the available application settings
        /// </summary>
        public IEnumerable<ApplicationViewModelBase> AvailableApplicationViewModels { get; set; }

        /// <summary>
        /// Gets or sets the selected application view model.
        /// </summary>
        public ApplicationViewModelBase SelectedApplicationViewModel
        {
            get
            {
                return selectedApplicationViewModel;
            }
            set
            {
                // Goes through TrackSetProperty, so picking another application counts as a change
                // of this view model.
                TrackSetProperty(ref selectedApplicationViewModel, value, nameof(SelectedApplicationViewModel));
            }
        }

        /// <summary>
        /// Counts changes in the selected child only; edits made in another child before switching
        /// the selection are not included here.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData || selectedApplicationViewModel.HasChangedData;

        /// <summary>
        /// Gets a value indicating whether this instance has validation errors.
        /// </summary>
        public override bool HasValidationErrors => !string.IsNullOrEmpty((selectedApplicationViewModel as IDataErrorInfo)?.Error);

        /// <summary>
        /// Gets the label text key to be displayed in the navigation
        /// </summary>
        protected override string LabelKey => "DeviceMenu_Applications";

        protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.DifferentialPressureApplications };

        public override void ClearChanges()
        {
            // Clears this view model's own tracking and the selected child's, matching what
            // HasChangedData checks.
            base.ClearChanges();
            selectedApplicationViewModel.ClearChanges();
        }

        /// <summary>
        /// Nothing happens synchronously; all setup is in InitializeViewModelAsync.
        /// </summary>
        public override void InitializeViewModel()
        {
        }

        public override async Task InitializeViewModelAsync()
        {
            var diffPressureApplications = await Device?.GetDifferentialPressureApplicationSettingsAsync();
            this.differentialPressureApplications = diffPressureApplications;
            var availableApplications = new List<ApplicationViewModelBase>();
            foreach (var application in differentialPressureApplications.AvailableApplications)
            {
                switch (application)
                {
                    case ApplicationDifferentialPressure dp:
                        availableApplications.Add(new ApplicationDifferentialPressureViewModel(dp));
                        break;
                    case ApplicationFilterMonitoring fm:
                        availableApplications.Add(new ApplicationFilterMonitoringViewModel(fm));
                        break;
                    case ApplicationLevelIndicator li:
                        availableApplications.Add(new ApplicationLevelIndicatorViewModel(li));
                        break;
                    case ApplicationVolumeFlowRate vf:
                        availableApplications.Add(new ApplicationVolumeFlowRateViewModel(vf));
                        break;
                    case ApplicationAirVelocity vf:
                        availableApplications.Add(new ApplicationAirVelocityViewModel(vf, applicationsSettings));
                        break;
                    // Any type not listed aborts initialization with NotSupportedException, so one
                    // unknown application makes the whole page fail to load.
                    default:
                        throw new NotSupportedException($"Unknown application type: {application.GetType()}");
                }
            }
            AvailableApplicationViewModels = availableApplications;
            // Matching uses reference equality against the device's selected application;
            // SingleOrDefault throws on more than one match, and the fallback First throws if the
            // list is empty. The field is assigned directly, so the initial selection is not
            // tracked as a change.
            selectedApplicationViewModel = AvailableApplicationViewModels.SingleOrDefault(x => x.Application == differentialPressureApplications.SelectedApplication)
                ?? AvailableApplicationViewModels.First();
        }

        /// <summary>
        /// Performs the synchronization between view model and data model
        /// </summary>
        /// <param name="logger">The specific logger.</param>
        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            // Before initialization there is no settings object to send, so sync does nothing.
            if (!IsInitialized)
            {
                return;
            }

            try
            {
                logger.LogInformation("Sync ApplicationsViewModel started ...");
                // The selection must be copied into the settings object before it is sent, since
                // the device receives only that object.
                differentialPressureApplications.SelectedApplication = selectedApplicationViewModel.Application;
                await Device.SetDifferentialPressureApplicationSettingsAsync(differentialPressureApplications);
                logger.LogInformation("Sync ApplicationsViewModel successfully completed");
                // Changes are cleared only after a successful send; on failure the exception is
                // logged and rethrown, leaving them marked as changed.
                ClearChanges();
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "Sync ApplicationsViewModel aborted");
                throw;
            }
        }
    }
}
