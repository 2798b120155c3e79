/*
 * Working pressure as a selectable-unit value, plus a fixed factory value and factory unit.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using QuaviTra.Measurement;

    public interface IWorkingPressure
    {
        MVCode FactoryUnit { get; }
        float FactoryValue { get; }
        ISelectableUnitValue Pressure { get; }
    }
}
