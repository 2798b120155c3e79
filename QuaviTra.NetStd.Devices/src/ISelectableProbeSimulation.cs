/*
 * Cloneable simulation option with a default bus address, model text and measurement range.
 */
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface ISelectableProbeSimulation: ICloneable
    {
        ushort DefaultBusAddress { get; }
        string ModelText { get; }
        IProbeSimulationMVRange SimulationMeasurementRange { get; }
    }
}
