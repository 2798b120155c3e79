namespace QuaviTra.DeviceConfigurator.WpfClient.Views;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using QuaviTra.DeviceConfigurator.WpfClient.Extensions;

/// <summary>
/// Interaction logic for DeviceSelectionView.xaml.
/// </summary>
public partial class DeviceSelectionView : UserControl
{
    public DeviceSelectionView()
    {
        // The XAML holds all content; the code-behind adds no logic.
        this.InitializeComponent();
    }

    private void TreeView_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Source of event vs Source of OriginalSource
        // Source == TreeViewItem
        // OriginalSource == contained Label/..)

        // Extension method to find parent
        TreeViewItem? treeViewItem = (e.OriginalSource as FrameworkElement)?.FindAncestor<TreeViewItem>();

        // Clicks outside any tree item, such as on empty tree space, leave the expansion state
        // unchanged.
        if (treeViewItem == null)
        {
            return;
        }

        // Clicking a combo box inside an item must not expand or collapse it, or opening the
        // drop-down would toggle the row.
        if (e.Source is ComboBox)
        {
            return;
        }

        // Handle the event if it originates from a Button
        if (e.Source is Button)
        {
            // A button click always collapses the item instead of toggling it.
            treeViewItem.IsExpanded = false;
            return;
        }

        // Any other click inside an item flips its expansion state.
        treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
    }

    private void PopupBox_Close(object sender, System.Windows.RoutedEventArgs e)
    {
        MaterialDesignThemes.Wpf.PopupBox.ClosePopupCommand.Execute(null, null);
    }
}
