/*
 * Loads a JSON export of data-collecting devices and derives the choice lists used for filtering.
 * ImportAsync deserializes the file into DataCollectingDevice records. Each record holds an
 * optional Recording and Sensorlist entries whose Measuring items carry the values. ImportAsync
 * then scans these records for distinct locations, sensor types and "name [unit]" measurand
 * labels. The result is read-only from outside and is the input to
 * DataCollectingFileDataDto.Create.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

// ReSharper disable IdentifierTypo
// ReSharper disable InconsistentNaming
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable ClassNeverInstantiated.Local
namespace QuaviTra.NetStd.Devices.Omniport.Features;

internal class DataCollectingFile
{
    /// <summary>
    /// The private constructor leaves ImportAsync as the only way to obtain an instance.
    /// </summary>
    private DataCollectingFile()
    {
    }

    public DataCollectingDevice[] Devices
    {
        get;
        private set;
    }

    public string[] Locations
    {
        get;
        private set;
    }

    public string[] Sensors
    {
        get;
        private set;
    }

    public string[] Measurands
    {
        get;
        private set;
    }

    public static async Task<DataCollectingFile> ImportAsync(string filePath)
    {
        // The whole file is read as UTF-8 and parsed as a JSON array. Default serializer options
        // match keys to property names case-sensitively, except where JsonPropertyName maps them.
        DataCollectingDevice[] dataCollectingDevices = JsonSerializer.Deserialize<DataCollectingDevice[]>(await File.ReadAllTextAsync(filePath, Encoding.UTF8));

        // Devices without a recording or with an empty location add nothing, and Distinct keeps
        // first-seen order.
        List<string> locations = dataCollectingDevices
            .Where(x => x.Recording != null && !string.IsNullOrEmpty(x.Recording.Location))
            .Select(x => x.Recording.Location)
            .Distinct()
            .ToList();

        List<string> sensors = dataCollectingDevices
            .SelectMany(x => x.SensorList ?? Enumerable.Empty<Sensorlist>())
            .Where(x => !string.IsNullOrEmpty(x.Type))
            .Select(x => x.Type)
            .Distinct()
            .ToList();

        // Labels are distinct by full text, so "Temp" with units "°C" and "K" gives "Temp [°C]"
        // and "Temp [K]", and a null unit gives "Temp []". Devices without a recording also
        // contribute here.
        List<string> measurands = dataCollectingDevices
            .SelectMany(x => x.SensorList ?? Enumerable.Empty<Sensorlist>())
            .SelectMany(x => x.Measurings)
            .Where(x => !string.IsNullOrEmpty(x.Name))
            .Select(x => $"{x.Name} [{x.Unit}]")
            .Distinct()
            .ToList();

        return new DataCollectingFile
        {
            Devices = dataCollectingDevices,
            Locations = locations.ToArray(),
            Sensors = sensors.ToArray(),
            Measurands = measurands.ToArray()
        };
    }
}

internal class DataCollectingDevice
{
    public string Device
    {
        get;
        set;
    }

    public string Type
    {
        get;
        set;
    }

    public string SN
    {
        get;
        set;
    }

    public string Version
    {
        get;
        set;
    }

    public Sensorlist[] SensorList
    {
        get;
        set;
    }

    public Recording Recording
    {
        get;
        set;
    }
}

internal class Recording
{
    /// <summary>
    /// These JSON keys contain spaces and parentheses, so they are mapped explicitly.
    /// </summary>
    [JsonPropertyName("Timestamp (UTC)")]
    public string TimestampUTC
    {
        get;
        set;
    }

    [JsonPropertyName("Timestamp (CET)")]
    public string TimestampCET
    {
        get;
        set;
    }

    public string Location
    {
        get;
        set;
    }
}

internal class Sensorlist
{
    public int Port	
    {
        get;
        set;
    }

    public string Type
    {
        get;
        set;
    }

    public string SN
    {
        get;
        set;
    }

    public string Version
    {
        get;
        set;
    }

    public Measuring[] Measurings
    {
        get;
        set;
    }
}

internal class Measuring
{
    public string Name
    {
        get;
        set;
    }

    public float? Value
    {
        get;
        set;
    }

    public string Unit
    {
        get;
        set;
    }

    public string Error
    {
        get;
        set;
    }
}
