/*
 * Runs command 52 in batches so that no single request carries more measured-value indexes than
 * the command allows. Successful batch results are merged into one result in request order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 52.<br />
    /// Reads measured values.<br />
    /// Reads 1...25 measured values from the sensor.
    /// </summary>
    internal class GetMeasValueCmd : EECmdBase<GetMeasValueCmdParams, GetMeasValueCmdResult>
    {
        protected override async Task<GetMeasValueCmdResult> DoExecuteAsync(IEECommProtocol protocol, GetMeasValueCmdParams parameter)
        {
            // The limit comes from the converters' special treatment for this command, or is 30
            // without converters. For example, 70 indexes with a limit of 30 are sent as batches
            // of 30, 30 and 10.
            var maxParams = protocol.CmdConverters?.LookupOrCreateCmdSpecialTreatment(parameter.Cmd).MaxParams ?? 30;
            int nrParamsToGet = parameter.MVIndexes.Count;
            int nrDone = 0;
            GetMeasValueCmdResult accumulatedResult = null;

            while (nrParamsToGet > 0)
            {
                var paramsToGet = new byte[Math.Min(nrParamsToGet, maxParams)];
                Array.Copy(parameter.MVIndexes.ToArray(), nrDone, paramsToGet, 0, paramsToGet.Length);

                var localParams = new GetMeasValueCmdParams(paramsToGet);

                var result = await base.DoExecuteAsync(protocol, localParams);

                // The first failing batch is returned as it is, and values gathered from earlier
                // batches are discarded.
                if (result.Code != EECmdResultCode.Success)
                {
                    return result;
                }

                nrDone += paramsToGet.Length;
                nrParamsToGet -= paramsToGet.Length;

                if (accumulatedResult == null)
                {
                    // The first successful result becomes the accumulator and later batches append
                    // their values to it, so the returned Unit is the one from the first batch.
                    accumulatedResult = result;
                }
                else
                {
                    accumulatedResult.Values.AddRange(result.Values);
                }
            }

            return accumulatedResult;
        }

    }
}
