using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;

namespace QuaviTra.NetStd.Devices.Omniport.Features;

/// <summary>
/// Resembles the oil database feature.
/// </summary>
public class OmniportFeatureOilDatabase : OmniportFeature
{
    #region State
    /// <summary>
    /// Contains the manufacturer value.
    /// </summary>
    private OmniportManufacturer _manufacturer;

    /// <summary>
    /// Contains the options used to export the oils.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions = new() { WriteIndented = true };
    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="OmniportFeatureOilDatabase"/> class.
    /// </summary>
    internal OmniportFeatureOilDatabase()
    {
    }

    /// <inheritdoc />
    public override DeviceFeature DeviceFeature => DeviceFeature.OmniportOilDatabase;

    /// <summary>
    /// Contains the oil parameters.
    /// </summary>
    public OilParameter[] OilParameters { get; set; } = null!;

    #region Descriptions
    /// <summary>
    /// Contains the number of parameters this instance allows.
    /// </summary>
    public static int AllowedNrOfParameters => 20;

    /// <summary>
    /// Gets a value that indicates whether to only allow A and B parameters.
    /// </summary>
    /// <remarks>See ADT-40.</remarks>
    public bool OnlyABParameters => _manufacturer == OmniportManufacturer.QuaviTra;

    /// <summary>
    /// Gets the header for channel A.
    /// </summary>
    /// <returns>The description header.</returns>
    public string HeaderA => _manufacturer == OmniportManufacturer.QuaviTra ? "A" : "c1";

    /// <summary>
    /// Gets the header for channel B.
    /// </summary>
    /// <returns>The description header.</returns>
    public string HeaderB => _manufacturer == OmniportManufacturer.QuaviTra ? "B" : "c2";

    /// <summary>
    /// Gets the header for channel C.
    /// </summary>
    /// <returns>The description header.</returns>
    public string HeaderC => _manufacturer == OmniportManufacturer.QuaviTra ? string.Empty : "c3";

    /// <summary>
    /// Gets the header for channel D.
    /// </summary>
    /// <returns>The description header.</returns>
    public string HeaderD => _manufacturer == OmniportManufacturer.QuaviTra ? string.Empty : "c4";
    #endregion

    #region Precision
    /// <summary>
    /// Gets the precision for channel A.
    /// </summary>
    /// <returns>The precision.</returns>
    public int PrecisionA => _manufacturer == OmniportManufacturer.QuaviTra ? 1 : 0;

    /// <summary>
    /// Gets the precision for channel B.
    /// </summary>
    /// <returns>The precision.</returns>
    public int PrecisionB => _manufacturer == OmniportManufacturer.QuaviTra ? 2 : 3;

    /// <summary>
    /// Gets the precision for channel C.
    /// </summary>
    /// <returns>The precision.</returns>
    public int PrecisionC => _manufacturer == OmniportManufacturer.QuaviTra ? 2 : 0;

    /// <summary>
    /// Gets the precision for channel D.
    /// </summary>
    /// <returns>The precision.</returns>
    public int PrecisionD => _manufacturer == OmniportManufacturer.QuaviTra ? 1 : 3;
    #endregion

    /// <summary>
    /// Creates a new <see cref="OilParameter"/>.
    /// </summary>
    /// <returns>The new <see cref="OilParameter"/>.</returns>
    public OilParameter CreateOilParameter()
    {
        if (_manufacturer == OmniportManufacturer.QuaviTra)
        {
            return new OilParameterQuaviTra();
        }

        return new OilParameterPall();
    }

    /// <summary>
    /// Exports the oils in the specified file path.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <exception cref="ArgumentException">If the file extension is not 'json'.</exception>
    public async Task Export(string filePath)
    {
        // The check is case-insensitive, so ".JSON" is accepted too.
        if (!Path.GetExtension(filePath).Equals(".json", StringComparison.CurrentCultureIgnoreCase))
        {
            throw new ArgumentException("File extension must be .json!", nameof(filePath));
        }

        // FileMode.Create overwrites an existing file.
        await using var jsonWriter = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        await JsonSerializer.SerializeAsync(jsonWriter, OilParameters, _jsonSerializerOptions);
    }

    /// <summary>
    /// Imports the oils from the specified file path.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>Gets a string that informs about the import.</returns>
    public async Task<string> Import(string filePath)
    {
        await using var jsonReader = new FileStream(filePath, FileMode.Open, FileAccess.Read);

        OilParameter[] oilImportList;

        // Files with the settings extension hold only a description and A and B values, so they
        // always become QuaviTra parameters whatever the manufacturer.
        if (filePath.EndsWith(OilParameterSettings.FileExtension))
        {
            oilImportList = JsonSerializer
                                .Deserialize<OilParameterSettings[]>(jsonReader)!
                                .Select(oil => new OilParameterQuaviTra
                                {
                                    Description = oil.description,
                                    A = oil.a,
                                    B = oil.b,
                                })
                                .ToArray();
        }
        else if (_manufacturer == OmniportManufacturer.QuaviTra)
        {
            // The target type follows the manufacturer read from the device, so importing before a
            // device read uses the default manufacturer value.
            oilImportList = (await JsonSerializer.DeserializeAsync<OilParameterQuaviTra[]>(jsonReader))!;
        }
        else
        {
            oilImportList = (await JsonSerializer.DeserializeAsync<OilParameterPall[]>(jsonReader))!;
        }

        // Anything past the allowed count is dropped; the return message then reports the allowed
        // and found counts.
        OilParameters = oilImportList.Take(AllowedNrOfParameters).ToArray();

        return oilImportList.Length > AllowedNrOfParameters
            ? Globals.GetLocalizedString(nameof(AppResources.MaxImportedOilsMessage), null,
                AllowedNrOfParameters, oilImportList.Length)
            : string.Empty;
    }

    internal override async Task ReadFromDeviceAsync(IOmniportProtocol protocol, OmniportFeatureBasic basicInformation)
    {
        // The manufacturer is stored first because headers, precisions, created parameters and
        // imports all depend on it.
        _manufacturer = basicInformation.Manufacturer;

        var cmd = new GetOilDatabase();

        var result = await protocol.SendCommandAsync(cmd);

        result.ThrowOnError();

        // The device list is cut to the same limit as imports.
        OilParameters = result.OilParameters.Take(AllowedNrOfParameters).ToArray();
    }

    internal override async Task WriteToDeviceAsync(IOmniportProtocol protocol)
    {
        // All slots are cleared first, whatever their content, so slots past the new list don't
        // keep old oils; results of the removals are not checked.
        for (var i = 0; i < AllowedNrOfParameters; i++)
        {
            RemoveOilParameter cmdRemove = RemoveOilParameter.At(i);

            await protocol.SendCommandAsync(cmdRemove);
        }

        foreach ((OilParameter parameter, var index) in OilParameters.Select((parameter, b) => (parameter, b)))
        {
            var cmdSet = new SetOilParameter(index, parameter);
            var oilParameter = await protocol.SendCommandAsync(cmdSet);

            // This code is turned into a typed exception carrying the oil's name and slot so
            // callers can report which entry clashes.
            if (oilParameter.Code == OmniportCommandResultCode.OilParamAlreadyInUse)
            {
                throw new OilParameterAlreadyInUseException(oilParameter.Error)
                {
                    OilDescription = parameter.Description,
                    OilIndex = index,
                };
            }
            oilParameter.ThrowOnError();
        }
    }
}
