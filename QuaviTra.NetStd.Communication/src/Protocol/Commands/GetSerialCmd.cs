using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Execution handling for command <see cref="GetSerialCmdParams"/>
/// </summary>
internal class GetSerialCmd : 
    EECmdBase<GetSerialCmdParams, GetSerialCmdResult>
{
    /// <summary>
    /// Overridden default execution handling with additional step for EE08
    /// </summary>
    protected override async Task<GetSerialCmdResult> DoExecuteAsync(
        IEECommProtocol protocol, GetSerialCmdParams parameter)
    {
        // For EE08 in case of normal serial read and no subModule address, 
        // try to read form module directly
        GetSerialCmdResult result = await base.DoExecuteAsync(protocol, parameter);
        // Only a successful first read can trigger the second attempt.
        if (result.Code != EECmdResultCode.Success)
            return result;

        // Only a plain serial read of module 0 that came back empty triggers the second read.
        if (string.IsNullOrEmpty(result.Serial) &&
            !parameter.FactoryData && parameter.ModuleNr == 0)
        {
            // Two bools select the (fromSlave, factoryData) overload, so this reads the factory
            // serial of module 0. Its result replaces the first one even if it fails.
            result = await base.DoExecuteAsync(
                protocol, new GetSerialCmdParams(false, true));
        }

        return result;
    }
}
