namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "get hardware code" 0x37.
    /// </summary>
    public class GetHWCodeCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public GetHWCodeCmdParams() :
                    base(0x37, 1, Constants.BlockingTimes.BlockingTime500ms)
        {
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
    }
}
