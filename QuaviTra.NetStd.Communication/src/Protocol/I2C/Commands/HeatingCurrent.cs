/*
 * Holds a heating current setting and whether it is available, defaulting to available.
 */
namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class HeatingCurrent
    {
        public bool Available { get; set; } = true;
        public Current Current { get; set; }
    }
}
