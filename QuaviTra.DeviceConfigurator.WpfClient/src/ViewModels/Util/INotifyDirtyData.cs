/*
 * Contract for tracking changed data by property name. It has an event for dirty status changes,
 * an overall HasChangedData flag, and methods to check, mark, read and clear changes.
 */
using System.ComponentModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

public interface INotifyDirtyData
{
    #region Events

    public event PropertyChangedEventHandler DirtyStatusChanged;

    #endregion Events

    #region Properties

    public bool HasChangedData { get; }

    #endregion Properties

    #region Methods

    public object GetChangedData(string propertyName);

    /// <summary>
    /// Takes the old and new values for the named property; either may be null.
    /// </summary>
    public void CheckDataChange(string propertyName, object? oldValue, object? newValue);

    public void SetDataChange(string propertyName);

    public void ClearChangedData();

    #endregion Methods
}
