/*
 * Expander whose open state can be read and set. It is identified by an ExpanderId string.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

#region Interfaces

public interface IPersistableExpander
{
    #region Properties

    public bool Expanded { get; set; }

    public string ExpanderId { get; }

    #endregion Properties
}

#endregion Interfaces
