using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result class for command "get jumper positions" 0xc9.
    /// </summary>
    public class GetJumperCmdResult : EECmdResultBase
    {
        ////////////////////////////////////////////////////
        #region public properties/indexer

        /// <summary>
        /// A list of booleans containing the positions of the available jumpers.
        /// Jumper 1 is always in the first byte/most significant bit and has index 0 in this list.
        /// Note: The result of this function depends on the firmware version of the instrument. On Firmware 1.1 for 
        /// example only the first 4 jumpers are recognized!
        /// </summary>
        public IReadOnlyList<bool> JumperPositions { get; private set; }

        #endregion public properties/indexer
        ////////////////////////////////////////////////////
        #region internal methods

		internal override int? CheckMinDataLength => 1;

		internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
			// Eight positions per received byte, most significant bit first.
			var jpm = new bool[this.Data.Length * 8];
			int curMask = 7;
            foreach (byte element in this.Data)
            {
                for (int i = 0; i < 8; i++)
                {
                    // Bit 0 of a byte lands at the highest index of its group and bit 7 at the
                    // lowest; a first byte 0x80 sets only index 0, jumper 1.
                    jpm[curMask--] = ((element >> i) & 0x01) == 0x01;
                }
                // The index ends at -1 after the first byte; adding 16 moves it to 15, the last
                // index of the next byte's group.
                curMask = curMask + 16;
            }

            this.JumperPositions = jpm;
        }

        #endregion internal methods
        ////////////////////////////////////////////////////
	}
}
