/*
 * Identifies an application by ApplicationId, which ApplicationSettings matches against the
 * device's mode byte.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public interface IApplication
    {
        ApplicationId Id { get; }
    }
}
