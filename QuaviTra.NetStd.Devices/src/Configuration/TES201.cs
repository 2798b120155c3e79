/*
 * Gives the TES201 room sensor, which takes everything from RoomSensorBase except its own model
 * text.
 */
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration;

internal class TES201 : RoomSensorBase
{
  public override string ModelText => "TES201";
}
