/*
 * Decodes the reply listing the device's enabled measured values into a dictionary that pairs each
 * one with its data type. The key is the raw device index, or the mapped MVCode when converters
 * are supplied.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.FastIOW;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Reads the enabled measured values (returns list of index and MVDataType)
    /// </summary>
    public class GetEnabledMeasValuesCmdResult : EECmdResultBase
    {

        /// <summary>
        /// Read the enabled measured values and its data type
        /// </summary>
        public IDictionary<byte, MVDataType> Enabled { get; } = new Dictionary<byte, MVDataType>();

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            if (Data.Length > 1)
            {
                // Data[0] is skipped and each entry is two bytes: index, then data type. For
                // example, a Data length of 6 gives (6-1)/2 = 2 entries, and a trailing odd byte
                // is ignored.
                var cnt = (Data.Length - 1) / 2;
                int pos = 1;

                for (int n = 0; n < cnt; n++)
                {
                    byte i = Data[pos++];
                    var dt = (MVDataType)Data[pos++];

                    if (cmdConv != null)
                    {
                        var mvCode = cmdConv.MVIndexToMVCode(i);
                        // Indexes that map to MVCode.None are dropped. If a second index maps to a
                        // code already present, the first data type is kept.
                        if (mvCode != MVCode.None && !Enabled.ContainsKey((byte)mvCode))
                        {
                            Enabled.Add((byte)mvCode, dt);
                        }
                    }
                    else
                    {
                        // Without converters, the raw device index is used as the key.
                        Enabled.Add(i, dt);
                    }
                }
            }
        }
    }
}
