/*
 * Writes a mode configuration as [1, mode index, data type, value bytes]. The array is sized from
 * ValueData.Count, and emulation matches on the first two bytes.
 */
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetModeConfCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        public SetModeConfCmdParams(byte modeIdx, EE31Value value) : base(EE31CommandCode.GetModeConf, null)
        {
            CmdData = new byte[3 + value.ValueData.Count];
            CmdData[0] = 1;
            CmdData[1] = modeIdx;
            CmdData[2] = value.DataType;
            value.ValueData.CopyTo(CmdData, 3);
        }

        protected override int LengthToMatchEmulationCmd => 2;
    }
}
