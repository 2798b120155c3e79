using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// Viewmodel extending <see cref="ModbusFunc"/> by LocalizationValue which can then be bound in UI.
/// </summary>
public class ModbusFuncViewModel : LocalizationViewModelBase
{
    /// <summary>
    /// Wrapping plain modbus function
    /// </summary>
    private ModbusFunc m;

    /// <summary>
    /// The translation key is built from the enum name, so ModbusFunc.HoldingRegisters uses the key
    /// "Enum_HoldingRegisters". Renaming an enum member therefore requires a matching resource key.
    /// </summary>
    private string translationKey;

    #region Constructors

    /// <summary>
    /// Constructor with given <see cref="ModbusFunc" />
    /// </summary>
    /// <param name="m">given function</param>
    public ModbusFuncViewModel(ModbusFunc m)
    {
        this.m = m;

        translationKey = $"Enum_{m}";
    }

    #endregion

    /// <summary>
    /// Gets the current <see cref="ModbusFunc" />
    /// </summary>
    public ModbusFunc Value => this.m;

    /// <summary>
    /// Gets a text representation of <see cref="Value" />
    /// </summary>
    public string Text => this.FromTranslation(this.translationKey, nameof(this.Text));
}
