/*
 * Turns an imported DataCollectingFile into a table for display and CSV export. Create makes one
 * item per sensor of each recorded device with a parseable timestamp. It gives every item one cell
 * per known measurand in the same order, so the columns line up. GetFiltered narrows the items by
 * location, sensor and measurand label and returns a new instance. CreateHeader derives column
 * captions from the kept items, while HeaderRow and GetRow render text separated by ';'.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

public class DataCollectingFileDataDto
{
    private const char _csvSeparator = ';';

    public Dictionary<string, string> Header
    {
        get;
        init;
    } = [];

    public DataCollectingFileDataItemDto[] Items
    {
        get;
        init;
    } = [];

    private DataCollectingFileDataDto()
    {
    }

    internal string HeaderRow
    {
        get { return string.Join(_csvSeparator, Header.Values); }
    }

    internal static DataCollectingFileDataDto Create(DataCollectingFile dataCollectingFile)
    {
        var devices = dataCollectingFile.Devices
            .Where(x => x.Recording != null)
            .Select(x => new
            {
                x.Recording,
                x.SensorList
            })
            .ToArray();

        // Measurands are made distinct by name and keep the unit of the first occurrence, so "Temp
        // [°C]" followed by "Temp [K]" yields one "Temp [°C]" column. This list fixes the cell
        // order of every item.
        var measurands = devices
            .SelectMany(x => x.SensorList ?? Enumerable.Empty<Sensorlist>())
            .SelectMany(x => x.Measurings)
            .Where(x => !string.IsNullOrEmpty(x.Name))
            .Select(x => new
            {
                Name = x.Name,
                NameAndUnit = $"{x.Name} [{x.Unit}]"
            })
            .DistinctBy(x => x.Name)
            .ToArray();

        List<DataCollectingFileDataItemDto> items = [];

        foreach (var device in devices)
        {
            // The UTC timestamp is preferred, and CET is used only when UTC is null or empty.
            // DateTime.TryParse uses the current culture, and a device whose text does not parse
            // yields no rows.
            string timeString = device.Recording.TimestampUTC;

            if (string.IsNullOrEmpty(timeString))
            {
                timeString = device.Recording.TimestampCET;
            }

            if (DateTime.TryParse(timeString, out DateTime timeStamp))
            {
                if (device.SensorList?.Length > 0)
                {
                    foreach (var sensor in device.SensorList)
                    {
                        List<DataCollectingMeasurandDto> dataCollectingMeasurands = [];

                        // Every sensor gets a cell for every measurand, including ones it does not
                        // measure, so all items share the same cell count and order.
                        foreach (var measurand in measurands)
                        {
                            var dataCollectingMeasurand = sensor.Measurings
                                .FirstOrDefault(x => x.Name == measurand.Name);

                            // A cell shows the value only when Error equals "OK" ignoring case,
                            // and otherwise shows the Error text. For example, Error "OK" with
                            // Value 1.5 gives "1.5" in the current culture, and Error "Overrange"
                            // gives "Overrange". A measurand the sensor lacks gives an empty
                            // string.
                            dataCollectingMeasurands.Add(
                                new DataCollectingMeasurandDto
                                {
                                    NameAndUnit = measurand.NameAndUnit,
                                    Value = !string.Equals(dataCollectingMeasurand?.Error, "OK", StringComparison.InvariantCultureIgnoreCase)
                                        ? dataCollectingMeasurand?.Error ?? string.Empty
                                        : dataCollectingMeasurand.Value?.ToString() ?? string.Empty
                                });
                        }

                        items.Add(new DataCollectingFileDataItemDto
                        {
                            Location = device.Recording.Location,
                            Timestamp = timeStamp,
                            Sensor = sensor.Type,
                            Measurands = dataCollectingMeasurands.ToArray()
                        });
                    }
                }
            }
        }
        
        Dictionary<string, string> header = CreateHeader(items.ToArray());

        return new DataCollectingFileDataDto
        {
            Header = header,
            Items = items.OrderBy(x => x.Location).ThenBy(x => x.Timestamp).ToArray()
        };
    }

    /// <summary>
    /// A null or empty filter array leaves that dimension unfiltered, and Contains matches exactly.
    /// Measurand filters are compared with NameAndUnit labels such as "Temp [°C]".
    /// </summary>
    internal DataCollectingFileDataDto GetFiltered(string[] filterByLocation, string[] filterBySensor, string[] filterByMeasurand)
    {
        var items = Items;

        if (filterByLocation is { Length: > 0 })
        {
            items = items
                .Where(x => filterByLocation.Contains(x.Location))
                .ToArray();
        }

        if (filterBySensor is { Length: > 0 })
        {
            items = items
                .Where(x => filterBySensor.Contains(x.Sensor))
                .ToArray();
        }

        if (filterByMeasurand is { Length: > 0 })
        {
            List<DataCollectingFileDataItemDto> itemsTemp = [];

            foreach (var x in items)
            {
                var measurands = x.Measurands
                    .Where(x => filterByMeasurand.Contains(x.NameAndUnit))
                    .ToArray();

                // Items left with no matching measurand are dropped. Kept items are rebuilt with
                // copied cells, so the original Items array is unchanged.
                if (measurands.Length > 0)
                {
                    itemsTemp.Add(new DataCollectingFileDataItemDto
                    {
                        Location = x.Location,
                        Sensor = x.Sensor,
                        Timestamp = x.Timestamp,
                        Measurands = measurands
                            .Select(measurand => new DataCollectingMeasurandDto
                            {
                                NameAndUnit = measurand.NameAndUnit,
                                Value = measurand.Value
                            })
                            .ToArray()
                    });
                }
            }

            items = itemsTemp.ToArray();
        }

        // The header is rebuilt so only measurand columns present in the filtered items appear.
        Dictionary<string, string> header = CreateHeader(items);

        return new DataCollectingFileDataDto
        {
            Header = header,
            Items = items.OrderBy(x => x.Location).ThenBy(x => x.Timestamp).ToArray()
        };
    }

    /// <summary>
    /// Produces Location;Sensor;Timestamp;value1;value2… with cells in the item's measurand order.
    /// The timestamp uses DateTime's default current-culture text.
    /// </summary>
    internal static string GetRow(DataCollectingFileDataItemDto row, string decimalSeparator)
    {
        StringBuilder stringBuilder = new();

        stringBuilder.Append(row.Location);
        stringBuilder.Append(_csvSeparator);
        stringBuilder.Append(row.Sensor);
        stringBuilder.Append(_csvSeparator);
        stringBuilder.Append(row.Timestamp);
        stringBuilder.Append(_csvSeparator);

        string measurands = string.Join(_csvSeparator, row.Measurands.Select(x => x.Value));

#pragma warning disable S1643
        // The swap works on the joined text of all cells. With "," the text "1.5;2.25" becomes
        // "1,5;2,25", and with any other separator, say ".", every comma is replaced by it.
        if (decimalSeparator == ",")
        {
            measurands = measurands.Replace(".", decimalSeparator);
        }
        else
        {
            measurands = measurands.Replace(",", decimalSeparator);
        }
#pragma warning restore S1643

        stringBuilder.Append(measurands);

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Location, Sensor and Timestamp come first with localized captions. They are followed by one
    /// column per distinct NameAndUnit in first-seen order, with each caption equal to its key.
    /// </summary>
    private static Dictionary<string, string> CreateHeader(DataCollectingFileDataItemDto[] items)
    {
        Dictionary<string, string> header = new()
        {
            { "Location", AppResources.dataCollecting_Location },
            { "Sensor", AppResources.dataCollecting_Sensor },
            { "Timestamp", AppResources.dataCollecting_Timestamp }
        };

        foreach (DataCollectingMeasurandDto measurand in items.SelectMany(x => x.Measurands).DistinctBy(x => x.NameAndUnit))
        {
            header.Add(measurand.NameAndUnit, measurand.NameAndUnit);
        }

        return header;
    }
}
