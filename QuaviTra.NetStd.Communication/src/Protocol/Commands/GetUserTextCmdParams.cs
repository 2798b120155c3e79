/*
 * Builds the 0x32 request that reads the user text, without command data.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetUserTextCmdParams : EECmdParamBase
    {
        public GetUserTextCmdParams() : base(0x32, 1, 1000, null)
        {
        }
    }
}
