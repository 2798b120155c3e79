/*
 * Turns the device's histogram memory into labelled histograms. ReadFromDeviceAsync reads raw
 * pages through HistogramPageMemory, matches each page to entries of the fixed configuration table
 * by type flags, and builds one Histogram per matched entry with per-category counts. A
 * two-dimensional page yields two histograms from its row sums and column sums, while a one-column
 * page is copied as it is. The protocol and the raw pages kept from that read are used later by
 * Export and by the reset callback handed to each Histogram, so ReadFromDeviceAsync must run
 * before either.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using System.Collections.ObjectModel;

namespace QuaviTra.NetStd.Devices.Features.Histograms;

internal class HistogramFeature : IHistogramFeature, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.Histogram;

    /// <summary>
    /// Set by ReadFromDeviceAsync; ResetAsync uses it with the null-forgiving operator, so a reset
    /// before any read would throw a NullReferenceException.
    /// </summary>
    private IEE31Protocol? _ee31;

    /// <summary>
    /// Raw pages from the last read, kept so Export can write the unaggregated data, including the
    /// full two-dimensional grid.
    /// </summary>
    private IReadOnlyCollection<HistogramRaw>? _rawHistograms;

    /// <summary>
    /// Starts empty and is replaced by a new sorted list on each read rather than modified in
    /// place.
    /// </summary>
    public IReadOnlyCollection<IHistogram> Histograms { set; get; } = new List<Histogram>();

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        _ee31 = ee31;
        // Reads every page in the order listed in HistogramPageMemory; no progress callback is
        // passed here.
        _rawHistograms = await HistogramPageMemory.ReadAsync(ee31);
        var histograms = new List<Histogram>();
        foreach (var entry in _rawHistograms)
        {
            // HasFlag is true when every flag of the configuration is also set in the page type,
            // so a page typed Analysis|SensingElement|RH|T matches both the Analysis sensing T
            // entry and the Analysis sensing RH entry. Matches keep table order, so T with 18
            // categories comes first and RH with 10 second.
            var configurations = _defaultHistogramConfigurations.Where(x => entry.Type.HasFlag(x.Type)).ToList();
            // The first match's category count is the number of rows in the page data.
            var nrOfHistogramValues = configurations[0].Categories.Count;
            if (configurations.Count == 2)
            {
                var nrOfHistogramValuesAlt = configurations[1].Categories.Count;
                // The table must agree with the page layout: the combined page must hold 18 × 10 =
                // 180 values, so changing a category list in the table without changing the page
                // makes this check throw.
                if (entry.Data.Length != nrOfHistogramValues * nrOfHistogramValuesAlt)
                    throw new Exception($"Unexpected histogram data size ({entry.Data.Length}): {nrOfHistogramValues * nrOfHistogramValuesAlt}");
                var first = HistogramValueDTO.Create(configurations[0].Categories.Select(x => GetCategoryLabel(x.lower, x.upper)));
                var second = HistogramValueDTO.Create(configurations[1].Categories.Select(x => GetCategoryLabel(x.lower, x.upper)));
                // Each cell counts samples that fall in T category i and RH category j at once, so
                // row i summed gives the T histogram and column j summed gives the RH histogram;
                // for example Data[3,5] = 7 adds 7 to the fourth T category and to the sixth RH
                // category.
                for (int i = 0; i < nrOfHistogramValues; i++)
                {
                    for (int j = 0; j < nrOfHistogramValuesAlt; j++)
                    {
                        first[i].Value += entry.Data[i, j];
                        second[j].Value += entry.Data[i, j];
                    }
                }

                // The number given to each Histogram is its position in the configuration table,
                // which later fixes the display order.
                histograms.Add(new Histogram(_defaultHistogramConfigurations.IndexOf(configurations[0]), configurations[0], first, ResetAsync));
                histograms.Add(new Histogram(_defaultHistogramConfigurations.IndexOf(configurations[1]), configurations[1], second, ResetAsync));
            }
            else if (configurations.Count == 1)
            {
                // One-dimensional pages have a single column, 9 × 1 for the electronic board, so
                // their length equals the category count.
                if (entry.Data.Length != nrOfHistogramValues)
                    throw new Exception($"Unexpected histogram data size ({entry.Data.Length}): {nrOfHistogramValues}");
                var data = HistogramValueDTO.Create(configurations[0].Categories.Select(x => GetCategoryLabel(x.lower, x.upper)));
                for (int i = 0; i < nrOfHistogramValues; i++)
                {
                    data[i].Value = entry.Data[i, 0];
                }
                histograms.Add(new Histogram(_defaultHistogramConfigurations.IndexOf(configurations[0]), configurations[0], data, ResetAsync));
            }
            else
            {
                if (configurations.Count != 0)
                    throw new Exception($"Unexpected number of histogram configuratino matches (1 or 2): {configurations.Count}");
            }
        }
        // Sorting by table index gives a fixed order whatever the page read order: Lifetime board
        // T (0), Analysis board T (1), Lifetime sensing T (2), Analysis sensing T (3), Lifetime
        // sensing RH (4), Analysis sensing RH (5).
        Histograms = histograms.OrderBy(x => x.Nr).ToList();
    }

    /// <summary>
    /// Histograms are read-only here; writing always throws NotSupportedException.
    /// </summary>
    public Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
        => throw new NotSupportedException();

    /// <summary>
    /// Writes one CSV per raw page concurrently, passing the configuration table along; it depends
    /// on _rawHistograms from an earlier ReadFromDeviceAsync.
    /// </summary>
    public async Task Export(string destinationFolder, string deviceSerial)
        => await Task.WhenAll(_rawHistograms!.Select(x => HistogramExport.ToCsv(x, destinationFolder, deviceSerial, _defaultHistogramConfigurations)));

    /// <summary>
    /// Handed to every Histogram as its reset callback; sends a counter reset command for the given
    /// index over the stored protocol and turns a failed result into an exception.
    /// </summary>
    private async Task ResetAsync(byte ee31CmdIndex)
    {
        var result = await _ee31!.CounterResetAsync(new CounterResetCmdParams(ee31CmdIndex)); result.ThrowOnFailure();
    }

    /// <summary>
    /// Open ends of a category are marked with int.MinValue and int.MaxValue: (int.MinValue, -40)
    /// gives "&lt;-40", (80, int.MaxValue) gives "&gt;80", and (20, 40) gives the two-line label 20
    /// newline 40.
    /// </summary>
    private static string GetCategoryLabel(int lower, int upper)
    {
        if (lower > int.MinValue)
        {
            if (upper < int.MaxValue)
                return $"{lower}{Environment.NewLine}{upper}";
            return $">{lower}";
        }
        return $"<{upper}";
    }



    /// <summary>
    /// Fixed table of six histograms. Each entry's flags must fall within a memory page type, and
    /// its category count must match that page's dimension: 9 for board T, 18 for sensing T, 10 for
    /// sensing RH. Table position serves as the histogram number, and the T entries must stay
    /// before the RH entries so that the rows of the combined page map to T. The Lifetime sensing T
    /// and RH entries share the same integer argument and reset text, as do the two Analysis
    /// sensing entries.
    /// </summary>
    private static readonly ReadOnlyCollection<HistogramConfiguration> _defaultHistogramConfigurations
        = new([
            new(AppResources.Histogram_Lifetime, QuaviTra.Measurement.StringLoader.MVCodeString(Measurement.MVCode.T)!, AppResources.Histogram_Time_s,
                    HistogramType.Lifetime | HistogramType.ElectronicBoard | HistogramType.T,
                    new ReadOnlyCollection<(int, int)>(new List<(int, int)>(9)
                {
                    (int.MinValue, -40),
                    (-40, -20),
                    (-20, 0),
                    (0, 20),
                    (20, 40),
                    (40, 50),
                    (50, 60),
                    (60, 80),
                    (80, int.MaxValue),
                }),
                4,
                AppResources.Histogram_Reset_Lifetime_PCB_T,
                false
            ),
            new(AppResources.Histogram_Analysis, QuaviTra.Measurement.StringLoader.MVCodeString(Measurement.MVCode.T)!, AppResources.Histogram_Time_s,
                    HistogramType.Analysis | HistogramType.ElectronicBoard | HistogramType.T,
                    new ReadOnlyCollection<(int, int)>(new List<(int, int)>(9)
                    {
                        (int.MinValue, -40),
                        (-40, -20),
                        (-20, 0),
                        (0, 20),
                        (20, 40),
                        (40, 50),
                        (50, 60),
                        (60, 80),
                        (80, int.MaxValue),
                    }),
                    3,
                    AppResources.Histogram_Reset_Analysis_PCB_T,
                    true
                ),


            new(AppResources.Histogram_Lifetime, QuaviTra.Measurement.StringLoader.MVCodeString(Measurement.MVCode.T)!, AppResources.Histogram_Time_s,
                    HistogramType.Lifetime | HistogramType.SensingElement | HistogramType.T,
                    new ReadOnlyCollection<(int, int)>(new List<(int, int)>(18)
                {
                    (int.MinValue, -70),
                    (-70, -60),
                    (-60, -50),
                    (-50, -40),
                    (-40, -20),
                    (-20, 0),
                    (0, 40),
                    (40, 80),
                    (80, 100),
                    (100, 110),
                    (110, 120),
                    (120, 130),
                    (130, 140),
                    (140, 150),
                    (150, 160),
                    (160, 170),
                    (170, 180),
                    (180, int.MaxValue),
                }),
                2,
                AppResources.Histogram_Reset_Lifetime_Probe_RHT,
                false
            ),
            new(AppResources.Histogram_Analysis, QuaviTra.Measurement.StringLoader.MVCodeString(Measurement.MVCode.T)!, AppResources.Histogram_Time_s,
                    HistogramType.Analysis | HistogramType.SensingElement | HistogramType.T,
                    new ReadOnlyCollection<(int, int)>(new List<(int, int)>(18)
                {
                    (int.MinValue, -70),
                    (-70, -60),
                    (-60, -50),
                    (-50, -40),
                    (-40, -20),
                    (-20, 0),
                    (0, 40),
                    (40, 80),
                    (80, 100),
                    (100, 110),
                    (110, 120),
                    (120, 130),
                    (130, 140),
                    (140, 150),
                    (150, 160),
                    (160, 170),
                    (170, 180),
                    (180, int.MaxValue),
                }),
                1,
                AppResources.Histogram_Reset_Analysis_Probe_RHT,
                true
            ),


            new(AppResources.Histogram_Lifetime, QuaviTra.Measurement.StringLoader.MVCodeString(Measurement.MVCode.RH)!, AppResources.Histogram_Time_s,
                    HistogramType.Lifetime | HistogramType.SensingElement | HistogramType.RH,
                    new ReadOnlyCollection<(int, int)>(new List<(int, int)>(10)
                    {
                        (int.MinValue, 0),
                        (0, 5),
                        (5, 10),
                        (10, 20),
                        (20, 60),
                        (60, 80),
                        (80, 90),
                        (90, 95),
                        (95, 100),
                        (100, int.MaxValue),
                    }),
                    2,
                    AppResources.Histogram_Reset_Lifetime_Probe_RHT,
                    false
            ),
            new(AppResources.Histogram_Analysis, QuaviTra.Measurement.StringLoader.MVCodeString(Measurement.MVCode.RH)!, AppResources.Histogram_Time_s,
                    HistogramType.Analysis | HistogramType.SensingElement | HistogramType.RH,
                    new ReadOnlyCollection<(int, int)>(new List<(int, int)>(10)
                    {
                        (int.MinValue, 0),
                        (0, 5),
                        (5, 10),
                        (10, 20),
                        (20, 60),
                        (60, 80),
                        (80, 90),
                        (90, 95),
                        (95, 100),
                        (100, int.MaxValue),
                    }),
                    1,
                    AppResources.Histogram_Reset_Analysis_Probe_RHT,
                    true
                ),

            ]);
}
