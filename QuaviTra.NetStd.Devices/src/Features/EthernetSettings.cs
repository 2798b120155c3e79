/*
 * Device feature that reads and writes the IPv4 network settings of an EE31 device and checks
 * whether an Ethernet module is present. Reading first queries the Ethernet state to learn whether
 * the DHCP client is active. It then requests the IPv4 configuration for that mode and turns each
 * returned byte sequence into an IPAddress. Writing sends the DHCP flag and all four addresses in
 * one command, so all four must be non-null beforehand.
 */
namespace QuaviTra.NetStd.Devices.Features;

using System;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

internal class EthernetSettings : IEthernetSettings, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.EthernetSettings;

    public bool DynamicIP { get; set; }

    public System.Net.IPAddress? IPv4 { get; set; }

    public System.Net.IPAddress? SubnetMask { get; set; }

    public System.Net.IPAddress? Gateway { get; set; }

    public System.Net.IPAddress? DNSServer { get; set; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        // Ignore EECommand.GetEthernetIPv4ConfAddress,	EECommand.SetEthernetIPv4ConfAddress and EECommand.WifiSelectStateAddress.
        const byte ignoredAddress = 0;

        // Every command in this class receives the same zero address.
        var ethernetState = await ee31.GetEthernetStateAsync(new(ignoredAddress));
        ethernetState.ThrowOnFailure();
        DynamicIP = ethernetState.State.HasFlag(EthernetState.DHCPClientActive);

        // Requests with 1 when DHCP is active and 0 otherwise, so the returned addresses follow
        // the mode just read.
        var ethernetConfig = await ee31.GetEthernetIPv4ConfAsync(new(DynamicIP ? (byte)1 : (byte)0, ignoredAddress));
        ethernetConfig.ThrowOnFailure();
        // IPAddress treats 4 bytes as IPv4 and 16 as IPv6, and throws for any other length.
        IPv4 = new(ethernetConfig.IPv4.ToArray());
        SubnetMask = new(ethernetConfig.SubnetMask.ToArray());
        Gateway = new(ethernetConfig.Gateway.ToArray());
        DNSServer = new(ethernetConfig.DNSServer.ToArray());
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // Ignore EECommand.GetEthernetIPv4ConfAddress,	EECommand.SetEthernetIPv4ConfAddress and EECommand.WifiSelectStateAddress.
        const byte ignoredAddress = 0;

        // GetAddressBytes yields 4 bytes for an IPv4 address, the same form the read produces.
        var ethernetConfig = await ee31.SetEthernetIPv4ConfAsync(new(DynamicIP, IPv4!.GetAddressBytes(), SubnetMask!.GetAddressBytes(), Gateway!.GetAddressBytes(), DNSServer!.GetAddressBytes(), ignoredAddress));
        ethernetConfig.ThrowOnFailure();
    }

    public async Task<bool> IsAvailable(IEE31Protocol ee31)
    {
        // Ignore EECommand.GetEthernetIPv4ConfAddress,	EECommand.SetEthernetIPv4ConfAddress and EECommand.WifiSelectStateAddress.
        const byte ignoredAddress = 0;

        var ethernetState = await ee31.GetEthernetStateAsync(new(ignoredAddress));
        // A failed reply and a missing ModuleAvailable flag both yield false instead of an error.
        return (ethernetState.Code == EECmdResultCode.Success) && ethernetState.State.HasFlag(EthernetState.ModuleAvailable);
    }
}
