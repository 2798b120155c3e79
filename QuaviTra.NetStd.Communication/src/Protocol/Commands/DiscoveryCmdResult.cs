/*
 * Holds the devices found by discovery. Devices defaults to an empty array, so readers see an
 * empty list rather than null when it is never set.
 */
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class DiscoveryCmdResult : EECmdResultBase
    {
        public IReadOnlyList<IFoundDevice> Devices { get; internal set; } = new IFoundDevice[0];
    }

    internal class FoundDevice : IFoundDevice
    {
        public ushort BusAddr { get; internal set; }
        public ushort HwCode { get; internal set; }
        public string ModelText { get; internal set; }
        public byte NativeProtocol { get; internal set; }
        public bool IsBootloader { get; internal set; }
    }
}
