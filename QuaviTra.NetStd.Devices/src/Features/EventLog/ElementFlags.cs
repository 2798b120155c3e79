/*
 * Bit flags for an event log element; each member is a power of two, so flags combine.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    using System;

    [Flags]
    public enum ElementFlags
    {
        AdditionalInformation = 1,
        DevelopmentOnly = 2,
        EventComing = 32,
        EventGoing = 64,
        WriteFinished = 128
    }
}
