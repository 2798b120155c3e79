/*
 * Kind of sensing element data group: HMC, Pt100, Pt1000 or resistance offset.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public enum SensingElementDataGroupType
    {
        SensingElementDataHMC,
        SensingElementDataPt100,
        SensingElementDataPt1000,
        ResistanceOffset,
    }
}
