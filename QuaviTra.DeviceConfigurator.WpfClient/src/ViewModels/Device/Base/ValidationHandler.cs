/*
 * Validates a view model's properties against their ValidationAttribute annotations so WPF can
 * show errors through IDataErrorInfo. The first handler built for a given TViewModel scans that
 * type's public properties once. It fills two static tables keyed by property name: a compiled
 * getter, and the attributes found on that property. The indexer reads a property through its
 * getter and runs each of its attributes. It records the failures in this instance's error table
 * and returns them joined by new lines. Error joins every recorded message, and AddError,
 * RemoveError and ClearErrors edit the same table directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Base;

public class ValidationHandler<TViewModel> : IDataErrorInfo
    where TViewModel : NotifyPropertyChanged
{
    /// <summary>
    /// Static fields of a generic class exist once per closed type, so every handler for the same
    /// TViewModel shares these tables; only properties with at least one ValidationAttribute get a
    /// key.
    /// </summary>
    private static Dictionary<string, Func<TViewModel, object>> propertyGetters;
    private static Dictionary<string, ValidationAttribute[]>    validators;

    /// <summary>
    /// Messages per property name, newest first.
    /// </summary>
    private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();
    private readonly TViewModel                       viewModel;

    public ValidationHandler(TViewModel viewModel)
    {
        this.viewModel = viewModel;

        // Both tables are built only while still null, so later instances reuse them.
        if (propertyGetters == null)
        {
            propertyGetters = typeof(TViewModel).GetProperties()
                                                .Where(p => GetValidations(p).Length > 0)
                                                .ToDictionary(p => p.Name, p => GetValueGetter(p));
        }

        if (validators == null)
        {
            validators = typeof(TViewModel).GetProperties()
                                           .Where(p => GetValidations(p).Length > 0)
                                           .ToDictionary(p => p.Name, p => GetValidations(p));
        }
    }

    public string Error
    {
        get
        {
            // OfType drops null entries while flattening every list.
            IEnumerable<string> errorsList = errors.Values.SelectMany(p => p).OfType<string>();

            // Returns null, not an empty string, when nothing is recorded.
            if (!errorsList.Any())
            {
                return null;
            }

            return string.Join(Environment.NewLine, errorsList);
        }
    }

    public string this[string columnName]
    {
        get
        {
            // A property without validation attributes has no key and yields an empty string.
            if (propertyGetters.ContainsKey(columnName))
            {
                object value = propertyGetters[columnName](viewModel);

                // Each attribute whose result is not Success adds one message, so two failing
                // attributes give two lines of text.
                var errorMessages = validators[columnName]
                                   .Where(v => v.GetValidationResult(value, new ValidationContext(viewModel)) != ValidationResult.Success)
                                   .Select(v => v.FormatErrorMessage(v.ErrorMessageResourceName))
                                   .ToArray();

                // Empties the earlier messages for this property first, so a value that now passes
                // leaves nothing behind in Error.
                if (errors.ContainsKey(columnName))
                {
                    errors[columnName] = new List<string>();
                }

                foreach (string errorMessage in errorMessages)
                {
                    AddError(columnName, errorMessage);
                }

                return string.Join(Environment.NewLine, errorMessages);
            }

            return string.Empty;
        }
    }

    public void AddError(string propertyName, string error)
    {
        if (!errors.ContainsKey(propertyName))
        {
            errors[propertyName] = new List<string>();
        }

        // A duplicate message is ignored; a new one goes to the front.
        if (!errors[propertyName].Contains(error))
        {
            errors[propertyName].Insert(0, error);
        }
    }

    public void RemoveError(string propertyName, string error)
    {
        if (errors.ContainsKey(propertyName) && errors[propertyName].Contains(error))
        {
            errors[propertyName].Remove(error);

            // An emptied list is dropped so the property no longer has a key.
            if (errors[propertyName].Count == 0)
            {
                errors.Remove(propertyName);
            }
        }
    }

    public void ClearErrors()
    {
        // Keys are copied to a list first, because removing entries while enumerating Keys throws.
        foreach (string key in errors.Keys.ToList())
        {
            errors.Remove(key);
        }
    }

    private Func<TViewModel, object> GetValueGetter(PropertyInfo property)
    {
        // Builds and compiles i => (object)i.Property once per property, so later reads skip
        // reflection.
        ParameterExpression instance = Expression.Parameter(typeof(TViewModel), "i");
        UnaryExpression     convert  = Expression.TypeAs(Expression.Property(instance, property), typeof(object));

        return (Func<TViewModel, object>)Expression.Lambda(convert, instance).Compile();
    }

    private static ValidationAttribute[] GetValidations(PropertyInfo property) => (ValidationAttribute[])property.GetCustomAttributes(typeof(ValidationAttribute), true);
}
