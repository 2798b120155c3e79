/*
 * A WPF binding rule that accepts text only when every character is ASCII.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation;

#nullable enable
public class AsciiInputValidationRule : ValidationRule
{
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
        // Null, non-string and empty values all pass, so this rule never marks a field as
        // required.
        if (value is string stringValue && !string.IsNullOrEmpty(stringValue))
        {
            bool isAscii = stringValue.All(char.IsAscii);
            return (isAscii) ? ValidationResult.ValidResult
                             : new ValidationResult(false, Strings.Validation_Ascii);
        }
        else
        {
            return ValidationResult.ValidResult;
        }
    }
}
#nullable restore
