/*
 * Adjusts one measurand over the EE31 protocol to a single reference value, using separate codes
 * for SI units, US units and reading back. SetCalibrationDataAsync sends the reference and today's
 * date with CmdWrite. GetCalibrationDataAsync reads offset, gain and date into CalibrationData
 * that points back to this object. ResetCalibrationDataAsync acts only when SupportsCmd63Reset is
 * set. A null unit system is treated as SI.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices;

internal class SelfAdjustmentTDS : ISelfAdjustment
{
  public byte CmdWrite { get; init; }

  public string FailureMessageResource { get; init; }

  public bool SupportsCmd63Reset { get; init; }

  public MVCode MVCode { get; init; }

  public MVCode MVCodeUS { get; init; }

  public MVCode MVCodeRead { get; init; }

  public bool UseGlobalReset { get; init; }

  public async Task<CalibrationResult> SetCalibrationDataAsync(IEE31Protocol ee31, SIUSUnit? unitSystem, MeasValue reference)
  {
    reference.EnsureMVCode(this.MVCodeSIUS(unitSystem ?? SIUSUnit.Si));
    DateTime now = DateTime.Now;
    // The payload puts the reference as a float in bytes 0 to 3, followed by the day, the month
    // and the year as an offset from 2000.
    var data = new byte[7];
    ByteConverter.CopyToArray((float)reference.Value, data, 0);
    data[4] = (byte)now.Day;
    data[5] = (byte)now.Month;
    data[6] = (byte)(now.Year - 2000);
    var result = await ee31.SendCommandAsync(this.CmdWrite, data);
    // An invalid slave state, or a failure whose first data byte is 16, counts as rejected and
    // returns the localized text from FailureMessageResource.
    if (result.Code == EECmdResultCode.InvalidSlaveState || (result.Code == EECmdResultCode.Failed && result.Data?.Length > 0 && result.Data[0] == 16))
      return new CalibrationResult(false, Globals.GetLocalizedString(this.FailureMessageResource));
    else
      return new CalibrationResult(true, string.Empty);
  }

  public async Task<CalibrationData> GetCalibrationDataAsync(IEE31Protocol ee31, SIUSUnit? unitSystem, IDataPointConfiguration dataPoint)
  {
    var info = await ReadOffsetGainDate(ee31);
    var code = MVCodeSIUS(unitSystem ?? SIUSUnit.Si);
    if (info.read)
    {
      // An offset of 0 with a gain of 1 means no adjustment is active, so the info is hidden;
      // ReadOffsetGainDate also drops the date in that case.
      return new CalibrationData([code], code, true)
      {
        Offset = info.offset.Value,
        Gain = info.gain.Value,
        Timestamp = info.calibrationDate,
        DataPoint = dataPoint,
        HideInfo = (info.offset == 0.0f && info.gain == 1.0f),
        SelfAdjustment = this
      };
    }
    else
    {
      // If offset or gain could not be read, a neutral, hidden adjustment is returned with offset
      // 0, gain 1 and no timestamp.
      return new CalibrationData([code], code, true)
      {
        Offset = 0,
        Gain = 1,
        Timestamp = default,
        DataPoint = dataPoint,
        HideInfo = true,
        SelfAdjustment = this,
      };
    }
  }

  public async Task<bool> ResetCalibrationDataAsync(IEE31Protocol ee31)
  {
    if (!this.SupportsCmd63Reset)
      return false;
    // The target byte is 0xFF when UseGlobalReset is set, otherwise it is this MVCode.
    var param = new CalibrationResetCmdParams(2, this.UseGlobalReset ? (byte)0xFF : (byte)MVCode, new byte?());
    return (await ee31.SendCommandAsync(param)).Code == EECmdResultCode.Success;
  }

  private MVCode MVCodeSIUS(SIUSUnit unitSystem)
  {
    return unitSystem == SIUSUnit.US ? this.MVCodeUS : this.MVCode;
  }

  private async Task<(bool read, float? offset, float? gain, DateTime? calibrationDate)> ReadOffsetGainDate(IEE31Protocol ee31)
  {
    float? offset = null;
    float? gain = null;
    DateTime? calibrationDate = null;

    var r1 = await ee31.SendCommandAsync(new GetCalibrationOffsetGainCmdParams(this.MVCodeRead));
    if (r1.Code == EECmdResultCode.Success)
    {
      offset = r1.Offset;
      gain = r1.Gain;
    }

    var r2 = await ee31.SendCommandAsync(new GetCalibrationDateCmdParams(this.MVCodeRead));
    if (r2.Code == EECmdResultCode.Success)
    {
      calibrationDate = r2.CalibrationDate;
    }

    // Offset and gain are required, but a missing date alone still counts as read.
    if (offset == null || gain == null)
      return (false, offset, gain, null);
    if (offset == 0.0f && gain == 1.0f)
      return (true, offset, gain, null);
    return (true, offset, gain, calibrationDate);
  }
}
