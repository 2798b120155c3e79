/*
 * Wraps an open FTD2XX_NET device handle as an MPSSE command channel. Configure puts the chip into
 * MPSSE mode, checks that commands are understood, and sets the clock divisor and the initial pin
 * state; SendData and ReceiveData then move raw command and reply bytes. DeviceType, GpioLowDat
 * and GpioLowDir are read by the I2C helpers whenever they build pin commands, so the values
 * stored here shape every later bus step. Configure has to run before those helpers, since it
 * switches the chip into the mode their commands need.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FTD2XX_NET;

namespace QuaviTra.FTDI
{
    using FTDI = FTD2XX_NET.FTDI;

    internal class MPSSE
    {
        private MPSSE(FTDI ftdiDevice, FTDI.FT_DEVICE deviceType)
        {
            _ftdiDevice = ftdiDevice;
            DeviceType = deviceType;
        }

        public FTDI.FT_DEVICE DeviceType { get; }

        /// <summary>
        /// These are the stored value and direction for the low GPIO byte. Both Configure and the
        /// I2C helpers keep only bits 3 to 7 of them and set bits 0 to 2 themselves.
        /// </summary>
        public byte GpioLowDat { get; set; }

        public byte GpioLowDir { get; set; }

        public static MPSSE Create(FTDI ftdiDevice, FTDI.FT_DEVICE deviceType)
        {
            return new MPSSE(ftdiDevice, deviceType);
        }

        /// <summary>
        /// Runs driver setup, then two echo tests, then one command block, and returns at the first
        /// stage that fails. customClockDivisor overrides LibDefines.ClockDivisor when given.
        /// </summary>
        public FTDI.FT_STATUS Configure(uint? customClockDivisor = null)
        {
            FTDI.FT_STATUS status = FTDI.FT_STATUS.FT_OK;
            // OR-ing the status codes leaves FT_OK, which is zero, only when every call returned
            // FT_OK; otherwise the value may be a mix of several codes.
            status |= _ftdiDevice.SetTimeouts(_queueTimeoutCount, _queueTimeoutCount);
            status |= _ftdiDevice.SetLatency(16);
            status |= _ftdiDevice.SetFlowControl(FTDI.FT_FLOW_CONTROL.FT_FLOW_RTS_CTS, 0, 0);
            // Bit mode 0x00 resets the controller, and the next call with 0x02 selects MPSSE.
            status |= _ftdiDevice.SetBitMode(0x0, 0x00);
            status |= _ftdiDevice.SetBitMode(0x0, 0x02);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            // Leftover bytes are discarded first so the echo check reads only the reply to its own
            // command; the status of FlushBuffer is not used.
            _ = FlushBuffer();
            // 0xAA is not a valid MPSSE command, so the engine answers 0xFA followed by the
            // rejected byte. Getting exactly FA AA, and then FA AB for 0xAB, shows that commands
            // and replies are in step.
            status = SendData([0xAA]);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            status = ReceiveData(2, out byte[] readBytes);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            if (readBytes[0] != 0xFA || readBytes[1] != 0xAA)
            {
                return FTDI.FT_STATUS.FT_OTHER_ERROR;
            }

            status = SendData([0xAB]);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            status = ReceiveData(2, out readBytes);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            if (readBytes[0] != 0xFA || readBytes[1] != 0xAB)
            {
                return FTDI.FT_STATUS.FT_OTHER_ERROR;
            }

            byte gpioDat, gpioDir;
            // The divisor follows 0x86 as two bytes, low byte first, so only its low 16 bits
            // count: 0x012C gives 2C 01, and 0x10005 gives 05 00.
            uint clockDiv = customClockDivisor ?? LibDefines.ClockDivisor;
            List<byte> gpioDirCommand =
            [
                0x8A,
                0x97,
                0x8C,
                0x86,
                (byte)(clockDiv & 0xFF),
                (byte)((clockDiv >> 8) & 0xFF),
                0x85,
            ];

            // Only FT232H gets the extra three-byte command and starts with clock and data at 1;
            // other types start with both bits 0 in value and direction.
            if (DeviceType == FTDI.FT_DEVICE.FT_DEVICE_232H)
            {
                gpioDirCommand.Add(0x9E);
                gpioDirCommand.Add(0x07);
                gpioDirCommand.Add(0x00);
                gpioDat = (byte)(0x03 | (GpioLowDat & 0xF8));
                gpioDir = (byte)(0x03 | (GpioLowDir & 0xF8));
            }
            else
            {
                gpioDat = (byte)(0x0 | (GpioLowDat & 0xF8));
                gpioDir = (byte)(0x0 | (GpioLowDir & 0xF8));
            }

            gpioDirCommand.Add(0x80);
            gpioDirCommand.Add(gpioDat);
            gpioDirCommand.Add(gpioDir);

            return SendData([.. gpioDirCommand]);
        }

        /// <summary>
        /// Collects exactly bytesToRead bytes from the driver queue, taking whatever is available
        /// on each pass. A short read returns the driver's error, or FT_IO_ERROR when the driver
        /// reported success. On timeout readBytes still holds the bytes read so far with zeros
        /// after them. For example, bytesToRead 2 with one byte queued on each of two passes
        /// finishes in two passes with FT_OK.
        /// </summary>
        public FTDI.FT_STATUS ReceiveData(uint bytesToRead, out byte[] readBytes)
        {
            readBytes = [];
            byte[] readBuffer = new byte[bytesToRead];
            byte[] tempBuffer = new byte[bytesToRead];
            uint rxBytesAvailable = 0;
            uint queueTimeout = 0;
            uint totalBytesRead = 0;
            uint bytesRead = 0;
            bool timeoutReached = false;

            // The loop only spins while data is missing, and the timeout counter advances on every
            // pass, so a device that never answers ends the wait with an error.
            while ((totalBytesRead < bytesToRead) && !timeoutReached)
            {
                FTDI.FT_STATUS status = _ftdiDevice.GetRxBytesAvailable(ref rxBytesAvailable);
                if ((rxBytesAvailable > 0) && (status == FTDI.FT_STATUS.FT_OK))
                {
                    uint byteToRead = Math.Min(rxBytesAvailable, bytesToRead - totalBytesRead);
                    status = _ftdiDevice.Read(tempBuffer, byteToRead, ref bytesRead);
                    if (byteToRead == bytesRead && status == FTDI.FT_STATUS.FT_OK)
                    {
                        Array.Copy(tempBuffer, 0, readBuffer, totalBytesRead, bytesRead);
                        totalBytesRead += bytesRead;
                    }
                    else
                    {
                        return status != FTDI.FT_STATUS.FT_OK ? status : FTDI.FT_STATUS.FT_IO_ERROR;
                    }

                    queueTimeout++;
                    if (queueTimeout == _queueTimeoutCount)
                    {
                        timeoutReached = true;
                    }
                    else
                    {
                        // Passes that read data also count toward the limit, but they yield with
                        // Sleep(0) instead of waiting a millisecond.
                        Thread.Sleep(0);
                    }
                }
                else if (++queueTimeout >= _queueTimeoutCount)
                {
                    timeoutReached = true;
                }
                else
                {
                    // With nothing queued each pass sleeps at least about 1 ms, so the 5000-pass
                    // limit means a wait of roughly five seconds or more.
                    Thread.Sleep(1);
                }
            }

            readBytes = readBuffer;

            return timeoutReached ? FTDI.FT_STATUS.FT_IO_ERROR : FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Writes the whole buffer in one driver call. A partial write that reports FT_OK becomes
        /// FT_FAILED_TO_WRITE_DEVICE, so FT_OK here means every byte was accepted.
        /// </summary>
        public FTDI.FT_STATUS SendData(byte[] buffer)
        {
            uint bytesWritten = 0;
            FTDI.FT_STATUS status = _ftdiDevice.Write(buffer, buffer.Length, ref bytesWritten);
            if (bytesWritten != buffer.Length || status != FTDI.FT_STATUS.FT_OK)
            {
                return (status != FTDI.FT_STATUS.FT_OK) ? status : FTDI.FT_STATUS.FT_FAILED_TO_WRITE_DEVICE;
            }

            return FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Serves both as the driver read and write timeout set in Configure, in milliseconds, and
        /// as the pass limit in ReceiveData.
        /// </summary>
        private const uint _queueTimeoutCount = 5000;

        private readonly FTDI _ftdiDevice;

        /// <summary>
        /// Reads and drops whatever is queued at the moment of the call; bytes that arrive later
        /// are not removed.
        /// </summary>
        private FTDI.FT_STATUS FlushBuffer()
        {
            uint rxBytesAvailable = 0;
            FTDI.FT_STATUS status = _ftdiDevice.GetRxBytesAvailable(ref rxBytesAvailable);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            if (rxBytesAvailable > 0)
            {
                uint bytesRead = 0;
                byte[] readBuffer = new byte[rxBytesAvailable];
                status = _ftdiDevice.Read(readBuffer, rxBytesAvailable, ref bytesRead);
                return status != FTDI.FT_STATUS.FT_OK ? status : FTDI.FT_STATUS.FT_OK;
            }

            return FTDI.FT_STATUS.FT_OK;
        }
    }
}
