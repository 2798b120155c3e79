using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.Measurement;

/// <summary>
/// Abstracts the measurement (IDC, OUT or CALC) based access to the device.
/// </summary>
internal class MeasurementVariant
{
    /// <summary>
    /// Contains the classes and its reset indices delegate.
    /// </summary>
    private readonly Dictionary<MVClass, int?> _mvClassesAndResetIdx;

    /// <summary>
    /// Contains the list of values.
    /// </summary>
    private readonly List<MeasurementVariantValue> _values;

    /// <summary>
    /// Class constructor.
    /// </summary>
    public MeasurementVariant(MVVariant type, Dictionary<MVClass, int?> classesAndResetIdx)
    {
        _mvClassesAndResetIdx = classesAndResetIdx;

        _values = [];

        Type = type;
    }

    /// <summary>
    /// Gets the measurement device type (idc, out, calc).
    /// </summary>
    public MVVariant Type { get; init; }

    /// <summary>
    /// Gets the values.
    /// </summary>
    public IReadOnlyCollection<IMeasurementVariantValue> Values => _values;

    #region Public methods
    /// <summary>
    /// Starts accessing the measurement device.
    /// </summary>
    /// <param name="ee31">The ee31 protocol.</param>
    /// <param name="supportedMeasurands">The supported measurands.</param>
    /// <returns>The task.</returns>
    public async Task Init(IEE31Protocol ee31, IEnumerable<MVCode> supportedMeasurands)
    {
        // Clearing first lets Init run again without duplicating values.
        _values.Clear();

        // Try to read all available values:
        var allAvailableCodes = _mvClassesAndResetIdx.SelectMany(x => MVEnumerator.GetCodesOfClass(x.Key))
                                                     .Intersect(supportedMeasurands)
                                                     .ToArray();

        // Codes are sent in the same order as allAvailableCodes, and each reply is matched back to
        // its code by position.
        var valuesToRead = allAvailableCodes.Select(x => new Tuple<byte, MVVariant>((byte)x, Type)).ToArray();

        var result = await ee31.GetMeasurementValueVariantAsync(new GetMeasValueVariantCmdParams(valuesToRead));

        // On any other result code, Values stays empty and Read sends nothing.
        if (result.Code == EECmdResultCode.Success)
        {
            // Values available:
            foreach (var r in result.Values.Select((value, index) => new { value = value.Item2, index }))
            {
                var mvCode = allAvailableCodes[r.index];

                // The reset index comes from the code's class; a class mapped to null gives a
                // value that cannot be reset.
                _values.Add(new MeasurementVariantValue
                {
                    Cmd0x39ResetIdx = _mvClassesAndResetIdx[MVEnumerator.GetClass(mvCode)],
                    EE31 = ee31,
                    MVCode = mvCode,
                    Value = r.value,
                });
            }
        }
    }

    /// <summary>
    /// Reads the latest values.
    /// </summary>
    /// <returns>The task.</returns>
    public async Task Read(IEE31Protocol ee31)
    {
        if (_values.Count > 0)
        {
            // Values are re-requested in list order so replies can be written back by index.
            var valuesToRead = _values.Select(x => new Tuple<byte, MVVariant>((byte)x.MVCode, Type)).ToArray();

            var result = await ee31.GetMeasurementValueVariantAsync(new GetMeasValueVariantCmdParams(valuesToRead));

            // Values available:
            foreach (var r in result.Values.Select((value, index) => new { value = value.Item2, index }))
            {
                // Results are assigned without checking the result code; a reply longer than the
                // list throws.
                _values[r.index].Value = r.value;
            }
        }
    }
    #endregion
}
