/*
 * Holds customer-interface communication settings (a bus address, its allowed range and a
 * read-only flag) on top of the shared communication settings, and supports copying through a copy
 * constructor and value equality.
 */
using QuaviTra.NetStd.Devices.Configuration;
using System;

namespace QuaviTra.NetStd.Devices
{
    internal class CustomerInterfaceSettings : CommunicationSettings, ICustomerInterfaceSettings
    {
        public CustomerInterfaceSettings()
        {

        }

        public CustomerInterfaceSettings(IDeviceConfiguration config)
            : base(config)
        {

        }

        public CustomerInterfaceSettings(ICustomerInterfaceSettings other)
            : base(other)
        {
            BusAddress = other.BusAddress;
            // The range is built as a new Limit from the other instance's bounds instead of
            // assigning the other's value.
            BusAddressRange = new Common.Limit<ushort>(other.BusAddressRange.Lower, other.BusAddressRange.Upper);
            IsReadOnly = other.IsReadOnly;
        }


        public ushort BusAddress
        {
            get;
            set;
        }

        public Common.Limit<UInt16> BusAddressRange
        {
            get;set;
        }

        /// <summary>
        /// Skipped by JSON serialization and settable only inside the assembly, so neither outside
        /// callers nor deserialized data can change it.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsReadOnly
        {
            get; internal set;
        }

        public object Clone()
        {
            return new CustomerInterfaceSettings(this);
        }

        /// <summary>
        /// Equality compares the base settings and BusAddress only; BusAddressRange and IsReadOnly
        /// are not compared, matching GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CustomerInterfaceSettings settings &&
                  base.Equals(obj) &&
                  BusAddress == settings.BusAddress;
        }

        public override int GetHashCode()
        {
            return ((unchecked(53015133 * -1521134295) + base.GetHashCode()) * -1521134295) + BusAddress.GetHashCode();
        }
    }
}
