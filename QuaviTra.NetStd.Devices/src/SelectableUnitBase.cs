/*
 * Tracks a selected measurement unit among AvailableUnits and raises PropertyChanged when it
 * changes. Setting a new SelectedUnit first stores and announces it, then calls UnitChanged with
 * the old and new unit so subclasses can convert dependent values. Setting the same unit does
 * nothing.
 */
using System.ComponentModel;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.NetStd.Devices;

internal class SelectableUnitBase : ISelectableUnit, INotifyPropertyChanged
{
  public event PropertyChangedEventHandler? PropertyChanged;

  private MVCode _selectedUnit;

  public MVCode[] AvailableUnits { get; set; }

  public MVCode SelectedUnit
  {
    get => this._selectedUnit;
    set
    {
      if (value != this._selectedUnit)
      {
        var oldUnit = this._selectedUnit;
        this._selectedUnit = value;
        this.NotifyPropertyChanged();
        UnitChanged(oldUnit, this._selectedUnit);
      }
    }
  }

  protected virtual void UnitChanged(MVCode oldUnit, MVCode newUnit) { }

  protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
  {
    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
  }
}
