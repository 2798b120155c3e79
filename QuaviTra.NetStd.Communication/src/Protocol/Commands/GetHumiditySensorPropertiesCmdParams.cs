using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command get humidity sensor properties 0x5a.
    /// </summary>
    public class GetHumiditySensorPropertiesCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter for command GetHumiditySensorPropertiesCmd.
        /// </summary>
        public GetHumiditySensorPropertiesCmdParams() :
                    base(0x5A)
        {
        }

        #endregion c'tors/dtor
        ////////////////////////////////////////////////////
    }
}
