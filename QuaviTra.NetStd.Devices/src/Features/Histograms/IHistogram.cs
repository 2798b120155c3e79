/*
 * One device histogram with title, axis units, type flags and read-only values; UserResettable and
 * ResetMessage go with the asynchronous ResetAsync.
 */
namespace QuaviTra.NetStd.Devices.Features.Histograms
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IHistogram
    {
        string ResetMessage { get; }

        string Title { get; }

        HistogramType Type { get; }
        string UnitX { get; }
        string UnitY { get; }

        bool UserResettable { get; }

        IReadOnlyCollection<HistogramValueDTO> Values { get; }

        Task ResetAsync();
    }
}
