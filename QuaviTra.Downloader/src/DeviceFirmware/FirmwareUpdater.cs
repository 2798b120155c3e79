/*
 * Drives a device through a firmware update over an EE31 protocol instance, in a fixed order:
 * enter the bootloader (or move an already-running bootloader to 9600 8N1), start the update for
 * one hardware code, optionally raise the baud rate, send every data block according to its type,
 * restore the baud rate, then end the update and wait for the reboot. Changes to the local UART
 * settings and the destination bus address are recorded in locals and undone in the outer finally,
 * so they are restored even when a step throws. The caller's callbacks are told about bootloader
 * state, progress and port-setting changes as they happen.
 */
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.Downloader.DeviceFirmware;

/// <summary>
/// Provides a function to update firmware (applying a <see cref="FirmwareUpdateDefinition"/>), which is typically loaded from an EFX file.
/// Requires the device to be in bootloader mode.
/// </summary>
public static class FirmwareUpdater
{
    /// <summary>
    /// Applies the firmware update from passed <see cref="IFirmwareUpdateDefinition"/>
    /// </summary>
    /// <param name="ee31">The protocol instance.</param>
    /// <param name="defaultBusProtocol">The bus protocol to restore, if changed.</param>
    /// <param name="firmwareUpdate">The firmware update.</param>
    /// <param name="isBootloader">if set to <c>true</c> device has to get switched to bootloader.</param>
    /// <param name="forceBaud">Baud rate to force (if specified).</param>
    /// <param name="bootloaderSwitchCallback">The bootloader switch callback, giving the current status after switching.</param>
    /// <param name="progressCallback">The progress callback (0-100%).</param>
    /// <param name="portSettingsChangedCallback">Passes old port settings and new port settings if they have changed.</param>
    /// <param name="logger">Logging instance or null to omit logging.</param>
    /// <exception cref="Exception">Occurs on a protocol error or when the firmware update fails.</exception>
    public static async Task ApplyAsync(IEE31Protocol ee31, BusProtocolType defaultBusProtocol, IFirmwareUpdateDefinition firmwareUpdate, bool isBootloader, int? forceBaud, Action<bool> bootloaderSwitchCallback, Action<int> progressCallback, Action<ComPortSettings, ComPortSettings>? portSettingsChangedCallback, ILogger? logger = null)
    {
        // Only a UART layer that reports itself as a uni-adapter sets this; when set, it caps the
        // block size at 64 bytes and skips raising the baud rate.
        bool isUniAdapter = false;
        // Stays null for non-UART transmission layers, and then every port-setting and baud-rate
        // step below is skipped.
        var uartDevice = ee31.TransmissionLayer as ITransmissionLayerUART;
        if (uartDevice != null)
        {
            isUniAdapter = uartDevice.IsUniAdapter;
        }

        // Use first HW code from update definition as target - so only firmware for this HW is installed
        ushort hwCode = 0;
        // When the definition lists no hardware codes, hwCode stays 0; the same value is sent both
        // to the bootloader switch and to StartFWUpdate.
        IList<ushort> hwCodes = firmwareUpdate.SuitableForHWCodes;
        if (hwCodes.Count > 0)
        {
            hwCode = hwCodes.First();
        }
        // Both stay null unless this method actually changed that setting; the outer finally
        // restores only the non-null ones.
        ComPortSettings? restoreSettings = null;
        ushort? restoreBusAddr = null;

        try
        {
            // These are the settings the bootloader path switches to, whether the device asks for
            // them on entry or is already in the bootloader.
            ComPortSettings settings9600_8N1 = new()
            {
                Baudrate = 9600,
                Databits = 8,
                Parity = System.IO.Ports.Parity.None,
                Stopbits = System.IO.Ports.StopBits.One
            };

            // Enter the bootloader only when the device is not already in it; a failed switch
            // raises F1.10 with the device's result code.
            if (!isBootloader)
            {
                SwitchBootloaderCmdResult makeBootResult = await ee31.SwitchToBootloaderAsync(new SwitchBootloaderCmdParams(hwCode)).ConfigureAwait(false);
                if (makeBootResult.Code != EECmdResultCode.Success)
                {
                    // Throw never returns normally, so none of the following steps run after a
                    // failed result; its return value is unused.
                    FirmwareUpdateException.Throw(1, 10, makeBootResult.Code);
                }

                if (logger?.IsEnabled(LogLevel.Debug) == true)
                {
                    logger.LogDebug("Entered bootloader. {name1}: {param1}, {name2}: {param2}, {name3}: {param3}",
                        nameof(makeBootResult.KeepUsingBusAddr), makeBootResult.KeepUsingBusAddr,
                        nameof(makeBootResult.SetTo96008N1), makeBootResult.SetTo96008N1,
                        nameof(makeBootResult.WaitForMs), makeBootResult.WaitForMs);
                }

                // The port changes only when the device asks for 9600 8N1 and the layer is a UART,
                // and only if it is not already set that way; the previous settings are cloned
                // first so the outer finally can put them back.
                if (makeBootResult.SetTo96008N1 && uartDevice != null)
                {
                    ComPortSettings settings = uartDevice.PortSettings;
                    if (settings != settings9600_8N1)
                    {
                        restoreSettings = (ComPortSettings)settings.Clone();
                        uartDevice.UpdatePortSettings(settings9600_8N1);

                        if (logger?.IsEnabled(LogLevel.Debug) == true)
                        {
                            logger?.LogDebug("Changed settings to {settings} as required by bootloader", settings9600_8N1.ToString());
                        }
                    }
                }

                // When the bootloader will not keep its bus address, the commands that follow go
                // to address 0, and the previous address is saved for the outer finally.
                if (!makeBootResult.KeepUsingBusAddr)
                {
                    restoreBusAddr = ee31.DestinationBusAddress;
                    ee31.DestinationBusAddress = 0;
                }

                // Wait the time the device asked for before sending the next command, then tell
                // the caller the device is now in the bootloader.
                await ee31.TransmissionLayer.SleepAsync(makeBootResult.WaitForMs).ConfigureAwait(false);
                isBootloader = true;
                bootloaderSwitchCallback.Invoke(isBootloader);
            }
            else
            {
                // Perform change anyway - in case that bootloader has switched to 9600/8N1 and UI still thinks it's licensed speed
                if (uartDevice != null)
                {
                    // The device is asked to use 9600 8N1 until restart (passing 254 as given);
                    // the local port follows only on success, and a failure is just logged so the
                    // update still goes ahead. restoreSettings is not set on this path, so the
                    // outer finally does not undo it.
                    SetCommunicationParamsCmdResult result = await ee31.SetCommunicationParamsAsync(ComParamBitsFactory.GetBaudrateBits(settings9600_8N1),
                            ComParamBitsFactory.GetDataBits(settings9600_8N1),
                            ComParamBitsFactory.GetParityBits(settings9600_8N1),
                            ComParamBitsFactory.GetStopBits(settings9600_8N1),
                            254,
                            ComParamMode.ApplyUntilRestart).ConfigureAwait(false);

                    if (result.Code == EECmdResultCode.Success)
                    {
                        uartDevice.UpdatePortSettings(settings9600_8N1);
                        if (logger?.IsEnabled(LogLevel.Debug) == true)
                        {
                            logger.LogDebug("Changed settings to {settings} as required by bootloader", settings9600_8N1.ToString());
                        }
                    }
                    else
                    {
                        if (logger?.IsEnabled(LogLevel.Debug) == true)
                        {
                            logger.LogDebug("Change settings to {settings} failed", settings9600_8N1.ToString());
                        }
                    }
                }
            }

            // A failed start raises F1.30.
            StartFWUpdateCmdResult startResult = await ee31.StartFWUpdateAsync(new StartFWUpdateCmdParams(hwCode)).ConfigureAwait(false);
            if (startResult.Code != EECmdResultCode.Success)
            {
                FirmwareUpdateException.Throw(1, 30, startResult.Code);
            }

            // PM160 supports 65536 byte transmit size (• OpenBlock Page 2 Byte N-Byte CRC – max. 65536 block size)
            int maxBlockSize = startResult.MaxBlockSize;
            // A maximum block size of 0 from the device is treated as 65536.
            if (maxBlockSize == 0)
            {
                maxBlockSize = 65536;
            }

            // This overrides whatever size the device reported.
            if (isUniAdapter)
            {
                maxBlockSize = 64; // Uni-Adapter makes problems at higher level...
            }

            // If the raise never happens (uni-adapter), or it throws before assigning, the finally
            // block restores toward 9600.
            int originalBaud = 9600;
            try
            {
                if (!isUniAdapter)
                {
                    // Attempt to rise baud rate to max supported speed, and leave with \Device.ActiveBaudrate set to established speed
                    if (uartDevice != null)
                    {
                        (originalBaud, int forcedBaud) = await uartDevice.TryRaiseBaudRateAsync(ee31, forceBaud).ConfigureAwait(true);
                        // The callback fires only when the raise actually changed the speed; both
                        // settings objects are copies of the current port settings with only the
                        // baud rate replaced.
                        if (portSettingsChangedCallback != null && (originalBaud != forcedBaud))
                        {
                            ComPortSettings oldSettings = (ComPortSettings)uartDevice.PortSettings.Clone();
                            oldSettings.Baudrate = originalBaud;
                            ComPortSettings newSettings = (ComPortSettings)uartDevice.PortSettings.Clone();
                            newSettings.Baudrate = forcedBaud;
                            portSettingsChangedCallback.Invoke(oldSettings, newSettings);
                        }
                    }
                }

                if (logger?.IsEnabled(LogLevel.Debug) == true)
                {
                    logger.LogDebug("{count} data blocks. Max. transmit size: {maxBlockSize} bytes", firmwareUpdate.DataBlocks.Count, maxBlockSize);
                }

                // Counting starts at 1 so the first block already reports progress; with no blocks
                // the loop body never runs, so loopMax is never used as a divisor.
                int loopCnt = 1;
                int loopMax = firmwareUpdate.DataBlocks.Count;
                int oldProgress = 0;

                foreach (BlockData bd in firmwareUpdate.DataBlocks)
                {
                    // Report progress - limit to 99% until finished (this can take some time...)
                    const int progressMax = 99;
                    // Integer math, e.g. 3 blocks gives 33, 66, then 100 capped to 99; 100% is
                    // never sent from here.
                    int progress = Math.Min(progressMax, loopCnt++ * 100 / loopMax);
                    // Only changed values are reported; with 200 blocks the first block computes
                    // 0, which equals the initial oldProgress and is not sent.
                    if (oldProgress != progress)
                    {
                        oldProgress = progress;
                        progressCallback.Invoke(progress);
                    }

                    // Get block data...
                    byte[] payload = bd.Data ?? System.Array.Empty<byte>();
                    // A null Data becomes empty, so a memory block without data sends nothing and
                    // the other block types send an empty payload.
                    int len = payload.Length;

                    // Handle the different blocks in different ways
                    switch (bd.BlockType)
                    {
                        // The whole payload goes in one command; on failure the sub code is the
                        // block type's integer value. Block types without a case here are skipped
                        // silently.
                        case BlockType.BootloaderCommand:
                            {
                                // Execute bootloader command
                                IEECommandResult execBlResult = await ee31.ExecBootloaderAsync(new ExecBootloaderCmdParams(payload)).ConfigureAwait(false);
                                if (execBlResult.Code != EECmdResultCode.Success)
                                {
                                    FirmwareUpdateException.Throw(1, (int)bd.BlockType, execBlResult.Code);
                                }

                                break;
                            }

                        case BlockType.MemoryContent:
                            {
                                // Upload block in maximum size blocks (if block data > maximum transmit size)
                                uint memAddr = bd.StartAddress;
                                int byteOffs = 0;
                                int bytesRemaining = len;
                                // Example: 150 bytes with a 64-byte maximum are sent as 64, 64 and
                                // 22 bytes, to StartAddress, StartAddress+64 and StartAddress+128.
                                while (bytesRemaining > 0)
                                {
                                    byte[] txBlock = new byte[System.Math.Min(maxBlockSize, bytesRemaining)];
                                    System.Array.Copy(payload, byteOffs, txBlock, 0, txBlock.Length);

                                    IEECommandResult ublkResult = await ee31.UploadFWBlockAsync(new UploadBlockCmdParams(bd.MemoryId, memAddr, txBlock)).ConfigureAwait(false);
                                    if (ublkResult.Code != EECmdResultCode.Success)
                                    {
                                        FirmwareUpdateException.Throw(1, (int)bd.BlockType, ublkResult.Code);
                                    }

                                    bytesRemaining -= txBlock.Length;
                                    byteOffs += txBlock.Length;
                                    memAddr += (uint)txBlock.Length;
                                }

                                break;
                            }

                        case BlockType.ProgressInformation:
                            {
                                // Send progress information
                                IEECommandResult sendInfoResult = await ee31.SendFWProgressInfoAsync(new SendFWProgressInfoCmdParams(payload)).ConfigureAwait(false);
                                if (sendInfoResult.Code != EECmdResultCode.Success)
                                {
                                    FirmwareUpdateException.Throw(1, (int)bd.BlockType, sendInfoResult.Code);
                                }

                                break;
                            }
                    }
                }
            }
            finally
            {
                // This runs after the block loop even when a block throws, so the baud rate is
                // restored before EndFWUpdate or before the exception leaves.
                if (uartDevice != null)
                {
                    // Restore old speed, if we have raised the speed beyond the originally established speed...
                    ComPortSettings oldSettings = (ComPortSettings)uartDevice.PortSettings.Clone();
                    // The settings before the restore were cloned just above, and the callback
                    // fires only if the restore happened and the settings differ from that copy.
                    bool hasRestored = await uartDevice.RestoreBaudRateAsync(ee31, originalBaud).ConfigureAwait(true);
                    if (hasRestored)
                    {
                        ComPortSettings newSettings = (ComPortSettings)uartDevice.PortSettings.Clone();
                        if (portSettingsChangedCallback != null && !newSettings.Equals(oldSettings))
                        {
                            portSettingsChangedCallback.Invoke(oldSettings, newSettings);
                        }
                    }
                }
            }

            {
                // End firmware update
                EndFWUpdateCmdResult endFWUpdResult = await ee31.EndFWUpdateAsync().ConfigureAwait(false);
                // A failed end command raises F1.90, and the caller is not told the bootloader was
                // left.
                if (endFWUpdResult.Code != EECmdResultCode.Success)
                {
                    FirmwareUpdateException.Throw(1, 90, endFWUpdResult.Code);
                }

                // The caller is told the bootloader has been left before the wait for the reboot
                // starts.
                isBootloader = false;
                bootloaderSwitchCallback.Invoke(isBootloader);

                if (logger?.IsEnabled(LogLevel.Debug) == true)
                {
                    logger.LogDebug("Exit bootloader. Waiting for {wait}ms...", endFWUpdResult.WaitForBootMs);
                }

                // This waits for the boot time the device reported, so it should be ready when
                // control returns.
                await ee31.TransmissionLayer.SleepAsync(endFWUpdResult.WaitForBootMs).ConfigureAwait(false);
            }
        }
        finally
        {
            // Restore, if required
            if (restoreSettings != null)
            {
                // Only settings changed when entering the bootloader are put back.
                uartDevice?.UpdatePortSettings(restoreSettings);
            }

            if (restoreBusAddr != null)
            {
                // This runs before the discovery below, so discovery goes to the restored address.
                ee31.DestinationBusAddress = (ushort)restoreBusAddr;
            }

            // This runs even when the update failed; the discovery arguments are passed as given.
            if (defaultBusProtocol != BusProtocolType.EE31Slave)
            {
                // Restore bus protocol to EPASP (EE31 slave)
                await ee31.DiscoveryAsync(new DiscoveryCmdParams(DiscoveryCmdParams.BuildNewDiscoveryId(100), ee31.DestinationBusAddress, 0, 500, BusProtocolType.EE31Slave)).ConfigureAwait(false);
            }
        }
    }
}
