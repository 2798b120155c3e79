namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "get jumper positions" 0xc9.
    /// </summary>
    public class GetJumperCmdParams : EECmdParamBase
	{
        /////////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter for command GetJumperCmd.
        /// </summary>
        public GetJumperCmdParams() : 
                    base(0xC9) 
                    // AvoidAlloc::Not all commands define a parameter, so the parameter is externalized
        {
        }

        #endregion c'tors/dtor
        ////////////////////////////////////////////////////
    }
}
