/*
 * Turns an event's array of additional-info words into one string.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog.Parser
{
    internal interface IAdditionalInfoParser
    {
        string Get(uint[] additionalInfo);
    }
}
