/*
 * Keeps a list of the device's customer calibration entries and refreshes it whenever the language
 * changes or the device reports a change to its customer calibration or measurement values. The
 * list stays null until InitializeCustomerCalibrationsAsync is first called.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class CustomerAdjustmentInfoViewModel : LocalizationViewModelBase
    {
        private readonly IEEDevice device;

        public CustomerAdjustmentInfoViewModel(IEEDevice device)
        {
            this.device = device;
            // The device's PropertyChanged subscription is removed in Dispose.
            this.device.PropertyChanged += this.DevicePropertyChanged;
        }

        public IReadOnlyCollection<ICalibrationInfo> CustomerCalibrations { get; private set; }

        public async Task InitializeCustomerCalibrationsAsync()
        {
            this.CustomerCalibrations = await this.device.GetCalibrationInfoAsync();
            this.RaisePropertyChanged(nameof(this.CustomerCalibrations));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.device != null)
            {
                this.device.PropertyChanged -= this.DevicePropertyChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Reloading after a language change reads the calibration entries again, so any text the
        /// device returns can follow the new language.
        /// </summary>
        protected override async void LanguageChanged()
        {
            base.LanguageChanged();
            if (this.device != null)
            {
                await this.InitializeCustomerCalibrationsAsync();
            }
        }

        private async void DevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IEEDevice.CustomerCalibration) || e.PropertyName == nameof(IEEDevice.MeasurementValues))
            {
                // Dispatcher.Invoke runs the reload on the UI thread and hands back its task,
                // which is then awaited, so the collection is replaced and announced from the
                // dispatcher thread.
                await Application.Current.Dispatcher.Invoke(this.InitializeCustomerCalibrationsAsync);
            }
        }
    }
}
