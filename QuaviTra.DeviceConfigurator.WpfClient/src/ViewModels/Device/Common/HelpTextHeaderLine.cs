using System.Windows;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Constant line for online help, acts as a headline for a group of help output.
/// </summary>
public class HelpTextHeaderLine : HelpTextLine
{
    /// <inheritdoc/>
    /// <remarks>Returns always <c>null</c>.</remarks>
    public override string? ImageSource => null;
    /// <inheritdoc/>
    /// <remarks>Returns always <c>null</c>.</remarks>
    public override double? ImageHeight => null;
    /// <inheritdoc/>
    /// <remarks>Returns always <c>null</c>.</remarks>
    public override double? ImageWidth => null;
    /// <inheritdoc/>
    /// <remarks>Returns always <c>null</c>.</remarks>
    public override HorizontalAlignment? ImageAlign => null;
    /// <inheritdoc/>
    /// <remarks>Overriden to be always available.</remarks>

    public override Func<bool> IsAvailableFunc => () => true;
}
