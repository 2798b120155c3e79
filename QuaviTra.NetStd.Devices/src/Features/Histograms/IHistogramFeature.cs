/*
 * Lists a device's histograms and exports them asynchronously to a destination folder for a given
 * device serial.
 */
namespace QuaviTra.NetStd.Devices.Features.Histograms
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IHistogramFeature
    {
        IReadOnlyCollection<IHistogram> Histograms { get; }

        Task Export(string destinationFolder, string deviceSerial);
    }
}
