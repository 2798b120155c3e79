using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.Downloader.DeviceFirmware;

/// <summary>
/// Occurs when a firmware update cannot be performed successfully.
/// </summary>
public class FirmwareUpdateException : Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FirmwareUpdateException"/> class.
    /// </summary>
    /// <param name="message">The message that describes the error.</param>
    public FirmwareUpdateException(string message)
        : base(message)
    {
    }

    /// <summary>
    /// Throws a new exception with formatted message "Firmware update failed code F{Code}.{SubCode} ({CmdResultCode})".
    /// </summary>
    /// <param name="code">The code.</param>
    /// <param name="subCode">The sub code.</param>
    /// <param name="cmdResultCode">The command result code or null.</param>
    /// <exception cref="FirmwareUpdateException"></exception>
    public static FirmwareUpdateException Throw(int code, int subCode, EECmdResultCode? cmdResultCode)
    {
        if(cmdResultCode != null)
        {
            throw new FirmwareUpdateException($"Firmware update failed code F{code}.{subCode} ({cmdResultCode})");
        }
        else
        {
            throw new FirmwareUpdateException($"Firmware update failed code F{code}.{subCode}");
        }
    }
}
