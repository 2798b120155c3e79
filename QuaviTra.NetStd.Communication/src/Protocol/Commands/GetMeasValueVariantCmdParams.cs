using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 48.<br />
    /// Read any measured value independently of balancer status and enabled parameters.
    ///
    /// This command reads out any measured value from an EE31 device independent from enablement,
    /// that means, the device does NOT have to be in state 'Balanced' and the value does NOT have to
    /// be configured (because with dp/T - devices the sub-devices do NOT have to be connected).
    /// It may happen that for some values no correct measured value is supplied, yet.
    /// </summary>
    public class GetMeasValueVariantCmdParams : EECmdParamBase
    {
        /// <summary>
        /// Ctor fast IO-W FCP Get Measured Value Variant
        /// </summary>
        /// <param name="indexAndVariant">Measurement value index and measurement value variant, like rel. 1</param>
        public GetMeasValueVariantCmdParams(Tuple<byte, MVVariant>[] indexAndVariant)
            : base(48, null)
        {
            // Null or empty input is rejected. The base gets no data, and CmdData is built only
            // here.
            if (indexAndVariant == null || indexAndVariant.Length == 0)
            {
                throw new ArgumentException("Parameter MUST NOT be null or empty", nameof(indexAndVariant));
            }

            // Each request takes two bytes, index then variant. For example, three tuples give 6
            // bytes, and the order of the tuples fixes the order of the returned values.
            CmdData = new byte[2 * indexAndVariant.Length];
            var indexInCmdData = 0;

            foreach (var i in indexAndVariant)
            {
                CmdData[indexInCmdData++] = i.Item1; // measurement value index
                // The variant is narrowed to a single byte.
                CmdData[indexInCmdData++] = (byte)i.Item2; // measurement value variant
            }
        }

        /// <summary>
        /// DataPort index and MVCode, individual for each device (internal, set after interpreting result)
        /// </summary>
        internal IDictionary<byte, MVCode> DpIndexAndMVCode { get; private set; }
    }
}
