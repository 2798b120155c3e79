/*
 * Lets markup feed a TextBlock a string that holds inline XAML, such as Bold or Run elements,
 * rather than plain text. Each time the attached value changes, the block's existing content is
 * removed. The string is wrapped in a Span, parsed with XamlReader, and added as the only inline.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace QuaviTra.DeviceConfigurator.WpfClient.Behaviors;

public static class TextToInlines
{
    public static readonly DependencyProperty
        TextProperty =
            DependencyProperty.RegisterAttached("Text",
                typeof(string),
                typeof(TextToInlines),
                new PropertyMetadata(string.Empty, TextPropertyChanged));

    public static void SetText(DependencyObject textBlock, string value)
    {
        textBlock.SetValue(TextProperty, value);
    }

    public static string GetText(DependencyObject textBlock)
    {
        return (string) textBlock.GetValue(TextProperty);
    }

    private static void TextPropertyChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        TextBlock textBlock = d as TextBlock;

        if (textBlock != null)
        {
            // The local Text value is cleared along with the inlines, so no leftover plain text
            // appears next to the parsed span.
            textBlock.ClearValue(TextBlock.TextProperty);
            textBlock.Inlines.Clear();

            // The default presentation namespace lets bare element names like Bold resolve.
            // xml:space="preserve" keeps the string's spaces and line breaks. A null value becomes
            // an empty Span.
            string xaml =
                "<Span xml:space=\"preserve\"" +
                " xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                (e.NewValue ?? string.Empty) + "</Span>";

            using (XmlReader xmlReader =
                   XmlReader.Create(new StringReader(xaml)))
            {
                Span span = (Span)XamlReader.Load(xmlReader);
                textBlock.Inlines.Add(span);
            }
        }
        else
        {
            // Using it on any element other than a TextBlock fails at once, so the misuse is not
            // silently ignored.
            throw new InvalidOperationException(
                "This property may only be set on TextBlock");
        }
    }
}
