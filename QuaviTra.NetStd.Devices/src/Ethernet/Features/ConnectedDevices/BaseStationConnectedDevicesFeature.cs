/*
 * Joins the base station's transmitter list and probe list into ConnectedTransmitter objects, each
 * carrying the probes whose SerNrTransmitter matches its serial number. It also offers an event
 * that carries such a list to subscribers, raised only when FireConnectedDeviceDataChanged is
 * called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Ethernet.Features.ConnectedDevices
{
    public class BaseStationConnectedDevicesFeature : BaseStationFeatureBase,
                                                      IBaseStationConnectedDevicesFeature
    {
        public BaseStationConnectedDevicesFeature(IEthernetProtocol ethernetProtocol,
                                                  string baseUrl) : base(ethernetProtocol, baseUrl)
        {
        }

        public event EventHandler<IEnumerable<ConnectedTransmitter>> ConnectedDeviceDataChanged;

        /// <summary>
        /// Raises the change event. If a subscriber's target implements ISynchronizeInvoke and
        /// needs marshalling, its call goes to that target's thread. Otherwise it runs on the
        /// current thread.
        /// </summary>
        public void FireConnectedDeviceDataChanged(IEnumerable<ConnectedTransmitter> data)
        {
            ConnectedDeviceDataChanged.RaiseEach(this, data);
        }

        /// <summary>
        /// Issues two requests one after the other, transmitters first and then probes, and awaits
        /// each; an exception from either propagates out of this task.
        /// </summary>
        public async Task<IEnumerable<ConnectedTransmitter>> GetConnectedDevicesAsync()
        { 
            var transmitters = await Communication.Protocol.Ethernet.Commands.Transmitters.GetTransmittersAsync(EthernetProtocol, BaseUrl);
            var probes = await Communication.Protocol.Ethernet.Commands.Probes.GetProbesAsync(EthernetProtocol, BaseUrl);

            var connectedTransmitters = new List<ConnectedTransmitter>();
            // If either dictionary is null or empty the result is an empty list, so transmitters
            // are not reported when no probes exist.
            if (transmitters?.Count > 0 && probes?.Count > 0)
            {
                foreach (KeyValuePair<string, BaseStationTransmitter> transmitter in transmitters)
                {
                    var item = new ConnectedTransmitter(transmitter.Key, transmitter.Value);
                    if (item != null)
                    {
                        // For example, with transmitters T1 and T2 and probes P1 and P2 that both
                        // have SerNrTransmitter T1, T1 gets P1 and P2, each tagged with T1's name,
                        // and T2 is still added with an empty probe list.
                        item.Probes = probes.Where(p => p.Value.SerNrTransmitter.Equals(transmitter.Key))
                                            .Select(p => new ConnectedProbe(p.Key, transmitter.Value.Name, p.Value){SerialNr = p.Key})
                                            .ToList();

                        connectedTransmitters.Add(item);
                    }
                }
            }

            return connectedTransmitters;
        }
    }
}
