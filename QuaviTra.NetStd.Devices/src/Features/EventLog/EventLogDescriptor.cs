/*
 * Holds per-event metadata: user visibility, visibility of additional info, description and the
 * parser for it.
 */
using QuaviTra.NetStd.Devices.Features.EventLog.Parser;

namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    internal record EventLogDescriptor(bool IsUserEvent, bool IsUserAdditionalInfo, string Description, IAdditionalInfoParser AdditionalInfoParser)
    {
    }
}
