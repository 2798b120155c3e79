/*
 * Edits the global probe bus settings so that each UI change is written straight through to the
 * underlying IProbeSettings and its RS485 ComPortSettings. The constructor rejects null settings
 * and builds a fixed header from the initial serial values. InitializeProperties then copies the
 * device values into the tracked properties through their own setters. Every setter uses
 * TrackSetProperty and forwards the value only when that call returns true. Retries and timeout
 * are range-checked against limits read from the settings object.
 */
using System;
using System.IO.Ports;
using System.Linq;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ProbeSettingsViewModel : DirtyHandlingNotifyPropertyChanged<ProbeSettingsViewModel>
    {
        private BaudWithLabel selectedBaud;

        private int selectedDataBit;
        private Parity selectedParity;
        private StopBits selectedStopBit;

        private int nrOfRetries;
        private int timeoutMs;

        public ProbeSettingsViewModel(IProbeSettings probeSettings)
        {
            ProbeSettings = probeSettings ?? throw new ArgumentNullException(nameof(probeSettings));
            // nameof on a member access yields only the member name, "RS485Settings".
            CommunicationSettings = probeSettings.RS485Settings ?? throw new ArgumentNullException(nameof(probeSettings.RS485Settings));
            ComPortSettings = CommunicationSettings.ComPortSettings ?? throw new ArgumentNullException(nameof(ComPortSettings));
            // Built once from the starting values, so later edits do not change it. Example shape:
            // "9600, 8, None, One" inserted into the localized template.
            Header = string.Format(Strings.DeviceProbeSettings_GlobalBusSettings, $"{ComPortSettings.Baudrate}, {ComPortSettings.Databits}, {ComPortSettings.Parity}, {ComPortSettings.Stopbits}");

            InitializeProperties();
        }

        public string Header { get; }

        public BaudWithLabel SelectedBaud
        {
            get => selectedBaud;
            set
            {
                if (TrackSetProperty(ref selectedBaud, value))
                {
                    // The value is written through CommunicationSettings, which the constructor
                    // read from the same RS485 settings as ComPortSettings.
                    CommunicationSettings.ComPortSettings.Baudrate = selectedBaud.Value;
                }
            }
        }

        public int SelectedDataBit
        {
            get => selectedDataBit;
            set
            {
                if (TrackSetProperty(ref selectedDataBit, value))
                {
                    CommunicationSettings.ComPortSettings.Databits = selectedDataBit;
                }
            }
        }

        public Parity SelectedParity
        {
            get => selectedParity;
            set
            {
                if (TrackSetProperty(ref selectedParity, value))
                {
                    CommunicationSettings.ComPortSettings.Parity = selectedParity;
                }
            }
        }

        public StopBits SelectedStopBit
        {
            get => selectedStopBit;
            set
            {
                if (TrackSetProperty(ref selectedStopBit, value))
                {
                    CommunicationSettings.ComPortSettings.Stopbits = selectedStopBit;
                }
            }
        }

        /// <summary>
        /// The validation attribute reads its bounds from the two named properties, so the limits
        /// come from ProbeSettings at validation time.
        /// </summary>
        [DynamicRangeValidation(nameof(NrOfRetriesLowerBound), nameof(NrOfRetriesUpperBound), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public int NrOfRetries
        {
            get => nrOfRetries;
            set
            {
                if (TrackSetProperty(ref nrOfRetries, value))
                {
                    ProbeSettings.NrOfRetries = nrOfRetries;
                }
            }
        }

        public int NrOfRetriesLowerBound => ProbeSettings.NrOfRetriesLimit.Lower;

        public int NrOfRetriesUpperBound => ProbeSettings.NrOfRetriesLimit.Upper;

        [DynamicRangeValidation(nameof(TimeoutMsLowerBound), nameof(TimeoutMsUpperBound), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public int TimeoutMs
        {
            get => timeoutMs;
            set
            {
                if (TrackSetProperty(ref timeoutMs, value))
                {
                    ProbeSettings.TimeoutMs = timeoutMs;
                }
            }
        }

        public int TimeoutMsLowerBound => ProbeSettings.TimeoutMsLimit.Lower;

        public int TimeoutMsUpperBound => ProbeSettings.TimeoutMsLimit.Upper;

        public ICommunicationSettings CommunicationSettings { get; set; }

        private IProbeSettings ProbeSettings { get; set; }

        private ComPortSettings ComPortSettings { get; set; }

        /// <summary>
        /// Assigning through the setters writes the same values back to the settings objects.
        /// SelectedBaud is null when no AvailableBaud entry matches the current baud rate, and
        /// SingleOrDefault throws when more than one matches.
        /// </summary>
        private void InitializeProperties()
        {
            SelectedBaud = CommunicationSettings.AvailableBaud.SingleOrDefault(x => x.Value == ComPortSettings.Baudrate);

            SelectedDataBit = ComPortSettings.Databits;
            SelectedParity = ComPortSettings.Parity;
            SelectedStopBit = ComPortSettings.Stopbits;

            // Retries and timeout go to ProbeSettings itself, not to the serial port settings.
            NrOfRetries = ProbeSettings.NrOfRetries;
            TimeoutMs = ProbeSettings.TimeoutMs;
        }
    }
}
