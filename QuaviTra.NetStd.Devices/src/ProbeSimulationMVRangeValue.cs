/*
 * Represents a simulated measuring range built from a lower and an upper measurement value that
 * share one measurand code. The constructor checks the codes match, stores both values and calls
 * UpdateValues once; because the stored values are readonly, Range, RangeUS and the display string
 * stay fixed afterwards. Equality and hashing use only the codes and numbers of the two stored
 * endpoints, not the derived US range or string.
 */
namespace QuaviTra.NetStd.Devices;

internal class ProbeSimulationMVRangeValue : IProbeSimulationMVRangeValue
{
    private readonly Measurement.MeasValue _valueLower;
    private readonly Measurement.MeasValue _valueUpper;
    private string _rangeAsString = string.Empty;

    public ProbeSimulationMVRangeValue(Measurement.MeasValue lower, Measurement.MeasValue upper)
    {
        if (lower.Code != upper.Code)
        {
            throw new ArgumentException("lower.Code does not match upper.Code");
        }
        _valueLower = lower ?? throw new ArgumentNullException(nameof(lower));
        _valueUpper = upper ?? throw new ArgumentNullException(nameof(upper));
        UpdateValues();
    }

    /// <summary>
    /// Reuses the stored endpoint values of the other instance, so other has to be a
    /// ProbeSimulationMVRangeValue; the derived range and string are then recomputed from those
    /// values.
    /// </summary>
    public ProbeSimulationMVRangeValue(IProbeSimulationMVRangeValue other)
                : this((other as ProbeSimulationMVRangeValue)!._valueLower, (other as ProbeSimulationMVRangeValue)!._valueUpper)
    {
    }

    public Common.Limit<double> Range { get; private set; }
    public Common.Limit<double>? RangeUS { get; private set; }

    public object Clone()
    {
        return new ProbeSimulationMVRangeValue(this);
    }

    public override bool Equals(object? obj)
    {
        return obj is ProbeSimulationMVRangeValue other &&
            _valueLower.Code == other._valueLower.Code &&
            _valueLower.Value == other._valueLower.Value &&
            _valueUpper.Code == other._valueUpper.Code &&
            _valueUpper.Value == other._valueUpper.Value;
    }

    public override int GetHashCode()
    {
        // Chains the four endpoint fields with a multiply-and-add; any integer overflow simply
        // wraps in the default unchecked context, which keeps the result deterministic.
        int hashCode = 138762789;
        hashCode = hashCode * -1521134295 + _valueLower.Code.GetHashCode();
        hashCode = hashCode * -1521134295 + _valueLower.Value.GetHashCode();
        hashCode = hashCode * -1521134295 + _valueUpper.Code.GetHashCode();
        hashCode = hashCode * -1521134295 + _valueUpper.Value.GetHashCode();
        return hashCode;
    }

    public override string ToString()
    {
        return _rangeAsString;
    }

    /// <summary>
    /// Builds the numeric range and display text; for lower 0.4 and upper 99.6 the F0 format rounds
    /// to whole numbers, giving "0..100 " followed by the code's text.
    /// </summary>
    private void UpdateValues()
    {
        Range = new Common.Limit<double>(_valueLower.Value, _valueUpper.Value);
        _rangeAsString = $"{Range.Lower:F0}..{Range.Upper:F0} {Measurement.StringLoader.MVCodeString(_valueLower.Code)}";
        RangeUS = null;
        // RangeUS stays null unless the code is SI or neutral and a distinct US code exists; only
        // then are both ends converted to that code and appended in parentheses.
        if (Measurement.MVEnumerator.IsUnitSystemSIorNeutral(_valueLower.Code))
        {
            // Both conversions finish before RangeUS or the string is touched, so an
            // ArgumentException from either one leaves RangeUS null and the text without a US
            // part.
            try
            {
                var mvCodeUS = Measurement.MVEnumerator.EnsureUnitSystemUS(_valueLower.Code);
                if (mvCodeUS != _valueLower.Code)
                {
                    var convLower = new Measurement.MeasValue(_valueLower.Code, Measurement.MVOrigin.Measurement, _valueLower.Value, mvCodeUS, false);
                    var convUpper = new Measurement.MeasValue(_valueUpper.Code, Measurement.MVOrigin.Measurement, _valueUpper.Value, mvCodeUS, false);
                    RangeUS = new Common.Limit<double>(convLower.Value, convUpper.Value);
                    _rangeAsString += $" ({convLower.Value:F0}..{convUpper.Value:F0} {Measurement.StringLoader.MVCodeString(mvCodeUS)})";
                }
            }
            catch (ArgumentException) { }
        }
    }
}
