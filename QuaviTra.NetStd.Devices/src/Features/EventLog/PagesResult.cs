/*
 * Pairs the collected event log elements with each page's header outcome.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Features.EventLog;

public record PagesResult(IReadOnlyList<EventLogElement> Elements, IReadOnlyList<PageResult> Failures);
