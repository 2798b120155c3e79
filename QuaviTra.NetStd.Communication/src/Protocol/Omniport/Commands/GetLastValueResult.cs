/*
 * Turns the reply to a last-value request into a number, or marks the result as having no sensor.
 */
using System;
using System.Globalization;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands;

public class GetLastValueResult : OmniportCommandResult
{
    #region [Properties]

    public double Value
    {
        get; private set;
    }

    #endregion

    #region [Protected Methods]

    protected override void DecodeReceivedData(string receivedData)
    {
        // NaN stays as the value for every reply that is not a number, including the no-sensor
        // case.
        Value = double.NaN;

        // The prefix match ignores case, so "NO SENSOR" also counts.
        if (receivedData.StartsWith("No sensor", StringComparison.OrdinalIgnoreCase))
        {
            Code = OmniportCommandResultCode.NoSensor;
            Error = receivedData;
            return;
        }

        // Parses with the invariant culture; on failure the value stays NaN and Code keeps its
        // default.
        if (double.TryParse(receivedData, NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
            Value = val;
    }

    #endregion
}
