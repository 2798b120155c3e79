namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
///     Sets the auto adjustment behavior.
/// </summary>
public class SetAutoAdjustmentBehaviorCmdParams : EECmd0xEBParamBase<EECmdResultBase>
{
	/// <summary>
	///     Constructor
	/// </summary>
	/// <param name="switchState">
	///     Determines the behaviour in case that the adjustment request whilst cooling down is in progress:<br />
	///     0 – introduce an error, send the response that the operation has finished with an error code (previous behaviour),
	///     1 – wait until cooling down has finished and then do the adjustment
	/// </param>
	public SetAutoAdjustmentBehaviorCmdParams(bool switchState)
		: base(0x05, 0x0B, 0x0500, 0, false, [(byte)(switchState ? 1 : 0)])
	{
	}
}
