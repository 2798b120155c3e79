// Stand-in for MaterialDesignThemes.Wpf.PopupBox (package MaterialDesignThemes, not served).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// A toggle button (ToggleContent) that opens a popup (PopupContent); ClosePopupCommand closes it.
    /// </summary>
    public class PopupBox : ContentControl
    {
        public static readonly RoutedCommand ClosePopupCommand = new RoutedCommand(nameof(ClosePopupCommand), typeof(PopupBox));

        public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
            nameof(PopupContent), typeof(object), typeof(PopupBox));

        /// <summary>
        /// The toggle shows the text "..." by default in this stub, whereas MaterialDesignThemes
        /// shows a dots icon when ToggleContent is unset.
        /// </summary>
        public static readonly DependencyProperty ToggleContentProperty = DependencyProperty.Register(
            nameof(ToggleContent), typeof(object), typeof(PopupBox), new PropertyMetadata("..."));

        public static readonly DependencyProperty IsPopupOpenProperty = DependencyProperty.Register(
            nameof(IsPopupOpen), typeof(bool), typeof(PopupBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static PopupBox()
        {
            var root = new FrameworkElementFactory(typeof(Grid));

            var toggle = new FrameworkElementFactory(typeof(ToggleButton));
            toggle.SetBinding(ContentControl.ContentProperty, new Binding(nameof(ToggleContent)) { RelativeSource = RelativeSource.TemplatedParent });
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(IsPopupOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            root.AppendChild(toggle);

            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsPopupOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.White);
            border.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(PopupContent)) { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(content);
            popup.AppendChild(border);
            root.AppendChild(popup);

            TemplateProperty.OverrideMetadata(typeof(PopupBox), new FrameworkPropertyMetadata(new ControlTemplate(typeof(PopupBox)) { VisualTree = root }));
            CommandManager.RegisterClassCommandBinding(typeof(PopupBox), new CommandBinding(ClosePopupCommand, (sender, _) => ((PopupBox)sender).IsPopupOpen = false));
        }

        public object PopupContent
        {
            get => this.GetValue(PopupContentProperty);
            set => this.SetValue(PopupContentProperty, value);
        }

        public object ToggleContent
        {
            get => this.GetValue(ToggleContentProperty);
            set => this.SetValue(ToggleContentProperty, value);
        }

        public bool IsPopupOpen
        {
            get => (bool)this.GetValue(IsPopupOpenProperty);
            set => this.SetValue(IsPopupOpenProperty, value);
        }
    }
}
