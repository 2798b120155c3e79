/*
 * Fallback Ethernet device that holds the base URL, station info and protocol. It supports only
 * the Basic feature, and each base-station feature accessor throws NotSupportedException unless a
 * subclass overrides it.
 */
using System;
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Ethernet
{
    class EthernetDeviceBase : IEthernetDevice
    {
        /// <summary>
        /// Protected so subclasses can build their AvailableFeatures from it; it always starts with
        /// Basic.
        /// </summary>
        protected HashSet<DeviceFeature> _availableFeatures = new HashSet<DeviceFeature>() { DeviceFeature.Basic };

        public EthernetDeviceBase(string baseUrl, BaseStationInfoData infoData, IEthernetProtocol ethernet)
        {
            this.EthernetProtocol = ethernet;
            this.BaseUrl = baseUrl;
            BaseStationInfo = infoData;
        }

        public IEthernetProtocol EthernetProtocol { get; }

        public string BaseUrl { get; set; }

        public BaseStationInfoData BaseStationInfo { get; set; }

        public virtual HashSet<DeviceFeature> AvailableFeatures => _availableFeatures;

        /// <summary>
        /// Throws on access rather than returning null, so callers should check AvailableFeatures
        /// first.
        /// </summary>
        public virtual IBaseStationProbesFeature BaseStationProbes => throw new NotSupportedException();

        public virtual IBaseStationTransmittersFeature BaseStationTransmitters => throw new NotSupportedException();

        public virtual IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => throw new NotSupportedException();
    }
}
