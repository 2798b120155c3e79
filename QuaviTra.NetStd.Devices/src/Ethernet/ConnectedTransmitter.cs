/*
 * Represents one transmitter reported by a base station together with the probes attached to it,
 * built either by copying a BaseStationTransmitter's readings under a given serial number or from
 * a probe collection alone.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Devices.Ethernet.Features;

namespace QuaviTra.NetStd.Devices.Ethernet
{
    public class ConnectedTransmitter : BaseStationTransmitter
    {
        public ConnectedTransmitter(string serialNumber)
        {
            this.SerialNumber = serialNumber;
        }

        /// <summary>
        /// Copies the listed readings from model; any member of the base type not listed here keeps
        /// its default value.
        /// </summary>
        public ConnectedTransmitter(string serialNumber, 
            BaseStationTransmitter model) : this(serialNumber)
        {
            Name = model.Name;
            AlertCode = model.AlertCode;
            VersionHw = model.VersionHw;
            VersionFwMajor = model.VersionFwMajor;
            VersionFwMinor = model.VersionFwMinor;
            VersionRadio = model.VersionRadio;
            DevType = model.DevType;
            VoltBattery = model.VoltBattery;
            VoltE2Bus = model.VoltE2Bus;
            UpTime = model.UpTime;
            RssiPct = model.RssiPct;
            RssiVal = model.RssiVal;
            AtaiRetries = model.AtaiRetries;
            TotalTxDur = model.TotalTxDur;
            Age = model.Age;
            UpdateIntervalSecs = model.UpdateIntervalSecs;
            UpdateIntervalSecsNew = model.UpdateIntervalSecsNew;
        }

        /// <summary>
        /// SerialNumber is get-only and set nowhere else, so it stays null when this constructor is
        /// used.
        /// </summary>
        public ConnectedTransmitter(IEnumerable<ConnectedProbe> probes)
        {
            this.Probes = probes;
        }

        public string SerialNumber { get;}

        public IEnumerable<ConnectedProbe> Probes { get; set; }
    }
}
