/*
 * Tunnels serial traffic through an Omniport link to a sensor on one channel, switching the link
 * and the sensor between native and EE31 modes on demand. Every overridden read or write first
 * calls ActivateEE31CommunicationAsync. That call puts the Omniport into transparent mode for this
 * channel and runs an EE31 discovery, and ActivateDefaultCommunicationAsync undoes both steps. The
 * mode flags are static, so all tunnel instances share one view of the link, and moving to another
 * channel first restores default mode. Internal helpers write and read through the base class, so
 * their own traffic does not trigger the switching again.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    class TransmissionLayerOmniportTunnel : TransmissionLayerUART
    {
        private static readonly ILogger Logger = LogManager.GetLogger("TransmissionLayerOmniportTunnel");
        private readonly ushort _channel;
        /// <summary>
        /// Shared by all instances; set after a discovery switched a sensor to EE31, and cleared
        /// only when switching back succeeds.
        /// </summary>
        private static bool _isEE31Active = false;
        /// <summary>
        /// Holds the channel currently in transparent mode, with 0 meaning none.
        /// </summary>
        private static ushort _isTransparentModeActiveForChannel = 0;

        public TransmissionLayerOmniportTunnel(ushort channel, ITransmissionLayerUART omniportTransmissionLayer)
            : base(0, omniportTransmissionLayer.InterfaceId, omniportTransmissionLayer.PortSettings, false)
        {
            _channel = channel;
        }

        public override bool IsOmniportTunnel => true;


        public async Task ActivateDefaultCommunicationAsync()
        {
            EnsureConnection();
            // The sensor is switched back before transparent mode is left, because the EE31
            // discovery frame with BusProtocolType.INVALID travels through the tunnel.
            if (_isEE31Active)
            {
                Logger.LogDebug("EE31 protocol active (CH{channel}), switch back to native protocol", _channel);
                DiscoveryCmdResult discoveryCmdResult = await SendEE31CommandAsync<DiscoveryCmdResult>(
                    new DiscoveryCmdParams(DiscoveryCmdParams.BuildNewDiscoveryId(1), 0, 20, 500, BusProtocolType.INVALID));

                if (discoveryCmdResult.Code != EECmdResultCode.Success)
                {
                    Logger.LogError("EE31 communication failed: {error}", discoveryCmdResult.Code);
                }
                else 
                {
                    Logger.LogDebug("Switched back to native protocol (CH{channel})", _channel);
                    _isEE31Active = false;
                }
            }
            // This runs even if switching the sensor back failed, which leaves the EE31 flag set.
            if (_isTransparentModeActiveForChannel > 0)
            {
                Logger.LogDebug("Transparent mode active (for CH{channel}), switch back to native protocol", _isTransparentModeActiveForChannel);
                await SendOmniportCommandAsync(new DeactivateTransparentMode());
                await SendOmniportCommandAsync(new GetDeviceInformation());
                _isTransparentModeActiveForChannel = 0;
                Logger.LogDebug("Activated default Omniport communication");
            }
        }
            
        public async Task<IFoundDevice?> ActivateEE31CommunicationAsync()
        {
            EnsureConnection();
            // Channel 0 never activates tunneling and always yields null.
            if (_channel == 0)
            {
                return null;
            }

            // When another channel is in transparent mode, it is restored to default first; that
            // clears the channel so the block below runs.
            if (_isTransparentModeActiveForChannel > 0 && _isTransparentModeActiveForChannel != _channel)
            {
                await ActivateDefaultCommunicationAsync();
            }

            // If transparent mode is already active for this channel, nothing is sent and null is
            // returned, so repeated reads and writes add no traffic.
            if (_isTransparentModeActiveForChannel == 0)
            {
                var activateTransparentModeResult = await SendOmniportCommandAsync(new ActivateTransparentMode(_channel));
                if (activateTransparentModeResult.Code == OmniportCommandResultCode.Success)
                {
                    Logger.LogDebug("Activated transparent mode (CH{channel})", _channel);
                    _isTransparentModeActiveForChannel = _channel;

                    // Exactly one device must answer; a success with zero devices logs nothing and
                    // falls through to the restore below.
                    DiscoveryCmdResult discoveryCmdResult = await SendEE31CommandAsync<DiscoveryCmdResult>(
                        new DiscoveryCmdParams(DiscoveryCmdParams.BuildNewDiscoveryId(1), 0, 20, 500, BusProtocolType.EE31Slave));

                    if (discoveryCmdResult.Code == EECmdResultCode.Success && discoveryCmdResult.Devices.Count == 1)
                    {
                        Logger.LogDebug("Switched sensor at CH{channel} to EE31 communication.", _channel);
                        _isEE31Active = true;
                        // The discovered address is stored as this layer's BusAddr.
                        BusAddr = discoveryCmdResult.Devices[0].BusAddr;
                        return discoveryCmdResult.Devices.Count > 0 ? discoveryCmdResult.Devices[0] : null;
                    }
                    else if (discoveryCmdResult.Devices.Count > 1)
                    {
                        Logger.LogError("Switch sensor at CH{channel} to EE31 communication failed: found more than 1 device", _channel);
                    }
                    else if (discoveryCmdResult.Code != EECmdResultCode.Success)
                    {
                        Logger.LogError("Switch sensor at CH{channel} to EE31 communication failed: {error}", _channel, discoveryCmdResult.Code);
                    }
                    // Leave transparent mode so the next read or write tries the switch again.
                    await ActivateDefaultCommunicationAsync();
                }
                else
                {
                    Logger.LogError("Activate transparent mode (CH{channel}) failed: {error}", _channel, activateTransparentModeResult.Code);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes through the base class to avoid re-entering the EE31 switch. Then polls
        /// BytesToRead without delay until AppendReceived reports a complete frame or the command's
        /// receive timeout passes; GetResult is returned either way.
        /// </summary>
        public async Task<TResult> SendOmniportCommandAsync<TResult>(OmniportCommand<TResult> command)
            where TResult : OmniportCommandResult, new()
        {
            var cmdFrame = command.GetSendData();

            // send command
            await base.WriteBytesAsync(cmdFrame, 0, cmdFrame.Length);
            command.PrepareToReceive();

            while (command.IsReceiveTimeout == false)
            {
                if (BytesToRead > 0)
                {
                    byte[] rxBuffer = new byte[BytesToRead];
                    await base.ReadBytesAsync(rxBuffer, 0, rxBuffer.Length);
                    if (command.AppendReceived(rxBuffer))
                    {
                        break;
                    }
                }
            }

            return command.GetResult();
        }

        public override async Task<int> ReadBytesAsync(byte[] buffer, int offset, int count)
        {
            // The result is ignored, so the read still goes ahead on the base layer if switching
            // failed.
            await ActivateEE31CommunicationAsync();
            return await base.ReadBytesAsync(buffer, offset, count);
        }

        public override async Task WriteBytesAsync(byte[] buffer, int offset, int count)
        {
            await ActivateEE31CommunicationAsync();
            await base.WriteBytesAsync(buffer, offset, count);
        }

        /// <summary>
        /// Sends one EE31 frame and returns a result whose Code is InvalidResult for a short reply
        /// and Failed for a missing ACK, a bad checksum or an unparsable discovery reply.
        /// </summary>
        private async Task<TEE31CmdResult> SendEE31CommandAsync<TEE31CmdResult>(IEECommandParameter cmdParams)
            where TEE31CmdResult : EECmdResultBase, new()
        {
            cmdParams.CmdBusAddr = 0;

            // construct frame
            var cmdFrame = cmdParams.GetCmdFrame();

            // send command
            await base.WriteBytesAsync(cmdFrame, 0, cmdFrame.Length);

            var now = DateTime.UtcNow;
            DateTime receiveTimeout = now.AddMilliseconds(2000);
            List<byte> receivedData = new();
            while (DateTime.UtcNow < receiveTimeout)
            {
                if (BytesToRead > 0)
                {
                    byte[] rxBuffer = new byte[BytesToRead];
                    await base.ReadBytesAsync(rxBuffer, 0, rxBuffer.Length);
                    receivedData.AddRange(rxBuffer);
                }

                // Byte 3 holds the count of bytes after the four header bytes; if it is 5, polling
                // stops once 9 bytes have arrived, otherwise it ends after 2000 ms.
                if (receivedData.Count > 3 && receivedData.Count - 4 >= receivedData[3])
                    break;  //found one response...
            }
            // Fewer than 6 bytes cannot hold the header, the ACK and the checksum.
            if (receivedData.Count < 6)
            {
                return new TEE31CmdResult { Code = EECmdResultCode.InvalidResult };
            }

            // check ack response
            if (receivedData[4] != 06)
            {
                return new TEE31CmdResult { Code = EECmdResultCode.Failed };
            }

            // The checksum is the byte sum of everything but the last byte, wrapping at 256; bytes
            // summing to 0x1F3 need a final byte of 0xF3.
            byte checkSum = 0;
            foreach (var b in receivedData.Take(receivedData.Count - 1)) checkSum += b;

            if (checkSum != receivedData.Last())
            {
                // result failed
                return new TEE31CmdResult { Code = EECmdResultCode.Failed };
            }

            // Discovery replies are parsed here rather than by the result factory; TEE31CmdResult
            // must then be DiscoveryCmdResult, or setting Devices throws.
            if (cmdParams is DiscoveryCmdParams)
            {
                var foundFrameBytes = receivedData.ToArray();
                ushort busAddr;
                ushort hwCode;
                string modelText;
                byte nativeProtocol;
                bool isBootLoader;
                // RxBusAddr comes from the first two reply bytes, and Response is everything
                // between the ACK at index 4 and the checksum.
                if (DiscoveryCmd.IdentifyDevice(new EE31CmdResponseData
                {
                    RxBusAddr = BitConverter.ToInt16(foundFrameBytes, 0),
                    FoundFrame = foundFrameBytes,
                    Result = EE31Result.ACK,
                    Response = foundFrameBytes.Skip(5).Take(foundFrameBytes.Length - 6).ToArray(),
                }, out busAddr, out hwCode, out modelText, out nativeProtocol, out isBootLoader))
                {
                    var result = new TEE31CmdResult
                    {
                        Code = EECmdResultCode.Success,
                        Data = [],
                    };
                    ((object)result as DiscoveryCmdResult)!.Devices =
                    [
                        new FoundDevice
                        {
                            BusAddr = busAddr,
                            HwCode = hwCode,
                            ModelText = modelText,
                            NativeProtocol = nativeProtocol,
                            IsBootloader = isBootLoader,
                        }
                    ];
                    return result;
                }
                else
                {
                    return new TEE31CmdResult { Code = EECmdResultCode.Failed };
                }
            }
            else
            {
                // Other commands pass the same payload slice, without the ACK and checksum, to the
                // generic factory.
                return EECmdResultFactory<TEE31CmdResult>.CreateResult(
                    EECmdResultCode.Success, receivedData.Skip(5).Take(receivedData.Count - 6).ToArray(),  // skip ACK
                    cmdParams, null);
            }
        }
    }
}
