using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Base factory class for all parameter classes executed using EECommunicator.
    /// </summary>
    /// <typeparam name="TResultClass">Class to be used as result type of the request</typeparam>
    internal static class EECmdResultFactory<TResultClass>
        where TResultClass : EECmdResultBase, new()
    {
        /// <summary>
        /// Creates a new result object of the type TResultClass. This should not be overriden
        /// by other classes. If special behaviors for setting all attributes need to implemented
        /// please us the constructor to set property values.
        /// </summary>
        public static TResultClass CreateResult(EECmdResultCode cmdResultCode,
            byte[] cmdResponse, IEECommandParameter parameter, IEECommProtocol protocol)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            EECmdResultBase eeCommRes = new TResultClass();


            // Check message length
            if (cmdResponse != null && cmdResultCode == EECmdResultCode.Success)
            {
                // A successful reply that is shorter than the type's minimum becomes
                // InvalidResult. InterpretResult then never runs on it, so result classes can
                // index fixed offsets up to that minimum.
                if ((eeCommRes.CheckMinDataLength != null) &&
                    (cmdResponse.Length < eeCommRes.CheckMinDataLength))
                {
                    // response data too short
                    cmdResultCode = EECmdResultCode.InvalidResult;
                }
            }

            // Buffer response and response code
            eeCommRes.Code = cmdResultCode;
            eeCommRes.Data = cmdResponse;

            // Byte order comes from the command's special treatment, which creates an entry as a
            // side effect. Without protocol or converters it is false and cmdConv is null.
            if (cmdResultCode == EECmdResultCode.Success)
            {
                // If command could be executed interpret its results
                eeCommRes.InterpretResult(protocol?.CmdConverters?.LookupOrCreateCmdSpecialTreatment(parameter.Cmd).ReverseByteOrder ?? false, protocol?.CmdConverters, parameter);
            }

            // The object was created as TResultClass, so this cast always succeeds.
            return eeCommRes as TResultClass;
        }
    }
}
