/*
 * Determines and sets a device's communication mode, which is stored in two places: a
 * mode-configuration byte at EE31_0xD5_Idx and the device's default bus protocol. Reading first
 * picks the list of allowed modes by firmware version. It then looks for the one mode whose
 * configured byte and bus protocol both match the device. Writing always sends the mode byte, but
 * sends the bus protocol only when it differs from the last one read or written. The dictionaries
 * must be set before either call.
 */
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

using System.Collections.Generic;
using Common;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

class CommunicationModeFeature : ICommunicationMode, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.CommunicationMode;
    
    /// <summary>
    /// EE31 Command: 0xD5 Parameter index
    /// Length: 1 Byte
    /// R/W
    /// </summary>
    public byte EE31_0xD5_Idx { get; set; } = 130;

    /// <summary>
    /// Keys are firmware version strings. The read takes the last entry whose version is not above
    /// the device's, so the entries are expected in ascending version order.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyCollection<CommunicationMode>> AvailableModesSinceFwRev { get; set; }

    public IReadOnlyCollection<CommunicationMode> AvailableModes { get; set; }
    
    public BusProtocolType DefaultProtocol { get; private set; }

    public IReadOnlyDictionary<CommunicationMode, EE31Value> EE31_0xD5_Values { get; set; }

    public IReadOnlyDictionary<CommunicationMode, BusProtocolType> EE31_0xE5_Values { get; set; }

    public CommunicationMode SelectedMode { get; set; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        GetFirmwareRevCmdResult fwResult = await ee31.GetFWVersionAsync(GetFirmwareRevCmdParams.FromMain(false));
        fwResult.ThrowOnFailure();
        var fwDevice = VersionFormat.BuildFirmwareVersionCoded(
            fwResult.Major, fwResult.Minor, fwResult.Revision);
        
        // Last throws InvalidOperationException if no key is at or below the device firmware.
        AvailableModes = AvailableModesSinceFwRev.Last(x => VersionFormat.BuildFirmwareVersionCoded(x.Key) <= fwDevice)
                                                 .Value;
        
        GetModeConfCmdResult modeConf = await ee31.GetModeConfAsync(new GetModeConfCmdParams(EE31_0xD5_Idx));
        modeConf.ThrowOnFailure();
        // Several modes may share one byte value, so this is only a candidate set that the bus
        // protocol narrows below.
        IEnumerable<CommunicationMode> possibleModes = EE31_0xD5_Values.Where(x => x.Value.Byte == modeConf.Value.Byte)
                                                                       .Select(x => x.Key);
        GetDefaultBusProtCmdResult defaultBusProtResult = await ee31.GetDefaultBusProtocolAsync(255);
        defaultBusProtResult.ThrowOnFailure();
        DefaultProtocol = defaultBusProtResult.ProtocolType;
        CommunicationMode[] selectedModes = EE31_0xE5_Values.Where(x => x.Value == DefaultProtocol)
                                                            .Select(x => x.Key)
                                                            .Intersect(possibleModes)
                                                            .ToArray();
        // Only a single match is accepted; zero or several matches fall back to the first entry of
        // EE31_0xE5_Values.
        if (selectedModes.Length == 1)
        {
            SelectedMode = selectedModes[0];
        }
        else
        {
            SelectedMode = EE31_0xE5_Values.First().Key;
        }
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        (await ee31.SetModeConfAsync(new SetModeConfCmdParams(EE31_0xD5_Idx,
                                         EE31_0xD5_Values[SelectedMode])))
            .ThrowOnFailure();
        
        // Compared with the protocol from the last read or write, so writing the same mode again
        // skips this second command.
        if (EE31_0xE5_Values[SelectedMode] != DefaultProtocol)
        {
            (await ee31.SetDefaultBusProtocolAsync(EE31_0xE5_Values[SelectedMode], 255))
                .ThrowOnFailure();
            // Updated so that later writes compare against what the device now holds.
            DefaultProtocol = EE31_0xE5_Values[SelectedMode];
        }
    }
}
