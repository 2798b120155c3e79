/*
 * One labelled category count. Create builds entries at zero in label order, and only this
 * assembly can change Value.
 */
namespace QuaviTra.NetStd.Devices.Features.Histograms;

public class HistogramValueDTO
{
    private HistogramValueDTO(string category, uint value)
    {
        Category = category;
        Value = value;
    }

    public string Category { get; }

    public uint Value { get; internal set; }

    internal static IReadOnlyList<HistogramValueDTO> Create(IEnumerable<string> categories)
        => categories.Select(x => new HistogramValueDTO(x, 0)).ToList();
}
