using System;
using System.Collections.Generic;
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.FastIOW;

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
    public class GetMeasValueVariantCmdResult : EECmdResultBase
    {
        /// <summary>
        /// MVDataType according the index, by default NaN, use StateMeasurementValue.LookupMeasurementValue(dep.Index, MVDataType)
        /// </summary>
        public IReadOnlyList<Tuple<MVDataType, double>> Values { get; private set; } = Array.Empty<Tuple<MVDataType, double>>(); // use Array, according DepNr index

        /// <summary>
        /// The response is one leading byte, then for each value a data type byte followed by 4
        /// bytes (Float) or 8 bytes (Double).
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // The answer must be at least one byte longer than the request. A shorter answer sets
            // InvalidResult and leaves Values empty.
            if (Data.Length < cmdParams.CmdData.Length + 1)
            {
                Code = EECmdResultCode.InvalidResult;
                return;
            }

            // Fill identities (we would like to get it back from Regulation3.Datastore.ListMeasurementValues(), but
            // we cannot (reference to core is not possible at this part of code) and "we must" determine the number
            // of values to read somehow
            List<Tuple<MVDataType, double>> values = new List<Tuple<MVDataType, double>>();

            int indexInValue = 1; // skip info number
            // The number of values is taken from the response itself, not from the request.
            while (indexInValue < Data.Length)
            {
                var mvDataType = (MVDataType)Data[indexInValue++];
                double value = Double.NaN;

                // Any other data type consumes only its type byte and yields NaN.
                switch (mvDataType)
                {
                    case MVDataType.Float:
                        // A truncated value still advances the position, so the loop ends and the
                        // value stays NaN.
                        if (indexInValue + 4 <= Data.Length)
                        {
                            var f = ByteConverter.ToFloat(Data, indexInValue, reverseByteOrder);
                            value = f.ToDoubleWithFloatResolution();
                        }

                        indexInValue += 4;
                        break;

                    case MVDataType.Double:
                        if (indexInValue + 8 <= Data.Length)
                        {
                            value = ByteConverter.ToDouble(Data, indexInValue, reverseByteOrder);
                        }

                        indexInValue += 8;
                        break;
                }

                values.Add(Tuple.Create(mvDataType, value));
            }

            // Stored as an array so that callers get a fixed snapshot.
            this.Values = values.ToArray(); // immutable
        }
    }
}
