/*
 * Reuses EE212D unchanged except for the reported model text.
 */
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE211D : EE212D
    {
        public override string ModelText => "EE211D";
    }
}
