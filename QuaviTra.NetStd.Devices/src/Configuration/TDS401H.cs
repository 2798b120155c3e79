/*
 * Gives the TDS401H variant of EE355: auto adjustment and medium correction are null, and the
 * device name is fixed whatever the measurands are. No output ids are requested.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class TDS401H : EE355
{
  public override string ModelText => "TDS401H";

  public override AutoAdjustmentBehavior AutoAdjustmentBehavior => null;

  public override MediumCorrection MediumCorrection => null;

  #region Overrides of EE355

  public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands) =>
    "TDS401H";

  public override IReadOnlyCollection<byte> RequestOutputIds(
    IEnumerable<MVCode> supportedMeasurands)
  {
    // Returns an empty collection for any input, so no output id is supplied.
    return [];
  }

  #endregion
}
