/*
 * Keeps one shared entry per port name in a static concurrent dictionary, holding a serial port,
 * its last applied settings and a lock. OpenPort creates the port on first use or after ClosePort,
 * reconfigures it (closing it first) when the requested settings differ from the stored ones, and
 * opens it if it is closed. ClosePort disposes the port but keeps the entry, so GetLock keeps
 * returning the same semaphore for that name.
 */
using QuaviTra.NetStd.Communication.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    internal static class ComPortFactory
    {
        private static readonly ILogger Logger = LogManager.GetLogger(nameof(ComPortFactory));
        private static readonly ConcurrentDictionary<string, ComPortProperties> PortInstances = new();

        /// <summary>
        /// Unknown names and entries without a port are ignored. The entry stays with a null port,
        /// so its lock survives and a later OpenPort builds a new port.
        /// </summary>
        public static void ClosePort(string portNr)
        {
            if (PortInstances.TryGetValue(portNr, out var instance) && instance.SerialPort != null)
            {
                if (instance.SerialPort.IsOpen)
                {
                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug("Closing port {port}", instance.PortName);

                    instance.SerialPort.Close();
                }

                instance.SerialPort.Dispose();
                instance.SerialPort = null;
            }
        }

        public static SemaphoreSlim GetLock(string portNr)
        {
            // Creates an entry with no port if none exists, so callers can take the lock before
            // the port is ever opened.
            var instance = PortInstances.GetOrAdd(portNr, new ComPortProperties());
            return instance.Lock;
        }

        public static System.IO.Ports.SerialPort OpenPort(string portNr, ComPortSettings settings)
        {
            // Runs for a new name and also for an entry whose port was cleared; in the second case
            // the existing entry is reused.
            if (!PortInstances.TryGetValue(portNr, out var instance) || instance.SerialPort == null)
            {
                instance = instance ?? new ComPortProperties();

                instance.Settings = (ComPortSettings)settings.Clone();
                instance.SerialPort = new System.IO.Ports.SerialPort()
                {
                    PortName = portNr,
                    BaudRate = settings.Baudrate,
                    Parity = settings.Parity,
                    DataBits = settings.Databits,
                    StopBits = settings.Stopbits,
                    Handshake = settings.Handshake,
                    DtrEnable = true,
                    RtsEnable = true,
                };
                // Fails when the entry already exists, which only skips the log, because the
                // reused entry was filled in place.
                if (PortInstances.TryAdd(portNr, instance))
                {
                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug("Added new port {port}", instance.PortName);
                }

            }

            // Example: a port open at 9600 baud that is requested at 19200 is closed here,
            // updated, and reopened below. DTR and RTS are set only at creation.
            if (!instance.Settings.Equals(settings))
            {
                if (instance.IsOpen)
                {
                    if (Logger.IsEnabled(LogLevel.Debug))
                        Logger.LogDebug("Closing port {port} to apply new settings ({settings})", instance.PortName, settings.ToString());

                    instance.SerialPort.Close();
                }

                instance.SerialPort.BaudRate = settings.Baudrate;
                instance.SerialPort.Parity = settings.Parity;
                instance.SerialPort.DataBits = settings.Databits;
                instance.SerialPort.StopBits = settings.Stopbits;
                instance.SerialPort.Handshake = settings.Handshake;
                instance.Settings = (ComPortSettings)settings.Clone();

                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("Updated settings of port {port} ({settings})", instance.PortName, settings.ToString());
            }

            if (!instance.IsOpen)
            {
                if (Logger.IsEnabled(LogLevel.Debug))
                    Logger.LogDebug("Opening port {port}", instance.PortName);

                instance.SerialPort.Open();
            }

            return instance.SerialPort;
        }
    }
}
