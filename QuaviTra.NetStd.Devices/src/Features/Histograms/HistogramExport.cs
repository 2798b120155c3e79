/*
 * Writes a raw histogram to a CSV file in the given folder, building the file name and header from
 * today's date, the device serial and the histogram's type flags. Configurations whose type flags
 * are all set in the histogram's type supply the axis categories: one match gives a single data
 * row, two give a grid. Cells are joined with the current culture's list separator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features.Histograms;

/// <summary>
/// Exports histograms
/// </summary>
internal static class HistogramExport
{
    public static async Task ToCsv(HistogramRaw histogram, string folder, string deviceSerial, ReadOnlyCollection<HistogramConfiguration> histogramConfigurations)
    {
        // Each flag group is masked on its own and the names of its set flags are joined with
        // underscores, so the three parts form both the file name and the Type header.
        var type = TypeToString(histogram.Type, HistogramType.RH | HistogramType.T);
        var subType = TypeToString(histogram.Type, HistogramType.SensingElement | HistogramType.ElectronicBoard);
        var timeFlag = TypeToString(histogram.Type, HistogramType.Analysis | HistogramType.Lifetime);

        var today = $"{DateTime.Now:yyyyMMdd}";
        var fileName = Path.Combine(folder, $"{today}_{type}_{subType}_{timeFlag}_{deviceSerial}.csv");

        var sb = new StringBuilder();

        sb.AppendLine($"Type:{_csvSep}{type}_{subType}_{timeFlag}");
        sb.AppendLine($"Serial:{_csvSep}{deviceSerial}");
        sb.AppendLine($"Date:{_csvSep}{today}");
        sb.AppendLine();

        // The first matching configuration gives the x categories and a second, if present, the y
        // categories.
        var query = histogramConfigurations
            .Where(x => histogram.Type.HasFlag(x.Type))
            .ToList();

        var countX = query[0].Categories.Count;
        var rowString = string.Empty;

        if (query.Count == 2)
        {
            sb.AppendLine($"from{_csvSep}to");

            // Rows run from the last y category to the first, so the highest range is printed at
            // the top; each row starts with that category's from and to bounds, then its data.
            for (var y = query[1].Categories.Count - 1; y >= 0; y--)
            {
                rowString = query[1].Categories[y].Item1.ToCsvValueString() + _csvSep + query[1].Categories[y].Item2.ToCsvValueString() + _csvSep;

                var datalist = new List<string>();
                for (var x = 0; x < countX; x++)
                {
                    datalist.Add(histogram.Data[x, y].ToString());
                }

                rowString += string.Join(_csvSep, datalist);

                sb.AppendLine(rowString);
            }

            // The leading separator shifts the x bound rows one column right so the labels sit
            // under the "to" column and the values under their data columns.
            rowString = _csvSep + "from" + _csvSep + string.Join(_csvSep, query[0].Categories.Select(x => x.Item1.ToCsvValueString()));

            sb.AppendLine(rowString);

            rowString = _csvSep + "to" + _csvSep + string.Join(_csvSep, query[0].Categories.Select(x => x.Item2.ToCsvValueString()));

            sb.AppendLine(rowString);
        }
        else if (query.Count == 1)
        {
            // The empty first cell puts each value above its bound in the "from" and "to" rows
            // below.
            rowString = _csvSep;

            var datalist = new List<string>();
            for (var index = 0; index < countX; index++)
            {
                datalist.Add(histogram.Data[index, 0].ToString());
            }

            rowString += string.Join(_csvSep, datalist);

            sb.AppendLine(rowString);

            rowString = "from" + _csvSep + string.Join(_csvSep, query[0].Categories.Select(x => x.Item1.ToCsvValueString()));

            sb.AppendLine(rowString);

            rowString = "to" + _csvSep + string.Join(_csvSep, query[0].Categories.Select(x => x.Item2.ToCsvValueString()));

            sb.AppendLine(rowString);
        }
        else
        {
            // More than two matching configurations are not supported.
            throw new NotSupportedException();
        }

        // FileMode.Create overwrites an existing file, so a second export on the same day for the
        // same device and type replaces the first.
        await using var writer = new StreamWriter(fileName, Encoding.UTF8, new FileStreamOptions
        {
            Access = FileAccess.Write,
            Mode = FileMode.Create
        });

        await writer.WriteAsync(sb);
    }

    /// <summary>
    /// int.MinValue and int.MaxValue mark open-ended category bounds.
    /// </summary>
    private static string ToCsvValueString(this int value)
    {
        return value switch
        {
            int.MinValue => "-∞",
            int.MaxValue => "∞",
            _ => value.ToString(),
        };
    }

    private static string TypeToString(HistogramType flags, HistogramType mask)
    {
        return string.Join("_", Enum.GetValues<HistogramType>()
            .Where(e => (flags & mask).HasFlag(e))
            .OrderBy(e => e)
            .Select(e => e.ToString()));
    }

    /// <summary>
    /// Read once when the type is initialized, so later culture changes are not picked up.
    /// </summary>
    private static readonly string _csvSep = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
}
