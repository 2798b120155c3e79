/*
 * Builds the MPSSE command sequences for single I2C bus steps and writes each sequence to the
 * device through MPSSE.SendData: start, stop, an address or data byte with an acknowledge check,
 * and reading one byte. Every step rewrites the low GPIO byte with the 0x80 command, followed by a
 * value byte and a direction byte. In those bytes bit 0 carries the clock and bit 1 the data line,
 * and bits 3 to 7 come from mpsse.GpioLowDat and GpioLowDir so other pins keep their stored state.
 * The FT232H branch toggles pin values; the other branch keeps values at zero and toggles
 * direction, so a released pin floats high on the bus pull-ups and a driven pin pulls low. Callers
 * run SetStart, then address and data steps, then SetStop.
 */
using System.Collections.Generic;
using FTD2XX_NET;

namespace QuaviTra.FTDI
{
    using FTDI = FTD2XX_NET.FTDI;

    internal class I2C
    {
        /// <summary>
        /// On FT232H the pattern is both lines high, then data low while the clock stays high (the
        /// start condition), then both low, and finally data high with clock low, ready for the
        /// first bit. Each level is queued six times so the pins hold it for six command executions
        /// instead of one. Nothing reaches the bus until the single SendData call at the end.
        /// </summary>
        public static FTDI.FT_STATUS SetStart(MPSSE mpsse)
        {
            // set both sda and sdc high
            List<byte> mpsseData = [];
            byte b, dir;

            if (mpsse.DeviceType == FTDI.FT_DEVICE.FT_DEVICE_232H)
            {
                // Masking with 0xF8 clears bits 0 to 2 of the stored value before the I2C bits are
                // OR-ed in, so for example GpioLowDat 0x20 gives b = 0x23.
                b = (byte)(0x03 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                // The value changes from 0x03 to 0x01 with direction unchanged, so the data line
                // falls while the clock stays high.
                b = (byte)(0x01 | (mpsse.GpioLowDat & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                // set sdc low while keeping sda high
                b = (byte)(0x02 | (mpsse.GpioLowDat & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
            }
            else
            {
                // On this branch value bits stay 0 and only direction changes. Direction 0x00
                // releases both lines so they float high, 0x02 then drives data low while the
                // clock is still released (the start condition), and 0x03 drives both low.
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x00 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x02 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                // Direction 0x01 keeps the clock driven low and releases data, the same resting
                // state the FT232H branch reaches with value 0x02.
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x01 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
            }

            return mpsse.SendData([.. mpsseData]);
        }

        /// <summary>
        /// Reverses the start sequence. On FT232H both lines are set low, then the clock is raised
        /// with data still low, then data rises while the clock is high, which is the stop
        /// condition and leaves both lines high.
        /// </summary>
        public static FTDI.FT_STATUS SetStop(MPSSE mpsse)
        {
            List<byte> mpsseData = [];
            byte b, dir;

            if (mpsse.DeviceType == FTDI.FT_DEVICE.FT_DEVICE_232H)
            {
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x01 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x03 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }
            }
            else
            {
                // This is the stop done through direction alone: 0x03 drives both low, 0x02
                // releases the clock while data stays driven low, and 0x00 releases data so it
                // rises while the clock is high.
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x02 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }

                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x00 | (mpsse.GpioLowDir & 0xF8));
                for (uint i = 0; i < 6; ++i)
                {
                    mpsseData.Add(0x80);
                    mpsseData.Add(b);
                    mpsseData.Add(dir);
                }
            }

            return mpsse.SendData([.. mpsseData]);
        }

        /// <summary>
        /// Turns the 7-bit address into the address byte by shifting it left one place and setting
        /// bit 0 for a read, so 0x50 becomes 0xA0 for a write and 0xA1 for a read. The shift is
        /// done on a byte, so bit 7 of the argument is lost and 0xD0 also becomes 0xA0. ack stays
        /// false on every error return, and the method returns FT_OK with ack false when the device
        /// answers with a 1.
        /// </summary>
        public static FTDI.FT_STATUS SendDeviceAddrAndCheckACK(MPSSE mpsse, byte address, bool read, out bool ack)
        {
            ack = false;
            address <<= 1;
            if (read)
            {
                address |= 0x01;
            }

            byte b, dir;
            List<byte> mpsseData = [];

            if (mpsse.DeviceType == FTDI.FT_DEVICE.FT_DEVICE_232H)
            {
                // clock out address byte
                mpsseData.Add(LibDefines.MsbFallingEdgeClockByteOut);
                // The two zero bytes are the length field of the clock-out command, low byte
                // first; in the MPSSE command set a length of 0 means one byte.
                mpsseData.Add(0x00);
                mpsseData.Add(0x00);
                mpsseData.Add(address);

                // read ack bit
                b = (byte)(0x02 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
                mpsseData.Add(LibDefines.MsbRisingEdgeClockBitIn);
                mpsseData.Add(0x00);
            }
            else
            {
                // Drives both lines low before clocking, because on this branch value bits are
                // always 0 and a pin only goes low while its direction bit is set.
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);

                // clock out address byte
                mpsseData.Add(LibDefines.MsbFallingEdgeClockByteOut);
                mpsseData.Add(0x00);
                mpsseData.Add(0x00);
                mpsseData.Add(address);


                // read ack bit
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x01 | (mpsse.GpioLowDir & 0xF8)); // set direction to input
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
                mpsseData.Add(LibDefines.MsbRisingEdgeClockBitIn);
                mpsseData.Add(0x00);
            }

            // send out buffer
            mpsseData.Add(0x87);
            // Without the trailing 0x87 the engine may keep the one-byte answer in its buffer, and
            // ReceiveData would then wait for it until its pass limit runs out.
            FTDI.FT_STATUS status = mpsse.SendData([.. mpsseData]);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            // get acknowledge bit
            status = mpsse.ReceiveData(1, out byte[] response);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            // Bit 0 holds the sampled acknowledge bit, where 0 means the device held data low. A
            // response of 0xFE therefore sets ack, and 0x01 leaves it false.
            if ((response[0] & 0x01) == 0)
            {
                ack = true;
            }

            return FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Uses the same command layout and acknowledge test as SendDeviceAddrAndCheckACK, but
        /// sends dataByteToSend unchanged; Send calls it once per payload byte after the address
        /// was acknowledged.
        /// </summary>
        public static FTDI.FT_STATUS SendByteAndCheckACK(MPSSE mpsse, byte dataByteToSend, out bool ack)
        {
            ack = false;
            byte b, dir;
            List<byte> mpsseData = [];

            if (mpsse.DeviceType == FTDI.FT_DEVICE.FT_DEVICE_232H)
            {
                // clock out data byte
                mpsseData.Add(LibDefines.MsbFallingEdgeClockByteOut);
                mpsseData.Add(0x00);
                mpsseData.Add(0x00);
                mpsseData.Add(dataByteToSend);

                // read ack bit
                b = (byte)(0x02 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
                mpsseData.Add(LibDefines.MsbRisingEdgeClockBitIn);
                mpsseData.Add(0x00);
            }
            else
            {
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);

                // clock out data byte
                mpsseData.Add(LibDefines.MsbFallingEdgeClockByteOut);
                mpsseData.Add(0x00);
                mpsseData.Add(0x00);
                mpsseData.Add(dataByteToSend);

                // read ack bit
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x01 | (mpsse.GpioLowDir & 0xF8)); // set direction to input
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
                mpsseData.Add(LibDefines.MsbRisingEdgeClockBitIn);
                mpsseData.Add(0x00);
            }

            // send out buffer
            mpsseData.Add(0x87);
            FTDI.FT_STATUS status = mpsse.SendData([.. mpsseData]);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            // get acknowledge bit
            status = mpsse.ReceiveData(1, out byte[] response);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            if ((response[0] & 0x01) == 0)
            {
                ack = true;
            }

            return FTDI.FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Clocks in one byte, then clocks out one acknowledge bit chosen by ack: 0x00 for
        /// acknowledge and 0xFF for no acknowledge. Receive passes true for every byte but the
        /// last, so for length 3 the sent bits are 0, 0, 1. Only the clocked-in byte is returned by
        /// the engine, so a single reply byte is read into read, which stays 0x00 on any error.
        /// </summary>
        public static FTDI.FT_STATUS ReadByte(MPSSE mpsse, bool ack, out byte read)
        {
            read = 0x00;
            byte b, dir;
            List<byte> mpsseData = [];

            if (mpsse.DeviceType == FTDI.FT_DEVICE.FT_DEVICE_232H)
            {
                mpsseData.Add(LibDefines.MsbRisingEdgeClockByteIn);
                mpsseData.Add(0x00);
                mpsseData.Add(0x00);
                mpsseData.Add(LibDefines.MsbFallingEdgeClockBitOut);
                mpsseData.Add(0x00);
                if (ack)
                {
                    mpsseData.Add(0x00);
                }
                else
                {
                    mpsseData.Add(0xFF);
                }

                // Leaves data at 1 and the clock low after the acknowledge bit, the same resting
                // state as after SendByteAndCheckACK.
                b = (byte)(0x02 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
            }
            else
            {
                // Releases data before the byte-in so the device can drive it; the clock stays
                // driven low.
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x01 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);

                mpsseData.Add(LibDefines.MsbRisingEdgeClockByteIn);
                mpsseData.Add(0x00);
                mpsseData.Add(0x00);

                // Takes data back as an output (direction 0x03) for the acknowledge bit; the block
                // after it releases data again.
                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x03 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
                mpsseData.Add(LibDefines.MsbFallingEdgeClockBitOut);
                mpsseData.Add(0x00);
                if (ack)
                {
                    mpsseData.Add(0x00);
                }
                else
                {
                    mpsseData.Add(0xFF);
                }

                b = (byte)(0x00 | (mpsse.GpioLowDat & 0xF8));
                dir = (byte)(0x01 | (mpsse.GpioLowDir & 0xF8));
                mpsseData.Add(0x80);
                mpsseData.Add(b);
                mpsseData.Add(dir);
            }

            mpsseData.Add(0x87);
            FTDI.FT_STATUS status = mpsse.SendData([.. mpsseData]);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            status = mpsse.ReceiveData(1, out byte[] response);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                return status;
            }

            read = response[0];
            return FTDI.FT_STATUS.FT_OK;
        }
    }
}
