/*
 * Keeps the medium density in a field, copied from the application at construction, and writes
 * each tracked change back to the application.
 */
using QuaviTra.NetStd.Devices.Features;
using System;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public abstract partial class ApplicationMediumDensityViewModelBase<TViewModel, TApplication>
    {
        protected ApplicationMediumDensityViewModelBase(TApplication application)
            : base(application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            // Starting values come from the application, and later edits reach it only through the
            // MediumDensity setter.
            mediumDensity = application.MediumDensity;
            standardConditions = application.StandardConditions;
        }

        public partial float MediumDensity
        {
            get
            {
                return mediumDensity;
            }
            set
            {
                // The application is written only when TrackSetProperty returns true, so a false
                // return leaves it unchanged.
                if (TrackSetProperty(ref mediumDensity, value, nameof(MediumDensity)))
                {
                    application.MediumDensity = value;
                }
            }
        }
    }
}
