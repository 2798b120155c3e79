/*
 * Offers one Ethernet device port that probes a caller-set list of addresses and turns each device
 * that answers into an EEComplexDeviceEthernet. The port list builder calls AddIfNotExists, the
 * caller fills AddressesToScan, and StartScanAsync then scans through the EthernetProtocol built
 * on the shared HttpClient.
 */
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Scan;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Ethernet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ports;
internal class EthernetPort : IEthernetPort
{
    public List<string> AddressesToScan { get; set; }

    public IEthernetProtocol EthernetProtocol { get; init; }

    public string Name => Globals.GetLocalizedString(AppResources.DevicePort_Ethernet) ?? "";

    public string AdditionalInfo { get; set; }

    public string DevicePin { get; set; }

    private EthernetPort()
    {

    }

    public static void AddIfNotExists(List<IDevicePort> portList, IReadOnlyCollection<IDevicePort> availablePorts, System.Net.Http.HttpClient client)
    {
        // Reuses the Ethernet port already in availablePorts, so its addresses and protocol
        // survive a list refresh; SingleOrDefault throws if more than one is present.
        portList.Add(availablePorts.SingleOrDefault(e => e is IEthernetPort)
                            ?? new EthernetPort()
                            {
                                EthernetProtocol = new EthernetProtocol(client),
                            });

    }

    public async Task<IReadOnlyCollection<IEEDevice>> StartScanAsync()
    {
        // A null list means there is nothing to probe, so an empty result is returned without
        // touching the network.
        if (this.AddressesToScan == null)
        {
            return new List<IEEDevice>();
        }

        var devices = (await DeviceScan.StartEthernetAsync(this.EthernetProtocol, this.AddressesToScan)).Ethernet;

        // Devices are created concurrently, and Task.WhenAll keeps the results in the same order
        // as the scan results.
        IEthernetDevice[] result = await Task.WhenAll(devices.Select(d => EEDeviceFactory.CreateDeviceAsync(d.BaseUrl,
                                                                                                     d.InfoData,
                                                                                                     d.EthernetProtocol)));

        List<IEEDevice> returnList = new List<IEEDevice>();

        if (result is not null && result.Any())
        {
            foreach (var item in result)
            {
                returnList.Add(new EEComplexDeviceEthernet(item));
            }
        }

        return returnList;

    }
}
