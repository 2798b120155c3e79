/*
 * Builds the 0x64 request. Its optional data puts a module number in byte 0, ORs bit 0x80 into
 * that byte for factory data and sets byte 1 to 1 to ask for build number and release state. The
 * two factory methods always ask for the two-byte form, for module 0 or for a given module.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Parameter class for command "get firmware revision" 0x64.
    /// </summary>
    public class GetFirmwareRevCmdParams : EECmdParamBase
    {
        /////////////////////////////////////////////////
        #region c'tors/dtor

        public GetFirmwareRevCmdParams(int? moduleNo = null, bool factoryData = false, bool buildNoAndReleaseState = false)
            : base(0x64, 3)
        {
            // Each buffer is allocated before any write. One byte is enough when only byte 0 is
            // needed.
            if (moduleNo != null || factoryData == true)
            {
                this.CmdData = new byte[1];
            }

            // Replaces any one-byte buffer with two bytes so byte 1 can carry the flag. When
            // moduleNo is null and factoryData is false, byte 0 stays 0.
            if (buildNoAndReleaseState == true)
            {
                this.CmdData = new byte[2];
            }

            if (moduleNo != null)
            {
                // Convert.ToByte throws an OverflowException for module numbers outside 0 to 255.
                this.CmdData[0] = System.Convert.ToByte(moduleNo);
            }

            if (factoryData == true)
            {
                // ORed in after the module number is written, so module 2 with factory data gives
                // byte 0 = 0x82.
                this.CmdData[0] |= 0x80;
            }

            if (buildNoAndReleaseState == true)
            {
                this.CmdData[1] = 1;
            }
        }

        #endregion c'tors/dtor
        /////////////////////////////////////////////////
        #region public methods

        public static GetFirmwareRevCmdParams FromMain(bool factoryData = false)
        {
            // Module 0 with the build flag gives the bytes 0x00, 0x01, or 0x80, 0x01 with factory
            // data.
            return new GetFirmwareRevCmdParams(0, factoryData, true);
        }

        public static GetFirmwareRevCmdParams FromSlave(bool factoryData = false, int moduleNo = 1)
        {
            // For example, FromSlave(true, 2) yields 0x82, 0x01.
            return new GetFirmwareRevCmdParams(moduleNo, factoryData, true);
        }

        #endregion public methods
        /////////////////////////////////////////////////
    }
}
