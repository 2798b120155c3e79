/*
 * Configures the CANopen variant of EE072RHT. It reports its own bootloader hardware code, model
 * text and device name, and it replaces the serial-port options with fixed bit rates and empty
 * framing choices.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Devices.Configuration
{
  ///<summary>Implements the EE072 CANopen</summary>
  internal class EE072CANopen : EE072RHT
  {
    /// <summary>
    /// A new dictionary on each read, which maps the code to the current ModelText.
    /// </summary>
    public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
    {
      { 1836, this.ModelText }
    };

    /// <summary>
    /// A non-empty list keeps CustomerInterfaceSettings in the default feature set.
    /// </summary>
    public override IReadOnlyCollection<int> ComBaudRates => [ 125000, 250000, 500000, 800000, 1000000 ];
    public override IReadOnlyDictionary<int, string> ComBaudLabels => new Dictionary<int, string>()
    {
      { 125000, "125 kBit/s" },
      { 250000, "250 kBit/s" },
      { 500000, "500 kBit/s" },
      { 800000, "800 kBit/s" },
      { 1000000, "1 Mbit/s" },
    };

    /// <summary>
    /// Empty collections override the base serial defaults, so no data-bit, parity or stop-bit
    /// choices are offered.
    /// </summary>
    public override IReadOnlyCollection<int> ComDataBits => Array.Empty<int>();
    public override IReadOnlyCollection<Parity> ComParites => Array.Empty<Parity>();
    public override IReadOnlyCollection<StopBits> ComStopBits => Array.Empty<StopBits>();

    public override string ModelText => "EE072 CANopen";

    public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
      => AppResources.deviceName_EE072CANopen;
  }
}
