/*
 * Mutable description of one sensor setting: its kind, allowed value range, display label, unit
 * and a Faktor value.
 */
namespace QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings;
public class SensorSetting :ISensorSetting
{
    public SettingsType SettingsType { get; set; }

    public NetStd.Devices.Common.Limit<double> ValueLimit { get; set; }

    public double Faktor { get; set; }

    public string Label { get; set; }

    public string Unit { get; set; }
}
