/*
 * Exposes the chosen communication mode together with the read-only set of modes it can be chosen
 * from.
 */
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    public interface ICommunicationMode
    {
        CommunicationMode SelectedMode { get; set; }
        IReadOnlyCollection<CommunicationMode> AvailableModes { get; }
    }
}
