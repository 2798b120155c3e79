/*
 * Describes one value of a sensing element: its type, its numeric value and a read-only flag, with
 * heading, label and unit text looked up from resources. Label and unit keys are built from the
 * type name, and equality looks only at type and value.
 */
using QuaviTra.NetStd.Devices.Common;
using System;

namespace QuaviTra.NetStd.Devices
{
    internal class SensingElementData : ISensingElementData, ICloneable
    {
        #region Constructors
        internal SensingElementData(string optionalHeadingResourceKey = "")
        {
            headingResourceKey = optionalHeadingResourceKey;
        }

        /// <summary>
        /// The heading key is copied along with the values, so a clone shows the same heading.
        /// </summary>
        public SensingElementData(ISensingElementData other)
        {
            // Only another SensingElementData is copied. Any other implementation gives default
            // values.
            if (other is SensingElementData sed)
            {
                this.headingResourceKey = sed.headingResourceKey;
                this.Type = sed.Type;
                this.ReadOnly = sed.ReadOnly;
                this.Value = sed.Value;
            }
        }
        #endregion

        #region Public Properties

        public bool ReadOnly { get; set; }

        public SensingElementDataType Type { get; set; }

        public double Value { get; set; }
        #endregion

        #region Implement Interface

        public string Heading
        {
            get
            {
                // An empty key, which is the constructor's default, gives an empty heading without
                // a resource lookup.
                if (!string.IsNullOrEmpty(headingResourceKey))
                {
                    return AppResources.ResourceManager.GetString(headingResourceKey);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// The key is the prefix plus the enum member name, so a Type named Foo gives
        /// sensingelement_data_Foo. Unit works the same way with its own prefix.
        /// </summary>
        public string Label => Globals.GetLocalizedString(
            "sensingelement_data_" + Type.ToString());

        public string Unit => Globals.GetLocalizedString(
            "sensingelement_data_unit_" + Type.ToString());

        public object Clone() => new SensingElementData(this);

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // The heading key and ReadOnly are left out, so two items that differ only there are
            // equal; GetHashCode uses the same two fields.
            var other = obj as SensingElementData;
            return other != null &&
                   Type == other.Type &&
                   Value == other.Value;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = -1693322346;
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + Value.GetHashCode();
            return hashCode;
        }
        #endregion

        #region Private Fields

        private readonly string headingResourceKey;
        #endregion
    }
}
