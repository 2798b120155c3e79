namespace QuaviTra.NetStd.Devices
{
  using System;
  using System.Collections.Generic;
  using System.IO.Ports;
  using System.Text.Json.Serialization;

  using QuaviTra.NetStd.Communication;

  /// <summary>
  /// Generic communication settings shown as master interface
  /// known from several EE31 based Devices.
  /// </summary>
  /// <remarks>
  /// It reflects the legacy master interface communication settings.
  /// </remarks>
  public interface ICommunicationSettings : ICloneable
  {
    /// <summary>
    /// Gets the available baud rates.
    /// </summary>
    [JsonIgnore]
    IReadOnlyCollection<BaudWithLabel> AvailableBaud { get; }

    /// <summary>
    /// Gets the available data bits.
    /// </summary>
    [JsonIgnore]
    IReadOnlyCollection<int> AvailableDataBits { get; }

    /// <summary>
    /// Gets the available parity settings.
    /// </summary>
    [JsonIgnore]
    IReadOnlyCollection<Parity> AvailableParity { get; }

    /// <summary>
    /// Gets the available stop bits.
    /// </summary>
    [JsonIgnore]
    IReadOnlyCollection<StopBits> AvailableStopBits { get; }

    /// <summary>
    /// Gets the current <see cref="ComPortSettings"/>.
    /// </summary>
    ComPortSettings ComPortSettings { get; }
  }
}
