/*
 * Sends device commands as frames over a shared transmission layer and collects the replies. For
 * each reply it polls the layer's pending byte count, appends bytes to a growing buffer and tries
 * to decode that buffer after every read, until a frame for the expected command passes the
 * length, acknowledge and checksum checks. Every exchange holds the layer's CommunicationLock from
 * start to finish, so sends, receives and Detach never overlap on the wire. Both send paths share
 * _timestampLastTx to keep transmissions at least 50 ms apart. SendReceiveAsync can answer from
 * _failedCmds without transmitting. Retries, timeout and bus address come from the command when it
 * sets them and from the protocol defaults otherwise.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol
{
    internal partial class EE31Protocol : IEE31Protocol, IEECommProtocol
    {

        #region Fields

        /// <summary>
        /// Results keyed by command byte. SendReceiveAsync returns the stored entry instead of
        /// transmitting again for any command other than 0xF1.
        /// </summary>
        private readonly Dictionary<byte, ReceiveResult> _failedCmds = new Dictionary<byte, ReceiveResult>();
        /// <summary>
        /// Time at which the last transmit finished. It starts at construction time, so a send 20
        /// ms after construction still sleeps about 30 ms to honour the 50 ms gap.
        /// </summary>
        private DateTime _timestampLastTx = DateTime.UtcNow;

        /// <summary>
        /// Default destination for commands that carry no bus address of their own. It is read and
        /// written under a monitor on the transmission layer object.
        /// </summary>
        private ushort _destinationBusAddress;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// A UART layer supplies its configured bus address as the default destination; any other
        /// layer leaves it at 0. One automatic retry means two transmit attempts per command, each
        /// with a 2000 ms reply window. A payload limit of 255 equals the largest value a one-byte
        /// length field can hold, so in practice the length check rejects only zero.
        /// </summary>
        internal EE31Protocol(ITransmissionLayer transmissionLayer)
        {
            TransmissionLayer = transmissionLayer;

            var layer = TransmissionLayer as ITransmissionLayerUART;
            if (layer != null)
            {
                _destinationBusAddress = layer.BusAddr;
            }
            CmdTimeoutAutoRetries = 1;
            CmdTimeoutMSec = 2000;
            IncludeNetworkAddress = true;
            MaxPayload = 255;
#pragma warning disable CS0618
            // CS0618 is the obsolete-member warning. It is suppressed only around this assignment
            // because UNKNOWN is marked obsolete.
            UnitConversion = UnitConversionStrategy.UNKNOWN;
#pragma warning restore CS0618
        }

        #endregion Constructors

        #region Properties

        public IEECmdConverters? CmdConverters { get; set; }


        /// <summary>
        /// Automatic command retries if response timeout (0 = no retries)
        /// </summary>
        public int CmdTimeoutAutoRetries { get; set; }

        /// <summary>
        /// Command response timeout in milliseconds
        /// </summary>
        public int CmdTimeoutMSec { get; set; }

        /// <summary>
        /// Uses a plain monitor on the layer object, separate from the CommunicationLock semaphore,
        /// so changing the address does not wait behind a running exchange.
        /// </summary>
        public ushort DestinationBusAddress
        {
            get
            {
                lock (TransmissionLayer)
                {
                    return _destinationBusAddress;
                }
            }
            set
            {
                lock (TransmissionLayer)
                {
                    _destinationBusAddress = value;
                }
            }
        }

        /// <summary>
        /// Get transmission layer instance.
        /// </summary>
        public ITransmissionLayer? TransmissionLayer { get; private set; }
        /// <summary>
        /// Decides whether frames start with a two-byte bus address. TryDecodeEE31Frame uses it for
        /// the minimum frame size and for where the command byte sits.
        /// </summary>
        private bool IncludeNetworkAddress { get; set; }
        /// <summary>
        /// Upper bound for the length byte of received frames.
        /// </summary>
        private uint MaxPayload { get; set; }
        private UnitConversionStrategy UnitConversion { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Waits for CommunicationLock so any running exchange finishes before the disconnect.
        /// Afterwards TransmissionLayer is null, and every send and receive path throws its
        /// "already detached" exception before touching the wire.
        /// </summary>
        public void Detach()
        {
            if (TransmissionLayer != null)
            {
                try
                {

                    TransmissionLayer.CommunicationLock.Wait();
                    TransmissionLayer.Disconnect();
                }
                finally
                {
                    TransmissionLayer.CommunicationLock.Release();
                }

                // Cleared after the lock is released. The methods below therefore check it again
                // after acquiring the lock, because a Detach can complete while they wait.
                TransmissionLayer = null;
            }
        }

        /// <summary>
        /// Waits for an incoming frame carrying cmdParams.Cmd and transmits nothing. On success it
        /// returns Success with the received command byte and its payload. Every exception raised
        /// inside, including the timeout thrown at the end, is caught by the outer handlers, so the
        /// caller only ever gets ReceiveResult.Failed and never an exception.
        /// </summary>
        internal async Task<ReceiveResult> ReceiveAsync(IEECommandParameter cmdParams, uint rcvTimeoutMSec)
        {
            try
            {
                if (TransmissionLayer == null)
                {
                    throw new Exception("Transmission layer already detached (disconnected)!");
                }

                await TransmissionLayer.CommunicationLock.WaitAsync().ConfigureAwait(false);

                try
                {
                    if (TransmissionLayer == null)
                    {
                        throw new Exception("Transmission layer already detached (disconnected)!");
                    }

                    TransmissionLayer.EnsureConnection();

                    // Accepts frames addressed to 0 or to the command's own bus address. When the
                    // command has no address, the default destination is used instead.
                    List<int> validBusAddrs = new List<int> { 0, cmdParams.CmdBusAddr ?? DestinationBusAddress };
                    int rxBufferCount = 0;
                    // Starts at 256 bytes and grows in 256-byte steps whenever a read would not
                    // fit.
                    byte[] rxBuffer = new byte[256];

                    // The deadline covers the whole wait, not the time since the last received
                    // byte.
                    DateTime timeout = DateTime.UtcNow.AddMilliseconds(rcvTimeoutMSec);
                    DateTime lastRxByte = DateTime.UtcNow;
                    // The following is a workaround for the UART modules that generate the RX interrupt
                    // always too early, even before receiving the last UART byte. Seen with Maxim interface
                    // modules until 20240316 (purchase date). Theory: timer not incremented...
                    bool checkOnceAfterByteWasReceivedAndSilencePassed = false;

                    while (DateTime.UtcNow <= timeout)
                    {
                        try
                        {
                            int bytesToRead = TransmissionLayer.BytesToRead;

                            // Two triggers lead to a decode. The first is new bytes waiting. The
                            // second is more than 250 ms of silence after a burst, which allows
                            // one sliding-window attempt per burst because the flag is cleared in
                            // that branch.
                            if (
                                   bytesToRead > 0 ||
                                   ((DateTime.UtcNow - lastRxByte).TotalMilliseconds > 250 &&
                                   checkOnceAfterByteWasReceivedAndSilencePassed)
                                )
                            {
                                bool useSlidingWindow = false;

                                if (bytesToRead > 0)
                                {
                                    // Example: 250 bytes already buffered and 10 waiting gives 260
                                    // > 256, so the buffer grows to 512 before the read.
                                    if ((rxBufferCount + bytesToRead) > rxBuffer.Length)
                                    {
                                        Array.Resize(ref rxBuffer, rxBuffer.Length + 256);
                                        if (Logger.IsEnabled(LogLevel.Trace))
                                        {
                                            Logger.LogTrace("Increased {name} size (new size: {length})", nameof(rxBuffer), rxBuffer.Length);
                                        }
                                    }

                                    // Bytes are appended at rxBufferCount, which then advances by
                                    // the count the read reports.
                                    int bytesRead = await TransmissionLayer.ReadBytesAsync(rxBuffer, rxBufferCount, bytesToRead).ConfigureAwait(false);
                                    rxBufferCount += bytesRead;
                                    lastRxByte = DateTime.UtcNow;
                                    // Check garbage only if silence after last byte passed:
                                    checkOnceAfterByteWasReceivedAndSilencePassed = true;

                                    if (Logger.IsEnabled(LogLevel.Trace))
                                    {
                                        Logger.LogTrace("Rx: {buffer}", string.Join(" ", rxBuffer.Take(rxBufferCount).Select(x => $"{x:X2}")));
                                    }
                                }
                                else
                                {
                                    checkOnceAfterByteWasReceivedAndSilencePassed = false;
                                    Logger.LogTrace("ReceiveCmd silence passed, try to find packet within possible garbage...");
                                    // Only after silence may the decoder skip leading bytes to
                                    // find a frame start inside noise. While bytes keep arriving,
                                    // a frame is accepted only at offset 0.
                                    useSlidingWindow = true;
                                }

                                // No acknowledge byte is checked, because an incoming command
                                // carries none. Only cmdParams.Cmd is accepted as the command
                                // byte.
                                if (TryDecodeEE31Frame(rxBuffer, rxBufferCount, new byte[] { cmdParams.Cmd }, false, useSlidingWindow, out byte rxCmd, out byte[]? response, out int rxBusAddr, out _) != EE31Result.Invalid)
                                {
                                    // Clear buffer for next receive
                                    Array.Clear(rxBuffer, 0, rxBuffer.Length);
                                    // The buffer is reset before the address check. A frame for
                                    // another address is therefore dropped, and collection
                                    // restarts from empty.
                                    rxBufferCount = 0;
                                    if ((validBusAddrs != null) && !validBusAddrs.Contains(rxBusAddr))
                                    {
                                        // Keeps waiting for a matching frame within the same
                                        // deadline.
                                        continue;
                                    }

                                    Logger.LogTrace($"TryDecodeEE31Frame was successful, finished!");

                                    return new ReceiveResult
                                    {
                                        Code = EECmdResultCode.Success,
                                        Cmd = rxCmd,
                                        Data = response
                                    };
                                }
                            }
                        } // try
                        catch (Exception ex)
                        {
                            // An error in one poll is logged, and polling continues until the
                            // deadline.
                            Logger.LogError(ex, $"{nameof(ReceiveAsync)} failed");
                        }
                    }

                    if (Logger.IsEnabled(LogLevel.Trace))
                    {
                        Logger.LogTrace("Timeout, rxBuffer contents: {buffer}", string.Join(" ", rxBuffer.Take(rxBufferCount).Select(x => $"{x:X2}")));
                    }

                    Logger.LogTrace("No commands received, throwing TimeoutException!");
                    // Caught by the generic handler below, logged, and turned into
                    // ReceiveResult.Failed.
                    throw new TimeoutException($"EE31 protocol timeout: No commands received!");
                }
                finally
                {
                    TransmissionLayer.CommunicationLock.Release();
                }
            } // try
            catch (IOException)
            {
                // Just leave if communication was interrupted/closed
            }
            catch (Exception exp)
            {
                Logger.LogError(exp, $"{nameof(ReceiveAsync)} failed");
            }

            // Reached on an IOException, a detached layer, the timeout or any other error.
            return ReceiveResult.Failed;
        }

        /// <summary>
        /// Sends one request and takes the first decoded reply. That reply and _failedCmds are
        /// handed to ReceiveResult.FromResponse. A timeout becomes ReceiveResult.Timeout and
        /// UnauthorizedAccessException propagates. An IOException yields Failed silently, and any
        /// other error is logged and yields Failed. When rawDataToTx is given, it goes to
        /// GetCmdFrame and also disables the 50 ms transmit gap.
        /// </summary>
        internal async Task<ReceiveResult> SendReceiveAsync(IEECommandParameter cmdParams, byte[]? rawDataToTx = null)
        {
            try
            {
                // Don't handle already failed cmds (except discovery request) anymore:
                if (cmdParams.Cmd != 0xF1 && _failedCmds.TryGetValue(cmdParams.Cmd, out ReceiveResult existingResult))
                {
                    if (Logger.IsEnabled(LogLevel.Debug))
                    {
                        Logger.LogDebug("Skipping already failed command: 0x{cmd:X2}", cmdParams.Cmd);
                    }

                    // Returned without taking the lock or touching the transmission layer.
                    return existingResult;
                }

                var returnResult = await SendCmdMultiResponseAsync(cmdParams, false, rawDataToTx).ConfigureAwait(false);

                // FirstOrDefault yields the default value only when no frame was collected, which
                // happens only with a command timeout of 0.
                return ReceiveResult.FromResponse(returnResult.FirstOrDefault(), cmdParams.Cmd, _failedCmds);
            }
            catch (IOException)
            {
                // Just leave if communication was interrupted/closed
            }
            catch (TimeoutException)
            {
                // Raised only after every attempt ended without a single frame.
                return ReceiveResult.Timeout;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.LogError(exp, "Cmd {cmd:X2} failed", cmdParams.Cmd);
            }

            return ReceiveResult.Failed;
        }

        /// <summary>
        /// Collects every matching reply that arrives during an attempt's full window, rather than
        /// stopping at the first. A timeout yields an empty collection, and other errors are logged
        /// and rethrown. Unlike SendReceiveAsync, this path does not consult the failed-command
        /// cache.
        /// </summary>
        internal async Task<IReadOnlyCollection<EE31CmdResponseData>> SendReceiveMultiAsync(IEECommandParameter cmdParams)
        {
            try
            {
                return await SendCmdMultiResponseAsync(cmdParams, true).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                return Array.Empty<EE31CmdResponseData>();
            }
            catch (Exception exp)
            {
                Logger.LogError(exp, "Cmd {cmd:X2} failed", cmdParams.Cmd);
                throw;
            }
        }

        /// <summary>
        /// Transmits a frame without waiting for any reply. SetCommandDefaults runs first so the
        /// frame carries the effective bus address, and the frame is built without raw data.
        /// </summary>
        internal async Task SendResponseForReceivedCmdAsync(IEECommandParameter cmdParams)
        {
            SetCommandDefaults(cmdParams, out _, out _);

            byte[] txBuffer = cmdParams.GetCmdFrame(null);

            if (TransmissionLayer == null)
            {
                throw new Exception("Transmission layer already detached (disconnected)!");
            }

            await TransmissionLayer.CommunicationLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (TransmissionLayer == null)
                {
                    throw new Exception("Transmission layer already detached (disconnected)!");
                }

                TransmissionLayer.EnsureConnection();

                // Keeps at least 50 ms between the end of the previous transmit and this one. A
                // transmit 30 ms ago gives a 20 ms sleep; a negative value means no wait.
                double delayTime = (_timestampLastTx.AddMilliseconds(50) - DateTime.UtcNow).TotalMilliseconds;
                if (delayTime > 0)
                {
                    if (Logger.IsEnabled(LogLevel.Trace))
                    {
                        Logger.LogTrace("Need to wait {time} before next transmit", (int)delayTime);
                    }

                    await TransmissionLayer.SleepAsync((int)delayTime).ConfigureAwait(false);
                }

                await TransmissionLayer.WriteBytesAsync(txBuffer, 0, txBuffer.Length).ConfigureAwait(false);

                // Waits up to 1000 ms for the output to drain, so _timestampLastTx marks the end
                // of sending rather than the hand-off to the layer. It continues even if bytes
                // remain after that.
                DateTime txTimeout = DateTime.UtcNow.AddMilliseconds(1000);
                while (TransmissionLayer.BytesToWrite > 0 && DateTime.UtcNow <= txTimeout)
                {
                    await TransmissionLayer.SleepAsync(1).ConfigureAwait(false);
                }

                _timestampLastTx = DateTime.UtcNow;

                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    Logger.LogTrace("Cmd {cmd:X2} frame sent: {frame}", cmdParams.Cmd, string.Join(" ", txBuffer.Select(x => $"{x:X2}")));
                }
            }
            finally
            {
                TransmissionLayer.CommunicationLock.Release();
            }
        }

        /// <summary>
        /// Core request/response exchange used by both send-receive methods. It transmits the
        /// frame, polls and decodes replies within the per-attempt timeout, and retransmits only
        /// when an attempt produced no frame at all. A TimeoutException is thrown when every
        /// attempt fails, unless the timeout is 0.
        /// </summary>
        private async Task<IReadOnlyCollection<EE31CmdResponseData>> SendCmdMultiResponseAsync(IEECommandParameter cmdParams, bool multiResponsesExpected, byte[]? rawDataToTx = null)
        {
            // The timing is measured only when trace logging is enabled at entry.
            Stopwatch? stopWatch = Logger.IsEnabled(LogLevel.Trace) ? Stopwatch.StartNew() : null;

            try
            {
                // Set defaults if needed
                SetCommandDefaults(cmdParams, out int cmdTimeoutRetries, out int cmdTimeoutMs);
                // Built after the defaults are written back and before the lock is taken, so frame
                // construction does not hold up other users of the layer.
                byte[] txBuffer = cmdParams.GetCmdFrame(rawDataToTx);

                if (TransmissionLayer == null)
                {
                    throw new Exception("Transmission layer already detached (disconnected)!");
                }

                await TransmissionLayer.CommunicationLock.WaitAsync().ConfigureAwait(false);

                try
                {
                    if (TransmissionLayer == null)
                    {
                        throw new Exception("Transmission layer already detached (disconnected)!");
                    }

                    TransmissionLayer.EnsureConnection();

                    // The retry loop below tests before decrementing, so it runs retries + 1
                    // attempts. With 1 retry, the tests see 1 and 0 and pass, then see -1 and
                    // stop. The responses list spans all attempts.
                    List<EE31CmdResponseData> responses = new List<EE31CmdResponseData>();
                    // Try automatically to send the request on CmdTimeout until CmdTimeoutRetries is reached
                    while (cmdTimeoutRetries-- >= 0)
                    {
                        // A caller-supplied raw frame is sent without the 50 ms spacing.
                        if (rawDataToTx == null)
                        {
                            double delayTime = (_timestampLastTx.AddMilliseconds(50) - DateTime.UtcNow).TotalMilliseconds;
                            if (delayTime > 0)
                            {
                                if (Logger.IsEnabled(LogLevel.Trace))
                                {
                                    Logger.LogTrace("Need to wait {time} before next transmit", (int)delayTime);
                                }

                                await TransmissionLayer.SleepAsync((int)delayTime).ConfigureAwait(false);
                            }
                        }

                        // The complete frame is resent on every attempt.
                        await TransmissionLayer.WriteBytesAsync(txBuffer, 0, txBuffer.Length).ConfigureAwait(false);

                        DateTime txTimeout = DateTime.UtcNow.AddMilliseconds(1000);
                        while (TransmissionLayer.BytesToWrite > 0 && DateTime.UtcNow <= txTimeout)
                        {
                            await TransmissionLayer.SleepAsync(1).ConfigureAwait(false);
                        }

                        _timestampLastTx = DateTime.UtcNow;

                        if (Logger.IsEnabled(LogLevel.Trace))
                        {
                            Logger.LogTrace("Cmd {cmd:X2} frame sent: {frame}", cmdParams.Cmd, string.Join(" ", txBuffer.Select(x => $"{x:X2}")));
                        }

                        // Each attempt starts with an empty buffer, so partial bytes from an
                        // earlier attempt are discarded.
                        int rxBufferCount = 0;
                        byte[] rxBuffer = new byte[256];

                        // The window is per attempt. With a timeout of 0 the deadline is already
                        // reached, so the polling loop gets at most one pass.
                        DateTime timeout = DateTime.UtcNow.AddMilliseconds(cmdTimeoutMs);
                        DateTime lastRxByte = DateTime.UtcNow;
                        // The following is a workaround for the UART modules that generate the RX interrupt
                        // always too early, even before receiving the last UART byte. Seen with Maxim interface
                        // modules until 20240316 (purchase date). Theory: timer not incremented...
                        bool checkOnceAfterByteWasReceivedAndSilencePassed = false;
                        while (DateTime.UtcNow <= timeout)
                        {
                            try
                            {
                                int bytesToRead = TransmissionLayer.BytesToRead;

                                if (
                                    bytesToRead > 0 ||
                                    ((DateTime.UtcNow - lastRxByte).TotalMilliseconds > 250 &&
                                    checkOnceAfterByteWasReceivedAndSilencePassed)
                                   )
                                {
                                    bool useSlidingWindow = false;

                                    if (bytesToRead > 0)
                                    {
                                        if ((rxBufferCount + bytesToRead) > rxBuffer.Length)
                                        {
                                            Array.Resize(ref rxBuffer, rxBuffer.Length + 256);
                                            if (Logger.IsEnabled(LogLevel.Trace))
                                            {
                                                Logger.LogTrace("Increased {name} size (new size: {length})", nameof(rxBuffer), rxBuffer.Length);
                                            }
                                        }

                                        int bytesRead = await TransmissionLayer.ReadBytesAsync(rxBuffer, rxBufferCount, bytesToRead).ConfigureAwait(false);
                                        rxBufferCount += bytesRead;
                                        lastRxByte = DateTime.UtcNow;
                                        // Check garbage only if silence after last byte passed:
                                        checkOnceAfterByteWasReceivedAndSilencePassed = true;

                                        if (Logger.IsEnabled(LogLevel.Trace))
                                        {
                                            Logger.LogTrace("Rx: {buffer}", string.Join(" ", rxBuffer.Take(rxBufferCount).Select(x => $"{x:X2}")));
                                        }
                                    }
                                    else
                                    {
                                        checkOnceAfterByteWasReceivedAndSilencePassed = false;
                                        Logger.LogTrace("SendCmdMultiResponse silence passed, try to find packet within possible garbage...");
                                        useSlidingWindow = true;
                                    }

                                    // Replies carry an ACK or NAK byte, so the acknowledge check
                                    // is on. NAK frames are still collected as responses with
                                    // Result NAK.
                                    EE31Result result = TryDecodeEE31Frame(rxBuffer, rxBufferCount, new byte[] { cmdParams.Cmd }, true, useSlidingWindow, out byte rxCmd, out byte[]? response, out int rxBusAddr, out byte[]? frame);

                                    if (result != EE31Result.Invalid)
                                    {
                                        EE31CmdResponseData entry = new EE31CmdResponseData
                                        {
                                            Result = result,
                                            Response = response,
                                            RxBusAddr = rxBusAddr,
                                            FoundFrame = frame
                                        };

                                        responses.Add(entry);

                                        // Clear buffer for next receive
                                        Array.Clear(rxBuffer, 0, rxBuffer.Length);
                                        rxBufferCount = 0;

                                        // Single-reply mode returns at once. Multi mode keeps
                                        // polling until this attempt's deadline.
                                        if (!multiResponsesExpected)
                                        {
                                            Logger.LogTrace($"TryDecodeEE31Frame was successful, finished!");
                                            return responses;
                                        }
                                        else
                                        {
                                            Logger.LogTrace($"TryDecodeEE31Frame was successful, waiting for more frames...");
                                        }
                                    }

                                    // Skips the 1 ms sleep, so the next poll follows immediately
                                    // after any read or silence check. This includes a read that
                                    // left an incomplete frame.
                                    continue;
                                }
                            } // try
                            catch (Exception ex)
                            {
                                Logger.LogError(ex, $"{nameof(SendCmdMultiResponseAsync)} failed");
                            }

                            // Sleeps only when nothing was waiting and no silence check was due.
                            await TransmissionLayer.SleepAsync(1).ConfigureAwait(false);
                        } // while

                        if (Logger.IsEnabled(LogLevel.Trace))
                        {
                            Logger.LogTrace("ReceiveCmd Timeout, {name} contents: {buffer}", nameof(rxBuffer), string.Join(" ", rxBuffer.Take(rxBufferCount).Select(x => $"{x:X2}")));
                        }

                        // Once any frame has arrived, no further attempt is made.
                        if (responses.Count > 0)
                        {
                            break;
                        }
                    } // while

                    if (responses.Count == 0)
                    {
                        // A timeout of 0 means no reply is awaited: an empty list is returned
                        // instead of throwing.
                        if (cmdTimeoutMs == 0)
                        {
                            Logger.LogTrace("No responses expected, leaving immediately...");
                            return responses;
                        }
                        if (Logger.IsEnabled(LogLevel.Trace))
                        {
                            Logger.LogTrace("No responses for cmd 0x{cmd:X2} received, throwing TimeoutException!", cmdParams.Cmd);
                        }
                        throw new TimeoutException($"EE31 protocol timeout: No response for cmd 0x{cmdParams.Cmd:X2} received!");
                    }

                    if (Logger.IsEnabled(LogLevel.Trace))
                    {
                        Logger.LogTrace("{count} responses for cmd 0x{cmd:X2} successfully received.", responses.Count, cmdParams.Cmd);
                    }

                    return responses;
                }
                finally
                {
                    // Released on every exit path, including the timeout exception.
                    TransmissionLayer.CommunicationLock.Release();
                }
            } // try
            finally
            {
                if (Logger.IsEnabled(LogLevel.Trace))
                {
                    stopWatch!.Stop();
                    Logger.LogTrace("Cmd 0x{cmd:X2} took {time} ms", cmdParams.Cmd, stopWatch.ElapsedMilliseconds);
                }
            }
        }

        /// <summary>
        /// Replaces null per-command settings with protocol defaults and writes them back, so the
        /// command carries its effective values afterwards. For example, CmdTries null with
        /// CmdTimeoutAutoRetries 1 becomes CmdTries 1. The bus address is written only when
        /// addresses are included or the resolved address is nonzero. Otherwise CmdBusAddr stays
        /// unset.
        /// </summary>
        private void SetCommandDefaults(IEECommandParameter cmd, out int cmdTimeoutRetries, out int cmdTimeoutMs)
        {
            cmdTimeoutRetries = cmd.CmdTries ?? CmdTimeoutAutoRetries;
            cmd.CmdTries = cmdTimeoutRetries;

            cmdTimeoutMs = cmd.CmdTimeoutMs ?? CmdTimeoutMSec;
            cmd.CmdTimeoutMs = cmdTimeoutMs;

            ushort busAddr = cmd.CmdBusAddr ?? DestinationBusAddress;
            if (IncludeNetworkAddress || busAddr != 0)
            {
                cmd.CmdBusAddr = busAddr;
            }
        }

        /// <summary>
        /// Expects a frame of optional two address bytes, command, length L, L data bytes and one
        /// checksum byte. When the acknowledge check is on, the first data byte is the acknowledge
        /// byte. A frame is therefore 5 + L bytes with an address and 3 + L without. The checksum
        /// is the byte sum, wrapping at 256, of every byte from the frame start through the last
        /// data byte. The result is Invalid when no complete valid frame is found, or ACK/NAK
        /// otherwise.
        /// </summary>
        private EE31Result TryDecodeEE31Frame(byte[] buffer, int length, byte[]? validCmds, bool checkAckByte, bool useSlidingWindow, out byte rxCmd, out byte[]? response, out int rxBusAddr, out byte[]? foundFrame)
        {
            rxCmd = 0;
            response = null;
            rxBusAddr = 0;
            foundFrame = null;

            int frameStartPos = 0;
            // Scans candidate start offsets. Without the sliding window any failed check returns
            // on the first pass, so only offset 0 is ever tried.
            while (frameStartPos < buffer.Length)
            {
                // Too few bytes left for the shortest frame. In sliding mode this also ends the
                // scan once the start offset has moved too far.
                if ((IncludeNetworkAddress && ((length - frameStartPos) < 6)) ||      // BUS ADDR 2 + CMD 1 + DATA LEN 1 + DATA 1 + CS 1 = 6
                   (!IncludeNetworkAddress && ((length - frameStartPos) < 4)))
                {
                    return EE31Result.Invalid;
                }

                int pos = frameStartPos;

                /* BUS ADDR 2 */
                if (IncludeNetworkAddress)
                {
                    // Reported to the caller, which filters frames by this address.
                    rxBusAddr = ByteConverter.ToUInt16(buffer, pos, false);
                    pos += 2;
                }

                // The byte must be one of validCmds; a null array accepts any command.
                if ((validCmds != null) && !validCmds.Contains(buffer[pos]))
                {
                    if (!useSlidingWindow)
                    {
                        return EE31Result.Invalid;
                    }
                    frameStartPos++;
                    continue;
                }

                /* CMD */
                rxCmd = buffer[pos];
                pos++;

                /* DATA LEN 1 */
                byte dataLen = buffer[pos];
                // A zero length is rejected, as is any length above MaxPayload.
                if ((dataLen == 0) || (dataLen > MaxPayload))
                {
                    if (!useSlidingWindow)
                    {
                        return EE31Result.Invalid;
                    }

                    frameStartPos++;
                    continue;
                }
                pos++;

                // Example with an address: here pos is 4, so L = 3 needs at least 8 bytes (4 + 3 +
                // 1). Fewer bytes mean the frame is still incomplete.
                if ((pos + dataLen + 1) > length)
                {
                    if (!useSlidingWindow)
                    {
                        return EE31Result.Invalid;
                    }

                    // Okay...we need to wait until data is completely received...
                    ++frameStartPos;
                    continue;
                }

                /* ACK BYTE */
                byte ackByte = 0;
                // The acknowledge byte is validated only for replies. Either way pos moves past
                // it, because it counts as the first of the L data bytes.
                if (checkAckByte)
                {
                    ackByte = buffer[pos];

                    if ((ackByte != EEConstants.EE31_ACK) && (ackByte != EEConstants.EE31_NAK))
                    {
                        if (!useSlidingWindow)
                        {
                            return EE31Result.Invalid;
                        }

                        ++frameStartPos;
                        continue;
                    }
                }
                pos++;

                /* Check sum */
                byte cs = 0;
                // Example for an incoming command without an address: bytes 10 02 20 05 37 give L
                // = 2. The loop sums indices 0 to 3 (0x10 + 0x02 + 0x20 + 0x05 = 0x37) and
                // compares the result with index 4. A sum of 0x1F0 would be stored as 0xF0.
                for (int i = frameStartPos; i < (pos + dataLen - 1); i++)
                {
                    cs += buffer[i];
                }

                if (cs != buffer[pos + dataLen - 1])
                {
                    if (!useSlidingWindow)
                    {
                        return EE31Result.Invalid;
                    }

                    ++frameStartPos;
                    continue;
                }

                if (checkAckByte == false)
                {
                    // Without an acknowledge byte all L bytes are payload. Copying starts at pos -
                    // 1 because pos already stepped past the first data byte. In the example above
                    // the response is 20 05, and foundFrame holds all 5 bytes.
                    response = new byte[dataLen];
                    Array.Copy(buffer, pos - 1, response, 0, response.Length);

                    foundFrame = new byte[pos + dataLen - frameStartPos];
                    Array.Copy(buffer, frameStartPos, foundFrame, 0, foundFrame.Length);

                    return EE31Result.ACK;
                }

                if (ackByte == EEConstants.EE31_ACK)
                {
                    // ACK replies drop the acknowledge byte, leaving L - 1 payload bytes after it.
                    response = new byte[dataLen - 1];
                    Array.Copy(buffer, (pos), response, 0, response.Length);

                    foundFrame = new byte[pos + dataLen - frameStartPos];
                    Array.Copy(buffer, frameStartPos, foundFrame, 0, foundFrame.Length);
                    return EE31Result.ACK;
                }
                else if (ackByte == EEConstants.EE31_NAK && dataLen > 2)
                {
                    // NAK frames with L > 2 return the L - 1 bytes after the NAK. foundFrame stays
                    // null for every NAK.
                    response = new byte[dataLen - 1];
                    Array.Copy(buffer, (pos), response, 0, response.Length);
                    return EE31Result.NAK;
                }
                else
                {
                    // Shorter NAK frames yield only the byte immediately after the NAK.
                    response = new byte[] { buffer[pos] };
                    return EE31Result.NAK;
                }
            }

            // Reached only when the scan runs past the end of the buffer array.
            return EE31Result.Invalid;
        }

        #endregion Methods

        /// <summary>
        /// Authenticate, Discovery and DiscoveryAck build their command object here and pass this
        /// protocol to it. The other commands go through the generic ExecuteAsync with a parameter
        /// type and a result type.
        /// </summary>
        public async Task<AuthCmdResult> AuthenticateAsync(AuthCmdParams cmdParams)
        {
            var cmd = new AuthCmd();

            return await cmd.ExecuteAsync(this, cmdParams).ConfigureAwait(false);
        }
        public async Task<ClearLogCmdResult> ClearLogAsync()
        {
            return await ExecuteAsync<ClearLogCmdParams, ClearLogCmdResult>(new
            ClearLogCmdParams()).ConfigureAwait(false);
        }

        /// <summary>
        /// CounterReset, ExecBootloader, SendFWProgressInfo and FactoryReset use EECmdResultBase as
        /// the result type and return it as IEECommandResult.
        /// </summary>
        public async Task<IEECommandResult> CounterResetAsync(CounterResetCmdParams cmdParams)
        {
            return await ExecuteAsync<CounterResetCmdParams, EECmdResultBase>(cmdParams).ConfigureAwait(false);
        }

        public async Task<DiscoveryCmdResult> DiscoveryAsync(DiscoveryCmdParams cmdParams)
        {
            var cmd = new DiscoveryCmd();

            return await cmd.ExecuteAsync(this, cmdParams).ConfigureAwait(false);
        }

        public async Task<IEECommandResult> DiscoveryAckAsync(DiscoveryAckCmdParams cmdParams)
        {
            var cmd = new DiscoveryAckCmd();

            return await cmd.ExecuteAsync(this, cmdParams).ConfigureAwait(false);
        }
        public async Task<EndFWUpdateCmdResult> EndFWUpdateAsync()
        {
            return await ExecuteAsync<EndFWUpdateCmdParams, EndFWUpdateCmdResult>(new EndFWUpdateCmdParams()).ConfigureAwait(false);
        }
        public async Task<IEECommandResult> ExecBootloaderAsync(ExecBootloaderCmdParams cmdParams)
        {
            return await ExecuteAsync<ExecBootloaderCmdParams, EECmdResultBase>(cmdParams).ConfigureAwait(false);
        }
        public async Task<IEECommandResult> SendFWProgressInfoAsync(SendFWProgressInfoCmdParams cmdParams)
        {
            return await ExecuteAsync<SendFWProgressInfoCmdParams, EECmdResultBase>(cmdParams).ConfigureAwait(false);
        }

        public async Task<IEECommandResult> FactoryResetAsync(FactoryResetCmdParams cmdParams)
        {
            return await ExecuteAsync<FactoryResetCmdParams, EECmdResultBase>(cmdParams).ConfigureAwait(false);
        }
        public async Task<GetAirPressureCmdResult> GetAirPressureAsync()
        {
            return await ExecuteAsync<GetAirPressureCmdParams, GetAirPressureCmdResult>(new GetAirPressureCmdParams()).ConfigureAwait(false);
        }
    }
}
