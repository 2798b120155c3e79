/*
 * Presents one transmitter reported by a base station as bindable properties: its identity,
 * versions, supply voltages, radio signal and timing values. The constructor that takes a
 * BaseStationTransmitter fills every property through Init. For each new report with a matching
 * serial number, BaseStationDeviceTransmittersViewModel then calls UpdateData on the same
 * instance. That call refreshes only the values that can change while the device runs.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Probes;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.DataObjects;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;



public class TransmitterViewModel : NotifyPropertyChanged
{
  public TransmitterViewModel(string serialNumber, BaseStationTransmitter model) : this(serialNumber)
  {
    Init(model);
  }
  public TransmitterViewModel(string serialNumber)
  {
    SerialNumber = serialNumber;
  }

  #region Public Properties

  /// <summary>
  /// Set only in a constructor and raises no change notification. It is the key the list view model
  /// uses, ignoring case, to match incoming data.
  /// </summary>
  public string SerialNumber { get => serialNumber; private set => serialNumber = value; }

  public string Name
  {
    get => name;
    protected set => SetProperty(ref name, value);
    
  }

  public long AllertCode
  {
    get => allertCode;
    // Raises Status every time, even when SetProperty finds the value unchanged.
    set
    {
      SetProperty(ref allertCode, value);
      RaisePropertyChanged(nameof(Status));
    }
  }

  /// <summary>
  /// Reinterprets the raw alert code as a Status value; the AllertCode setter raises its change.
  /// </summary>
  public Status Status => (Status)AllertCode; 

  public long VersionHw
  {
    get => versionHw;
    set => SetProperty(ref versionHw, value);
  }
  /// <summary>
  /// Formatted on each read, so VersionHw 3 shows as "V 3".
  /// </summary>
  public string HwVersionString => $"V {VersionHw}";

  public long VersionFwMajor
  {
    get => versionFwMajor;
    set => SetProperty(ref versionFwMajor, value);
  }

  public long VersionFwMinor
  {
    get => versionFwMinor;
    set => SetProperty(ref versionFwMinor, value);
  }

  /// <summary>
  /// VersionFwMajor 2 with VersionFwMinor 5 reads "V 2.5". The minor part is not padded, so a minor
  /// of 10 reads "V 2.10".
  /// </summary>
  public string FwVersion => $"V {VersionFwMajor}.{VersionFwMinor}";


  public string VersionRadio
  {
    get => versionRadio;
    set => SetProperty(ref versionRadio, value);
  }

  public long DevType
  {
    get => devType;
    set => SetProperty(ref devType, value);
  }

  public double VoltBattery
  {
    get => voltBattery;
    set => SetProperty(ref voltBattery, value);
  }

  public double VoltE2Bus
  {
    get => voltE2Bus;
    set => SetProperty(ref voltE2Bus, value);
  }

  public long UpTime
  {
    get => upTime;
    set => SetProperty(ref upTime, value);
  }

  public long RssiPct
  {
    get => rssiPct;
    set => SetProperty(ref rssiPct, value);
  }

  public long RssiVal
  {
    get => rssiVal;
    set => SetProperty(ref rssiVal, value);
  }

  public long AtaiRetries
  {
    get => ataiRetries;
    set => SetProperty(ref ataiRetries, value);
  }

  public long TotalTxDur
  {
    get => totalTxDur;
    set => SetProperty(ref totalTxDur, value);
  }

  public long Age
  {
    get => age;
    set => SetProperty(ref age, value);
  }

  public long UpdateIntervalSecs
  {
    get => updateIntervalSecs;
    set => SetProperty(ref updateIntervalSecs, value);
  }

  /// <summary>
  /// Copied as given alongside UpdateIntervalSecs; this class neither compares nor applies the two
  /// values.
  /// </summary>
  public long UpdateIntervalSecsNew
  {
    get => updateIntervalSecsNew;
    set => SetProperty(ref updateIntervalSecsNew, value);
  }

  #endregion


  #region Public Methods
  /// <summary>
  /// Refreshes only run-time values; Name, the hardware, firmware and radio versions, and DevType
  /// keep what Init set. A null model leaves everything as is.
  /// </summary>
  public virtual void UpdateData(BaseStationTransmitter? model)
  {
    if (model is null) return;
    AllertCode = model.AlertCode;
    VoltBattery = model.VoltBattery;
    VoltE2Bus = model.VoltE2Bus;
    UpTime = model.UpTime;
    RssiPct = model.RssiPct;
    RssiVal = model.RssiVal;
    AtaiRetries = model.AtaiRetries;
    TotalTxDur = model.TotalTxDur;
    Age = model.Age;
    UpdateIntervalSecs = model.UpdateIntervalSecs;
    UpdateIntervalSecsNew = model.UpdateIntervalSecsNew;
  }
  #endregion


  #region Private Methods
   
  /// <summary>
  /// Fills every settable property once, including the identity and version values that UpdateData
  /// never touches. A null model leaves them at their defaults.
  /// </summary>
  private void Init(BaseStationTransmitter? model)
  {
    if (model is null) return;
    Name = model.Name;
    AllertCode = model.AlertCode;
    VersionHw = model.VersionHw;
    VersionFwMajor = model.VersionFwMajor;
    VersionFwMinor = model.VersionFwMinor;
    VersionRadio = model.VersionRadio;
    DevType = model.DevType;
    VoltBattery = model.VoltBattery;
    VoltE2Bus = model.VoltE2Bus;
    UpTime = model.UpTime;
    RssiPct = model.RssiPct;
    RssiVal = model.RssiVal;
    AtaiRetries = model.AtaiRetries;
    TotalTxDur = model.TotalTxDur;
    Age = model.Age;
    UpdateIntervalSecs = model.UpdateIntervalSecs;
    UpdateIntervalSecsNew = model.UpdateIntervalSecsNew;

  }

  #endregion

  #region Private Fields
  private long allertCode;
  private string name;
  private long versionHw;
  private long versionFwMajor;
  private long versionFwMinor;
  private string versionRadio;
  private long devType;
  private double voltBattery;
  private double voltE2Bus;
  private long upTime;
  private long rssiPct;
  private long rssiVal;
  private long ataiRetries;
  private long totalTxDur;
  private long age;
  private long updateIntervalSecs;
  private long updateIntervalSecsNew;
  /// <summary>
  /// Backs SerialNumber directly, so assigning it bypasses SetProperty.
  /// </summary>
  private string serialNumber;
  #endregion
}
