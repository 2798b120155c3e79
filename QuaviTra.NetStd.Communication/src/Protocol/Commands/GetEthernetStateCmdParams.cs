namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Gets the ethernet adapter state (enabled, disconnected, connected).
    /// </summary>
    /// <seealso cref="GetEthernetStateCmdResult" />
    public class GetEthernetStateCmdParams : GetEthernetSettingsCmdParams
    {
        /// <summary>
        /// Data type 0 requests the adapter state. ipType is not sent for this type.
        /// </summary>
        public GetEthernetStateCmdParams(byte interfaceNr = 0)
            : base(interfaceNr, 0, 0)
        {
        }
    }

}
