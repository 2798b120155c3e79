using System.Windows;

using QuaviTra.DeviceConfigurator.WpfClient.Services;

using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Base lineinformation for all lines in online help, requires either a <see cref="Text"/> or a
/// <see cref="TextResourceKey"/>.
/// </summary>
public class HelpTextLine
{
    /// <summary>
    /// Gets or sets the string text for this line - use when no translation is needed
    /// for help text.
    /// </summary> 
    public string? Text { get; set; }
    /// <summary>
    /// Gets or sets the translation lookup key for a text line - use when translation is
    /// required for help text.
    /// </summary> 
    public string? TextResourceKey { get; set; }
    /// <summary>
    /// Gets or sets the image source.
    /// </summary>
    public virtual string? ImageSource { get; set; }
    /// <summary>
    /// Gets or sets the image maximal height.
    /// </summary>
    public virtual double? ImageHeight { get; set; }
    /// <summary>
    /// Gets or sets the image maximal width.
    /// </summary>
    public virtual double? ImageWidth { get; set; }
    /// <summary>
    /// Gets or sets the images horizontal alignment.
    /// </summary>
    public virtual HorizontalAlignment? ImageAlign { get; set; }
    /// <summary>
    /// Indicates if the text should display a warning symbol. The Warning symbol
    /// is drawn in covered theme colors in front of the text.
    /// </summary>
    public bool Warning { get; set; }
    /// <summary>
    /// Will be called when the line is displayed to determine its availability, can be used
    /// for dynamic content of lines.
    /// </summary>

    public virtual Func<bool> IsAvailableFunc { get; set; } = () => true;
}

/// <summary>
/// simple viewmodel for help-text line which provides a ViewModel-interface to the HelpTextLine
/// datacontainers.
/// </summary>
/// <param name="line">The <see cref="HelpTextLine"/> datacontainer instance.</param>
public class HelpTextLineViewModel(HelpTextLine line) : NotifyPropertyChanged
{
    /// <summary>
    /// A null line is rejected at construction, so the other members never need a null check.
    /// </summary>
    private readonly HelpTextLine line = line ?? throw new ArgumentNullException(nameof(line));
    /// <summary>
    /// Gets the HelpText string as one from the corresponding HelpTextLine.
    /// </summary>
    public string? Text =>
        !string.IsNullOrEmpty(line.Text)
        ? line.Text
        : LocalizationProvider.GetLocalizedValue<string>(line.TextResourceKey);
    /// <summary>
    /// Gets the associated image source, when set.
    /// </summary>
    public string? ImageSource => line.ImageSource;
    /// <summary>
    /// Gets the associated image height, when set.
    /// </summary>
    public double ImageMaxHeight => line.ImageHeight.HasValue ? line.ImageHeight.Value : 400;
    /// <summary>
    /// Gets the associated image width, when set.
    /// </summary>
    public double ImageMaxWidth => line.ImageWidth is not null ? line.ImageWidth.Value : 800;
    /// <summary>
    /// Gets the image alignment, when set.
    /// </summary>
    public HorizontalAlignment ImageAlignment =>
        line.ImageAlign.HasValue ? line.ImageAlign.Value : HorizontalAlignment.Center;
    /// <summary>
    /// Gets the AvailableFunc to indicate if a line requires attention ind the help-text
    /// - without requesting all lines again.
    /// </summary>

    public bool IsAvailable => line.IsAvailableFunc();
    /// <summary>
    /// Returns a value indicating this line is a header line for a group of information.
    /// </summary>
    public bool IsHeader =>
        line is HelpTextHeaderLine;

    /// <summary>
    /// Returns whether the line should display a warning symbol.
    /// </summary>
    public bool ShowWarningIcon => line.Warning;

    /// <summary>
    /// Forces a property-value updates, that's required, when translation
    /// has changed to update translated text-values.
    /// </summary>
    public void Update()
    {
        RaisePropertyChanged(() => Text);
    }
}
