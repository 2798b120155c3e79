/*
 * Medium correction inputs: process pressure with selectable unit, plus CO2 concentration.
 */
namespace QuaviTra.NetStd.Devices.Features.ProcessParameters
{
    public interface IMediumCorrection
    {
        ISelectableUnitValue ProcessPressure { get; }

        UnitValue CO2Concentration { get; }
    }
}
