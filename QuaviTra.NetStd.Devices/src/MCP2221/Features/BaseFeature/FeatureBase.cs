/*
 * Base for MCP2221 device features, holding the Modbus protocol that each subclass sends its
 * commands through.
 */
using QuaviTra.NetStd.Communication.Protocol.Modbus;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature;
public abstract class FeatureBase
{
    protected IModbusProtocol _transmission;

    public FeatureBase(IModbusProtocol transmission)
    {
        _transmission = transmission;
    }
}
