/*
 * Reads histogram counters from fixed device memory regions. Each page is fetched through
 * memory-dump requests of at most 240 bytes, decoded into 32-bit unsigned values and placed column
 * by column into a category grid. It returns one HistogramRaw per page in table order and can
 * report overall progress in whole percent.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features.Histograms;

public class HistogramPageMemory
{
    /// <summary>
    /// Each size is rows × columns × 4 bytes, giving 720 bytes for each combined sensing page, 36
    /// for each board page and 1512 in total.
    /// </summary>
    private static readonly (uint AddressOffset, int Size, HistogramType Type, int NrOfCategories, int NrOfCategoriesAlt)[] Pages =
    [
        (0x100000, 18 * 10 * 4, HistogramType.Analysis | HistogramType.SensingElement | HistogramType.RH | HistogramType.T, 18, 10) ,
        (0x101000, 18 * 10 * 4, HistogramType.Lifetime | HistogramType.SensingElement | HistogramType.RH | HistogramType.T, 18, 10) ,
        (0x102000, 9 * 1 * 4, HistogramType.Analysis | HistogramType.ElectronicBoard | HistogramType.T, 9, 1) ,
        (0x103000, 9 * 1 * 4, HistogramType.Lifetime | HistogramType.ElectronicBoard | HistogramType.T, 9, 1)
    ];

    public static async Task<IReadOnlyCollection<HistogramRaw>> ReadAsync(IEE31Protocol protocol, Action<int>? progressUpdate = null)
    {
        var histograms = new List<HistogramRaw>();
        var totalSizeOfPagesToRead = Pages.Sum(x => x.Size);
        var totalBytesRead = 0;
        var lastProgressPercent = 0;
        foreach (var page in Pages)
        {
            var bytesToRead = page.Size;
            var addressOffset = page.AddressOffset;

            var histIdx = 0;
            uint[,] histogramData = new uint[page.NrOfCategories, page.NrOfCategoriesAlt];
            while (bytesToRead > 0)
            {
                // A 720-byte page takes three requests of 240 bytes, and because 240 is a multiple
                // of 4 no value is split across two requests.
                var nrOfBytes = Math.Min(240, bytesToRead);
                var result = await protocol.GetMemoryDumpAsync(addressOffset, nrOfBytes); result.ThrowOnFailure();
                bytesToRead -= nrOfBytes;
                addressOffset += (uint)nrOfBytes;
                totalBytesRead += nrOfBytes;
                // Progress is truncated to a whole percent: after the first 240 of 1512 bytes it
                // is 15.
                UpdateProgress((int)((double)totalBytesRead / totalSizeOfPagesToRead * 100), ref lastProgressPercent, progressUpdate);

                var chunkedBytes = result.Bytes.Chunk(4).ToList();
                foreach (var bytes in chunkedBytes)
                {
                    var value = BitConverter.ToUInt32(bytes);
                    // Values fill one column before the next: with 18 rows, histIdx 19 goes to
                    // [1,1].
                    histogramData[histIdx % page.NrOfCategories, histIdx / page.NrOfCategories] = value;
                    histIdx++;
                }
            }

            histograms.Add(new HistogramRaw(histogramData, page.Type));
        }
        return histograms;
    }

    private static void UpdateProgress(int progressPercent, ref int lastProgressPercent, Action<int>? progressUpdate)
    {
        // Only a changed percentage is reported, and the callback runs on the thread pool without
        // being awaited, so the read loop never waits for it.
        if (progressUpdate != null && progressPercent != lastProgressPercent)
        {
            lastProgressPercent = progressPercent;
            _ = Task.Run(() => progressUpdate(progressPercent));
        }
    }
}
