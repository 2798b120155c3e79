/*
 * Writes a time configuration as [1, index, data type, value bytes]. The array is sized from
 * value.Size, and Convert.ToByte throws for an index outside 0 to 255.
 */
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetTimeConfCmdParams : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        public SetTimeConfCmdParams(int modeIdx, EE31Value value) : base(EE31CommandCode.GetTimeConf, null)
        {
            CmdData = new byte[3 + value.Size];
            CmdData[0] = 1;
            CmdData[1] = Convert.ToByte(modeIdx);
            CmdData[2] = value.DataType;
            value.ValueData.CopyTo(CmdData, 3);
        }

        protected override int LengthToMatchEmulationCmd => 2;
    }
}
