/*
 * Reads the calibration cycle time in minutes and the output freeze time in seconds from the
 * device, and holds them as TimeSpans. It writes them back as whole minutes and whole seconds.
 * Each command result throws on failure before the next command is sent.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
  internal class AutoAdjustment2 : IAutoAdjustment2, IDeviceFeature
  {
    /// <summary>
    /// The cycle time ranges from 1 to 43,200 minutes and the freeze time from 1 to 43,200 seconds.
    /// These static ranges are exposed to callers but not enforced in this class.
    /// </summary>
    private static readonly Limit<TimeSpan> _cycleTimeLimit = new(TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(43_200));
    private static readonly Limit<TimeSpan> _freezeTimeLimit = new(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(43_200));

    public DeviceFeature Type => DeviceFeature.AutoAdjustment2;
    public TimeSpan CycleTime { get; set; }
    public Limit<TimeSpan> CycleTimeLimit => _cycleTimeLimit;
    public TimeSpan FreezeTime { get; set; }
    public Limit<TimeSpan> FreezeTimeLimit => _freezeTimeLimit;

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
      var getCycle = await ee31.SendCommandAsync(new GetCalibrationCycleTimeCmdParams());
      getCycle.ThrowOnFailure();
      var getFreeze = await ee31.SendCommandAsync(new GetOutputFreezeTimeCmdParams());
      getFreeze.ThrowOnFailure();

      CycleTime = TimeSpan.FromMinutes(getCycle.CycleTimeMinutes);
      FreezeTime = TimeSpan.FromSeconds(getFreeze.FreezeTimeSeconds);
    }

    /// <summary>
    /// The int casts truncate. For example, a cycle time of 90 seconds is written as 1 minute, and
    /// a freeze time of 2.7 seconds is written as 2.
    /// </summary>
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
      (await ee31.SendCommandAsync(new SetCalibrationCycleTimeCmdParams((int)CycleTime.TotalMinutes))).ThrowOnFailure();
      (await ee31.SendCommandAsync(new SetOutputFreezeTimeCmdParams((int)FreezeTime.TotalSeconds))).ThrowOnFailure();
    }
  }
}
