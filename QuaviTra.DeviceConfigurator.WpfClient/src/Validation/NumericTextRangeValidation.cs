/*
 * Failures are returned with empty messages, so ValidationAttribute.GetValidationResult builds the
 * text from FormatErrorMessage. That method formats the localized template with both bounds. A
 * null value, a non-string value, text that is not an integer, and an integer outside the bounds
 * all fail.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using System.ComponentModel.DataAnnotations;
using System.Windows.Interop;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation
{
    /// <summary>
    /// Validates if the given string value contains a number within the given range.
    /// </summary>
    public class NumericTextRangeValidation : ValidationAttribute
    {
        private readonly int lowerBound;
        private readonly int upperBound;

        public NumericTextRangeValidation(int lowerBound, int upperBound)
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
        }

        public override bool RequiresValidationContext { get => true; }

        public override string FormatErrorMessage(string name)
        {
            // The localized template takes lowerBound as {0} and upperBound as {1}.
            return string.Format(LocalizationProvider.GetLocalizedValue<string>(name), lowerBound, upperBound);
        }

        public override bool IsValid(object value)
        {
            return base.IsValid(value);
        }

        protected override ValidationResult? IsValid(object? value, ValidationContext? validationContext)
        {
            if(validationContext != null)
            {
                if (value == null)
                {
                    return new ValidationResult(string.Empty);
                }
                // "value as string" gives null for non-strings, and null fails to parse. Default
                // integer parsing accepts a sign and surrounding spaces but rejects decimals, so
                // "1.5" fails.
                if (Int32.TryParse(value as string, out var intValue))
                {
                    // Both bounds are inclusive: with 1 and 10, "10" passes and "11" fails.
                    if(intValue >= lowerBound && intValue <= upperBound)
                    {
                        return ValidationResult.Success;
                    }
                    else
                    {
                        return new ValidationResult(string.Empty);
                    }
                }
                return new ValidationResult(string.Empty);
            }
            throw new ArgumentNullException(nameof(validationContext));
        }
    }
}
