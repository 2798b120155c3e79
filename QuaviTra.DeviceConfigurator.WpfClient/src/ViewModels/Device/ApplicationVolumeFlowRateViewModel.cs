using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;
using System;
using System.ComponentModel.DataAnnotations;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Represents a view model for a device application which calculates the volume flow rate
    /// </summary>
    public class ApplicationVolumeFlowRateViewModel : ApplicationMediumDensityViewModelBase<ApplicationVolumeFlowRateViewModel, ApplicationVolumeFlowRate>
    {
        private readonly ApplicationVolumeFlowRate volumeFlowRate;
        private float kFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationVolumeFlowRateViewModel"/> class.
        /// </summary>
        /// <param name="volumeFlowRate">The volume flow rate application.</param>
        /// <exception cref="System.ArgumentNullException">volumeFlowRate is null.</exception>
        public ApplicationVolumeFlowRateViewModel(ApplicationVolumeFlowRate volumeFlowRate) 
            : base(volumeFlowRate)
        {
            this.volumeFlowRate = volumeFlowRate ?? throw new ArgumentNullException(nameof(volumeFlowRate));
            kFactor = volumeFlowRate.KFactor;
        }

        /// <summary>
        /// Gets or sets the k factor value.
        /// </summary>
        /// <value>
        /// The k factor value.
        /// </value>
        [Range(0, 100000, ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "DefaultRangeValidationMessage")]
        public float KFactor
        {
            get
            {
                return kFactor;
            }
            set
            {
                if (TrackSetProperty(ref kFactor, value, nameof(KFactor)))
                {
                    volumeFlowRate.KFactor = value;
                }
            }
        }

        /// <summary>
        /// Gets the resource key to be localized.
        /// </summary>
        /// <value>
        /// The resource key to be localized.
        /// </value>
        protected override string NameKey => "Applications_VolumeFlowRate";
    }
}
