/*
 * Describes one group of sensing-element values with its type, label settings, sensor number and
 * optional mode-config check index. Without a custom label resource, the label key comes from the
 * type; for example, type SensingElementDataPt100 gives
 * "sensingelement_group_SensingElementDataPt100".
 */
using System;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

using System.Collections.Generic;

internal class SensingElementDataGroup : ISensingElementDataGroup
{
    /// <inheritdoc />
    public byte? CmdD5IndexCheck
    {
        get; init;
    }

    public byte? SensorNr
    {
        get; init;
    }

    /// <inheritdoc />
    public string Label => Globals.GetLocalizedString(string.IsNullOrEmpty(this.CustomLabelResource) ? $"sensingelement_group_{this.Type}" : this.CustomLabelResource);

    /// <inheritdoc />
    public string CustomLabelResource
    {
        get; init;
    }

    /// <inheritdoc />
    public bool HideLabel
    {
        get; init;
    }

    /// <inheritdoc />
    public SensingElementDataGroupType Type
    {
        get; init;
    }

    /// <inheritdoc />
    public IReadOnlyCollection<ISensingElementData> Values
    {
        get; init;
    }
}
