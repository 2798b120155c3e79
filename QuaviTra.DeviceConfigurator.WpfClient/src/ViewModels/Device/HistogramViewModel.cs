/*
 * Offers a reset command for one histogram. A reset happens only after the user confirms the
 * histogram's own reset message. Once the reset succeeds, the caller-supplied follow-up action
 * runs.
 */
using System;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.NetStd.Devices.Features.Histograms;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    internal class HistogramViewModel : LocalizationViewModelBase
    {
        private readonly IDialogService dialogService;
        private readonly Func<Task> postResetActionAsync;

        public HistogramViewModel(IHistogram histogram, IDialogService dialogService, Func<Task> postResetActionAsync)
        {
            Histogram = histogram;
            // The command is created before the null checks below run. If either check throws, the
            // constructor fails, so the command is never used.
            ResetCommand = new AsyncCommand(ResetCommandHandlerAsync);
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            this.postResetActionAsync = postResetActionAsync ?? throw new ArgumentNullException(nameof(postResetActionAsync));
        }

        public IHistogram Histogram { get; }

        public AsyncCommand ResetCommand { get; }

        private async Task ResetCommandHandlerAsync()
        {
            // Declining the dialog leaves the histogram untouched and skips the follow-up action.
            var canReset = await dialogService.OpenConfirmationDialogAsync(Histogram.ResetMessage);
            if (canReset)
            {
                await Histogram.ResetAsync();
                // The follow-up action runs only after ResetAsync completes, so it sees the
                // histogram's state after the reset.
                await postResetActionAsync();
            }
        }
    }
}
