/*
 * Contract for a base station feature that exposes connected transmitters: callers fetch the list
 * asynchronously or subscribe to an event that carries updated lists.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices
{
    public interface IBaseStationConnectedDevicesFeature
    {
        event EventHandler<IEnumerable<ConnectedTransmitter>> ConnectedDeviceDataChanged;

        void FireConnectedDeviceDataChanged( IEnumerable<ConnectedTransmitter> data );

        Task<IEnumerable<ConnectedTransmitter>> GetConnectedDevicesAsync();
    }
}
