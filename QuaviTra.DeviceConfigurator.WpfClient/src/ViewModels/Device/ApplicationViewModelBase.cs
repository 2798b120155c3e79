using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Class declaration of the application view model
    /// </summary>
    /// <typeparam name="TViewModel">The type of the view model.</typeparam>
    /// <seealso cref="QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.ApplicationViewModelBase" />
    public abstract class ApplicationViewModelBase<TViewModel> : ApplicationViewModelBase, IDataErrorInfo where TViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationViewModelBase{TViewModel}"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        protected ApplicationViewModelBase(IDifferentialPressureApplication application)
            : base(application)
        {
            // The cast yields null if the concrete class is not TViewModel, so each subclass must
            // pass itself as its own type argument.
            ValidationHandler = new ValidationHandler<TViewModel>(this as TViewModel);
        }

        /// <summary>
        /// Gets the validation provider.
        /// </summary>
        /// <value>
        /// The validation provider.
        /// </value>
        public ValidationHandler<TViewModel> ValidationHandler { get; }

        /// <summary>
        /// Gets the a summary of all errors existing on the view model.
        /// </summary>
        /// <value>
        /// A summary of all errors existing on the view model.
        /// </value>
        public string Error => ValidationHandler.Error;

        /// <summary>
        /// Gets a error message indicating what is wrong with the specified property name.
        /// </summary>
        /// <value>The error message for the specified property name, or empty string if there is no error.</value>
        /// <param name="columnName">Name of the property to retrieve the error for.</param>
        public string this[string columnName] => ValidationHandler[columnName];
    }

    /// <summary>
    /// Represents a view model for device applications.
    /// </summary>
    /// <seealso cref="QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.LocalizationViewModelBase" />
    public abstract class ApplicationViewModelBase : LocalizationViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationViewModelBase"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <exception cref="ArgumentNullException">application is null.</exception>
        public ApplicationViewModelBase(IDifferentialPressureApplication application)
        {
            // Kept as the device object itself, so selection can be matched by reference against
            // the device's selected application.
            Application = application ?? throw new ArgumentNullException(nameof(application));
        }

        /// <summary>
        /// Gets the device application.
        /// </summary>
        /// <value>
        /// The device application.
        /// </value>
        public IDifferentialPressureApplication Application { get; }

        /// <summary>
        /// Gets the application name.
        /// </summary>
        /// <value>
        /// The application name.
        /// </value>
        public string Name => FromTranslation(NameKey, nameof(Name));

        /// <summary>
        /// Gets the resource key to be localized.
        /// </summary>
        /// <value>
        /// The name key to be localized.
        /// </value>
        protected abstract string NameKey { get; }
    }
}
