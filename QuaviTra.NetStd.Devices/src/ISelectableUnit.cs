using QuaviTra.Measurement;
using System.ComponentModel;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// interface for a selectable unit
    /// </summary>
    public interface ISelectableUnit : INotifyPropertyChanged
    {
        /// <summary>
        /// SelectedUnit is expected to be one of these codes.
        /// </summary>
        MVCode[] AvailableUnits { get; }
        MVCode SelectedUnit { get; set; }
    }
}
