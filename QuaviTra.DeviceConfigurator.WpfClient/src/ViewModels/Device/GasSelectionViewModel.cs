/*
 * Represents one stored-medium slot in the gas library: the medium picked for it from the shared
 * list of available media, and whether it is the active slot. Activation is one-way from the UI. A
 * selection can only be switched on, reports that through the callback, and is switched off by the
 * owner calling Deactivate.
 */
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    internal class GasSelectionViewModel : DirtyHandlingNotifyPropertyChanged
    {
        #region fields

        private readonly Action<GasSelectionViewModel> activeChanged;
        private bool isActive;
        private MediumParameters selectedMedium;

        #endregion fields

        #region ctor

        public GasSelectionViewModel(int index, MediumParameters selected, IReadOnlyCollection<MediumParameters> available, bool active, Action<GasSelectionViewModel> activeChanged)
        {
            Index = index;
            selectedMedium = selected;
            AvailableMedia = available;
            isActive = active ;
            // The callback is required, since IsActive invokes it without a null check.
            this.activeChanged = activeChanged ?? throw new ArgumentNullException(nameof(activeChanged));
        }

        #endregion ctor

        #region public properties

        public IReadOnlyCollection<MediumParameters> AvailableMedia { get; }

        public int Index { get; init; }

        /// <summary>
        /// A slot can only be made active when its medium has a positive ID and a non-empty
        /// description; a null medium yields false.
        /// </summary>
        public bool IsActiveEnabled => SelectedMedium?.MediumID > 0 && !string.IsNullOrEmpty(SelectedMedium?.MediumDescription);

        public bool IsActive
        {
            get => isActive;
            set
            {
                // Any attempt to clear the flag is turned into true, so unchecking in the UI has
                // no effect.
                if(value == false)
                {
                    value = true;
                }

                // The owner is only notified when TrackSetProperty reports that the flag changed,
                // which means a switch from false to true.
                if (TrackSetProperty(ref isActive, value) && value)
                {
                    activeChanged(this);
                }
            }
        }

        /// <summary>
        /// Slot 0 is the default slot: it is read-only and labelled "Default", while other slots
        /// show their index, for example "2".
        /// </summary>
        public bool IsReadOnly => Index == 0;

        public string Label => Index == 0 ? "Default" : $"{Index}";

        public MediumParameters SelectedMedium
        {
            get => selectedMedium;
            set
            {
                // A new medium can change whether the slot may become active.
                if (SetProperty(ref selectedMedium, value))
                {
                    RaisePropertyChanged(nameof(IsActiveEnabled));
                }
            }
        }
        #endregion public properties

        #region public functions

        public void Deactivate()
        {
            // Writes the field directly, bypassing TrackSetProperty and the callback, so clearing
            // does not call back into the owner.
            isActive = false;
            RaisePropertyChanged(nameof(IsActive));
        }

        #endregion public functions
    }
}
