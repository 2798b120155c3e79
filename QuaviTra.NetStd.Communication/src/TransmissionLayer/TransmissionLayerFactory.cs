using System.Net;
using System.Net.Sockets;
using Plugin.BluetoothLE;

#nullable enable
namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Provides methods to create transmission layers for several interfaces.
    /// </summary>
    public static class TransmissionLayerFactory
    {
        /// <summary>
        /// Creates transmission layer interface for UART interface.
        /// </summary>
        /// <param name="busAddr">Bus address of the USB HLK.</param>
        /// <param name="port">Port device name (e.g. COM1, /dev/ttyUSB0, ...).</param>
        /// <param name="settings">Settings for the UART port device.</param>
        /// <param name="isUniAdapter">Specifies whether the device is an unidirectional adapter (i.e. connected to TxD pin of the device).</param>
        /// <returns>TransmissionLayerUART.</returns>
        public static ITransmissionLayerUART GetTransmissionLayerUART(ushort busAddr, string port, ComPortSettings settings, bool isUniAdapter = false) =>
            new TransmissionLayerUART(busAddr, port, settings, isUniAdapter);

        /// <summary>
        /// Creates transmission layer interface for a BluetoothLE device.
        /// </summary>
        /// <param name="device">The BluetoothLE device.</param>
        /// <returns>TransmissionLayerBLE.</returns>
        public static ITransmissionLayer GetTransmissionLayerBLE(IDevice device) =>
            new TransmissionLayerBLE(device);

        /// <summary>
        /// Creates transmission layer interface for emulation.
        /// </summary>
        /// <param name="emulationSettings">Settings for the emulation.</param>
        /// <returns>TransmissionLayerEmulation.</returns>
        public static ITransmissionLayer GetTransmissionLayerEmulation(EmulationSettings emulationSettings) =>
            new TransmissionLayerEmulation(emulationSettings);

        /// <summary>
        /// Creates a transmission layer that sends and receives through the given UDP client and
        /// only accepts datagrams coming from the given endpoint.
        /// </summary>
        public static ITransmissionLayer GetTransmissionLayerUDP(UdpClient client, IPEndPoint endPoint) =>
            new TransmissionLayerUDP(client, endPoint);
    }
}
