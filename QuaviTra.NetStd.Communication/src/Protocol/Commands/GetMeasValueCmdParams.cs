using System;
using System.Collections.Generic;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 52.<br />
    /// Reads measured values<br />
    /// Reads 1...25 measured values from the sensor.
    /// </summary>
    public class GetMeasValueCmdParams : EECmdParamBase
    {
        /// <param name="mvIndexes">one ore more indexes for measured values, sensor specific</param>
        public GetMeasValueCmdParams(byte[] mvIndexes)
            : base(52, mvIndexes)
        {
            // At least one index is required, because the batching loop in GetMeasValueCmd relies
            // on a non-empty list.
            if (mvIndexes == null || mvIndexes.Length < 1)
            {
                throw new ArgumentException("Provide at least one value", nameof(mvIndexes));
            }
            MVIndexes = mvIndexes;
        }

        internal IReadOnlyCollection<byte> MVIndexes { get; }

        internal override void ConvertData(IEECmdConverters protConverters)
        {
            if (protConverters != null)
            {
                // Rewrites the MVCodes in CmdData in place to EE31 indexes. Without converters,
                // the bytes are sent unchanged as raw indexes.
                for (byte i = 0; i < MVIndexes.Count; i++)
                {
                    CmdData[i] = protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[i]);
                }
            }
        }
    }
}
