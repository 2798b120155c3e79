using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Command implementation for command "get data" 0x67
    /// supporting the limitation of max 30 parameters per call.
    /// </summary>
    internal class GetDataCmd : EECmdBase<GetDataCmdParams, GetDataCmdResult>
    {
        /// <summary>
        /// Executes the concrete command via the dedicated communication protocol.
        /// </summary>
        /// <param name="protocol">The protocol for executing the command.</param>
        /// <param name="parameter">The command params, type depends on the command.</param>
        /// <returns>Command result object.</returns>
        protected async override Task<GetDataCmdResult> DoExecuteAsync(IEECommProtocol protocol, GetDataCmdParams parameter)
        {
            // The per-call limit comes from the converters' special treatment for this command;
            // without converters, or with no limit set there, 30 is used.
            var maxParams = protocol.CmdConverters?.LookupOrCreateCmdSpecialTreatment(parameter.Cmd).MaxParams
                                ?? 30;
            var nrParamsToGet = parameter.MVIndexes.Count();
            int nrDone = 0;

            GetDataCmdResult accumulatedResult = null;

            ////////////////////////////////////////////
            // loop to get all desired parameters in 30 params chunks
            while (nrParamsToGet > 0)
            {
                // Chunks are taken in order; 70 indexes with a limit of 30 give calls of 30, 30
                // and 10.
                var paramsToGet = new byte[Math.Min(nrParamsToGet, maxParams)];
                Array.Copy(parameter.MVIndexes.ToArray(), nrDone, paramsToGet, 0, paramsToGet.Length);
                var curGetDataParams = new GetDataCmdParams(paramsToGet);
                var result = await base.DoExecuteAsync(protocol, curGetDataParams);
                // A failed chunk is returned as is, dropping the values of earlier chunks.
                if (result.Code != EECmdResultCode.Success)
                {
                    return result;
                }

                // summarize all results if more than one cycle was needed
                nrDone += paramsToGet.Length;
                nrParamsToGet -= paramsToGet.Length;
                if (accumulatedResult == null)
                {
                    // The first result keeps its Unit; later chunks only add their values, in
                    // request order.
                    accumulatedResult = result;
                }
                else
                {
                    accumulatedResult.Values.AddRange(result.Values);
                }
            }

            // Never null: the constructor demands at least one index, so the loop runs at least
            // once.
            return accumulatedResult;
        }
    }

    /// <summary>
    /// Parameter class for command "get data" 0x67.
    /// </summary>
    public class GetDataCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create a parameter set for command GetDataCmd.
        /// </summary>
        /// <param name="mvIndexes">The indexes of theMVs to be read out.
        /// The indexes are used as in the instrument:
        /// 0x80 standard mode;
        /// 0x81 fast sampling mode.
        /// All other indexes are used to count MVs per device, e.g. 
        /// humidity sensor 1 is 0, second humidity sensor is 1, etc.</param>
        public GetDataCmdParams(byte[] mvIndexes) : base(0x67, mvIndexes)
        {
            // An empty set is rejected, which also keeps GetDataCmd's chunk loop from ending
            // without a result.
            if (mvIndexes == null || mvIndexes.Length < 1)
            {
                throw new ArgumentException("Provide at least one value", "mvIndexes");
            }
            this.MVIndexes = mvIndexes;
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
        #region internal properties/indexer

        internal IReadOnlyCollection<byte> MVIndexes { get; }

        #endregion internal properties/indexer
        /////////////////////////////////////////////////
        #region internal methods

        internal override void ConvertData(IEECmdConverters protConverters)
        {
            // Without converters the bytes are sent unchanged as device indexes; with them each
            // entry is read as an MVCode and replaced by its device index.
            if (protConverters != null)
            {
                for (byte i = 0; i < this.MVIndexes.Count; i++)
                {
                    this.CmdData[i] = protConverters.MVCodeToEE31MVIndex((MVCode)this.CmdData[i], false);
                }
            }
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }

    /// <summary>
    /// Result class for command "get data" 0x67.
    /// </summary>
    public class GetDataCmdResult : EECmdResultBase
    {
        /////////////////////////////////////////////////
        #region public properties/indexer

        public SIUSUnit Unit { get; private set; }

        /// <summary>
        /// Starts empty so Values is never null, even when nothing was interpreted.
        /// </summary>
        public IList<float> Values { get; private set; } = Array.Empty<float>();

        #endregion public properties/indexer
        /////////////////////////////////////////////////
        #region internal methods

        internal override int? CheckMinDataLength => 5; // constant length is 5 bytes

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Byte 0 is the unit system; any value other than 0 or 1 gives EE_INVALID instead of
            // failing the result.
            if (this.Data[0] == 0x00)
            {
                this.Unit = SIUSUnit.EE_METRIC;
            }
            else if (this.Data[0] == 0x01)
            {
                this.Unit = SIUSUnit.EE_IMPERIAL;
            }
            else
            {
                this.Unit = SIUSUnit.EE_INVALID;
            }
            var values = new List<float>(); // AvoidAlloc::public data
            // One 4-byte float per value from offset 1; a 9-byte reply yields 2 values.
            for (int i = 1; i < this.Data.Length; i += 4)
            {
                values.Add(this.Data.ToFloat(i, reverseByteOrder));
            }
            this.Values = values;
        }

        #endregion internal methods
        /////////////////////////////////////////////////
    }
}
