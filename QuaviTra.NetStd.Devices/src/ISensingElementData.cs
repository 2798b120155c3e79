/*
 * Describes one sensing element value with heading, label, unit, read-only flag and type, plus the
 * enums naming those types and their groups.
 */
using System;

namespace QuaviTra.NetStd.Devices
{
    public enum SensingElementDataType { C76pF, FKppm, COffset, CGain, R0Ohm, TKppm, ROffset, }
    /// <summary>
    /// Group kinds used by ISensingElementDataGroup.Type.
    /// </summary>
    public enum SensingElementDataGroupType { SensingElementDataHMC, SensingElementDataPt100, ResistanceOffset, }

    public interface ISensingElementData : ICloneable
    {
        string Heading { get; }
        string Label { get; }
        bool ReadOnly { get; }
        SensingElementDataType Type { get; }
        string Unit { get; }
        double Value { get; set; }
    }
}
