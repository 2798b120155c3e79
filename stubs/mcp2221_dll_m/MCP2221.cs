// Stand-in for mcp2221_dll_m (Microchip's managed MCP2221 DLL, mcp2221_dll_m.MCP2221): no bridge is attached unless a test hands it a simulated I2C slave.
namespace mcp2221_dll_m
{
    public static class MCP2221
    {
        private const int E_NO_ERR = 0;
        private const int E_ERR_NO_DEVICE = -1;
        private static readonly IntPtr InvalidHandleValue = -1;
        private static readonly IntPtr SimulatedHandle = 1;

        private static readonly AsyncLocal<ISimulatedI2CSlave> _simulatedI2CSlave = new AsyncLocal<ISimulatedI2CSlave>();

        /// <summary>
        /// Test hook: a simulated bridge with this I2C slave behind it, seen only by the calls of the
        /// code flow that sets it. Null (the default) means no bridge is attached.
        /// </summary>
        public static ISimulatedI2CSlave SimulatedI2CSlave
        {
            get => _simulatedI2CSlave.Value;
            set => _simulatedI2CSlave.Value = value;
        }

        private static bool IsOpen(IntPtr handle) => SimulatedI2CSlave != null && handle == SimulatedHandle;

        public static IntPtr M_Mcp2221_OpenByIndex(uint VID, uint PID, uint index) => SimulatedI2CSlave != null && index == 0 ? SimulatedHandle : InvalidHandleValue;

        public static int M_Mcp2221_Close(IntPtr handle) => IsOpen(handle) ? E_NO_ERR : E_ERR_NO_DEVICE;

        public static int M_Mcp2221_CloseAll() => SimulatedI2CSlave != null ? E_NO_ERR : E_ERR_NO_DEVICE;

        public static int M_Mcp2221_Reset(IntPtr handle) => E_ERR_NO_DEVICE;

        public static int M_Mcp2221_GetGpioSettings(IntPtr handle, byte whichToGet, byte[] pinFunctions, byte[] pinDirections, byte[] outputValues) => E_ERR_NO_DEVICE;

        public static int M_Mcp2221_SetGpioSettings(IntPtr handle, byte whichToSet, byte[] pinFunctions, byte[] pinDirections, byte[] outputValues) => E_ERR_NO_DEVICE;

        public static int M_Mcp2221_SetSpeed(IntPtr handle, uint speed) => IsOpen(handle) ? E_NO_ERR : E_ERR_NO_DEVICE;

        public static int M_Mcp2221_SetAdvancedCommParams(IntPtr handle, byte timeout, byte maxRetries) => IsOpen(handle) ? E_NO_ERR : E_ERR_NO_DEVICE;

        public static int M_Mcp2221_I2cWrite(IntPtr handle, uint bytesToWrite, byte slaveAddress, byte use7bitAddress, byte[] i2cTxData)
        {
            if (!IsOpen(handle))
            {
                return E_ERR_NO_DEVICE;
            }
            return SimulatedI2CSlave.Write(slaveAddress, i2cTxData[..(int)bytesToWrite]);
        }

        public static int M_Mcp2221_I2cReadRestart(IntPtr handle, uint bytesToRead, byte slaveAddress, byte use7bitAddress, byte[] i2cRxData)
        {
            if (!IsOpen(handle))
            {
                return E_ERR_NO_DEVICE;
            }
            return SimulatedI2CSlave.Read(slaveAddress, i2cRxData, (int)bytesToRead);
        }
    }

    /// <summary>
    /// An I2C slave behind the simulated bridge; addresses come as on the wire (address &lt;&lt; 1).
    /// Both calls return 0 on success or a negative error code like the DLL.
    /// </summary>
    public interface ISimulatedI2CSlave
    {
        int Write(byte slaveAddress, byte[] data);

        int Read(byte slaveAddress, byte[] rxData, int count);
    }
}
