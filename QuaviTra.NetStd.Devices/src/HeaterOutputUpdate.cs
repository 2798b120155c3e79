/*
 * Brings a device's heater output level in line with its firmware revision. CheckRequirementsAsync
 * must run first. It stores the protocol, reads the sub-module firmware version and the current
 * level at mode configuration index EE31_0xD5_Idx, and picks the level to write. ApplyAsync then
 * writes only that stored level. Firmware at or below FwRevUntil gets LevelUntil, and firmware
 * above FwRevAbove gets LevelAbove. A device already at the wanted level is left alone.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Update to set heater output depending on firmware version
/// </summary>
internal class HeaterOutputUpdate : IConfigurationUpdateInternal
{
  public byte EE31_0xD5_Idx { get; set; } = 131;

  public IEE31Protocol? EE31 { get; set; }

  public string InfoText => AppResources.heateroutputupdate_info;

  public string FwRevUntil { get; set; }

  public string FwRevAbove { get; set; }

  public byte LevelUntil { get; set; }

  public byte LevelAbove { get; set; }

  /// <summary>
  /// Stays null until CheckRequirementsAsync picks a level, and ApplyAsync writes nothing while it
  /// is null.
  /// </summary>
  private byte? _levelToSet = null;

  // Apply update
  public async Task ApplyAsync()
  {
    if (this.EE31 == null)
      throw new ArgumentNullException(nameof(this.EE31), "Missing protocol interface");

    if (this._levelToSet != null)
    {
      var r1 = await this.EE31.SetModeConfAsync(new SetModeConfCmdParams(
        this.EE31_0xD5_Idx,
        new EE31Value() { Byte = this._levelToSet.Value }));
      r1.ThrowOnFailure();
    }
  }

  // Is the update relevant for the connected device
  public async Task<(bool ok, DeviceError error)> CheckRequirementsAsync(IEE31Protocol protocol)
  {
    this.EE31 = protocol ?? throw new ArgumentNullException(nameof(protocol));

    var fwResult = await this.EE31.GetFWVersionAsync(GetFirmwareRevCmdParams.FromSlave());
    // An invalid-parameter reply to the slave firmware query is taken as a missing sub-module and
    // returned as a non-severe error instead of thrown.
    if (fwResult.Code == EECmdResultCode.InvalidParameter)
      return (false, new DeviceError(AppResources.Err_NoSubModule, ErrorSeverity.None));
    else
      fwResult.ThrowOnFailure();

    var heaterOutput = await this.EE31.GetModeConfAsync(new GetModeConfCmdParams(this.EE31_0xD5_Idx));
    heaterOutput.ThrowOnFailure();

    var fwReal = QuaviTra.Downloader.DeviceFirmware.VersionFormat.BuildFirmwareVersionCoded(
      fwResult.Major, fwResult.Minor, fwResult.Revision);
    var fwUntil = QuaviTra.Downloader.DeviceFirmware.VersionFormat.BuildFirmwareVersionCoded(this.FwRevUntil);
    var fwAbove = QuaviTra.Downloader.DeviceFirmware.VersionFormat.BuildFirmwareVersionCoded(this.FwRevAbove);

    // Firmware above FwRevUntil but not above FwRevAbove matches neither branch and gets no
    // update.
    if (fwReal <= fwUntil && heaterOutput.Value.Byte != this.LevelUntil)
    {
      this._levelToSet = this.LevelUntil;
      return (true, null);
    }
    else if (fwReal > fwAbove && heaterOutput.Value.Byte != this.LevelAbove)
    {
      this._levelToSet = this.LevelAbove;
      return (true, null);
    }
    return (false, null);
  }
}
