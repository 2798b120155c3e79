/*
 * A WPF binding rule that rejects strings longer than Max UTF-16 characters and lets all other
 * values through.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using System.Globalization;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation;

#nullable enable
public class StringLengthValidationRule : ValidationRule
{
    /// <summary>
    /// Defaults to 0, so when Max is left unset any non-empty string fails.
    /// </summary>
    public int Max { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // A length equal to Max still passes.
        if (value is string stringValue && stringValue.Length > Max)
        {
            return new ValidationResult(false, string.Format(Strings.Validation_StringLength, Max));
        }
        return ValidationResult.ValidResult;
    }
}
#nullable restore
