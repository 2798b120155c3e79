/*
 * Outcome of a log page check: Ok, invalid state, CRC8 mismatch or EE31 failure.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    public enum PageFailureCode
    {
        Ok,
        InvalidState,
        CRC8Mismatch,
        EE31Failure
    }
}
