namespace QuaviTra.DeviceConfigurator.WpfClient.CommandLine;

/// <summary>
/// A command run instead of the user interface when the command line asks for it.
/// </summary>
abstract class CmdBase
{
  public abstract Task RunAsync();
}
