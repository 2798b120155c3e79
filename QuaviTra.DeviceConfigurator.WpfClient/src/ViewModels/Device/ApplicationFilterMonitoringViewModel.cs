/*
 * Lets the user view and edit the filter change and filter new thresholds of a filter monitoring
 * application in any pressure unit, while the application object always stores them in pascal. The
 * getters convert the stored pascal value into the selected unit on each read, and the setters
 * convert the entered value back to pascal before writing it. Changing SelectedUnit leaves the
 * stored values untouched and only re-raises the two value properties so bindings re-read them in
 * the new unit.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ApplicationFilterMonitoringViewModel : ApplicationViewModelBase
    {
        private readonly ApplicationFilterMonitoring filterMonitoring;
        private float filterChange;
        private float filterNew;
        private MeasurandViewModel selectedUnit;

        public ApplicationFilterMonitoringViewModel(ApplicationFilterMonitoring filterMonitoring)
            : base(filterMonitoring)
        {
            this.filterMonitoring = filterMonitoring ?? throw new ArgumentNullException(nameof(filterMonitoring));
            // Offers every unit the measurement library lists for the pressure class; Single then
            // requires exactly one pascal entry among them, otherwise the constructor throws.
            Units = MVEnumerator
                .GetCodesOfClass(MVClass.Pressure)
                .Select(x => new MeasurandViewModel(x))
                .ToArray();
            selectedUnit = Units.Single(x => x.Code == PressureUnits.Pa);
            filterChange = this.filterMonitoring.FilterChangeValuePa;
            filterNew = this.filterMonitoring.FilterNewValuePa;
        }

        public float FilterChange
        {
            get
            {
                return GetConvertedValue(filterMonitoring.FilterChangeValuePa);
            }
            set
            {
                var baseValue = GetBaseValuePa(value);
                // The model is written and the change tracked only when the value in pascal
                // differs from the stored one, so setting an equal value records no change.
                if (baseValue != filterMonitoring.FilterChangeValuePa)
                {
                    filterMonitoring.FilterChangeValuePa = baseValue;
                    TrackChangedProperty(nameof(FilterChange));
                    RaisePropertyChanged(() => FilterChange);
                }
            }
        }

        public float FilterNew
        {
            get
            {
                return GetConvertedValue(filterMonitoring.FilterNewValuePa);
            }
            set
            {
                float baseValue = GetBaseValuePa(value);
                if (baseValue != filterMonitoring.FilterNewValuePa)
                {
                    filterMonitoring.FilterNewValuePa = baseValue;
                    TrackChangedProperty(nameof(FilterNew));
                    RaisePropertyChanged(() => FilterNew);
                }
            }
        }

        public IReadOnlyCollection<MeasurandViewModel> Units { get; }

        public MeasurandViewModel SelectedUnit
        {
            get
            {
                return selectedUnit;
            }
            set
            {
                // SetProperty is used here instead of TrackSetProperty, and no stored value is
                // touched, so switching the unit alone does not alter the device data.
                if (SetProperty(ref selectedUnit, value))
                {
                    RaisePropertyChanged(nameof(FilterChange));
                    RaisePropertyChanged(nameof(FilterNew));
                }
            }
        }

        protected override string NameKey => "Applications_FilterMonitoring";

        /// <summary>
        /// Skips the converter when pascal is selected and returns the stored value as is.
        /// </summary>
        private float GetConvertedValue(float baseValuePa)
        {
            if (selectedUnit.Code == PressureUnits.Pa)
            {
                return baseValuePa;
            }
            return (float)MVConverter.ConvertMeasurement(PressureUnits.Pa, selectedUnit.Code, baseValuePa);
        }

        private float GetBaseValuePa(float value)
        {
            if (selectedUnit.Code == PressureUnits.Pa)
            {
                return value;
            }
            return (float)MVConverter.ConvertMeasurement(selectedUnit.Code, PressureUnits.Pa, value);
        }
    }
}
