/*
 * Cloneable simulation range choice: available range values, a settable selected value, and an
 * MVClass.
 */
using QuaviTra.Measurement;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    public interface IProbeSimulationMVRange : ICloneable
    {
        IReadOnlyCollection<IProbeSimulationMVRangeValue> AvailableRange { get; }
        MVClass RangeClass { get; }
        IProbeSimulationMVRangeValue SelectedRange { get; set; }
    }
}
