/*
 * Holds the firmware revisions an emulated device reports; the factory and slave revisions fall
 * back to the main revision when omitted.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

public class EmulationFirmwareInfo(uint fWRev, uint? fwRevFactory = null, uint? fwRevSlave = null, uint? build = null, byte? state = null)
{
    public uint FWRev { get; } = fWRev;

    public uint FWRevFactory { get; } = fwRevFactory ?? fWRev;

    public uint FWRevSlave { get; } = fwRevSlave ?? fWRev;

    public uint? Build { get; } = build;

    public byte? State { get; } = state;
}
