/*
 * Holds the available media, the stored media array and an index for the active medium.
 */
namespace QuaviTra.NetStd.Devices.Features.ProcessParameters
{
    using QuaviTra.NetStd.Communication.Protocol.Commands;

    public interface IGasLibrary
    {
        int ActiveMediumIndex { get; set; }

        MediumParameters[] AvailableMedia { get; }

        MediumParameters[] StoredMedia { get; set; }
    }
}
