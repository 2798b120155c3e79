/*
 * Holds one measurement value with its code and Modbus register number, the type that
 * ModbusMap.LoadFromDeviceAsync fills. Clone copies it through the copy constructor, and Equals
 * compares all fields.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    internal class ModbusMapValue : IModbusMapValue, ICloneable
    {
        #region constructors

        public ModbusMapValue()
        {
        }

        /// <summary>
        /// Copies the three settable fields. other must not be null, since it is read without a
        /// check.
        /// </summary>
        public ModbusMapValue(IModbusMapValue other)
        {
            this.RegisterNumber = other.RegisterNumber;
            this.Code = other.Code;
            this.Value = other.Value;
        }

        #endregion

        #region IModbusMapValue

        public ushort RegisterNumber { get; set; }

        public MVCode Code { get; set; }
        /// <summary>
        /// Every read returns a new Limit with the same fixed bounds, -999999.9 to 99999.9. It is
        /// computed rather than stored, so the copy constructor does not copy it.
        /// </summary>
        public Limit<double> ValueLimits => new Limit<double>(-999999.9, 99999.9);


        public double Value { get; set; }

        #endregion
        #region ICloneable

        public object Clone()
        {
            return new ModbusMapValue(this);
        }

        #endregion

        #region object override

        public override bool Equals(object obj)
        {
            return obj is ModbusMapValue value &&
                   RegisterNumber == value.RegisterNumber &&
                   Code == value.Code &&
                   EqualityComparer<Limit<double>>.Default.Equals(ValueLimits, value.ValueLimits) &&
                   Value == value.Value;
        }

        public override int GetHashCode()
        {
            int hashCode = 36847819;
            hashCode = hashCode * -1521134295 + RegisterNumber.GetHashCode();
            hashCode = hashCode * -1521134295 + Code.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Limit<double>>.Default.GetHashCode(ValueLimits);
            hashCode = hashCode * -1521134295 + Value.GetHashCode();
            return hashCode;
        }

        #endregion
    }
}
