/*
 * Syncs a device's stored gas-media slots and active-medium index and builds the list of
 * selectable media. ReadFromDeviceAsync reads every slot into StoredMedia, then reads
 * ActiveMediumIndex. It then merges the non-empty stored media with media from the media-file
 * folder, optionally limited to one parameter version. WriteToDeviceAsync sends the slots and the
 * index back in the same order, so StoredMedia needs at least NrOfStoredMedia entries first.
 */
using System.Text.Json.Serialization;

using QuaviTra.Media;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.ProcessParameters;

internal class GasLibrary : IGasLibrary, IDeviceFeature
{
    public DeviceFeature Type => DeviceFeature.GasLibrary;

    public int ActiveMediumIndex { get; set; }

    [JsonIgnore]
    public int MediaEFCalculationVersion { get; init; }

    /// <summary>
    /// Recomputed on every access rather than cached.
    /// </summary>
    private static string MediaFilePath
    {
        get
        {
            // Retreiving it this way allows unit testing it by setting magic env vars :-)
            var basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return Path.Combine(basePath, @"QuaviTra\PCS10\mediafiles");
        }
    }

    public MediumParameters[] AvailableMedia { get; private set; } = [];

    public byte CmdD5IndexActiveMedia { get; init; } = 3;

    [JsonIgnore]
    public int MediaCalculationVersion { get; init; } = 1;

    public (MVCode Measurand, Dictionary<string, int> map) MeasurandLimitToMediaParameterVersion { get; set; } = (MVCode.Reserved, new Dictionary<string, int>());

    [JsonIgnore]
    public string MediaProductId { get; init; } = string.Empty;

    public int NrOfStoredMedia { get; init; } = 6;

    [JsonIgnore]
    public ParameterType ParameterType { get; init; } = ParameterType.PCS;

    public MediumParameters[] StoredMedia { get; set; } = [];

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        // Stays null, meaning no version filter, unless both lookups succeed. For example, with a
        // map of {"2": 5} and a limit whose ToString is "2", version 5 is selected.
        int? parameterVersion = default!;
        if ((optionalFeatureData.MVLimits.TryGetValue(this.MeasurandLimitToMediaParameterVersion.Measurand, out var limit)) &&
            this.MeasurandLimitToMediaParameterVersion.map.TryGetValue(limit.ToString(), out var parameterVersionToRetreive))
        {
            parameterVersion = parameterVersionToRetreive;
        }

        var storedMedia = new List<MediumParameters>();
        for (var index = 0; index < this.NrOfStoredMedia; index++)
        {
            // Any failed reply throws before StoredMedia is assigned, so it keeps its earlier
            // contents.
            var cmdStoredMedia = await ee31.SendCommandAsync(new GetMediumParameters((byte)index));
            cmdStoredMedia.ThrowOnFailure();
            storedMedia.Add(cmdStoredMedia.Parameters);
        }
        this.StoredMedia = [.. storedMedia];

        var activeMedium = await ee31.GetModeConfAsync(new GetModeConfCmdParams(this.CmdD5IndexActiveMedia));
        activeMedium.ThrowOnFailure();
        // A reported index outside the read slots falls back to 0; with 6 slots, a reported 7
        // becomes 0.
        this.ActiveMediumIndex = activeMedium.Value.Byte < storedMedia.Count
            ? activeMedium.Value.Byte
            : 0;

        if (!Path.Exists(MediaFilePath))
            Directory.CreateDirectory(MediaFilePath);

        // The description is the English name, falling back to Namestd. Each file medium needs at
        // least nine Faktor entries, because indexes 0 to 8 are read. Entries equal to a stored
        // medium are dropped.
        var availableMedia = MediaCorrectionsFactory.GetSuitable(MediaFilePath,
            this.MediaProductId,
            this.MediaCalculationVersion,
            this.MediaEFCalculationVersion,
            this.ParameterType)
            .Where(m => parameterVersion == null || m.Parameter.Version == parameterVersion)
            .Select(m => new MediumParameters()
            {
                MediumID = Convert.ToUInt16(m.Medium.Kennzahl),
                ParameterVersion = (ushort)m.Parameter.Version,
                MediumDescription = m.Medium.Name?.SingleOrDefault(n => n.Sprache.Equals("en", StringComparison.OrdinalIgnoreCase))?.Text ?? m.Medium.Namestd,
                F1 = Convert.ToSingle(m.Parameter.Faktor[0].Wert),
                F2 = Convert.ToSingle(m.Parameter.Faktor[1].Wert),
                F3 = Convert.ToSingle(m.Parameter.Faktor[2].Wert),
                F4 = Convert.ToSingle(m.Parameter.Faktor[3].Wert),
                F5 = Convert.ToSingle(m.Parameter.Faktor[4].Wert),
                F6 = Convert.ToSingle(m.Parameter.Faktor[5].Wert),
                F7 = Convert.ToSingle(m.Parameter.Faktor[6].Wert),
                F8 = Convert.ToSingle(m.Parameter.Faktor[7].Wert),
                F9 = Convert.ToSingle(m.Parameter.Faktor[8].Wert),
            }).Where(x => !this.StoredMedia.Contains(x)).ToList();

        // Stored slots with a zero MediumID or ParameterVersion are skipped. The stored media come
        // first, then the file media, and Distinct removes repeats.
        List<MediumParameters> modifiedMedia =
        [
            .. storedMedia.Where(x => x.MediumID != 0 && x.ParameterVersion != 0)
        ];
        modifiedMedia.AddRange(availableMedia);
        availableMedia = modifiedMedia;
        this.AvailableMedia = [.. availableMedia.Distinct()];
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        for (var index = 0; index < this.NrOfStoredMedia; index++)
        {
            // Slots written before a failure stay written on the device.
            var resSetMedium = await ee31.SendCommandAsync(new SetMediumParameters((byte)index, this.StoredMedia[index]));
            resSetMedium.ThrowOnFailure();
        }

        // Written only after all slots succeed. Convert.ToByte throws for values outside 0 to 255.
        var resSetActive = await ee31.SetModeConfAsync(new SetModeConfCmdParams(this.CmdD5IndexActiveMedia,
            new EE31Value { Byte = Convert.ToByte(this.ActiveMediumIndex) }));
        resSetActive.ThrowOnFailure();
    }
}
