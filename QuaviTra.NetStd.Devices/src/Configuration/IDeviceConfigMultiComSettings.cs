/*
 * Maps each value of T to the baud rates, parities and stop bits it allows, with a settable
 * Selector of that same type.
 */
using System.Collections.Generic;
using System.IO.Ports;

namespace QuaviTra.NetStd.Devices.Configuration
{
    internal interface IDeviceConfigMultiComSettings<T>
    {
        T Selector { get; set; }

        IReadOnlyDictionary<T, IReadOnlyCollection<int>> SelectableBaudRates { get; }
        IReadOnlyDictionary<T, IReadOnlyCollection<Parity>> SelectableParities { get; }
        IReadOnlyDictionary<T, IReadOnlyCollection<StopBits>> SelectableStopBits { get; }
    }
}
