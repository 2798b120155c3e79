/*
 * Holds the command-line options for the FwUpdate verb, which FwUpdateCmd reads to choose ports,
 * serial settings, firmware sources and whether to ask the user.
 */
using CommandLine;

namespace QuaviTra.DeviceConfigurator.WpfClient.CommandLine;

[Verb("FwUpdate", HelpText = "Firmware update command line options")]
class FwUpdateCmdOptions
{
  /// <summary>
  /// FwUpdateCmd splits this on commas and semicolons. Each entry must start with "COM".
  /// </summary>
  [Option('c', "comPorts", Required = true,
    HelpText = "Provide at least one port\n\r" +
               "(COMx) or a comma|semicolon separated list\n\r" +
               "of ports")]
  public string ComPorts { get; set; } = string.Empty;

  /// <summary>
  /// Left empty, FwUpdateCmd uses default ComPortSettings. Otherwise the string is parsed by
  /// ComPortSettings.FromString.
  /// </summary>
  [Option('s', "portSettings", Required = false, HelpText =
    "Optional port settings for scan (DIAS)\n\rand communication\n\r(\"9600,8,N,1\" or \"9600 8N1\" or \"9600_8N1\")")]
  public string PortSettings { get; set; } = string.Empty;

  [Option('b', "bootloaderBaud", Required = false, HelpText =
    "Optional baud rate for bootloader")]
  public int? BootloaderBaud { get; set; }

  /// <summary>
  /// Must exist if given. It is passed as the downloader's search path.
  /// </summary>
  [Option('p', "path", Required = false,
    HelpText = "Optional path to search for\n\r" +
               "firmware update files (recursively).\n\r" +
               "Only online update files will be recongnized\n\r" +
               "if not given.")]
  public string Path { get; set; } = string.Empty;

  /// <summary>
  /// When set, it must exist and replaces the online lookup with just this file.
  /// </summary>
  [Option('f', "file", Required = false,
    HelpText = "Optional path to force used firmware file")]
  public string File { get; set; } = string.Empty;

  [Option('u', "unattended", Required = false, HelpText =
    "Optional flag for unattended operation")]
  public bool Unattended { get; set; }
}
