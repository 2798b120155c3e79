/*
 * Names the MCP2221 transport; Undefined is the unrecognised value.
 */
namespace QuaviTra.NetStd.MCP2221
{
    public enum MCP2221_Transport_Protocol : int
    {
        Undefined,
        UART,
        I2C
    }
}
