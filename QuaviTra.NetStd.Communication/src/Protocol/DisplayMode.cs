/*
 * Display line layouts stored as one byte; values 6 and 7 are reserved.
 */
namespace QuaviTra.NetStd.Communication.Protocol
{
    public enum DisplayMode : byte
    {
        Off = 0,
        OneLine = 1,
        OneLineAlternating = 2,
        TwoLines = 3,
        ThreeLines = 4,
        FourLines = 5,
        Reserved = 6,
        Reserved1= 7
    }
}
