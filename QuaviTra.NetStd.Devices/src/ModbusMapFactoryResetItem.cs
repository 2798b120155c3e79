/*
 * Represents a parameter-type factory reset entry, identified by a group and an element, whose
 * label is a localized resource string. The label is looked up at construction and again whenever
 * LanguageChanged is called, not on every read. Clone makes its copy through the copy constructor.
 */
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices
{
    internal class ModbusMapFactoryResetItem : IFactoryResetItem
    {
        private readonly string labelResourceKey =
            "ModbusMapFactoryReset_Text";

        public ModbusMapFactoryResetItem()
        {
            UpdateLabel();
        }

        /// <summary>
        /// Fields are copied only when other is a ModbusMapFactoryResetItem. For null or any other
        /// type, Element and Group stay 0 and Label stays null, because UpdateLabel is never
        /// reached.
        /// </summary>
        public ModbusMapFactoryResetItem(IFactoryResetItem other)
        {
            if (null != other)
            {
                var tmp = other as ModbusMapFactoryResetItem;
                if (null != tmp)
                {
                    Element = tmp.Element;
                    Group = tmp.Group;

                    labelResourceKey = tmp.labelResourceKey;
                    UpdateLabel();
                }
            }
        }

        public ushort Element { get; set; }
        public ushort Group { get; set; }
        public string Label { get; private set; }

        public FactoryResetType Type => FactoryResetType.Parameter;

        public object Clone()
        {
            return new ModbusMapFactoryResetItem(this);
        }

        public void LanguageChanged()
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // A null or empty key gives an empty label instead of a lookup.
            Label = string.IsNullOrEmpty(labelResourceKey)
                ? string.Empty
                : Globals.GetLocalizedString(labelResourceKey, null);
        }
    }
}
