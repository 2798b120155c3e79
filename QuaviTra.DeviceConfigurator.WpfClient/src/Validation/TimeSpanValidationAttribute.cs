/*
 * Validates a duration held as an int in one unit, optionally added to int parts in other units
 * from named sibling properties. Everything is converted to seconds and the total is checked
 * against two TimeSpan bounds read from the validated object. A named bool property that reads
 * false skips the check. On failure the bounds are converted to the validated property's unit and
 * stored in the lower and upper fields, which FormatErrorMessage inserts as {0} and {1} into the
 * localized text keyed by the name it receives. A non-int value, or bounds that are not TimeSpan,
 * throw rather than fail validation.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using System.ComponentModel.DataAnnotations;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation
{
    /// <summary>
    /// Validates a duration spread across several int properties, summed in seconds and checked
    /// against inclusive TimeSpan bounds.
    /// </summary>
    public class TimeSpanValidationAttribute : ValidationAttribute
    {
        private readonly TimeUnit actualUnit;
        /// <summary>
        /// Each part is optional; naming the validated property itself here would add its value a
        /// second time, since it is already counted through actualUnit.
        /// </summary>
        private readonly string? daysValuePropertyName;
        private readonly string? hoursValuePropertyName;
        private readonly string? minutesValuePropertyName;
        private readonly string? secondsValuePropertyName;
        /// <summary>
        /// Must name public properties returning TimeSpan; an unresolved name or any other type
        /// ends in the FormatException.
        /// </summary>
        private readonly string lowerBoundPropertyName;
        private readonly string upperBoundPropertyName;
        /// <summary>
        /// When null or empty the check always runs.
        /// </summary>
        private readonly string? isPropertyActivePropertyName;
        /// <summary>
        /// Bound texts from the last failed check, already in actualUnit, read by
        /// FormatErrorMessage; they keep their values until the next failure overwrites them.
        /// </summary>
        private string lower = string.Empty;
        private string upper = string.Empty;

        /// <summary>
        /// Optional parts can be passed as named arguments in the attribute usage, so only the
        /// needed ones are set; parts left unnamed are never read.
        /// </summary>
        public TimeSpanValidationAttribute(TimeUnit actualUnit, string lowerBoundPropertyName, string upperBoundPropertyName,
            string? isPropertyActivePropertyName = null,
            string? daysValuePropertyName = null,
            string? hoursValuePropertyName = null,
            string? minutesValuePropertyName = null,
            string? secondsValuePropertyName = null)
        {
            this.actualUnit = actualUnit;
            this.lowerBoundPropertyName = lowerBoundPropertyName;
            this.upperBoundPropertyName = upperBoundPropertyName;
            this.isPropertyActivePropertyName = isPropertyActivePropertyName;

            this.daysValuePropertyName = daysValuePropertyName;
            this.hoursValuePropertyName = hoursValuePropertyName;
            this.minutesValuePropertyName = minutesValuePropertyName;
            this.secondsValuePropertyName = secondsValuePropertyName;
        }

        /// <summary>
        /// The unit of the validated property itself; the other parts are fixed to their named
        /// units.
        /// </summary>
        public enum TimeUnit
        {
            Days = 0,
            Hours = 1,
            Minutes = 2,
            Seconds = 3,
        }

        public override bool RequiresValidationContext { get => true; }

        /// <summary>
        /// The name is a resource key; e.g. with bounds of 1 and 24 hours and unit Hours, {0} and
        /// {1} become "1" and "24".
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            return string.Format(LocalizationProvider.GetLocalizedValue<string>(name), lower, upper);
        }

        public override bool IsValid(object value)
        {
            return base.IsValid(value);
        }
        /// <summary>
        /// Validated only when the optional active switch is absent, unreadable or true.
        /// </summary>
        protected override ValidationResult? IsValid(object? value, ValidationContext? validationContext)
        {
            if (validationContext != null)
            {
                // Part and bound properties are resolved on the runtime type, so ones declared on
                // a derived class are found.
                var type = validationContext.ObjectInstance.GetType();

                if (!string.IsNullOrEmpty(isPropertyActivePropertyName))
                {
                    var isPropertyActivePropertyInfo = type.GetProperty(isPropertyActivePropertyName);
                    if (isPropertyActivePropertyInfo != null)
                    {
                        var isPropActiveValue = isPropertyActivePropertyInfo.GetValue(validationContext.ObjectInstance);
                        if (isPropActiveValue is bool)
                        {
                            bool active = (bool)isPropActiveValue;
                            if (!active)
                            {
                                return ValidationResult.Success;
                            }
                        }
                    }
                }

                int currentValue;
                // The validated value must be an int whatever the unit; anything else throws.
                if (value is int)
                {
                    currentValue = (int)value;
                }
                else
                {
                    // A null value is not an int either, so an unset value throws here rather than
                    // passing.
                    throw new ArgumentException("Invalid type (expected int)", nameof(value));
                }


                // Converts the validated value to seconds; e.g. 2 in Hours gives 7200.
                var propertyValue = actualUnit switch
                {
                    TimeUnit.Days => currentValue * 24 * 60 * 60,
                    TimeUnit.Hours => currentValue * 60 * 60,
                    TimeUnit.Minutes => currentValue * 60,
                    _ => currentValue
                };

                


                // Each optional part is read only when named and present; missing or non-int parts
                // add nothing.
                var secondsPropertyInfo = secondsValuePropertyName != null ? type.GetProperty(secondsValuePropertyName) : null;
                // A part that resolves but holds a non-int, such as a long or a null nullable int,
                // is read here and later skipped.
                object? secondsValue = null;
                if (secondsPropertyInfo != null)
                {
                    secondsValue = secondsPropertyInfo.GetValue(validationContext.ObjectInstance);
                }

                var minutesPropertyInfo = minutesValuePropertyName != null ? type.GetProperty(minutesValuePropertyName) : null;
                object? minutesValue = null;
                if (minutesPropertyInfo != null)
                {
                    minutesValue = minutesPropertyInfo.GetValue(validationContext.ObjectInstance);
                }

                var hoursPropertyInfo = hoursValuePropertyName != null ? type.GetProperty(hoursValuePropertyName) : null;
                object? hoursValue = null;
                if (hoursPropertyInfo != null)
                {
                    hoursValue = hoursPropertyInfo.GetValue(validationContext.ObjectInstance);
                }

                var daysPropertyInfo = daysValuePropertyName != null ? type.GetProperty(daysValuePropertyName) : null;
                object? daysValue = null;
                if (daysPropertyInfo != null)
                {
                    daysValue = daysPropertyInfo.GetValue(validationContext.ObjectInstance);
                }

                // Bounds are read the same way as parts, but a missing one is not ignored: it
                // stays null and leads to the FormatException.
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

                // Summation example: Hours 1 plus a minutes property of 30 gives 3600 + 1800 =
                // 5400 seconds.
                if(secondsValue != null && secondsValue is int)
                {
                    var seconds = (int)secondsValue;
                    propertyValue += seconds;
                }

                if (minutesValue != null && minutesValue is int)
                {
                    var minutes = (int)minutesValue;
                    propertyValue += (minutes * 60);
                }

                if (hoursValue != null && hoursValue is int)
                {
                    var hours = (int)hoursValue;
                    propertyValue += (hours * 60 * 60);
                }

                if (daysValue != null && daysValue is int)
                {
                    var days = (int)daysValue;
                    // All sums use int arithmetic, so a total is only correct while it fits in an
                    // int, which in days is at most 24855.
                    propertyValue += (days * 24 * 60 * 60);
                }

                // Both bounds must be TimeSpan; otherwise a FormatException is thrown below.
                if (lowerValue is TimeSpan lower && upperValue is TimeSpan upper)
                {
                    // TotalSeconds is a double, so the int total is widened and fractional bound
                    // seconds count; e.g. an upper bound of 59.5 seconds accepts 59 and rejects
                    // 60.
                    double lowerSeconds = lower.TotalSeconds;
                    double upperSeconds = upper.TotalSeconds;
                    if (propertyValue >= lowerSeconds && propertyValue <= upperSeconds)
                    {
                        return ValidationResult.Success;
                    }
                    else
                    {
                        // Bounds are shown in the validated property's unit, truncated toward
                        // zero; e.g. 90 minutes in Hours shows 1.
                        this.lower = actualUnit switch
                        {
                            TimeUnit.Days => ((int)lower.TotalDays).ToString(),
                            TimeUnit.Hours => ((int)lower.TotalHours).ToString(),
                            TimeUnit.Minutes => ((int)lower.TotalMinutes).ToString(),
                            _ => ((int)lower.TotalSeconds).ToString(),
                        };
                        // Truncation can show a narrower range than is accepted: with unit Days
                        // and an hours part, an upper bound of 36 hours shows as 1, yet 1 day plus
                        // 12 hours passes.
                        this.upper = actualUnit switch
                        {
                            TimeUnit.Days => ((int)upper.TotalDays).ToString(),
                            TimeUnit.Hours => ((int)upper.TotalHours).ToString(),
                            TimeUnit.Minutes => ((int)upper.TotalMinutes).ToString(),
                            _ => ((int)upper.TotalSeconds).ToString(),
                        };
                        // An empty message makes GetValidationResult replace it with
                        // FormatErrorMessage(DisplayName), which reads the bounds just stored.
                        return new ValidationResult(string.Empty);
                    }
                }
                // Reached when either bound is missing, null or not a TimeSpan; the value is
                // checked first, so a non-int value reports its ArgumentException instead.
                throw new FormatException("....");
            }
            // Reached only when no context is passed.
            throw new ArgumentNullException(nameof(validationContext));
        }
    }
}
