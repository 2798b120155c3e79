/*
 * Each method awaits one static command from SingleShotMeasurement or ContinuousMeasurement with
 * the protocol given to FeatureBase, and returns its result unchanged, so nothing is checked or
 * cached here.
 */
using QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;
using QuaviTra.NetStd.Devices.MCP2221.Features.BaseFeature;

namespace QuaviTra.NetStd.Devices.MCP2221.Features.MeasurementModes;
/// <summary>
/// Thin pass-through to the Modbus measurement-mode commands on the shared protocol.
/// </summary>
public class MeasurementModesFeature : FeatureBase,IMeasurementModesFeature
{
    public MeasurementModesFeature(Communication.Protocol.Modbus.IModbusProtocol transmission) : base(transmission)
    {
    }

    public async Task<bool> AreNewSingleShotDataAvailableAsync()
    {
        return await SingleShotMeasurement.AreNewSingleShotDataAvailableAsync(_transmission);
    }

    /// <summary>
    /// Continuous and single-shot are asked about by separate commands, and each call queries the
    /// device again.
    /// </summary>
    public async Task<bool> IsCurrentModeContinuous()
    {
        return await ContinuousMeasurement.CheckIfCurrentModeIsContinuous(_transmission);
    }

    public async Task<bool> IsCurrentModeSingleShot()
    {
       return await SingleShotMeasurement.CheckIfCurrentModeIsSingleShotAsync(_transmission);
    }

    public async Task SetContinuousMeasurement()
    {
        await ContinuousMeasurement.StartContinuousModeAsync(_transmission);
    }

    /// <summary>
    /// Only switches the mode; TriggerNewSingleShotMeasurement is the separate call that triggers a
    /// measurement.
    /// </summary>
    public async Task SetSingleShotMeasurement()
    {
        await SingleShotMeasurement.StartSingleShotMeasurement(_transmission);
    }

    /// <summary>
    /// When waitForData is true the command itself handles waiting for the new result.
    /// </summary>
    public async Task TriggerNewSingleShotMeasurement(bool waitForData)
    {
        // waitForData is forwarded unchanged, and false returns as soon as the trigger command
        // completes.
        await SingleShotMeasurement.TriggerNewSingleShotMeasurement(_transmission,waitForData);
    }
}
