/*
 * Cloneable probe simulation: available simulations, a settable selected one, and customer
 * interface settings.
 */
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    public interface IProbeSimulation: ICloneable
    {
        IReadOnlyCollection<ISelectableProbeSimulation> AvailableSimulations { get; }
        ICustomerInterfaceSettings CustomerInterfaceSettings { get; }
        ISelectableProbeSimulation SelectedSimulation { get; set; }
    }
}
