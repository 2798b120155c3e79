/*
 * Identifies which sensing element parameter a value holds, used by ISensingElementData.Type.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum SensingElementDataType
    {
        C76pF,
        FKppm,
        COffset,
        CGain,
        R0Ohm,
        TKppm,
        ROffset,
    }
}
