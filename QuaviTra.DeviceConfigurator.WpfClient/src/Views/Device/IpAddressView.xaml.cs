using System.Windows.Controls;
using System.Windows.Input;

namespace QuaviTra.DeviceConfigurator.WpfClient.Views.Device;

public partial class IPAddressView : UserControl {
    /// <summary>
    /// Each of the four octet boxes gets the same two handlers, so a box added later needs both
    /// wired here too.
    /// </summary>
    public IPAddressView() {
        InitializeComponent();

        PartATextBox.KeyDown += IPAddressKeyDown;
        PartATextBox.PreviewTextInput += IPAddressPreviewTextInput;

        PartBTextBox.KeyDown += IPAddressKeyDown;
        PartBTextBox.PreviewTextInput += IPAddressPreviewTextInput;

        PartCTextBox.KeyDown += IPAddressKeyDown;
        PartCTextBox.PreviewTextInput += IPAddressPreviewTextInput;

        PartDTextBox.KeyDown += IPAddressKeyDown;
        PartDTextBox.PreviewTextInput += IPAddressPreviewTextInput;
    }

    /// <summary>
    /// Move focus to next textbox if dot key is pressed
    /// </summary>
    void IPAddressKeyDown(object sender, KeyEventArgs e) {
        if (e.Key == Key.OemPeriod) {

            if (sender is TextBox txtBox) {

                TraversalRequest request = new(FocusNavigationDirection.Next);
                txtBox.MoveFocus(request);
            }
        }
    }

    /// <summary>
    /// only allow valid part of IPAddress (0 - 255)
    /// </summary>
    void IPAddressPreviewTextInput(object sender, TextCompositionEventArgs e) {

        if (sender is TextBox txtBox) {

            // When the whole text is selected, the typed character replaces it, so only the new
            // text is checked.
            if (txtBox.SelectedText == txtBox.Text) {   //if user has selected the content of textbox
                e.Handled = !IsValid(e.Text);
            }
            else {  //else, append new char, and then test. e.g. with "2" entered, when append "5", we should let 255 pass, and block "2555"
                // The check ignores caret position and partial selections, always testing the
                // typed text appended at the end.
                e.Handled = !IsValid(txtBox.Text + e.Text);
            }
        }
    }

    /// <summary>
    /// Validate part of IP Address.
    /// </summary>
    private static bool IsValid(string str) {
        // TryParse rejects empty or non-digit input and out-of-range numbers, so "25" passes while
        // "256" is blocked. Leading zeros still parse, so "007" is accepted.
        return int.TryParse(str, out int val) &&

               val >= 0 &&
               val <= 255;
    }
}
