using System.Text;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

/// <summary>
/// get device information from the omni port.
/// </summary>
public class GetDeviceInformation : OmniportCommand<GetDeviceInformationResult>
{
    #region [Omniport Command]

    /// <summary>
    /// The reply is a block of "key: value" lines, split up by the result class.
    /// </summary>
    internal override string Command => "GetDeviceInformation";

    #endregion
}

/// <summary>
/// all the information from the omni port device.
/// </summary>
public class GetDeviceInformationResult : OmniportCommandResult
{
    #region [Properties]

    /// <summary>
    /// the raw string containing the device information.
    /// </summary>
    public string DeviceInformationRaw { get; private set; } = string.Empty;

    /// <summary>
    /// device, for example "Omni Port 40".
    /// </summary>
    public string Device { get; private set; } = string.Empty;

    /// <summary>
    /// type of the device, for example "OMNIPORT40".
    /// </summary>
    public string Type { get; private set; } = string.Empty;

    /// <summary>
    /// serial number of the device.
    /// </summary>
    public string Serial { get; private set; } = string.Empty;

    /// <summary>
    /// version of the device.
    /// </summary>
    public string Version { get; private set; } = string.Empty;

    /// <summary>
    /// version of the device with the stating date.
    /// </summary>
    public string VersionFrom { get; private set; } = string.Empty;

    /// <summary>
    /// first manufacturer string.
    /// </summary>
    public string Manufacturer1 { get; private set; } = string.Empty;

    /// <summary>
    /// second manufacturer string.
    /// </summary>
    public string Manufacturer2 { get; private set; } = string.Empty;

    /// <summary>
    /// the device GUID.
    /// </summary>
    public string GUID { get; private set; } = string.Empty;

    /// <summary>
    /// the operating system within the device.
    /// </summary>
    public string OS { get; private set; } = string.Empty;

    /// <summary>
    /// the file system within the device.
    /// </summary>
    public string FS { get; private set; } = string.Empty;

    /// <summary>
    /// the USB system within the device.
    /// </summary>
    public string USBSystem { get; private set; } = string.Empty;

    /// <summary>
    /// the compiler for the firmware of the device.
    /// </summary>
    public string Compiler { get; private set; } = string.Empty;

    #endregion

    #region [Internal Methods]

    /// <summary>
    /// Emulated reply uses the same line layout and quoting as the device, so the real parser is
    /// exercised; date and GUID change on every call.
    /// </summary>
    internal override void PutEmulationData()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Device: Omniport 40");
        sb.AppendLine("Type: \"OMNIPORT40\"");
        sb.AppendLine("S/N: PDE00001");
        sb.AppendLine("Version: V1.3.0.0");
        sb.AppendLine($"From: {System.DateTime.Now.ToShortDateString()}");
        sb.AppendLine("Manufacturer1: Sample Instruments");
        sb.AppendLine("Manufacturer2: Sample Instruments");
        sb.AppendLine($"GUID: {System.Guid.NewGuid()}");
        sb.AppendLine("\"Operating System\": \"ThreadX\"");
        sb.AppendLine("\"File System\": \"FileX\"");
        sb.AppendLine("\"USB System\": \"USBX\"");
        sb.AppendLine("\"C++ Compiler\": \"GNU C++\"");
        // AppendLine ends lines with the platform newline; values end at CR or LF, so either parses.
        DecodeReceivedData(sb.ToString());
    }

    #endregion

    #region [Protcted Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        // The raw text is stored first because ExtractProperty reads from it.
        DeviceInformationRaw = receivedData;
        // Each key includes the trailing ": ", so "Device: " does not match inside another key.
        // Keys with quotes must match the device's quoting exactly. A missing key gives an empty
        // string.
        Device = ExtractProperty("Device: ");
        Type = ExtractProperty("Type: ");
        Serial = ExtractProperty("S/N: ");
        Version = ExtractProperty("Version: ");
        VersionFrom = ExtractProperty("From: ");
        Manufacturer1 = ExtractProperty("Manufacturer1: ");
        Manufacturer2 = ExtractProperty("Manufacturer2: ");
        GUID = ExtractProperty("GUID: ");
        // For quoted keys the value keeps its quotes, for example "\"ThreadX\"".
        OS = ExtractProperty("\"Operating System\": ");
        FS = ExtractProperty("\"File System\": ");
        USBSystem = ExtractProperty("\"USB System\": ");
        Compiler = ExtractProperty("\"C++ Compiler\": ");
    }

    /// <summary>
    /// Extracts a property
    /// </summary>
    /// <param name="property">the property</param>
    private string ExtractProperty(string property)
    {
        // The first occurrence wins; the value runs to the next CR or LF, or to the end of the text
        // on the last line.
        var firstIndex = DeviceInformationRaw.IndexOf(property);
        if (firstIndex < 0)
            return string.Empty;
        var lastIndex = DeviceInformationRaw.IndexOfAny(new[] { '\r', '\n' }, firstIndex);
        if (lastIndex < 0)
            lastIndex = DeviceInformationRaw.Length;
        // Example: "S/N: PDE00001\r" starts at 0 and its CR is at 13, so the substring starts at 5
        // with length 8, giving "PDE00001".
        if (firstIndex >= 0 && lastIndex > firstIndex)
            return DeviceInformationRaw.Substring(firstIndex + property.Length, lastIndex - firstIndex - property.Length);
        return string.Empty;
    }
    #endregion
}
