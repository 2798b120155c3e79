/*
 * Gives a MOP301 variant with its own bootloader code and model text. Its default ranges add
 * relative humidity 0–100 alongside MOP301's temperature and power factor.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class TFMR : MOP301
{
  #region Overrides of MOP301

  public override IDictionary<ushort, string> BootloaderHWCode =>
    new Dictionary<ushort, string> {{58210, "TFMR"}};

  /// <summary>
  /// Passing RelativeHumidity makes Build also derive ranges for the other codes in its class that
  /// convert from 0 and 100.
  /// </summary>
  public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
    MVCodeRangeFactory.Build(
      new Dictionary<MVCode, Limit<double>>
      {
        {MVCode.Temperature, new Limit<double>(-70, 200)},
        {MVCode.RelativeHumidity, new Limit<double>(0, 100)},
        {MVCode.PowerFactor, new Limit<double>(0, 1)}
      });

  public override string ModelText => "TFMR";

  #endregion
}
