/*
 * A WPF binding rule that accepts text parsing as a date no earlier than today.
 */
using System.Globalization;
using System.Windows.Controls;
using WPFLocalizeExtension.Engine;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation
{
    public class FutureDateValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object? value, CultureInfo cultureInfo)
        {
            // The current culture is used instead of the cultureInfo argument; a null value
            // becomes an empty string, which fails to parse and gives "Invalid date".
            if (DateTime.TryParse((value ?? "").ToString(), CultureInfo.CurrentCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out var dateToCheck))
            {
                // Only the date parts are compared, so any time today passes and yesterday fails.
                if (dateToCheck.Date >= DateTime.Now.Date)
                {
                    return ValidationResult.ValidResult;
                }
                else
                {
                    return new ValidationResult(false, "Future date required");
                }
            }
            else
            {
                return new ValidationResult(false, "Invalid date");
            }
        }
    }
}
