/*
 * Holds one IPv4 address as four byte octets plus a display name, and provides the built-in
 * default address and a value check against it.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using System.Text.Json.Serialization;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels;


public class IpAddressSetting
{
    #region Properties
    /// <summary>
    /// Each read returns a new instance, so callers can modify the result without affecting others.
    /// </summary>
    [JsonIgnore]
    public static IpAddressSetting DefaultIpAddress { 
        get
        {
            return new IpAddressSetting(){
                Name = Strings.MainMenu_PortSettings_Ethernet_DefaultIpName ?? "",
                PartA = 192,
                PartB = 168,
                PartC = 0,
                PartD = 64
            };
        }
    }
    
    /// <summary>
    /// Excluded from JSON, so only the four octets are serialized.
    /// </summary>
    [JsonIgnore]
    public string Name { get; set; }

    public byte PartA { get; set; }

    public byte PartB { get; set; }

    public byte PartC { get; set; }

    public byte PartD { get; set; }

    #endregion

    #region Methods
    
    #region Public methods
    public static bool IsDefaultIpSetting(IpAddressSetting setting) { 
        // DefaultIpAddress is a new instance on every read, so the values are compared.
        var defaultIpAddress = DefaultIpAddress;
        // A null setting is never the default, and matching octets with a different Name do not
        // count as the default.
        return setting != null && setting.Name == defaultIpAddress.Name
            && setting.PartA == defaultIpAddress.PartA && setting.PartB == defaultIpAddress.PartB
            && setting.PartC == defaultIpAddress.PartC && setting.PartD == defaultIpAddress.PartD;
    }
    
    #endregion
    #endregion
}
