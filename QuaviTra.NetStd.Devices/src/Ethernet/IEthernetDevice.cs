/*
 * Common view of an Ethernet-connected base station, covering its address, station info, protocol,
 * supported features and feature accessors. A factory picks the device class from the reported
 * model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Ethernet
{
    public interface IEthernetDevice
    {
        string BaseUrl { get; }
        BaseStationInfoData BaseStationInfo { get; }
        IEthernetProtocol EthernetProtocol { get; }
        HashSet<DeviceFeature> AvailableFeatures { get; }

        IBaseStationProbesFeature BaseStationProbes { get; }
        IBaseStationTransmittersFeature BaseStationTransmitters { get; }
        IBaseStationConnectedDevicesFeature BaseStationConnectedDevices { get; }


        public static async Task<IEthernetDevice> Create(string baseUrl, 
            BaseStationInfoData infoData,
            IEthernetProtocol ethernet)
        {
            return await 
                Task<EthernetDeviceBase>.Run(() => { 
                
                // The match is exact and case-sensitive: only a Model equal to EE242 gets the
                // feature-rich class, and any other value, including null, yields a device that
                // supports just Basic. A null infoData throws inside the task, and the exception
                // surfaces at the await.
                if(infoData.Model == "EE242" )
                {
                    return new EE242BaseStation(baseUrl, infoData, ethernet);
                }
                else
                {
                    return new EthernetDeviceBase(baseUrl, infoData, ethernet); 
                }
                    } );
        }
    }
}
