/*
 * Holds a device's serial port settings together with the baud rates, data bits, parity and stop
 * bits that its configuration offers. The option lists are filled from an IDeviceConfiguration by
 * UpdateConfig, either at construction or later. The copy constructor shares those lists but
 * clones ComPortSettings, so a Clone can change its port settings without touching the source.
 * Equality and hashing look only at ComPortSettings and ignore the option lists.
 */
using QuaviTra.NetStd.Communication;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices;

public class BaudWithLabel
{
  public int Value { get; internal set; }
  public string Label { get; internal set; }
}

internal class CommunicationSettings : DeviceConfigDependentBase<IDeviceConfiguration>, ICommunicationSettings, ICloneable
{
  public IReadOnlyCollection<BaudWithLabel> AvailableBaud { get; private set; } = [];

  public IReadOnlyCollection<int> AvailableDataBits { get; private set; } = [];

  public IReadOnlyCollection<System.IO.Ports.Parity> AvailableParity { get; private set; } = [];

  public IReadOnlyCollection<System.IO.Ports.StopBits> AvailableStopBits { get; private set; } = [];

  public CommunicationSettings() : base() { }

  public CommunicationSettings(ICommunicationSettings other)
  {
    this.AvailableBaud = other.AvailableBaud;
    this.AvailableDataBits = other.AvailableDataBits;
    this.AvailableParity = other.AvailableParity;
    this.AvailableStopBits = other.AvailableStopBits;
    this.ComPortSettings = (ComPortSettings)other.ComPortSettings.Clone();
  }

  public CommunicationSettings(IDeviceConfiguration config) : base()
  {
    this.UpdateConfig(config);
  }

  public ComPortSettings ComPortSettings { get; set; }

  public object Clone()
  {
    return new CommunicationSettings(this);
  }

  public override bool Equals(object? obj)
  {
    return obj is CommunicationSettings settings &&
           EqualityComparer<ComPortSettings>.Default.Equals(this.ComPortSettings, settings.ComPortSettings);
  }

  public override int GetHashCode()
  {
    return HashCode.Combine(this.ComPortSettings);
  }

  public override void UpdateConfig(IDeviceConfiguration config)
  {
    // ComBaudLabels is indexed with the rate value itself, not with its position, so every rate in
    // ComBaudRates needs a matching label entry.
    this.AvailableBaud = config.ComBaudRates.Select(x => new BaudWithLabel() { Value = x, Label = config.ComBaudLabels[x] }).ToArray();
    this.AvailableDataBits = config.ComDataBits;
    this.AvailableParity = config.ComParites;
    this.AvailableStopBits = config.ComStopBits;
  }
}
