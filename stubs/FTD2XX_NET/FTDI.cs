// Stand-in for FTD2XX_NET (FTDI's managed D2XX wrapper, FTD2XX_NET.FTDI): no D2XX driver, so no FTDI device is attached.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
            FT_IO_ERROR = 4,
            FT_FAILED_TO_WRITE_DEVICE = 10,
            FT_OTHER_ERROR = 17
        }

        public enum FT_DEVICE
        {
            FT_DEVICE_232H = 8
        }

        public class FT_FLOW_CONTROL
        {
            public const ushort FT_FLOW_RTS_CTS = 0x0100;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
        }

        /// <summary>
        /// Never true: no device can be opened.
        /// </summary>
        public bool IsOpen => false;

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            // This stub always reports zero devices with FT_OK, unlike the D2XX wrapper, which
            // counts the FTDI devices attached.
            devcount = 0;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist) => FT_STATUS.FT_OK;

        /// <summary>
        /// This stub fails every index with FT_DEVICE_NOT_FOUND, whereas the wrapper opens the
        /// device at that index.
        /// </summary>
        public FT_STATUS OpenByIndex(uint index) => FT_STATUS.FT_DEVICE_NOT_FOUND;

        public FT_STATUS GetCOMPort(out string ComPortName)
        {
            ComPortName = string.Empty;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Close() => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS CyclePort() => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS SetLatency(byte Latency) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS SetBitMode(byte Mask, byte BitMode) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten) => FT_STATUS.FT_DEVICE_NOT_OPENED;
    }
}
