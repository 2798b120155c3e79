/*
 * Base for objects that refresh their state from a device configuration.
 */
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices;

internal abstract class DeviceConfigDependentBase<T> where T : IDeviceConfiguration
{
  public abstract void UpdateConfig(T config);
}
