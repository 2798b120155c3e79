namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetAmbientConditionsCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        /// <summary>
        /// Emulation matching uses 4 bytes, where the mode and time set commands use 2.
        /// </summary>
        protected override int LengthToMatchEmulationCmd => 4;
    }
}
