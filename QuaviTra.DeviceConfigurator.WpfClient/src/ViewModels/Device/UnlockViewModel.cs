using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

/// <summary>
/// This viewmodel provides abstract access to all viewmodels requiring hardware-lock
/// implementation and corresponding view.
/// </summary>
public class UnlockViewModel : NotifyPropertyChanged
{
    private string? confirmInput;
    private bool inputUnlocked;
    private bool unlockInputs;
    private bool unlockPossible;

    /// <summary>
    /// Locked status changed event to handle inputlock when required.
    /// </summary>
    public event EventHandler<bool>? LockChanged;

    /// <summary>
    /// Create the Text to unlock input controls using the translation keys for the
    /// code and the format string (text) for the translated message.
    /// </summary>
    public string ConfirmText =>
        string.Format(LocalizationProvider.GetLocalizedValue<string>(
            "Unlock_ConfirmText"), LocalizationProvider.GetLocalizedValue<string>("Unlock_ConfirmCode"));

    /// <summary>
    /// Gets or sets the textinput to unlock the locked controls.
    /// </summary>
    public string? ConfirmInput
    {
        get => confirmInput;
        set
        {
            if (SetProperty(ref confirmInput, value))
            {
                // Update input lock due to input changed.
                //
                UpdateInputLock();
            }
        }
    }

    /// <summary>
    /// Gets or sets the description to be displayed for the unlock groups.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Indicates the input is unlocked and editing should be enabled on locked controls.
    /// </summary>
    public bool InputUnlocked
    {
        get => inputUnlocked;
        set => SetProperty(ref inputUnlocked, value);
    }

    /// <summary>
    /// Set or gets the unlock state - setter event if already set.
    /// </summary>
    public bool Unlock
    {
        get => unlockInputs;
        set
        {
            if (SetProperty(ref unlockInputs, value))
            {
                // Reset input on lock.
                if (value == false)
                {
                    // Locking clears the typed code, so unlocking again requires it to be entered
                    // anew.
                    ConfirmInput = string.Empty;
                }
                UpdateInputLock();
            }
        }
    }

    /// <summary>
    /// Indicates if input unlock is possible.
    /// </summary>

    public bool UnlockPossible
    {
        get => unlockPossible;
        set
        {
            SetProperty(ref unlockPossible, value);
        }
    }

    /// <summary>
    /// Called by the UI-Content of the lock controls to initialize lock state and
    /// configuration from backend - when device is initialized.
    /// </summary>
    /// <param name="unlocked">The value to initialize the input lock - if <c>true</c> 
    /// locked controls are enabled.</param>

    public void Initialize(bool unlocked)
    {
        // Writes the field directly instead of through ConfirmInput, so UpdateInputLock runs once,
        // from the Unlock setter. Pre-filling the code makes an initially unlocked state count as
        // confirmed.
        confirmInput = unlocked ? Strings.Unlock_ConfirmCode : string.Empty;
        Unlock = unlocked;
    }

    private void UpdateInputLock()
    {
        // Input unlocks only when Unlock is set and the typed text matches the code exactly
        // (ordinal, case-sensitive). LockChanged fires on every check, even without a state
        // change.
        InputUnlocked = unlockInputs && confirmInput == Strings.Unlock_ConfirmCode;
        LockChanged?.Invoke(this, InputUnlocked);
    }
}
