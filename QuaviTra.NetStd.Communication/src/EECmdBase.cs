/*
 * Runs a command against an EE31Protocol in three layers. ExecuteAsync moves the work onto the
 * thread pool. The overridable DoExecuteAsync chooses how to transmit. ExecuteWithDataAsync checks
 * its inputs, lets the parameter convert itself with the protocol's converters, and then either
 * skips an unsupported command or sends it and wraps the reply. Derived commands override
 * DoExecuteAsync to attach raw data or to bypass the shared path.
 */
using System;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication
{
    internal class EECmdBase<TParamClass, TResultClass> : IEECommCommand<TParamClass, TResultClass>
        where TParamClass : EECmdParamBase
        where TResultClass : EECmdResultBase, new()
    {
        public async Task<TResultClass> ExecuteAsync(IEECommProtocol protocol, TParamClass parameter)
        {
            return await Task.Run(async () => await DoExecuteAsync(protocol, parameter));
        }

        protected virtual async Task<TResultClass> DoExecuteAsync(IEECommProtocol protocol, TParamClass parameter)
        {
            return await ExecuteWithDataAsync(protocol, parameter, null);
        }

        /// <summary>
        /// Any protocol that is not an EE31Protocol gets an ArgumentException. ConvertData runs
        /// before both the unsupported lookup and the send, so each sees the converted parameter. A
        /// command marked Unsupported returns a Failed result without touching the bus. If
        /// CmdConverters is null, the command is sent.
        /// </summary>
        protected async Task<TResultClass> ExecuteWithDataAsync(IEECommProtocol protocol, TParamClass parameter, byte[] rawDataToTx)
        {
            if (protocol == null)
                throw new ArgumentNullException(nameof(protocol));

            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            var prot = protocol as EE31Protocol;
            if (prot == null)
                throw new ArgumentException(nameof(protocol));

            // Prepare the transmission
            parameter.ConvertData(prot.CmdConverters);

            // Skip executing this command when it is NOT supported in the current
            // emulation => just return some fake result (validity does not matter).
            if (prot.CmdConverters?.LookupOrCreateCmdSpecialTreatment(parameter.Cmd)?.Unsupported == true)
                return EECmdResultFactory<TResultClass>.CreateResult(EECmdResultCode.Failed, null, parameter, prot);

            // Send and wait for the command to get completed
            var res = await prot.SendReceiveAsync(parameter, rawDataToTx);

            return EECmdResultFactory<TResultClass>.CreateResult(res.Code, res.Data, parameter, prot);
        }
    }
}
