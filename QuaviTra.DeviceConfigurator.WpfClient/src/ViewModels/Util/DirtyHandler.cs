/*
 * Tracks which properties of a view model differ from their original values, storing each changed
 * property's first old value by name. The owner reports edits through CheckDataChange, which adds
 * an entry when a value moves away and removes it when it returns. Each add or removal raises
 * DirtyStatusChanged and a HasChangedData notice on the owner. A generic subclass of the owner
 * also answers IDataErrorInfo through a ValidationHandler.
 */
using System;
using System.ComponentModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util
{
  using System.Collections.Concurrent;
  using Device.Base;
  using softaware.ViewPort.Core;

  public class DirtyHandler : INotifyDirtyData
  {
    private readonly DirtyHandlingNotifyPropertyChanged viewModel;
    /// <summary>
    /// A null value means either an original null or a change marked through SetDataChange.
    /// </summary>
    private readonly ConcurrentDictionary<string, object> changes = new ConcurrentDictionary<string, object>();

    public DirtyHandler(DirtyHandlingNotifyPropertyChanged viewModel)
    {
      this.viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
    }

    public event PropertyChangedEventHandler DirtyStatusChanged;
    public bool HasChangedData => changes.Count > 0;

    public object GetChangedData(string propertyName)
    {
      if (string.IsNullOrEmpty(propertyName) || !this.changes.ContainsKey(propertyName))
        return null;

      return this.changes[propertyName];
    }

    public void ClearChangedData()
    {
      changes.Clear();
      RaiseDataChanged(string.Empty);
    }

    public void CheckDataChange(string propertyName, object oldValue, object newValue)
    {
      if (string.IsNullOrWhiteSpace(propertyName))
        return;

      // Empty strings count as null, so emptying a field that started null is no change.
      if (string.Empty.Equals(oldValue))
        oldValue = null;
      if (string.Empty.Equals(newValue))
        newValue = null;

      if (this.changes.ContainsKey(propertyName))
      {
        // The entry is dropped once the new value equals the stored original, as when 5 becomes 7
        // and then 5 again; other values keep the first original.
        if ((this.changes[propertyName] == null && newValue == null) ||
            (this.changes[propertyName] != null && this.changes[propertyName].Equals(newValue)))
        {
          _ = this.changes.TryRemove(propertyName, out _);
          RaiseDataChanged(propertyName);
        }
      }
      else if ((oldValue != null && !oldValue.Equals(newValue)) || (newValue != null && !newValue.Equals(oldValue)))
      {
        if (this.changes.TryAdd(propertyName, oldValue))
          RaiseDataChanged(propertyName);
        else
          throw new ArgumentException("Unable to add specified property to the changed data dictionary.");
      }
    }

    public void SetDataChange(string propertyName)
    {
      if (string.IsNullOrWhiteSpace(propertyName))
        return;

      // Stores a null original, so a later CheckDataChange clears the mark only for a null or
      // empty value; no event is raised here.
      if (!this.changes.ContainsKey(propertyName) && !this.changes.TryAdd(propertyName, null))
        throw new ArgumentException("Unable to add specified property to the changed data dictionary.");
    }

    private void RaiseDataChanged(string propertyName)
    {
      this.DirtyStatusChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      viewModel.RaisePropertyChanged(() => HasChangedData);
    }
  }

  public class
    DirtyHandlingNotifyPropertyChanged<TViewModel> : DirtyHandlingNotifyPropertyChanged, IDataErrorInfo
    where TViewModel : NotifyPropertyChanged
  {
    public DirtyHandlingNotifyPropertyChanged()
    {
      // The cast yields null when this instance is not a TViewModel.
      ValidationHandler = new ValidationHandler<TViewModel>(this as TViewModel);
    }

    public ValidationHandler<TViewModel> ValidationHandler { get; }

    public virtual string Error => ValidationHandler.Error;

    public virtual bool HasError => ValidationHandler.Error != null;

    public string this[string columnName] => ValidationHandler[columnName];
  }
}
