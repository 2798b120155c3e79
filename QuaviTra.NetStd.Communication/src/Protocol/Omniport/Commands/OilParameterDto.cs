/*
 * One row of the device's oil table: its content, type string and row number.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
    internal class OilParameterDto
    {
        #region [Properties]

        public OilParameterContentDto Content { get; set; }

        public string Type { get; set; }

        public int Row { get; set; }

        #endregion
    }
}
