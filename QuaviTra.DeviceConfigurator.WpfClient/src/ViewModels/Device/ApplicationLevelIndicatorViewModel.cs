/*
 * Exposes the medium density of a level indicator application for editing, keeping a local copy
 * that is forwarded to the application object whenever it changes.
 */
using QuaviTra.NetStd.Devices.Features;
using System;
using System.ComponentModel.DataAnnotations;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ApplicationLevelIndicatorViewModel : ApplicationViewModelBase<ApplicationLevelIndicatorViewModel>
    {
        private readonly ApplicationLevelIndicator levelIndicator;
        /// <summary>
        /// Local copy read once from the application in the constructor; the getter returns this
        /// copy rather than the application value.
        /// </summary>
        private float mediumDensity;

        public ApplicationLevelIndicatorViewModel(ApplicationLevelIndicator levelIndicator) 
            : base(levelIndicator)
        {
            this.levelIndicator = levelIndicator ?? throw new ArgumentNullException(nameof(levelIndicator));
            mediumDensity = levelIndicator.MediumDensity;
        }

        /// <summary>
        /// Gets or sets the medium density in kg/m³.
        /// </summary>
        /// <value>
        /// The medium density in kg/m³.
        /// </value>
        [Range(1, 9999.9999, ErrorMessageResourceType=typeof(Resources.Strings.Strings), ErrorMessageResourceName = "DefaultRangeValidationMessage")]
        public float MediumDensity
        {
            get
            {
                return mediumDensity;
            }
            set
            {
                // The application is written only when TrackSetProperty reports a changed value;
                // the Range check runs through the base class validation and does not stop this
                // write.
                if (TrackSetProperty(ref mediumDensity, value, nameof(MediumDensity)))
                {
                    levelIndicator.MediumDensity = value;
                }
            }
        }

        protected override string NameKey => "Applications_LevelIndicator";
    }
}
