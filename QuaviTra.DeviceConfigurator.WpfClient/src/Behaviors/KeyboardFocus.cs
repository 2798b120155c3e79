/*
 * Lets markup choose which element gets keyboard focus. Setting the attached value on an element
 * hooks that element's Loaded event, and when it fires, keyboard focus moves to the referenced
 * element.
 */
using System.Windows;

namespace QuaviTra.DeviceConfigurator.WpfClient.Behaviors;

public static class KeyboardFocus
{
  public static readonly DependencyProperty OnProperty = DependencyProperty.RegisterAttached(
    "On", typeof(FrameworkElement), typeof(KeyboardFocus), new PropertyMetadata(OnSetCallback));

  public static void SetOn(UIElement element, FrameworkElement value)
  {
    element.SetValue(OnProperty, value);
  }

  public static FrameworkElement GetOn(UIElement element)
  {
    return (FrameworkElement)element.GetValue(OnProperty);
  }

  private static void OnSetCallback(DependencyObject dependencyObject,
    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
  {
    var uiElement = (FrameworkElement)dependencyObject;
    // Reads the new target, and a null target leaves the element untouched. Focus waits for Loaded
    // because the target may not be ready for input when the value is first assigned.
    var focusOn = GetOn(uiElement);
    if(focusOn == null)
      return;

    uiElement.Loaded += (s, e) =>
    {
      System.Windows.Input.Keyboard.Focus(focusOn);
    };
  }
}
