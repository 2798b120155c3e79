/*
 * Starts output simulation for a number of seconds with measurand overrides, reads the current
 * duration and stops it; ushort keeps every duration within 0 to 65535.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
    public interface IOutputSimulation
    {
        IReadOnlyCollection<IMeasurandOverride> MeasurandOverrides { get; }

        ushort MaxDurationSec { get; }

        Task<ushort> GetCurrentDurationSecAsync();
        Task StartAsync(ushort durationSec, IReadOnlyCollection<IMeasurandOverride> measurandOverrides);
        Task StopAsync();
    }
}
