/*
 * Device model for the EE242 base station, which builds its transmitter, probe and
 * connected-device features at construction. It exposes them by overriding the base class's
 * feature accessors, which would otherwise throw NotSupportedException. It also lists these
 * features in AvailableFeatures so callers can check support before using an accessor.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices;
using QuaviTra.NetStd.Devices.Ethernet.Features.Probes;
using QuaviTra.NetStd.Devices.Ethernet.Features.Transmitters;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Ethernet
{
    class EE242BaseStation : EthernetDeviceBase
    {
        private IBaseStationProbesFeature _probes;
        private IBaseStationTransmittersFeature _transmitters;
        private IBaseStationConnectedDevicesFeature _connectedDevices;

        public EE242BaseStation(string baseUrl, BaseStationInfoData infoData, IEthernetProtocol ethernet) 
        : base(baseUrl, infoData, ethernet)
        {
            InitFeatures();
        }

        /// <summary>
        /// Starts from the inherited set, which holds Basic, and appends four features;
        /// CsvDataLogging has no accessor in this class. Append runs again on every read of this
        /// property.
        /// </summary>
        public override HashSet<DeviceFeature> AvailableFeatures => 
                                                _availableFeatures.Append(new DeviceFeature[]
                                                {
                                                    DeviceFeature.BaseStationTransmitters,
                                                    DeviceFeature.BaseStationProbes,
                                                    DeviceFeature.BaseStationConnectedDevices,
                                                    DeviceFeature.CsvDataLogging
                                                });

        public override IBaseStationProbesFeature BaseStationProbes => _probes;

        public override IBaseStationTransmittersFeature BaseStationTransmitters => _transmitters;

        public override IBaseStationConnectedDevicesFeature BaseStationConnectedDevices => _connectedDevices;

        private void InitFeatures()
        {
            // All three features share this device's protocol and base URL, and because this runs
            // from the constructor the accessors are non-null once construction ends.
            _transmitters = new BaseStationTransmittersFeature(EthernetProtocol, BaseUrl);
            _probes = new BaseStationProbesFeature(EthernetProtocol, BaseUrl);
            _connectedDevices = new BaseStationConnectedDevicesFeature(EthernetProtocol, BaseUrl);
        }

    }
}
