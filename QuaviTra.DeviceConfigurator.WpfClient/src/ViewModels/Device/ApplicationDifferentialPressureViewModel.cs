using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;
using System;
using System.Security.Cryptography;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Represents a view model for a device application for differential pressure measurement
    /// </summary>
    public class ApplicationDifferentialPressureViewModel : ApplicationViewModelBase
    {
        /// <summary>
        /// Kept only alongside the base Application reference; this application has no editable
        /// settings beyond being selectable.
        /// </summary>
        private readonly ApplicationDifferentialPressure differentialPressure;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationDifferentialPressureViewModel"/> class.
        /// </summary>
        /// <param name="differentialPressure">The differential pressure application.</param>
        /// <exception cref="System.ArgumentNullException">differentialPressure is null.</exception>
        public ApplicationDifferentialPressureViewModel(ApplicationDifferentialPressure differentialPressure)
            : base(differentialPressure)
        {
            this.differentialPressure = differentialPressure ?? throw new ArgumentNullException(nameof(differentialPressure));
        }

        protected override string NameKey => "Applications_DifferentialPressure";
    }
}
