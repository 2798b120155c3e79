using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.Measurement;

/// <summary>
/// Abstracts the measurement (IDC, OUT or CALC) based value.
/// </summary>
internal class MeasurementVariantValue : IMeasurementVariantValue
{
    /// <summary>
    /// Gets or sets the value's associated command 0x39 (PMDC counter) index.
    /// </summary>
    public int? Cmd0x39ResetIdx { get; init; }

    /// <summary>
    /// Gets a value indicating whether the value is a reset candidate.
    /// </summary>
    public bool IsResetAvailable => Cmd0x39ResetIdx.HasValue;

    /// <summary>
    /// Required to find out the value type (float vs. int64).
    /// </summary>
    public IEE31Protocol? EE31 { get; init; }

    /// <summary>
    /// Gets or sets the measurement code (IDC, OUT or CALC).
    /// </summary>
    public MVCode MVCode { get; init; }

    /// <summary>
    /// Resets this measurement value - if supported.
    /// </summary>
    /// <returns>The task.</returns>
    public async Task Reset()
    {
        // Without a reset index the call does nothing.
        if (IsResetAvailable)
        {
            // Convert.ToByte throws OverflowException for indices outside 0 to 255.
            await EE31!.CounterResetAsync(new CounterResetCmdParams(Convert.ToByte(Cmd0x39ResetIdx)));
        }
    }

    /// <inheritdoc />
    public double Value { get; set; } = double.NaN;
}
