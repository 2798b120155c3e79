namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 159. @see EE31 user manual
    /// Reads out the current medium parameters of the device
    /// </summary>
    public class GetMediumParameters : EmulationGetCmdParamMatchBase<GetMediumParametersResult>
    {
        /// <summary>
        /// [2 Bytes Parameter] 0: Std. Gas, 1: CMSlot-Gas, 2: Custom Slot w/o calib. data, 3: Custom Slot with calib. data
        /// </summary>
        public GetMediumParameters(byte type)
            : base(159, new[] { type })
        {
        }
    }
}
