/*
 * Checks that a value lies between two bounds read by reflection from sibling properties of the
 * object being validated. The check can be skipped when a named bool property reads false or, if
 * configured, when the value is null. The context overload of IsValid resolves the bounds,
 * compares them through IComparable and, on failure, stores the formatted bounds in the lower and
 * upper fields. FormatErrorMessage then uses the name it receives as a localization key and
 * inserts those stored bounds, so it must run after the failing IsValid on the same attribute
 * instance. A missing context, or a value or bound that is not comparable, throws instead of
 * failing validation.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using System.ComponentModel.DataAnnotations;
using WPFLocalizeExtension.Engine;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation
{
    /// <summary>
    /// Checks a value against inclusive bounds read by name from other properties of the validated
    /// object.
    /// </summary>
    public class DynamicRangeValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Looked up with Type.GetProperty on the runtime type, so they must match public property
        /// names exactly; an unresolved name leaves its bound null and ends in the FormatException.
        /// </summary>
        private readonly string lowerBoundPropertyName;
        private readonly string upperBoundPropertyName;
        /// <summary>
        /// The constructors are exclusive: an attribute gets either this switch name or
        /// ignoreIfNull, never both, and the two-argument form has neither.
        /// </summary>
        private readonly string isPropertyActive;
        private readonly bool ignoreIfNull;
        /// <summary>
        /// Formatted bounds from the last failure, consumed by FormatErrorMessage as {0} and {1}.
        /// </summary>
        private string lower = string.Empty;
        private string upper = string.Empty;

        /// <summary>
        /// A .NET format specifier such as "F2", applied to both bounds with the localization
        /// culture.
        /// </summary>
        public string ErrorMessageValueFormat { get; set; } = string.Empty;

        public DynamicRangeValidationAttribute(string lowerBoundPropertyName, string upperBoundPropertyName)
        {
            this.lowerBoundPropertyName = lowerBoundPropertyName;
            this.upperBoundPropertyName = upperBoundPropertyName;
        }

        public DynamicRangeValidationAttribute(string lowerBoundPropertyName, string upperBoundPropertyName, string isPropertyActivePropertyName)
            : this(lowerBoundPropertyName, upperBoundPropertyName)
        {
            this.isPropertyActive = isPropertyActivePropertyName;
        }

        public DynamicRangeValidationAttribute(string lowerBoundPropertyName, string upperBoundPropertyName, bool ignoreIfNull)
            : this(lowerBoundPropertyName, upperBoundPropertyName)
        {
            this.ignoreIfNull = ignoreIfNull;
        }

        public override bool RequiresValidationContext { get => true; }

        /// <summary>
        /// The name is a resource key, not a display name; e.g. after a failed check with bounds 0
        /// and 10, {0} and {1} become "0" and "10".
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            return string.Format(LocalizationProvider.GetLocalizedValue<string>(name), lower, upper);
        }

        /// <summary>
        /// Only defers to the base; all checking happens in the context overload below.
        /// </summary>
        public override bool IsValid(object value)
        {
            return base.IsValid(value);
        }
        protected override ValidationResult? IsValid(object? value, ValidationContext? validationContext)
        {
            if (validationContext != null)
            {
                var type = validationContext.ObjectInstance.GetType();
                
                var lowerBoundPropertyInfo = type.GetProperty(lowerBoundPropertyName);
                object? lowerValue = null;
                if (lowerBoundPropertyInfo != null)
                {
                    lowerValue = lowerBoundPropertyInfo.GetValue(validationContext.ObjectInstance);
                }

                var upperBoundPropertyInfo = type.GetProperty(upperBoundPropertyName);
                object? upperValue = null;
                if (upperBoundPropertyInfo != null)
                {
                    upperValue = upperBoundPropertyInfo.GetValue(validationContext.ObjectInstance);
                }

                // An inactive switch skips validation entirely, before the null and type checks.
                if (!string.IsNullOrEmpty(isPropertyActive))
                {
                    var isPropertyActivePropertyInfo = type.GetProperty(isPropertyActive);
                    if (isPropertyActivePropertyInfo != null)
                    {
                       var isPropActiveValue = isPropertyActivePropertyInfo.GetValue(validationContext.ObjectInstance);
                       if(isPropActiveValue is bool)
                       {
                            bool active = (bool)isPropActiveValue;
                            if(!active)
                            {
                                return ValidationResult.Success;
                            }
                       }
                    }
                }

                // Without ignoreIfNull a null value falls through to the FormatException below.
                if (value == null && ignoreIfNull)
                {
                    return ValidationResult.Success;
                }

                // The comparison is done by the value's own CompareTo, so the bounds must be of a
                // type it accepts; e.g. an int value against double bounds makes Int32.CompareTo
                // throw ArgumentException.
                if (value is IComparable currentValue)
                {
                    if(lowerValue is IComparable lowerComparer)
                    {
                        if (upperValue is IComparable upperComparer)
                        {
                            // CompareTo below 1 means less than or equal, so both bounds are
                            // inclusive; e.g. bounds 0 and 10 accept 0 and 10.
                            if (currentValue.CompareTo(lowerComparer) >= 0 && currentValue.CompareTo(upperComparer) < 1)
                            {
                                return ValidationResult.Success;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(ErrorMessageValueFormat))
                                {
                                    // Builds a composite format such as "{0:F2}" from the
                                    // configured specifier.
                                    var localizedFormat = "{0:" + ErrorMessageValueFormat + "}";
                                    // E.g. with format F2 and a bound of 1.5 the stored text is
                                    // 1.50, or 1,50 for a culture with a decimal comma.
                                    lower = string.Format(LocalizeDictionary.Instance.Culture, localizedFormat, lowerValue);
                                    upper = string.Format(LocalizeDictionary.Instance.Culture, localizedFormat, upperValue);
                                }
                                else
                                {
                                    // Without a format the default ToString is used, which formats
                                    // numbers with the current thread culture rather than the
                                    // localization culture.
                                    lower = lowerValue.ToString();
                                    upper = upperValue.ToString();
                                }
                                // An empty message makes GetValidationResult replace it with
                                // FormatErrorMessage(DisplayName), so the display name acts as the
                                // resource key.
                                return new ValidationResult(string.Empty);
                            }
                        }
                    }
                }
                
                // Reached when the value or either bound is not IComparable, including a missing
                // bound property.
                throw new FormatException("....");
            }
            // Reached only when no context is passed, which RequiresValidationContext tells
            // callers not to do.
            throw new ArgumentNullException(nameof(validationContext));
        }
    }
}
