namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetAmbientConditionsCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        /// <summary>
        /// A leading 1 marks the write, then saveMode, sensorNr, index and the 4-byte float (the
        /// read sends 0 first under the same code).
        /// </summary>
        public SetAmbientConditionsCmdParams(int saveMode, int sensorNr, int index, float value)
            : base(0xED, null)
        {
            CmdData = new byte[8];
            CmdData[0] = 1;
            CmdData[1] = Convert.ToByte(saveMode);
            CmdData[2] = Convert.ToByte(sensorNr);
            CmdData[3] = Convert.ToByte(index);
            DataTypeConverter.ByteConverter.CopyToArray(value, CmdData, 4);
        }

        /// <summary>
        /// Emulation matching uses 4 bytes, where the mode and time set commands use 2.
        /// </summary>
        protected override int LengthToMatchEmulationCmd => 4;
    }
}
