/*
 * Configures a reference device model with a fixed display name, one bootloader hardware code and
 * a model code. It adds Modbus map reset to the base factory reset items, adds probe simulation
 * and user text features, and widens the baud rates to 115200.
 */
#region using ...
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;

#endregion

namespace QuaviTra.NetStd.Devices.Configuration;

internal class EESI10REF : DeviceConfigurationBase
{
    #region Public properties
    public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
    {
        { 53456, ModelText }
    };

    public override string ModelText => "EESI10REF";

    public override ushort? ModelCode => 61440;

    public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
    {
        return AppResources.deviceName_EESI10REF;
    }

    public override IReadOnlyCollection<IFactoryResetItem> GetFactoryResetItems()
    {
        // The base items are copied first, so the Modbus map reset entry is always appended last.
        var result = new List<IFactoryResetItem>(base.GetFactoryResetItems());
        result.Add(new FactoryResetItem { LabelResourceKey = "ModbusMapFactoryReset_Text", Element = 16, Group = 4, ResetFeature = DeviceFeature.ModbusMap});
        return result;
    }
    #endregion

    public override HashSet<DeviceFeature> DefaultFeatures
        => base.DefaultFeatures.Append(
            ProbeSimulation.Feature,
            DeviceFeature.UserText);

    /// <summary>
    /// Replaces the base baud rate list outright, from 9600 up to 115200.
    /// </summary>
    public override IReadOnlyCollection<int> ComBaudRates => new[] {  9600, 19200, 38400, 57600, 115200 };

    public override ModbusMap ModbusMap { get; } = new ModbusMap();
}
