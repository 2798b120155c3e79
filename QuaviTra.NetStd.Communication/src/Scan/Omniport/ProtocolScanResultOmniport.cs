/*
 * Identifies an Omniport gateway on a serial port and opens a protocol session to it. GetAsync
 * first asks WMI whether exactly one working Plug and Play device matches both the port name and
 * the expected USB vendor and product IDs. Only then does it try each serial setting in turn,
 * tunnelling Omniport commands over a UART transmission layer. The first setting that answers
 * GetDeviceInformation successfully yields a result that keeps the still-attached protocol.
 * Sensors is left empty here and is filled later by the caller.
 */
using System.Collections.Generic;
using System.Management;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Scan.Omniport;

public class ProtocolScanResultOmniport
{
#pragma warning disable IDE0079
#pragma warning disable SA1310
    /// <summary>
    /// With the X4 format in the query below, these become the text "VID_0483" and "PID_5740",
    /// matched anywhere in the DeviceID.
    /// </summary>
    private const int _vid = 0x483;
    private const int _pid = 0x5740;
#pragma warning restore SA1310
#pragma warning restore IDE0079

    private ProtocolScanResultOmniport()
    {
    }

    public string? DeviceName { get; private set; }

    public string? DeviceType { get; private set; }

    public IOmniportProtocol? Protocol { get; private set; }

    public string? Serial { get; private set; }

    public ProtocolScanResultOmniportAttachedSensor[]? Sensors { get; internal set; }
    

    internal static async Task<ProtocolScanResultOmniport?> GetAsync(
        string port,
        string? pin,
        IEnumerable<ComPortSettings> settings)
    {
        // Backslashes and single quotes are escaped so the port name stays inside the quoted WQL
        // string literal; a null port gives null, which the interpolation turns into an empty
        // string.
        var escapedPort = port?.Replace("\\", "\\\\").Replace("'", "\\'");
        using (var mos = new ManagementObjectSearcher(
                   @"root\CimV2",
                   $@"SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode = 0 AND Caption LIKE '%{escapedPort}%' AND DeviceID LIKE '%VID_{_vid:X4}%PID_{_pid:X4}%'"))
        using (var moc = mos.Get())
        {
            // No match means no Omniport on this port; more than one match is also treated as not
            // found.
            if (moc.Count != 1)
            {
                return null;
            }
        }

        // Settings are tried in order; a new protocol is built for each one because the previous
        // one is detached after a failed attempt.
        foreach (var setting in settings)
        {
            var protocol = new OmniportProtocol(new TransmissionLayerOmniportTunnel(0,
                TransmissionLayerFactory.GetTransmissionLayerUART(
                    0,
                    port,
                    setting,
                    false)));

            if (!string.IsNullOrEmpty(pin))
            {
                // The PIN result is discarded; a wrong or missing PIN shows up as NeedPin in the
                // device information answer below.
                _ = await protocol.SendCommandAsync<SetPinCodeResult>(new SetPinCode(pin));
            }

            GetDeviceInformationResult result =
                await protocol.SendCommandAsync<GetDeviceInformationResult>(new GetDeviceInformation());
            if (result.Code == OmniportCommandResultCode.Success)
            {
                return new ProtocolScanResultOmniport
                {
                    DeviceName = result.Device,
                    DeviceType = result.Type,
                    Protocol = protocol,
                    Serial = result.Serial
                };
            }

            // The protocol is detached before throwing, so a PIN error stops the remaining
            // settings without leaving the port attached.
            protocol.Detach();

            if (result.Code == OmniportCommandResultCode.NeedPin)
            {
                throw new OmniportNeedsPinException();
            }
        }

        return null;
    }
}
