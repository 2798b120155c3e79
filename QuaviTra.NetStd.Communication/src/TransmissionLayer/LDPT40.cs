/*
 * A TDS401H variant that changes only the reported device name and model text.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

internal class LDPT40 : TDS401H
{
    public override string DeviceName => "LDPT 40";
    public override string ModelText => "LDPT40";
}
