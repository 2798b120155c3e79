/*
 * Builds the 0x6A request for the unit setting; it carries no data.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetUnitCmdParams : EECmdParamBase
    {
        public GetUnitCmdParams() : 
            base(0x6A, null)
        {

        }
    }
}
