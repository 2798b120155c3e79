/*
 * Reuses EE212C unchanged except for the reported model text.
 */
using QuaviTra.NetStd.Communication.TransmissionLayer;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    internal class EE211C : EE212C
    {
        public override string ModelText => "EE211C";
    }
}
