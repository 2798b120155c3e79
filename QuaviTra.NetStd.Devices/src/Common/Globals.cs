/*
 * Helpers that turn enum values and resource keys into localized text, and that raise exceptions
 * from failed device command results. Every lookup and throw goes through GetLocalizedString,
 * which falls back to the key itself when a resource is missing or an error occurs.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Configuration;
using Microsoft.Extensions.Logging;

namespace QuaviTra.NetStd.Devices.Common
{
  public static class Globals
  {
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(Globals));

    /// <summary>
    /// 0 °C in Kelvin.
    /// </summary>
    public const double ZERO_CELCIUS = 273.15;

    /// <summary>
    /// The enum member's name is used directly as the resource key.
    /// </summary>
    public static string DeviceExceptionString(DeviceExceptions exc)
    {
      return GetLocalizedString($"{exc}");
    }

    /// <summary>
    /// Byte maps to 2 and Float maps to 4. Any other data type yields 0.
    /// </summary>
    public static int GetUsedModbusAddrCount(MVDataType dataType)
    {
      return dataType switch
      {
        MVDataType.Byte => 2,
        MVDataType.Float => 4,
        _ => 0
      };
    }

    public static string BusProtocolTypeString(BusProtocolType type) => GetLocalizedString($"busprotocol_{type}");

    /// <summary>
    /// A non-empty deviceIdentifier is tried first as "{resourceName}_{deviceIdentifier}". For
    /// example, "X" with "Y" looks up "X_Y" and then falls back to "X". If no resource exists, the
    /// bare key is returned unformatted. A formatting error, such as args not matching the
    /// placeholders, is logged, and the key is returned instead.
    /// </summary>
    public static string GetLocalizedString(this string resourceName, string? deviceIdentifier = null, params object[] args)
    {
      try
      {
        if (!string.IsNullOrEmpty(deviceIdentifier))
        {
          var deviceSpecificResourceName = $"{resourceName}_{deviceIdentifier}";
          var deviceSpecific = AppResources.ResourceManager.GetString(deviceSpecificResourceName);
          if (deviceSpecific != null)
          {
            return string.Format(deviceSpecific, args);
          }
        }

        var generalResource = AppResources.ResourceManager.GetString(resourceName);
        if (generalResource == null)
        {
          return resourceName;
        }
        return string.Format(generalResource, args);
      }
      catch (Exception e)
      {
        Logger.LogError(e, "Exception while getting string resource ({resourceName})", resourceName);
        return resourceName;
      }
    }

    /// <summary>
    /// The culture-independent text is appended on its own line after the localized message, and a
    /// plain Exception is thrown.
    /// </summary>
    internal static void ThrowLocalized(DeviceExceptions excId, string? cultureIndependent = null)
    {
      var localized = GetLocalizedString($"{excId}");
      if (!string.IsNullOrEmpty(cultureIndependent))
      {
        localized += Environment.NewLine;
        localized += cultureIndependent;
      }
      throw new Exception(localized);
    }

    /// <summary>
    /// Result data {0x01, 0x0A, 0xFF} produces Err_ExecuteCommandData with "(0x01: Code -
    /// 0x0A,0xFF)". A single byte gives "(0x01: Code)", and empty data gives only "(Code)".
    /// </summary>
    internal static void ThrowExecuteCommandFailure(IEECommandResult result)
    {
      if (result.Code == EECmdResultCode.Success)
      {
        return;
      }

      if (result.Data == null || result.Data.Length < 1)
      {
        ThrowLocalized(DeviceExceptions.Err_ExecuteCommand, $"({result.Code})");
      }
      else if (result.Data.Length == 1)
      {
        ThrowLocalized(DeviceExceptions.Err_ExecuteCommand, $"(0x{result.Data[0]:X2}: {result.Code})");
      }
      else
      {
        ThrowLocalized(DeviceExceptions.Err_ExecuteCommandData, $"(0x{result.Data[0]:X2}: {result.Code} - {string.Join(",", result.Data.Skip(1).Select(x => $"0x{x:X2}"))})");
      }
    }
  }
}
