/*
 * Wraps one Modbus map entry for editing. Value is range-checked against the entry's ValueLimits
 * and written straight into the wrapped entry, which callers reach through ModbusMapValue.
 * Measurand builds a fresh display object from the entry's code on every read, and a language
 * change re-raises that property so the measurand text is rebuilt.
 */
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;

using Strings = QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings.Strings;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class ModbusMapValueViewModel : LocalizationViewModelBase<ModbusMapValueViewModel>
    {
        #region Fields

        private readonly IModbusMapValue modbusMapValue;
        /// <summary>
        /// This copy is used only for change tracking. The getter of Value reads the entry itself.
        /// </summary>
        private double value;

        #endregion Fields

        #region Con[de]structors

        public ModbusMapValueViewModel(IModbusMapValue modbusMapValue)
        {
            // A null entry is rejected here, so every later member can use the entry without
            // checks.
            this.modbusMapValue = modbusMapValue ?? throw new ArgumentNullException(nameof(modbusMapValue));
            value = this.modbusMapValue.Value;
        }

        #endregion Con[de]structors

        #region Properties

        public IModbusMapValue ModbusMapValue { get => modbusMapValue; }

        /// <summary>
        /// A new object is created on each read from the entry's code.
        /// </summary>
        public MeasurandViewModel Measurand =>
            new MeasurandViewModel(this.modbusMapValue.Code, null);

        [DynamicRangeValidation(nameof(ValueLowerBound), nameof(ValueUpperBound), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public double Value
        {
            get { return modbusMapValue.Value; }
            set
            {
                if (TrackSetProperty(ref this.value, value))
                {
                    this.value = value;
                    // The entry stores a float, so the value is narrowed. For example, 0.1 is
                    // stored as the nearest float, about 0.100000001490116, and the getter returns
                    // that widened value rather than the typed one.
                    modbusMapValue.Value = (float)this.value;
                }
            }
        }

        public int Precision => 1;

        public double ValueLowerBound => modbusMapValue.ValueLimits.Lower;

        public double ValueUpperBound => modbusMapValue.ValueLimits.Upper;

        #endregion Properties

        #region Implementation Details

        protected override void LanguageChanged()
        {
            // Re-raising Measurand makes bindings fetch a new object built under the current
            // language.
            RaisePropertyChanged(() => Measurand);
        }

        #endregion Implementation Details
    }
}
