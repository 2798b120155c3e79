/*
 * Builds the EE31 command 107 request for a 16-bit address, sent low byte first. It also lets
 * emulation recognise an incoming payload as this same request.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 107
    /// </summary>
    internal class GetLegacyEEPROMValueCmdParams : EECmdParamBase<EECmdResultBase>, IEmulationCommand, IEmulationCommandMatch
    {
        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="address">The address to read from.</param>
        public GetLegacyEEPROMValueCmdParams(ushort address)
            : base(107, new[] { (byte)(address & 0xff), (byte)(address >> 8 & 0xff) })
        {
        }

        /// <summary>
        /// A payload matches when its length equals this request's and its two address bytes are
        /// the same. For example, address 0x1234 is stored and compared as {0x34, 0x12}.
        /// </summary>
        public bool IsMatching(byte[] cmdPayload)
        {
            if (this.CmdData.Length > 1 && this.CmdData.Length == cmdPayload.Length && this.CmdData[0] == cmdPayload[0] && this.CmdData[1] == cmdPayload[1])
            {
                return true;
            }

            return false;
        }
    }
}
