/*
 * Payload written for one oil: name, type number and the four parameters, already scaled and
 * rounded to device integers.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
    internal class SetOilParameterDto
    {
        #region [Properties]

        public string Name { get; set; }

        public int Type { get; set; }

        public int A { get; set; }

        public int B { get; set; }

        public int C { get; set; }

        public int D { get; set; }

        #endregion
    }
}
