/*
 * Reference temperature and pressure, each a value with a selectable unit.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public interface IRefTempAndPressureValue
    {
        ISelectableUnitValue Temperature { get; }

        ISelectableUnitValue Pressure { get; }
    }
}
