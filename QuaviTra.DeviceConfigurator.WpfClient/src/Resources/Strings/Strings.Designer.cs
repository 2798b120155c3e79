namespace QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Access to the texts of Strings.resx; a property for each text the code names directly.
    /// </summary>
    public class Strings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Strings()
        {
        }

        public static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// Culture of the texts read through the properties; null means the UI culture of the thread.
        /// </summary>
        public static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        public static string Auth0_LoginError => ResourceManager.GetString("Auth0_LoginError", resourceCulture);

        public static string Common_Value_Validation => ResourceManager.GetString("Common_Value_Validation", resourceCulture);

        public static string Common_Value_Validation_NewLine => ResourceManager.GetString("Common_Value_Validation_NewLine", resourceCulture);

        public static string DefaultRangeValidationMessage => ResourceManager.GetString("DefaultRangeValidationMessage", resourceCulture);

        public static string DeviceInformation_BACnet_Validation => ResourceManager.GetString("DeviceInformation_BACnet_Validation", resourceCulture);

        public static string DeviceInformation_ExportJsonError => ResourceManager.GetString("DeviceInformation_ExportJsonError", resourceCulture);

        public static string DeviceInformation_ExportSuccess => ResourceManager.GetString("DeviceInformation_ExportSuccess", resourceCulture);

        public static string DeviceInformation_ImportJsonError => ResourceManager.GetString("DeviceInformation_ImportJsonError", resourceCulture);

        public static string DeviceInformation_ImportSuccess => ResourceManager.GetString("DeviceInformation_ImportSuccess", resourceCulture);

        public static string DeviceMenu_MeasurementAveraging => ResourceManager.GetString("DeviceMenu_MeasurementAveraging", resourceCulture);

        public static string DeviceMenu_MeasurementInterval => ResourceManager.GetString("DeviceMenu_MeasurementInterval", resourceCulture);

        public static string DeviceMenu_MeasurementMode => ResourceManager.GetString("DeviceMenu_MeasurementMode", resourceCulture);

        public static string DeviceMenu_MeasurementModeComplex => ResourceManager.GetString("DeviceMenu_MeasurementModeComplex", resourceCulture);

        public static string DeviceMenu_MultiPointAdjustment => ResourceManager.GetString("DeviceMenu_MultiPointAdjustment", resourceCulture);

        public static string DeviceMenu_ResponseTime => ResourceManager.GetString("DeviceMenu_ResponseTime", resourceCulture);

        public static string DeviceProbeDetails_DataPointSelState_All => ResourceManager.GetString("DeviceProbeDetails_DataPointSelState_All", resourceCulture);

        public static string DeviceProbeDetails_DataPointSelState_Subset => ResourceManager.GetString("DeviceProbeDetails_DataPointSelState_Subset", resourceCulture);

        public static string DeviceProbeDetails_DescriptionText => ResourceManager.GetString("DeviceProbeDetails_DescriptionText", resourceCulture);

        public static string DeviceProbeDetails_Measurement_Validation_RegisterAddress => ResourceManager.GetString("DeviceProbeDetails_Measurement_Validation_RegisterAddress", resourceCulture);

        public static string DeviceProbeDetails_ModbusAddress => ResourceManager.GetString("DeviceProbeDetails_ModbusAddress", resourceCulture);

        public static string DeviceProbeSettings_GlobalBusSettings => ResourceManager.GetString("DeviceProbeSettings_GlobalBusSettings", resourceCulture);

        public static string EventLog_ImportedFromFile => ResourceManager.GetString("EventLog_ImportedFromFile", resourceCulture);

        public static string Histogram_Title_PCB => ResourceManager.GetString("Histogram_Title_PCB", resourceCulture);

        public static string Histogram_Title_Probe_RH => ResourceManager.GetString("Histogram_Title_Probe_RH", resourceCulture);

        public static string Histogram_Title_Probe_T => ResourceManager.GetString("Histogram_Title_Probe_T", resourceCulture);

        public static string Histograms_ExportFailed => ResourceManager.GetString("Histograms_ExportFailed", resourceCulture);

        public static string LogData_DownloadFailed => ResourceManager.GetString("LogData_DownloadFailed", resourceCulture);

        public static string LogData_DownloadSuccessfully => ResourceManager.GetString("LogData_DownloadSuccessfully", resourceCulture);

        public static string MainMenu_PortSettings_Ethernet_CustomIpName => ResourceManager.GetString("MainMenu_PortSettings_Ethernet_CustomIpName", resourceCulture);

        public static string MainMenu_PortSettings_Ethernet_DefaultIpName => ResourceManager.GetString("MainMenu_PortSettings_Ethernet_DefaultIpName", resourceCulture);

        public static string MainMenu_PortSettings_Ethernet_Description => ResourceManager.GetString("MainMenu_PortSettings_Ethernet_Description", resourceCulture);

        public static string MeasurementAveraging_AVS701_Description => ResourceManager.GetString("MeasurementAveraging_AVS701_Description", resourceCulture);

        public static string MeasurementAveraging_Description => ResourceManager.GetString("MeasurementAveraging_Description", resourceCulture);

        public static string MultiPointAdjustment_Description => ResourceManager.GetString("MultiPointAdjustment_Description", resourceCulture);

        public static string ProbeSimulation_DescriptionText => ResourceManager.GetString("ProbeSimulation_DescriptionText", resourceCulture);

        public static string ProbeSimulation_Label_BusAddressFactoryDefault => ResourceManager.GetString("ProbeSimulation_Label_BusAddressFactoryDefault", resourceCulture);

        public static string ProbeSimulation_Label_SimulationMeasurementRange => ResourceManager.GetString("ProbeSimulation_Label_SimulationMeasurementRange", resourceCulture);

        public static string TimeSpanValidationMessageDays => ResourceManager.GetString("TimeSpanValidationMessageDays", resourceCulture);

        public static string TimeSpanValidationMessageHours => ResourceManager.GetString("TimeSpanValidationMessageHours", resourceCulture);

        public static string TimeSpanValidationMessageMinutes => ResourceManager.GetString("TimeSpanValidationMessageMinutes", resourceCulture);

        public static string TimeSpanValidationMessageSeconds => ResourceManager.GetString("TimeSpanValidationMessageSeconds", resourceCulture);

        public static string Unlock_ConfirmCode => ResourceManager.GetString("Unlock_ConfirmCode", resourceCulture);

        public static string Validation_Ascii => ResourceManager.GetString("Validation_Ascii", resourceCulture);

        public static string Validation_DifferentMVClass => ResourceManager.GetString("Validation_DifferentMVClass", resourceCulture);

        public static string Validation_StringLength => ResourceManager.GetString("Validation_StringLength", resourceCulture);
    }
}
