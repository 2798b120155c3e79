using System.Runtime.CompilerServices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util
{
  using softaware.ViewPort.Core;

  /// <summary>
  /// Base of the view models whose edits are tracked: a property set through
  /// <see cref="TrackSetProperty{T}"/> is changed data until it gets its original value back or
  /// <see cref="ClearChanges"/> is called.
  /// </summary>
  public class DirtyHandlingNotifyPropertyChanged : NotifyPropertyChanged, IDirtyInfo
  {
    public DirtyHandlingNotifyPropertyChanged()
    {
      DirtyHandler = new DirtyHandler(this);
    }

    public INotifyDirtyData DirtyHandler { get; }

    public virtual bool HasChangedData => DirtyHandler.HasChangedData;

    /// <summary>
    /// When false, edits are not recorded as changed data.
    /// </summary>
    public virtual bool IsTrackingEnabled => true;

    /// <summary>
    /// Forgets all changes, e.g. after they were read from or written to the device.
    /// </summary>
    public virtual void ClearChanges()
    {
      DirtyHandler.ClearChangedData();
    }

    /// <summary>
    /// Sets the field like SetProperty and records the change.
    /// </summary>
    protected bool TrackSetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
      var oldValue = field;
      if (!SetProperty(ref field, value, propertyName))
        return false;

      HandleDirtyInfo(propertyName, oldValue, value);
      return true;
    }

    /// <summary>
    /// Records the change of a property whose value is kept elsewhere.
    /// </summary>
    protected void HandleDirtyInfo<T>(string propertyName, T oldValue, T newValue)
    {
      if (IsTrackingEnabled)
        DirtyHandler.CheckDataChange(propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Marks a property as changed without comparing values (e.g. a changed list).
    /// </summary>
    protected void TrackChangedProperty(string propertyName)
    {
      if (!IsTrackingEnabled)
        return;

      DirtyHandler.SetDataChange(propertyName);
      RaisePropertyChanged(nameof(HasChangedData));
    }
  }
}
