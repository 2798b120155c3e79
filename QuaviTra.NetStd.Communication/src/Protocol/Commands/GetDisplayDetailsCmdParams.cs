/*
 * Sends a single zero data byte, and makes the emulation prepend a zero to its emulated response.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class GetDisplayDetailsCmdParams : EmulationGetCmdParamMatchBase<GetDisplayDetailsCmdResult>
    {
        public GetDisplayDetailsCmdParams() : base(EE31CommandCode.GetDisplayDetails, new byte[] { 0 })
        {
        }

        protected override bool EmulationResponsePrependZero => true;
    }
}
