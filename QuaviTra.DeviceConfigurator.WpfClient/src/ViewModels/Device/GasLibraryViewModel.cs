/*
 * Shows the device's gas library as one GasSelectionViewModel per stored medium slot and writes
 * the chosen media back. InitializeViewModelAsync builds the selections, passing each one its
 * position, the available media, whether it is the active slot, and ActiveMediumChanged as a
 * callback. That callback keeps the library's active index and the other selections' flags in
 * step. SyncConfigurationAsync copies the chosen media back in slot order and sends the library to
 * the device.
 */
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features.ProcessParameters;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;

using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    internal class GasLibraryViewModel : DeviceSubDetailViewModelBase<GasLibraryViewModel>
    {
        #region fields

        private IGasLibrary gasLibrary;

        #endregion fields

        #region public properties

        /// <summary>
        /// Starts empty so HasChangedData can be read before initialization.
        /// </summary>
        public IReadOnlyCollection<GasSelectionViewModel> Selections { get; set; } = [];

        #endregion public properties

        #region ctor

        public GasLibraryViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider) : base(device, userInteractionProvider)
        {
        }

        #endregion ctor

        #region public properties

        /// <summary>
        /// Edits live in the child selections, so their change flags are included.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData || Selections.Any(x => x.HasChangedData);

        public override IEnumerable<HelpTextLine> HelpTextLines =>
        [
            new HelpTextHeaderLine
            {
                TextResourceKey = LabelKey
            },
            new HelpTextLine
            {
                TextResourceKey = "GasLibrary_AVS701_Description"
            }
        ];

        #endregion public properties

        #region protected properties

        protected override string LabelKey => "DeviceMenu_GasLibrary";

        #endregion protected properties

        #region public functions

        public async override Task InitializeViewModelAsync()
        {
            gasLibrary = await device.GetGasLibraryAsync();

            // The position in StoredMedia becomes the selection's Index, which ActiveMediumChanged
            // later writes back as ActiveMediumIndex.
            Selections = [.. gasLibrary.StoredMedia.Select((selectedMedium, idx) => new GasSelectionViewModel(idx, selectedMedium, gasLibrary.AvailableMedia, gasLibrary.ActiveMediumIndex == idx, ActiveMediumChanged))];
        }

        public async override Task SyncConfigurationAsync(ILogger logger)
        {
            logger.LogInformation("Sync GasLibrary:");
            logger.LogInformation("{name}: {model}", nameof(IGasLibrary), gasLibrary);

            // Rebuilt in the same order as Selections, so each slot keeps its index.
            gasLibrary.StoredMedia = [.. Selections.Select(selection => selection.SelectedMedium)];

            await device.SetGasLibraryAsync(gasLibrary);

            logger.LogInformation("Sync GasLibrary successfully completed");
        }

        #endregion public functions

        #region private functions

        /// <summary>
        /// Called by a selection that has just become active; every other selection is cleared, so
        /// only one stays active.
        /// </summary>
        private void ActiveMediumChanged(GasSelectionViewModel sender)
        {
            gasLibrary.ActiveMediumIndex = sender.Index;
            foreach (var item in Selections.Where(x=> x != sender))
            {
                item.Deactivate();
            }
        }

        #endregion private functions
    }
}
