/*
 * Reuses the MOP301 emulation but overrides its bus address (71), hardware code and model text.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    internal class TFMR : MOP301
    {
        #region IEmulationDeviceDefinition

        public override ushort BusAddr { get => 71; }

        public override ushort HWCode { get; } = 0xe362;
        
        public override string ModelText => "TFMR";
        #endregion
    }
}
