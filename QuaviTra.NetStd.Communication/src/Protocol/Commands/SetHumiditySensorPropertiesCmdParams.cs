/*
 * Packs the two humidity sensor values into the six data bytes of command 0x59. The float goes in
 * bytes 0 to 3 and the ushort in bytes 4 to 5, the layout GetHumiditySensorPropertiesCmdResult
 * reads from the 0x5A reply.
 */
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class SetHumiditySensorPropertiesCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////////
        #region c'tors/dtor

        /// <summary>
        /// Create new parameter for command SetHumiditySensorPropertiesCmd.
        /// </summary>
        /// <param name="c76pF">C7.6pF sensor parameter.</param>
        /// <param name="fKppm">FK sensor parameter.</param>
        public SetHumiditySensorPropertiesCmdParams(float c76pF, ushort fKppm) :
                    base(0x59)
        {
            // Exactly six bytes; no sensor index is sent.
            this.CmdData = new byte[6];
            // CopyToArray gets no byte-order argument, so its default order applies to both
            // values.
            ByteConverter.CopyToArray(c76pF, this.CmdData, 0);
            ByteConverter.CopyToArray(fKppm, this.CmdData, 4);
        }

        #endregion c'tors/dtor
        ////////////////////////////////////////////////////
    }
}
