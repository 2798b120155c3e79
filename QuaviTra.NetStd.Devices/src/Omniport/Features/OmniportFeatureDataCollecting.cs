/*
 * Exposes an Omniport's location list along with the import, filtering and CSV export of a
 * data-collecting JSON file. ReadFromDeviceAsync stores the protocol and loads the locations.
 * ClearSelections later reuses that stored protocol, and WriteToDeviceAsync sends the locations
 * back one at a time. ImportAsync must run before GetData, which replaces the filtered data that
 * ExportAsync writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

public class OmniportFeatureDataCollecting : OmniportFeature
{
    private IOmniportProtocol _protocol;
    private DataCollectingFile _importedDataCollectingFile;
    private DataCollectingFileDataDto _importedData;
    private DataCollectingFileDataDto _filteredData;

    /// <summary>
    /// This is a composite format string, so formatting it with 3 gives "Location 3".
    /// </summary>
    public static string DefaultLocationNameFormat => "Location {0}";

    public override QuaviTra.NetStd.Devices.Features.DeviceFeature DeviceFeature => QuaviTra.NetStd.Devices.Features.DeviceFeature.OmniportDataCollecting;

    public IReadOnlyCollection<LocationItemDto> Locations
    {
        get;
        private set;
    }

    public string[] ImportedLocations => _importedDataCollectingFile?.Locations ?? [];

    public string[] ImportedSensors => _importedDataCollectingFile?.Sensors ?? [];

    public string[] ImportedMeasurands => _importedDataCollectingFile?.Measurands ?? [];

    public async Task ClearSelections()
    {
        (await _protocol.SendCommandAsync(UpdateLocation.ClearSelections)).ThrowOnError();
    }

    public async Task ExportAsync(string filePath, string decimalSeparator)
    {
        // Before any import there is nothing to write, so the call returns without creating a
        // file.
        if (_filteredData is null)
        {
            return;
        }

        StringBuilder content = new ();
        
        content.AppendLine(_filteredData.HeaderRow);
        
        foreach (DataCollectingFileDataItemDto row in _filteredData.Items)
        {
            content.AppendLine(DataCollectingFileDataDto.GetRow(row, decimalSeparator));
        }

        using FileStream fs = new (filePath, FileMode.Create, FileAccess.Write);

        using StreamWriter sw = new (fs, Encoding.UTF8);

        // FileMode.Create overwrites an existing file, and Encoding.UTF8 makes the writer emit a
        // byte order mark first.
        await sw.WriteAsync(content);
    }

    public DataCollectingFileDataDto GetData(string[] filterByLocation, string[] filterBySensor, string[] filterByMeasurand)
    {
        // The filter always starts from the full imported data, so filters do not accumulate
        // across calls.
        _filteredData = _importedData.GetFiltered(filterByLocation, filterBySensor, filterByMeasurand);
        return _filteredData;
    }

    public async Task ImportAsync(string filePath)
    {
        _importedDataCollectingFile = await DataCollectingFile.ImportAsync(filePath);
        _importedData = DataCollectingFileDataDto.Create(_importedDataCollectingFile);
        // Until GetData is called, an export writes all imported rows.
        _filteredData = _importedData;
    }

    internal override async Task ReadFromDeviceAsync(IOmniportProtocol protocol, OmniportFeatureBasic basicInformation)
    {
        _protocol = protocol;
        
        // Fails with an exception when the device reports an error, leaving Locations unchanged.
        UpdateLocationResult writeAllResult = await protocol.SendCommandAsync(UpdateLocation.ReadAll);

        writeAllResult.ThrowOnError();

        Locations = writeAllResult.LocationItems.Items;
    }

    internal override async Task WriteToDeviceAsync(IOmniportProtocol protocol)
    {
        // Each location is sent as its own UpdateLocation command, and the first error throws,
        // leaving later locations unsent.
        foreach (LocationItemDto item in Locations)
        {

            (await protocol.SendCommandAsync(new UpdateLocation(item))).ThrowOnError();
        }
    }
}
