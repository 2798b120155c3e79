/*
 * Probe reading extended with its own serial number and the name of the transmitter it is attached
 * to, so a probe can be shown without looking up its transmitter.
 */
using QuaviTra.NetStd.Communication.Protocol.Ethernet;

namespace QuaviTra.NetStd.Devices.Ethernet.Features
{
    public class ConnectedProbe : BaseStationProbe
    {
        public ConnectedProbe(string serial,
                              string connectedTransmitterName)
        {
            SerialNr = serial;
            ConnectedTransmitterName = connectedTransmitterName;
        }

        /// <summary>
        /// Copies the listed readings from data after the chained constructor has set the serial
        /// and transmitter name; members not listed keep their defaults.
        /// </summary>
        public ConnectedProbe(string serial, string connectedTransmitterName,
        BaseStationProbe data) : this(serial, connectedTransmitterName)
        {
            this.AlertCode       = data.AlertCode;
            this.NE2PortPos      = data.NE2PortPos;
            this.ProbeType       = data.ProbeType;
            this.ProbeSubType    = data.ProbeSubType;
            this.SerNrTransmitter= data.SerNrTransmitter;
            this.Age             = data.Age;
            this.UpdateIntervalSecs = data.UpdateIntervalSecs;
            this.MeasVals        = data.MeasVals;
        }

        public string SerialNr { get; set; }
        public string ConnectedTransmitterName { get; }
    }
}
