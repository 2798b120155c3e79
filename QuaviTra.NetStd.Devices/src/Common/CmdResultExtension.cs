/*
 * Lets a command result be handed to the shared Globals failure handler using extension-method
 * syntax.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Common
{
    static class CmdResultExtension
    {
        public static void ThrowOnFailure(this IEECommandResult result)
        {
            Globals.ThrowExecuteCommandFailure(result);
        }
    }
}
