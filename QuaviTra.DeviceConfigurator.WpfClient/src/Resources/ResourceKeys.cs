/*
 * Defines resource key constants in four static classes across several namespaces. Each constant's
 * value is its own name, taken with nameof, so the key string always equals the identifier. The
 * keys name texts in Strings.resx, which are read through Strings.ResourceManager. A key with no
 * text there gives no text, and OEMLoader.ResolveResource then falls back to the key itself.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.Resources
{
    /// <summary>
    /// Keys of help texts in <see cref="Strings.Strings"/>.
    /// </summary>
    public static class HelpTextResources
    {
        /// <summary>
        /// The value is the identifier's own text, so it must match an entry name in the resource
        /// file exactly.
        /// </summary>
        public const string InterfaceSettings_ModbusMap_Description = nameof(InterfaceSettings_ModbusMap_Description);
    }
}

namespace QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings
{
    /// <summary>
    /// Keys of <see cref="Strings"/> named by the screens.
    /// </summary>
    public static class ResourceStrings
    {
        /// <summary>
        /// The constants are sorted by name in ordinal order, which puts an underscore after
        /// capital letters.
        /// </summary>
        public const string DeviceMenu_EventLog = nameof(DeviceMenu_EventLog);
        public const string DeviceMenu_FactoryReset = nameof(DeviceMenu_FactoryReset);
        public const string DeviceMenu_HeatingMode = nameof(DeviceMenu_HeatingMode);
        public const string DeviceMenu_Histograms = nameof(DeviceMenu_Histograms);
        public const string EventLog_Description = nameof(EventLog_Description);
        public const string FactorySettings_ProbeSimulation_Description = nameof(FactorySettings_ProbeSimulation_Description);
        public const string FactorySettings_Probe_Description = nameof(FactorySettings_Probe_Description);
        public const string HeatingMode_EE260_Description = nameof(HeatingMode_EE260_Description);
        public const string HeatingMode_EE872_Description = nameof(HeatingMode_EE872_Description);
        public const string HeatingMode_HTS801_Description = nameof(HeatingMode_HTS801_Description);
        public const string Histograms_Description = nameof(Histograms_Description);
    }
}

namespace QuaviTra.DeviceConfigurator.WpfClient
{
    /// <summary>
    /// Keys of <see cref="Resources.Strings.Strings"/> chosen at run time.
    /// </summary>
    public static class TranslationKeys
    {
        /// <summary>
        /// Renaming one of these constants also changes the key that is looked up, so the resource
        /// entry must be renamed with it.
        /// </summary>
        public const string Common_Bus_Address = nameof(Common_Bus_Address);
        public const string Common_Modbus_Address = nameof(Common_Modbus_Address);
        public const string Common_Node_ID = nameof(Common_Node_ID);
        public const string CustomModbusMap_Unused = nameof(CustomModbusMap_Unused);
        public const string DeviceMenu_InterfaceSettings = nameof(DeviceMenu_InterfaceSettings);
    }
}

namespace QuaviTra.DeviceConfigurator.WpfClient.Properties
{
    /// <summary>
    /// Keys of the port help texts in <see cref="Resources.Strings.Strings"/>.
    /// </summary>
    public static class HelpResources
    {
        /// <summary>
        /// This class sits in the Properties namespace, yet its key names a text in the same
        /// Strings resource.
        /// </summary>
        public const string PortSettings_Description = nameof(PortSettings_Description);
    }
}
