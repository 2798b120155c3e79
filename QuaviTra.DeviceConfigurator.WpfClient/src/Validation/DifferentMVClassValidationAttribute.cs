/*
 * A data-annotation attribute that fails when a DataPointViewModel's measurand belongs to the same
 * measurand class as the selected data point of another property. That property is named in the
 * constructor and found by reflection on the validated object. On failure, IsValid stores both
 * class names in fields, and FormatErrorMessage then fills them into the localized text. Because
 * the names live on the attribute instance, the message shows the names from the most recent
 * failing check.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Services;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using System.ComponentModel.DataAnnotations;

namespace QuaviTra.DeviceConfigurator.WpfClient.Validation
{
    internal class DifferentMVClassValidationAttribute : ValidationAttribute
    {
        private readonly string compareDataPointPropertyName;

        private string? myMVClassName;
        private string? compareMVClassName;

        public DifferentMVClassValidationAttribute(string compareDataPointPropertyName)
        {
            this.compareDataPointPropertyName = compareDataPointPropertyName;
        }

        public override bool RequiresValidationContext { get => true; }

        public override string FormatErrorMessage(string name)
        {
            // The name passed in is used as the localization key; {0} receives this point's class
            // text and {1} receives the compared class.
            return string.Format(LocalizationProvider.GetLocalizedValue<string>(name), myMVClassName, compareMVClassName);
        }

        public override bool IsValid(object value)
        {
            return base.IsValid(value);
        }
        protected override ValidationResult? IsValid(object? value, ValidationContext? validationContext)
        {
            if (validationContext != null)
            {
                // The lookup matches the property by its exact name; when no property matches,
                // control falls through to the throw below.
                var comparePropertyInfo = validationContext.ObjectInstance.GetType().GetProperty(compareDataPointPropertyName);
                object? compareValue = null;
                if (comparePropertyInfo != null)
                {
                    compareValue = comparePropertyInfo.GetValue(validationContext.ObjectInstance);

                    if (value is DataPointViewModel dataPoint)
                    {
                        if (compareValue is ISelectableDataPoint selectableDataPoint)
                        {
                            // A missing data point or selection counts as the default measurand
                            // before the classes are compared.
                            if (!MVEnumerator.IsDifferentClass(dataPoint.DataPoint?.Measurand ?? default, selectableDataPoint.SelectedDataPoint?.Measurand ?? default))
                            {
                                myMVClassName = dataPoint.MeasurandText;
                                compareMVClassName = StringLoader.MVClassString(MVEnumerator.GetClass(selectableDataPoint.SelectedDataPoint?.Measurand ?? default));
                                // An empty message lets ValidationAttribute.GetValidationResult
                                // replace it with FormatErrorMessage(DisplayName), which uses the
                                // names stored just above.
                                return new ValidationResult(string.Empty);
                            }
                        }
                    }
                    // Other value or compare types, and differing classes, all pass.
                    return ValidationResult.Success;
                }
            }
            throw new ArgumentNullException(nameof(validationContext));
        }
    }
}
