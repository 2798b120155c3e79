/*
 * Holds one probe attached to a base station transmitter, with its status values and one live
 * chart per measured quantity. The full constructor copies every field from a BaseStationProbe and
 * creates the charts. UpdateData later refreshes only the values that change and appends new
 * readings to charts that already exist. Dispose releases the charts and empties the list.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Probes;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.DataObjects;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;



public class ProbeViewModel : NotifyPropertyChanged, IDisposable
{

	public ProbeViewModel(string serialNumber, string transmitterName)
	{
		SerialNumber = serialNumber;
		// A null name stays null; any other name loses its surrounding whitespace.
		TransmitterName = transmitterName?.Trim();
	}
	public ProbeViewModel(string serialNumber, string transmitterName, BaseStationProbe model) : this(serialNumber, transmitterName)
	{
		InitData(model);
	}
	#region Public Properties

	/// <summary>
	/// Transmitter serial number     
	/// </summary>
	public String SerialNumber { get; }
	
	public String TransmitterName { get; }


	public List<ProbeLiveChartViewModel> LiveData
	{
		get => liveData;
		private set => SetProperty(ref liveData, value);
	}






	// Alert Code
	public long AllertCode
	{
		get => allertCode;
		protected set
		{
			SetProperty(ref allertCode, value);
			RaisePropertyChanged(nameof(Status));
		}
	}

	/// <summary>
	/// Plain cast of the alert code; the AllertCode setter raises the change for it.
	/// </summary>
	public Status Status => (Status)AllertCode;  

	public long NE2PortPos
	{
		get => ne2PortPos;
		protected set => SetProperty(ref ne2PortPos, value);
	}

	// Probe Type
	public long ProbeType
	{
		get => probeType;
		protected set => SetProperty(ref probeType, value);
	}

	/// <summary>
	/// Zero-padded to two digits: ProbeType 7 gives "EE07", and 123 gives "EE123".
	/// </summary>
	public string ProbeName => "EE" + ProbeType.ToString("D2");

	// Probe Sub Type
	public long ProbeSubType
	{
		get => probeSubType;
		protected set => SetProperty(ref probeSubType, value);
	}
   
	/// <summary>
	/// Serial number of transmitter which is the parent of this value     
	/// </summary>
	public string SerNrTransmitter
	{
		get => serNrTransmitter;
		protected set => SetProperty(ref serNrTransmitter, value);
	}

	public long Age
	{
		get => age;
		protected set => SetProperty(ref age, value);
	}

	public long UpdateIntervalSec
	{
		get => updateIntervalSec;
		set => SetProperty(ref updateIntervalSec, value);
	}

	/// <summary>
	/// Type, subtype and transmitter serial number are set only at construction, and this refresh
	/// leaves them unchanged. A null model is ignored.
	/// </summary>
	public void UpdateData(BaseStationProbe? model)
	{
		if (model is null)
			return;
		AllertCode = model.AlertCode;
		ne2PortPos = model.NE2PortPos;
		Age = model.Age;
		UpdateIntervalSec = model.UpdateIntervalSecs;
		UpdateMeasValues(model.MeasVals);

	}


	public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    
  }



  #endregion

  #region Private Methods

  private void InitData(BaseStationProbe? model)
	{
		if (model is null)
			return;
		AllertCode = model.AlertCode;
		ne2PortPos = model.NE2PortPos;
		ProbeType = model.ProbeType;
		ProbeSubType = model.ProbeSubType;
    SerNrTransmitter = model.SerNrTransmitter;
    Age = model.Age;
		UpdateIntervalSec = model.UpdateIntervalSecs;
		InitMeasViewModels(model.MeasVals);

	}

  /// <summary>
  /// Creates a chart for each measurand not yet in LiveData and seeds it with its first value;
  /// measurands already present are left alone.
  /// </summary>
  private void InitMeasViewModels(Dictionary<string, MeasVal> measVals)
  {

    foreach (var measVal in measVals)
    {
      // Keys are decimal measurand codes: "12" parses to 12 and is then cast through byte. In an
      // unchecked context larger numbers wrap, so 300 becomes 44. A non-numeric key makes
      // int.Parse throw FormatException.
      var measType = (MVCode)(byte)int.Parse(measVal.Key);

      // check if measurand is already in live data       
      var probViewModel = LiveData?
        .Where(d => d.MeasurandType == measType)
        .FirstOrDefault();

      if (probViewModel is null)
      {

        probViewModel = new(measType);
        probViewModel.TryAddValue(measVal.Value);
        LiveData.Add(probViewModel);
      }

    }
  }

  /// <summary>
  /// Only appends to charts created at construction; a measurand that first appears in a later
  /// update is dropped.
  /// </summary>
  private void UpdateMeasValues(Dictionary<string, MeasVal> measVals)
  {

    foreach (var measVal in measVals)
    {
      var measType = (MVCode)(byte)int.Parse(measVal.Key);

      // check if measurand is already in live data       
      var probViewModel = LiveData?
        .Where(d => d.MeasurandType == measType)
        .FirstOrDefault();

      if (probViewModel is not null)
        probViewModel.TryAddValue(measVal.Value);
    }
  }


  protected virtual void Dispose(bool disposing)
  {
    // The flag makes repeated Dispose calls return without touching the already cleared list.
    if (!disposedValue)
    {
      if (disposing)
      {
        foreach(var c in liveData)
        {
          c.Dispose();
        }
        liveData?.Clear();  
        liveData = null;

      }

      this.disposedValue = true;
    }
  }

  #endregion


  #region Private Fields
  private long allertCode;
  private string serNrTransmitter;
  private long ne2PortPos;
  private long probeType;
  private long probeSubType;
  private long age;
  private long updateIntervalSec;
  private bool disposedValue;
  private List<ProbeLiveChartViewModel>? liveData = [];

 
  #endregion
}
