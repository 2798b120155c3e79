/*
 * Groups sensing element values under a localized label chosen by the group type, which can be
 * hidden. Copying goes through DeepClone of the value list, and equality compares type, HideLabel
 * and the values in order.
 */
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaviTra.NetStd.Devices
{
    internal class SensingElementDataGroup : ISensingElementDataGroup, ICloneable
    {
        internal SensingElementDataGroup()
        { }

        /// <summary>
        /// Requires a non-null other.
        /// </summary>
        public SensingElementDataGroup(ISensingElementDataGroup other)
        {
            this.Type = other.Type;
            this.Values = other.Values.DeepClone();
            this.HideLabel = other.HideLabel;
        }

        public string Label => Globals.GetLocalizedString(
            "sensingelement_group_" + Type.ToString());

        public bool HideLabel { get; set; }

        public SensingElementDataGroupType Type { get; set; }

        public IEnumerable<ISensingElementData> Values { get; set; }

        public object Clone()
            => new SensingElementDataGroup(this);

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var other = obj as SensingElementDataGroup;
            // Two null Values lists count as equal and null against non-null does not; otherwise
            // the items must match pairwise in the same order.
            return other != null &&
                   Type == other.Type &&
                   HideLabel == other.HideLabel &&
                   (Values == null ? other.Values == null : other.Values != null && Values.SequenceEqual(other.Values));
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            var hashCode = 124826832;
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + HideLabel.GetHashCode();
            // Null Values adds nothing and a null item adds 0, so a null list and an empty list
            // hash the same, while Equals still tells them apart.
            if (Values != null)
                foreach (var value in Values)
                    hashCode = hashCode * -1521134295 + (value?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
