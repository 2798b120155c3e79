/*
 * Builds a parameterless E² 0xEB read request with class 0xb, category 0xbc, id 1024 and parameter
 * 0.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetCANopenBaudrateCmdParams : EECmd0xEBParamBase
    {
        public GetCANopenBaudrateCmdParams() : base(0xb, 0xbc, 1024, 0)
        {
        }
    }
}
