/*
 * Runs a two-step challenge login by sending the same parameter object through the base execution
 * twice. It can add a further step that changes the password.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands;

class AuthCmd : EECmdBase<AuthCmdParams, AuthCmdResult>
{
    protected override async Task<AuthCmdResult> DoExecuteAsync(IEECommProtocol protocol, AuthCmdParams authParams)
    {
        authParams.PrepareStep0();
        var result = await base.DoExecuteAsync(protocol, authParams);
        if (result.Code != EECmdResultCode.Success)
            return result;
        // Step 1 runs only after step 0 succeeded, because it needs the challenge that step 0
        // returned.
        authParams.PrepareStep1(result.Challenge, false);
        result = await base.DoExecuteAsync(protocol, authParams);
        // Change the password if needed
        if (authParams.ChangePassword)
        {
            authParams.PrepareStep0();
            if (result.Code == EECmdResultCode.Success)
            {
                authParams.PrepareStep1(result.Challenge, true);
                result = await base.DoExecuteAsync(protocol, authParams);
            }
        }
        return result;
    }
}
