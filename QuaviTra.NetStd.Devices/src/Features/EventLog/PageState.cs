/*
 * Page states with one bit per member, so several states can be ORed into one value.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    using System;

    [Flags]
    public enum PageState
    {
        Undefined = 0x0001,
        Empty = 0x0002,
        Full = 0x0004,
        Active = 0x0008,
        Receive = 0x0010
    }
}
