/*
 * Mirrors the automatic recovery settings between this object and the device. Two
 * mode-configuration flags hold the power-on and cyclic-interval triggers. The interval, bake-out
 * hold time and freeze time are read and written through Times. Writing sends the flags, then the
 * times, and only then an optional immediate trigger. Each step throws on failure, so later steps
 * are skipped.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
  internal class AutomaticReCovery : IAutomaticReCovery, IDeviceFeature
  {
    public DeviceFeature Type => DeviceFeature.ARC;

    public AutomaticReCoveryTimes Times { get; init; } = new();
    /// <summary>
    /// The auto-calibration index and both mode indexes are init-only defaults that a creator may
    /// override per device.
    /// </summary>
    public int AutoCalIdxStart { get; init; } = 4;
    public byte ModeIdxCyclicIntervalOn { get; init; } = 3;
    public byte ModeIdxPowerOn { get; init; } = 33;

    /// <summary>
    /// None of these ranges are checked here before writing.
    /// </summary>
    public Limit<TimeSpan> IntervalLimit { get; init; } = new(TimeSpan.FromSeconds(0), TimeSpan.FromDays(365));
    public Limit<TimeSpan> BakeOutHoldTimeLimit { get; init; } = new(TimeSpan.FromSeconds(0), TimeSpan.FromHours(1));
    public Limit<TimeSpan> FreezeTimeLimit { get; init; } = new(TimeSpan.FromSeconds(0), TimeSpan.FromHours(1));

    public float BakeOutTemperature { get; set; }
    public TimeSpan Interval { get; set; }
    public TimeSpan BakeOutHoldTime { get; set; }
    public TimeSpan FreezeTime { get; set; }
    public bool TriggerNow { get; set; }
    public bool TriggerAtPowerOn { get; set; }
    public bool TriggerAtInterval { get; set; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
      // TriggerNow is always cleared on read, so a later write does not start a recovery unless
      // the flag is set again.
      TriggerNow = false;
      var atInterval = await ee31.GetModeConfAsync(new GetModeConfCmdParams(ModeIdxCyclicIntervalOn));
      atInterval.ThrowOnFailure();
      // Any nonzero mode byte counts as enabled.
      TriggerAtInterval = atInterval.Value.Byte != 0;
      var atPowerOn = await ee31.GetModeConfAsync(new GetModeConfCmdParams(ModeIdxPowerOn));
      atPowerOn.ThrowOnFailure();
      TriggerAtPowerOn = atPowerOn.Value.Byte != 0;

      (Interval, BakeOutHoldTime, FreezeTime) = await Times.Read(ee31);
    }

    /// <summary>
    /// The immediate trigger runs last, after the flags and times are stored, because any earlier
    /// failure throws before it.
    /// </summary>
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
      var atInterval = await ee31.SetModeConfAsync(new SetModeConfCmdParams(ModeIdxCyclicIntervalOn, TriggerAtInterval ? Communication.Protocol.EE31Value.Byte1 : Communication.Protocol.EE31Value.Byte0));
      atInterval.ThrowOnFailure();
      var atPowerOn = await ee31.SetModeConfAsync(new SetModeConfCmdParams(ModeIdxPowerOn, TriggerAtPowerOn ? Communication.Protocol.EE31Value.Byte1 : Communication.Protocol.EE31Value.Byte0));
      atPowerOn.ThrowOnFailure();

      await Times.Write(ee31, Interval, BakeOutHoldTime, FreezeTime);

      if (TriggerNow)
      {
        var result = await ee31.TriggerAutoCalAsync(AutoCalIdxStart);
        result.ThrowOnFailure();
      }
    }
  }
}
