namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Sendet einen GetValue-Befehl an das Gerät, um einen Ethernet Wert abzufragen.
    /// </summary>
    public class GetEthernetSettingsCmdParams : EECmdParamBase
    {
        protected internal GetEthernetSettingsCmdParams(byte interfaceNr, byte dataType, byte ipType)
            : base((byte)PICmd.GetValue, 1, Constants.BlockingTimes.BlockingTime750ms)
        {
            // Only data type 2 carries ipType. Every request starts with 0, then the interface
            // number, then the data type.
            if (dataType == 2)
            {
                CmdData = new byte[] { 0, interfaceNr, dataType, ipType };
            }
            else
            {
                CmdData = new byte[] { 0, interfaceNr, dataType };
            }
        }
    }
}
