/*
 * Keeps the current list of serial, MCP2221, I²C, Ethernet, BLE and emulation ports, and raises
 * AvailablePortsUpdated when that list changes. A one-shot timer rebuilds the list about once a
 * second and restarts itself after each run. Adding a handler starts the timer and removing one
 * stops it. A rebuild reuses serial port objects already listed under the same name.
 * Emulation-only mode creates no timer and lists only emulation ports.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Timers;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Devices.Ports;
using HidSharp;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices;

public sealed class EEDeviceManager : IDisposable
{
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(EEDeviceManager));

    /// <summary>
    /// Null in emulation-only mode; AutoReset false keeps runs from overlapping, since each run
    /// re-enables the timer in its finally block.
    /// </summary>
    private readonly Timer _updateTimer;
    private readonly bool _enableEmulation;
    private readonly bool _emulationOnly;

    private readonly HttpClient _httpClient;

    /// <summary>
    /// Set before disposal so that a run still in progress does not re-enable a disposed timer.
    /// </summary>
    private bool _timerDisposed;
    private EventHandler _availableComPortsUpdated;

    /// <summary>
    /// Starts empty, so the constructor's first scan has nothing to reuse.
    /// </summary>
    private IReadOnlyCollection<IDevicePort> _availablePorts = [];

    public EEDeviceManager(bool enableEmulation,HttpClient httpClient, bool emulationOnly = false)
    {
        _emulationOnly = emulationOnly;
        // Emulation-only mode always implies that emulation ports are listed.
        _enableEmulation = enableEmulation|| emulationOnly;
        _httpClient = httpClient;
        // Filled at once, so AvailablePorts holds data before anyone subscribes.
        _availablePorts = GetAvailablePorts();
        if (!emulationOnly)
        {
            _updateTimer = new Timer(1000) { AutoReset = false};
            _updateTimer.Elapsed += UpdateTimer_Elapsed;
        }
    }

    public event EventHandler AvailablePortsUpdated
    {
        add
        {
            _availableComPortsUpdated += value;
            if (_updateTimer != null)
                _updateTimer.Enabled = true;
        }
        // Removing any handler stops polling, even when other handlers remain subscribed.
        remove
        {
            _availableComPortsUpdated -= value;
            if (_updateTimer != null)
                _updateTimer.Enabled = false;
        }
    }

    public IReadOnlyCollection<IDevicePort> AvailablePorts => _availablePorts;

    #region IDisposable Members

    public void Dispose()
    {
        if (_updateTimer != null)
        {
            _updateTimer.Enabled = false;
            _updateTimer.Elapsed -= UpdateTimer_Elapsed;
            _timerDisposed = true;
            _updateTimer.Dispose();
        }
        DevicePortI2C.CloseConnection();
        // Closes the first MCP2221 port in the current list, if any, and does not wait for the
        // close to finish.
        _availablePorts?.Where(p => p is IMCP2221Port)?.Cast<IMCP2221Port>()?.FirstOrDefault()?.CloseAsync();
    }

    #endregion IDisposable Members

    #region Timer

    private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        try
        {
            var comPorts = GetAvailablePorts();
            // The list is replaced and the event raised only when the new sequence differs in
            // elements or order.
            if (!_availablePorts.SequenceEqual(comPorts))
            {
                _availablePorts = comPorts;
                FireAvailableComPortsUpdated();
            }
        }
        catch (Exception x)
        {
            Logger.LogError(x, "UpdateTimer failed");
        }
        finally
        {
            // Runs after failures too, so one failed scan does not stop polling.
            if (!_timerDisposed)
                _updateTimer.Enabled = true;
        }
    }

    private void FireAvailableComPortsUpdated()
    {
        if (_availableComPortsUpdated != null)
        {
            // When a subscriber is a UI object needing marshalling, its handler is raised on its
            // thread, with null arguments.
            foreach (EventHandler handler in _availableComPortsUpdated.GetInvocationList())
            {
                // Handlers not bound to such an object are called directly on the timer thread.
                if (handler.Target is ISynchronizeInvoke a && a.InvokeRequired)
                    a.Invoke(handler, null);
                else
                    handler(this, EventArgs.Empty);
            }
        }
    }

    private ReadOnlyCollection<IDevicePort> GetAvailablePorts()
    {
        // Only serial and MCP2221 entries are candidates for reuse by name.
        var comPorts = _availablePorts.Where(x => x is IDevicePortSerial || x is IMCP2221Port);

        // In emulation-only mode, serial discovery is skipped. Otherwise serial devices come from
        // HidSharp under their file-system names, are matched to existing entries or newly
        // created, and are ordered by the integer derived from the digits in their names.
        var ports = _emulationOnly
            ? []
            : DeviceList.Local.GetSerialDevices()?.Select(x => x.GetFileSystemName())
                .Select(x => comPorts.SingleOrDefault(y => y.Name == x && !typeof(IMCP2221Port).IsInstanceOfType(y.GetType())) ?? new DevicePortSerial {Name = x})
                    .OrderBy(x => StringHelper.ToInt(StringHelper.RemoveAllButDigits(x.Name)))
                    .ToList() ?? [];

        // The other port kinds are appended after the sorted serial ports; each helper also
        // receives the previous list.
        if (!_emulationOnly)
        {
            MCP2221Port.AddIfNotExists(ports, comPorts);
            DevicePortI2C.AddIfNotExists(ports, _availablePorts);
            EthernetPort.AddIfNotExists(ports, _availablePorts, _httpClient);
            DevicePortBLE.AddIfNotExists(ports, _availablePorts);
        }

        // Emulation ports come last, whether or not emulation-only mode is on.
        if (_enableEmulation)
            DevicePortEmulation.AddIfNotExists(ports, _availablePorts);

        return ports.AsReadOnly();
    }

    #endregion Timer
}
