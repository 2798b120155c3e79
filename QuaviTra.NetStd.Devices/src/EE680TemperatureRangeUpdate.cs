using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Update to set suitable temperature limits (-20 ... +70 °C)
/// for main board sensor for some affected devices
/// </summary>
internal class EE680TemperatureRangeUpdate : IConfigurationUpdateSilent
{
  public async Task ApplyAsync(IEE31Protocol ee31)
  {
    // Writes limits of -20 and 70 for the temperature measurand at index 0, and throws on failure.
    var res = await ee31.SendCommandAsync(new SetFactoryLimitsCmdParams(0, QuaviTra.Measurement.MVCode.Temperature, -20, 70));
    res.ThrowOnFailure();
  }

  // Is the update relevant for the connected device
  public async Task<bool> CheckRequirementsAsync(IEE31Protocol ee31, ConfigurationUpdateInfos updateInfos)
  {
    var serial = await ee31.SendCommandAsync(new GetSerialCmdParams());
    serial.ThrowOnFailure();

    // The first two serial characters are read as the year and the next two as the week.
    // Non-digits or a short serial throw.
    int year = int.Parse(serial.Serial.Substring(0, 2));
    int week = int.Parse(serial.Serial.Substring(2, 2));

    // Serials later than this cutoff are skipped without reading the limits.
    if ((year > 25) || (year == 25 && week > 40))
    {
      return false;
    }

    var res = await ee31.SendCommandAsync(new GetFactoryLimitsCmdParams(0, QuaviTra.Measurement.MVCode.Temperature));
    res.ThrowOnFailure();

    if (res.LowerLimit != 0 && res.UpperLimit != 50) return false;
    else return true;
  }
}
