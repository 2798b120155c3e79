/*
 * Marks an event log element as either historic or sporadic.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    public enum ElementType
    {
        Historic,
        Sporadic
    }
}
