/*
 * Gives the shared base for room sensor models that answer to bootloader hardware code 49361. It
 * fixes their baud rates and adds four features to the base set. It also keeps port settings from
 * being updated and suppresses display settings. Concrete subclasses supply the model text and may
 * set StateMeasSysMode through its protected setter.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration;

internal abstract class RoomSensorBase : DeviceConfigurationBase
{
  public override IDictionary<ushort, string> BootloaderHWCode =>
    new Dictionary<ushort, string> {{49361, "CDS201/HTS201/TES201"}};

  public override IReadOnlyCollection<int> ComBaudRates
  {
    get
    {
      return new List<int> {9600, 19200, 38400, 57600, 76800, 115200};
    }
  }

  public override bool ComDoNotUpdatePortSettings => true;

  public override HashSet<DeviceFeature> DefaultFeatures =>
    base.DefaultFeatures.Append(new List<DeviceFeature>
    {
      DeviceFeature.FactorySettings,
      DeviceFeature.ImportExport,
      DeviceFeature.LiveValues,
      DeviceFeature.UserText
    });

  public override bool SuppressDisplaySettings => true;

  /// <summary>
  /// State mode of the measuring system.
  /// </summary>
  public StateMeasSysMode StateMeasSysMode { get; protected set; }

  #region Implementation of IDeviceConfiguration

  public override CustomModbusMap CustomModbusMap { get; } = new();

  #endregion
}
