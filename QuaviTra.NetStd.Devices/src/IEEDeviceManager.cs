/*
 * Finds devices: it publishes the available COM ports, raises an event when they change, and scans
 * with a given configuration.
 */
using QuaviTra.NetStd.Communication.TransmissionLayer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices
{
    public interface IEEDeviceManager
    {
        event EventHandler AvailableComPortsUpdated;

        IReadOnlyCollection<string> AvailableComPorts { get; }

        /// <summary>
        /// Write-only; callers can set emulation but cannot read it back.
        /// </summary>
        EmulationSettings Emulation { set; }

        Task<IReadOnlyCollection<IEEDevice>> StartScanAsync(IScanConfiguration config);
    }
}
