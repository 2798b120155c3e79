/*
 * Adds an optional asynchronous reset command to a value that carries a warning flag.
 */
using System.Threading.Tasks;
using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class ValueViewModel : ValueWithWarningViewModel
{

    public ValueViewModel(string translationKey, double value, int precision, Func<bool> isWarningFunc, Func<Task>? resetValueAsync) 
        : base(translationKey, value, precision, isWarningFunc) 
    {

        IsResetAvailable = resetValueAsync != null;
        // The command is built even without a reset function; IsResetAvailable tells whether
        // invoking it is valid.
        ResetCommand = new AsyncCommand(async () => await resetValueAsync!(), null);
    }
    
    public bool IsResetAvailable { get; }

    public AsyncCommand ResetCommand { get; }
}
