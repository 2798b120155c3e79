/*
 * Creates EE31 protocol instances, either over a supplied transmission layer or over a newly built
 * serial layer, checking the arguments first.
 */
namespace QuaviTra.NetStd.Communication.Protocol
{
  using QuaviTra.NetStd.Communication.TransmissionLayer;
  using System;

  public static class EECommProtocolFactory
  {
    #region "EE31Protocol"

    public static IEE31Protocol GetEE31Protocol(ITransmissionLayer transmissionLayer)
    {
      if (transmissionLayer == null)
      {
        throw new ArgumentNullException(nameof(transmissionLayer));
      }

      return new EE31Protocol(transmissionLayer);
    }

    /// <summary>
    /// Example: "com3" passes because the name is upper-cased before the prefix check, while an
    /// empty name or one without the COM prefix throws ArgumentException.
    /// </summary>
    public static IEE31Protocol GetEE31ProtocolUART(string port, ComPortSettings portSettings, bool isUniAdapter = false)
    {
      if (string.IsNullOrEmpty(port) || !port.ToUpper().StartsWith("COM"))
      {
        throw new ArgumentException(
          $"Invalid {nameof(port)}: {port} (should be something like 'COM1')", nameof(port));
      }

      if (portSettings == null)
      {
        throw new ArgumentException("Parameter must not be null", nameof(portSettings));
      }

      // EnsureConnection is called on the serial layer before the protocol is created around it.
      var transLayer = new TransmissionLayerUART(0, port, portSettings, isUniAdapter);
      transLayer.EnsureConnection();
      return GetEE31Protocol(transLayer);
    }

    #endregion "EE31Protocol"
  }
}
