/*
 * Backs a yes/no dialog whose two commands each record the answer in Confirmed and then run the
 * given close action, so the caller reads Confirmed once the dialog has closed.
 */
using System;
using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Dialog
{
    public class ConfirmationDialogViewModel : IDialogViewModel
    {
        public ConfirmationDialogViewModel(string title, string text, string confirmButtonText, string cancelButtonText, Action closeDialog)
        {
            this.Title = title;
            this.Text = text;
            // Confirmed is set before closeDialog runs, so code reacting to the close already sees
            // the answer.
            ConfirmCommand = new Command(() =>
            {
                this.Confirmed = true;
                closeDialog();
            });
            CancelCommand = new Command(() =>
            {
                this.Confirmed = false;
                closeDialog();
            });
            this.ConfirmButtonText = confirmButtonText;
            this.CancelButtonText = cancelButtonText;
        }

        /// <summary>
        /// False by default, so closing the dialog without either command reads as not confirmed.
        /// </summary>
        public bool Confirmed { get; set; }

        public string Title { get; private set; }
        public string Text { get; private set; }
        public Command ConfirmCommand { get; set; }
        public Command CancelCommand { get; set; }
        public string ConfirmButtonText { get; set; }
        public string CancelButtonText { get; set; }
    }
}
