using System.Diagnostics;

namespace QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;

/// <summary>
/// A class that handles device commands related to single shot functionalities.
/// </summary>
public class SingleShotMeasurement
{
    /// <summary>
    /// The mode and data-available flags share register 504: bit 0 is the mode and bit 1 is read
    /// together with it as the data flag.
    /// </summary>
    private static ushort _measurementModeRegisterAddress = 504;
    private static ushort _singleShotDataAvailableRegisterAddress = 504;
    private static ushort _triggerNewSingleShotMeasurementRegisterAddress = 506;

    /// <summary>
    /// Time until switch to single shot should be finished
    /// </summary>
    public static UInt16 SwitchToSingleShotTimeoutMillis { get; set; } = 10000;

    /// <summary>
    /// Returns true if the device is currently in singleshot measurement mode.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task<bool> CheckIfCurrentModeIsSingleShotAsync(IModbusProtocol modbus)
    {
        // Opposite of the continuous check on the same bit, so exactly one of the two checks is
        // true for any register value.
        return ((await modbus.ReadAsync(_measurementModeRegisterAddress, 1))[0] & 0x01) == 0x01;
    }

    /// <summary>
    /// Bring the device to singleshot measurement mode.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task StartSingleShotMeasurement(IModbusProtocol modbus)
    {
        // After switching, the loop waits until the data-available test turns false, i.e. until
        // stale single-shot data no longer show.
        await modbus.WriteAsync(_measurementModeRegisterAddress, 0x01);

        //ensure that singleshot has finished proerly
        var timeConnection = Stopwatch.StartNew();
        while (true)
        {
            // The timeout is checked before each 100 ms delay, so the real wait can run up to
            // about one poll past the limit.
            if (timeConnection.ElapsedMilliseconds > SwitchToSingleShotTimeoutMillis)
            {
                throw new System.TimeoutException($"Switching to singleshot took longer than \"{SingleShotMeasurement.SwitchToSingleShotTimeoutMillis}\"ms!");
            }
            await Task.Delay(100);
            if (!await AreNewSingleShotDataAvailableAsync(modbus))
            {
                break;
            }
        }
    }

    /// <summary>
    /// Return the singleshot data available register. This has to be covered by the user, refer to device hardware manuals.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task<bool> AreNewSingleShotDataAvailableAsync(IModbusProtocol modbus)
    {
        var registerData = await modbus.ReadAsync(_singleShotDataAvailableRegisterAddress, 1);

        // Only the low byte is checked, and both bits 0 and 1 must be set; an empty read counts as
        // no data.
        return registerData.Length > 0 ? (((Byte)registerData[0] & 0x03) == 0x03) : false;
    }

    /// <summary>
    /// Start a new singleshot measurement cycle.
    /// @InputParam waitForData: this executes sychronus command. When set to false, you have to ensure by user lvl that the process has been finished.
    /// </summary>
    /// <param name="modbus"></param>
    /// <returns></returns>
    public static async Task TriggerNewSingleShotMeasurement(IModbusProtocol modbus, bool waitForData = true)
    {
        // With waitForData true this polls every 100 ms until data are flagged, and throws
        // TimeoutException after SwitchToSingleShotTimeoutMillis; the same limit is shared with
        // the mode switch.
        await modbus.WriteAsync(_triggerNewSingleShotMeasurementRegisterAddress, 0x01);

        //ensure that singleshot has finished proerly
        if (waitForData)
        {
            var timeConnection = Stopwatch.StartNew();
            while (true)
            {
                if (timeConnection.ElapsedMilliseconds > SwitchToSingleShotTimeoutMillis)
                {
                    throw new System.TimeoutException($"Triggering new singleshot measurement took longer than \"{SingleShotMeasurement.SwitchToSingleShotTimeoutMillis}\"ms!");
                }
                await Task.Delay(100);
                if (await AreNewSingleShotDataAvailableAsync(modbus))
                {
                    break;
                }
            }
        }
    }
}
