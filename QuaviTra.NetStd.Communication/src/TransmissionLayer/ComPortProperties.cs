/*
 * Holds the per-name state that ComPortFactory keeps: an optional serial port, its settings and a
 * single-holder semaphore. PortName and IsOpen fall back to empty and false while no port exists.
 */
using System.IO.Ports;
using System.Threading;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    internal class ComPortProperties
    {
        public System.IO.Ports.SerialPort? SerialPort { get; set; }
        public string PortName => SerialPort?.PortName ?? string.Empty;
        public bool IsOpen => SerialPort?.IsOpen ?? false;

        public int OpenCount { get; set; }
        public SemaphoreSlim Lock { get; } = new SemaphoreSlim(1, 1);
        public ComPortSettings Settings { get; set; }
    }
}
