using System.IO.Ports;
using System.Text.Json.Serialization;
using QuaviTra.NetStd.Communication;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels
{
    /// <summary>
    /// One row of the scan settings of a serial port: the port settings and whether they are scanned.
    /// </summary>
    public class MenuPortSetting : NotifyPropertyChanged
    {
        private bool isChecked;

        /// <summary>
        /// For the settings file.
        /// </summary>
        public MenuPortSetting()
            : this(new ComPortSettings())
        {
        }

        public MenuPortSetting(ComPortSettings comPortSettings)
        {
            ComPortSettings = comPortSettings;
        }

        /// <summary>
        /// Copies a row, so the copy can be edited without changing the original.
        /// </summary>
        public MenuPortSetting(MenuPortSetting other)
            : this((ComPortSettings)other.ComPortSettings.Clone())
        {
            isChecked = other.IsChecked;
        }

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value);
        }

        public ComPortSettings ComPortSettings { get; set; }

        [JsonIgnore]
        public int Baudrate
        {
            get => ComPortSettings.Baudrate;
            set
            {
                ComPortSettings.Baudrate = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public int Databits
        {
            get => ComPortSettings.Databits;
            set
            {
                ComPortSettings.Databits = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public Parity Parity
        {
            get => ComPortSettings.Parity;
            set
            {
                ComPortSettings.Parity = value;
                RaisePropertyChanged();
            }
        }

        [JsonIgnore]
        public StopBits Stopbits
        {
            get => ComPortSettings.Stopbits;
            set
            {
                ComPortSettings.Stopbits = value;
                RaisePropertyChanged();
            }
        }
    }
}
