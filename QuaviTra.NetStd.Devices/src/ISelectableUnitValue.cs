using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using System.ComponentModel;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// interface for a selectable unit value
    /// </summary>
    public interface ISelectableUnitValue : ISelectableUnit, INotifyPropertyChanged
    {
        /// <summary>
        /// Limits of value based on its unit
        /// </summary>
        Limit<float> ValueLimit { get; }
        /// <summary>
        /// The value is stated in SelectedUnit and should stay within ValueLimit.
        /// </summary>
        float Value { get; set; }
        /// <summary>
        /// Sets the value and the unit together, so the two always match. Only this assembly can
        /// call it.
        /// </summary>
        internal void UpdateValue(float value, MVCode unit);
    }
}
