/*
 * Wraps the MCP2221 native calls that open, close, reset and configure the chip, and switches it
 * between UART and I2C by writing its GPIO pins. GetMode, SetMode and ResetDevice take a handle,
 * but open a temporary device through OpenDevice when that handle is invalid. They close only that
 * temporary handle in their finally blocks. OpenDevice reads the static Vid and Pid. The Async
 * variants run the same blocking call on a thread-pool task.
 */
using System;
using System.Linq;using System.Threading;using System.Threading.Tasks;using mcp2221_dll_m;

#nullable enable

namespace QuaviTra.NetStd.MCP2221
{
    using MCP2221 = mcp2221_dll_m.MCP2221;

    public static class MCP2221Helper
    {
        /// <summary>
        /// Read by OpenDevice on every call, so setting them redirects all later opens.
        /// </summary>
        public static uint Vid { get; set; } = 0x4D8;
        public static uint Pid { get; set; } = 0xDD;


        /// <summary>
        /// A handle counts as invalid when it is zero or negative.
        /// </summary>
        public static bool InvalidHandle(this IntPtr handle) => handle == IntPtr.Zero || (long)handle < 0;


        /// <summary>
        /// Task.Run keeps the blocking native call off the caller's thread; the default handle of
        /// zero makes GetMode open and close its own device.
        /// </summary>
        public static async Task<MCP2221_Transport_Protocol> GetModeAsync(IntPtr handle = 0) => await Task.Run(() => GetMode(handle));


        public static async Task SetModeAsync(MCP2221_Transport_Protocol mode, IntPtr handle = 0) => await Task.Run(() => SetMode(mode, handle));


        /// <summary>
        /// Returns the current mode - UART or I2C (without changing)!
        /// </summary>
        /// <param name="openHandle">Optional!</param>
        /// <returns></returns>
        public static MCP2221_Transport_Protocol GetMode(IntPtr openHandle = 0)
        {
            var handle = openHandle;
            var deviceWasClosed = false;
            try
            {
                var returnValue = MCP2221_Transport_Protocol.Undefined;
                // deviceWasClosed marks a handle opened here, so the finally block closes that one
                // and never the caller's.
                if (InvalidHandle(openHandle))
                {
                    handle = OpenDevice();
                    deviceWasClosed = true;
                }
                // OpenDevice can fail too; this returns Undefined instead of passing an unusable
                // handle to the driver.
                if (InvalidHandle(handle))
                {
                    return returnValue;
                }
                byte[] desg  = Enumerable.Repeat(( byte )(0xff), 4).ToArray();
                byte[] gpDir = Enumerable.Repeat(( byte )0xff, 4).ToArray();
                byte[] gpVal = Enumerable.Repeat(( byte )0xff, 4).ToArray();
                // Fills gpVal with the four GPIO values; an entry the call leaves unwritten keeps
                // its 0xff prefill.
                MCP2221.M_Mcp2221_GetGpioSettings(handle, 1, desg, gpDir, gpVal);
                // GP1's value encodes the mode: 0 means UART and 1 means I2C, while any other
                // value, such as 0xff, leaves Undefined.
                if (gpVal[1] == 0)
                {
                    returnValue = MCP2221_Transport_Protocol.UART;
                }
                else if (gpVal[1] == 1)
                {
                    returnValue = MCP2221_Transport_Protocol.I2C;
                }

                return returnValue;
            }
            finally
            {
                if (deviceWasClosed)
                {
                    CloseDevice(handle);
                }
            }
        }
        /// <summary>
        /// Sets the mode - UART or I2C!
        /// </summary>
        /// <param name="openHandle">Optional!</param>
        public static void SetMode(MCP2221_Transport_Protocol mode, IntPtr openHandle = 0)
        {
            // Undefined is ignored, so no pin writes are sent.
            if (mode == MCP2221_Transport_Protocol.Undefined)
            {
                return;
            }
            var handle = openHandle;
            var deviceWasClosed = false;
            try
            {
                if (InvalidHandle(openHandle))
                {
                    handle = OpenDevice();
                    deviceWasClosed = true;
                }
                byte[] desg  = new byte[ 4 ];
                byte[] gpDir = new byte[ 4 ];
                byte[] gpVal = new byte[ 4 ];
                MCP2221.M_Mcp2221_GetGpioSettings(handle, 1, desg, gpDir, gpVal);
                var desg1  = Enumerable.Repeat(( byte )0xff, 4).ToArray();
                var gpDir1 = Enumerable.Repeat(( byte )0xff, 4).ToArray();
                var gpVal1 = Enumerable.Repeat(( byte )0xff, 4).ToArray();
                // GP2 goes low first. Every write sends 0xff for the other three pins, and each
                // changed entry is set back to 0xff afterwards, so each write carries only one
                // pin's value.
                gpVal1[2] = 0;
                MCP2221.M_Mcp2221_SetGpioSettings(handle, 1, desg1, gpDir1, gpVal1);
                gpVal1[2] = 0xff;
                // The 100 ms pauses keep the GP2-low, GP1-mode and GP2-high steps apart in time.
                Thread.Sleep(100);
                // This uses the encoding GetMode reads back: UART writes 0 and I2C writes 1.
                gpVal1[1] = ( byte )(mode == MCP2221_Transport_Protocol.UART ? 0 : 1);
                MCP2221.M_Mcp2221_SetGpioSettings(handle, 1, desg1, gpDir1, gpVal1);
                gpVal1[1] = 0xff;
                Thread.Sleep(100);
                gpVal1[2] = 1;
                MCP2221.M_Mcp2221_SetGpioSettings(handle, 1, desg1, gpDir1, gpVal1);
                // The MCP2221 Needs time to reconfigure pins.
                Thread.Sleep(1000);
            }
            finally
            {
                if (deviceWasClosed)
                {
                    CloseDevice(handle);
                }
            }
        }


        /// <summary>
        /// Opens and closes its own device when the given handle is invalid, and returns the native
        /// reset result unchanged.
        /// </summary>
        public static int ResetDevice(IntPtr handle)
        {
            var deviceWasClosed = false;
            try
            {
                var returnValue = -1;
                if (InvalidHandle(handle))
                {
                    handle = OpenDevice();
                    deviceWasClosed = true;
                }
                returnValue = MCP2221.M_Mcp2221_Reset(handle);
                return returnValue;
            }
            finally
            {
                if (deviceWasClosed)
                {
                    CloseDevice(handle);
                }
            }
        }


        public static void SetSpeed(IntPtr handle, uint speed)
        {
            // Invalid handles are skipped silently, with no native call and no error.
            if (!InvalidHandle(handle))
            {
                MCP2221.M_Mcp2221_SetSpeed(handle, speed);
            }
        }

        public static async Task SetSpeedAsync(IntPtr handle, uint speed) => await Task.Run(() => SetSpeed(handle, speed));


        public static void SetAdvancedCommParams(IntPtr handle, byte timeOut, byte retries)
        {
            if (!InvalidHandle(handle))
            {
                MCP2221.M_Mcp2221_SetAdvancedCommParams(handle, timeOut, retries);
            }
        }

        public static async Task SetAdvancedCommParamsAsync(IntPtr handle, byte timeOut, byte retries) => await Task.Run(() => SetAdvancedCommParams(handle, timeOut, retries));


        public static async Task<IntPtr> OpenDeviceAsync() => await Task.Run(OpenDevice);


        /// <summary>
        /// Opens device index 0 for the current Vid and Pid; the result may be invalid, which
        /// callers test with InvalidHandle.
        /// </summary>
        public static IntPtr OpenDevice() => MCP2221.M_Mcp2221_OpenByIndex(Vid, Pid, 0);


        public static async Task CloseDeviceAsync(IntPtr handle) => await Task.Run(() => CloseDevice(handle));


        public static void CloseDevice(IntPtr device)
        {
            // Zero or negative handles are skipped, which covers a temporary open that failed.
            if (!InvalidHandle(device))
            {
                MCP2221.M_Mcp2221_Close(device);
            }
        }


        public static void CloseAll() => MCP2221.M_Mcp2221_CloseAll();
    }
}
