/*
 * Specializes HTS801 for another model by overriding only the calibration warning, model text,
 * display name and sensing element layout; everything else is inherited unchanged. The display
 * name ignores the measurands passed in.
 */
#region using ...
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features;

#endregion

namespace QuaviTra.NetStd.Devices.Configuration
{
	internal class H50_RENVENIA : HTS801
    {
        #region Public properties
        public override string CalibrationWarningMessage => AppResources.CalibrationWarning_H50_RENVENIA;

        public override string ModelText => "H50_RENVENIA";

        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            return AppResources.deviceName_H50_RENVENIA;
        }
        #endregion Public properties

        #region Features

        /// <summary>
        /// Defines two editable groups. The first, labelled and typed HMC, lists seven values: four
        /// for humidity, starting at C76pF, and three for temperature, starting at R0Ohm. Only
        /// those two starting entries carry a heading resource key, and the rest pass an empty
        /// string. The second group, typed Pt1000, has no custom label, targets sensor number 0x02
        /// with 0xD5 index check 0x05, and holds R0Ohm and TKppm. No value is read-only.
        /// </summary>
        public override SensingElement SensingElement { get; } = new SensingElement
        {
            DataGroupConfiguration = new List<SensingElementDataGroup>
            {
                new SensingElementDataGroup
                {
                    CustomLabelResource = "sensingelement_group_SensingElementData",
                    Type = SensingElementDataGroupType.SensingElementDataHMC,
                    Values = new []
                    {
                        new SensingElementData("sensingelement_heading_RH_SensingElementDataHMC") { ReadOnly = false, Type = SensingElementDataType.C76pF },
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.FKppm },
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.COffset },
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.CGain },
                        new SensingElementData("sensingelement_heading_T_SensingElementDataHMC") { ReadOnly = false, Type = SensingElementDataType.R0Ohm },
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.TKppm },
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.ROffset },
                    },
                },
                new SensingElementDataGroup
                {
                    CmdD5IndexCheck = 0x05,
                    SensorNr = 0x02,
                    Type = SensingElementDataGroupType.SensingElementDataPt1000,
                    Values = new []
                    {
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.R0Ohm },
                        new SensingElementData("") { ReadOnly = false, Type = SensingElementDataType.TKppm },
                    },
                }
            }
        };
        #endregion
    }
}
