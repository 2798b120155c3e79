/*
 * Exposes a working pressure value in a selectable unit, with its allowed range, the units to
 * choose from, and a read-only factory value and unit.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices
{
    public interface IWorkingPressure
    {
        MVCode FactoryUnit { get; }

        double FactoryValue { get; }

        IReadOnlyCollection<MVCode> Units { get; }
        MVCode Unit { get; set; }

        double Value { get; set; }

        Limit<double> ValueLimit { get; set; }
    }
}
