/*
 * Shared base for applications that have both a medium density and a standard conditions switch,
 * and ties the two together.
 */
using QuaviTra.NetStd.Devices.Features;
using System;
using System.ComponentModel.DataAnnotations;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public abstract partial class ApplicationMediumDensityViewModelBase<TViewModel, TApplication> : ApplicationViewModelBase<TViewModel>
        where TViewModel : softaware.ViewPort.Core.NotifyPropertyChanged
        where TApplication : IApplicationMediumDensityWithStdConditions, IDifferentialPressureApplication
    {
        private readonly TApplication application;
        private float mediumDensity;
        private bool standardConditions;

        [Range(1, 9999.9999, ErrorMessageResourceType = typeof(Resources.Strings.Strings), ErrorMessageResourceName = "DefaultRangeValidationMessage")]
        public partial float MediumDensity { get; set; }

        public bool StandardConditions
        {
            get
            {
                return standardConditions;
            }
            set
            {
                // On a real change the flag goes to the application first, then the density is
                // reloaded from its StandardMediumDensity through the MediumDensity property, so
                // that property's own setter logic and notifications run.
                if (TrackSetProperty(ref standardConditions, value, nameof(StandardConditions)))
                {
                    application.StandardConditions = value;
                    MediumDensity = application.StandardMediumDensity;
                }
            }
        }
    }
}
