/*
 * Inherits everything from EE355, overriding only the device name and model text, and also
 * declares IEBParameters.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

using static QuaviTra.NetStd.Communication.Protocol.Commands.EmulationCommand;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class TDS401H : EE355, IEBParameters
{
    public override string DeviceName => "TDS401H";
    public override string ModelText => "TDS401H";
}
