using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Lookup-Klasse für Konvertierungen
    /// </summary>
    public class EECmdConverters : IEECmdConverters
    {
        /// <summary>
        /// Die Übersetzung "Feldindex => MVUnit" aus der Gerätekonfiguration (Vorrang)
        /// </summary>
        public Dictionary<byte, IList<MVCodeTranslationData>> CfgMVCodeTranslations { get; set; } =
            new Dictionary<byte, IList<MVCodeTranslationData>>();

        /// <summary>
        /// Gets or sets the command special treatments
        /// </summary>
        public IDictionary<byte, CmdSpecialTreatment> CmdSpecialTreatments { get; set; } = new Dictionary<byte, CmdSpecialTreatment>();

        /// <summary>
        /// Returns the special treatment for a command. If the command does not have a special treatment set yet it's
        /// automatically created, remembered in CmdSpecialTreatment and returned.
        /// </summary>
        /// <param name="cmd">command code</param>
        /// <returns>the special treatments record of cmd</returns>
        public CmdSpecialTreatment LookupOrCreateCmdSpecialTreatment(byte cmd)
        {
            // A missing entry is created with defaults and stored, so every later lookup for the
            // same command returns that instance and changes made to it persist.
            CmdSpecialTreatment sd;
            // Quick & dirty performance optimization
            if (!CmdSpecialTreatments.TryGetValue(cmd, out sd))
            {
                sd = new CmdSpecialTreatment();
                CmdSpecialTreatments[cmd] = sd;
            }
            return sd;
        }

        /// <summary>
        /// For non standard field values we need to know the unit system (metric / US / SI).
        /// Stored in gerConfig response.
        /// </summary>
        public SIUSUnit SIUS { get; set; } = SIUSUnit.Si;

        /// <summary>
        /// Die Mapping-Funktion "EE31.MeasKatalog.Index => QuaviTra.Meas.MV" für Messwerte im Handheld-Protokoll.<br />
        /// Es werden nur die Feldwerte übersetzt, die tatsächlich an Sensoren vorkommen können.
        /// </summary>
        /// <param name="ee31MVIdx">MW-Index</param>
        /// <param name="force">if true the default translation is returned and not checked UseMVCodeInsteadOfEE31Index</param>
        /// <returns>Der Wert des QuaviTra.Meas.MV</returns>
        public MVCode MVIndexToMVCode(byte ee31MVIdx, bool force = false)
        {
            // When UseMVCodeInsteadOfEE31Index is set, which is the default, the index already is
            // the MVCode value. Force skips this and uses the tables below. Values not defined in
            // MVCode give None.
            if (UseMVCodeInsteadOfEE31Index && !force)
            {
                return Enum.IsDefined(typeof(MVCode), ee31MVIdx) ? (MVCode)ee31MVIdx : MVCode.None;
            }

            // Only US selects the US unit variants. Every other SIUS value gets the metric code.
            bool isUs = SIUS == SIUSUnit.US;

            //handle possible overrides (former patches)
            foreach (byte type in new byte[] { 103, 51 })
            {
                // Configured translations take precedence over the built-in switch. Table 103 is
                // searched before 51, and the first entry whose EE31Index matches wins.
                if (CfgMVCodeTranslations.ContainsKey(type) && CfgMVCodeTranslations[type].Count > 0)
                {
                    var translation = CfgMVCodeTranslations[type].FirstOrDefault(a => a.EE31Index == ee31MVIdx);
                    if (translation != null)
                    {
                        if (isUs)
                        {
                            return translation.MVCodeUS;
                        }

                        return translation.MVCode;
                    }
                }
            }

            // Built-in defaults. Unlisted indices, such as 9, give None. Example: index 0 gives
            // TemperatureF when SIUS is US and TemperatureC otherwise.
            switch (ee31MVIdx)
            {
                case 0: //Temperature
                    return isUs ? MVCode.TemperatureF : MVCode.TemperatureC;
                case 1: //Humidity
                    return MVCode.HumidityRH;
                case 2: //DewPointTemperature
                    return isUs ? MVCode.DewPointTemperatureF : MVCode.DewPointTemperatureC;
                case 3: //AbsHumidity
                    return isUs ? MVCode.AbsHumidityGranPerFt3 : MVCode.AbsHumidityGPerM3;
                case 4: //FrostTemperature
                    return isUs ? MVCode.FrostTemperatureF : MVCode.FrostTemperatureC;
                case 5: //FlowV
                    return isUs ? MVCode.FlowVCfm : MVCode.FlowVM3h;
                case 6: //SpecificFlow
                    return isUs ? MVCode.SpecificFlowFt3Lb : MVCode.SpecificFlowM3Kg;
                case 7: //MassFlow
                    return isUs ? MVCode.MassFlowLbHr : MVCode.MassFlowKgH;
                case 8: //Enthaply
                    return isUs ? MVCode.EnthalpyBtuLb : MVCode.EnthalpyKJKg;
                case 10: //AirPressure
                    return MVCode.AirPressureHpa;
                case 11: //Untery
                    return MVCode.OperatingHours;
                case 12: //WetBulbTemp
                    return isUs ? MVCode.WetBulbTemperatureF : MVCode.WetBulbTemperatureC;
                case 13: //Seehoehe
                    return MVCode.Altitude;
                case 14: //PressureDew
                    // HARDCODE
                    return MVCode.PressureDew;
                case 27:
                    // HARDCODE: fest auf 75 mappen, damit 27 YXD1--022TP001 auch als PPFD angelegt wird. Findet im Prinzip
                    //           nur Anwendung wenn von BLE gelesen wird, dort wird das element nicht in der xml aufgelistet wird
                    //           wie z.B. bei Modbus.
                    return MVCode.PpfdPhotosyntheticPhotonFluxDensity;
                case 28:
                    // HARDCODE: fest auf 68 mappen, damit 28 YXR2-*-W-1-022 nicht crashed. Findet im Prinzip nur Anwendung, 
                    //           wenn von BLE gelesen wird, dort wird das element nicht in der xml aufgelistet wird wie z.B. bei 
                    //           Modbus.
                    return MVCode.UVIndex;
                case 40:
                    return MVCode.ObjectTemp;
                default:
                    return MVCode.None;
            }
        }

        /// <summary>
        /// Inverse Mapping-Funktion zu MVIndexToMVCode.
        /// </summary>
        /// <param name="mvCode">measurement value code</param>
        /// <param name="force">if true the default translation is returned and not checked UseMVCodeInsteadOfEE31Index</param>
        /// <returns>EE31-Feld-Index der Vorzugseinheit</returns>
        public byte MVCodeToEE31MVIndex(MVCode mvCode, bool force = false)
        {
            // In direct mode the code is returned as its numeric value.
            if (UseMVCodeInsteadOfEE31Index && !force)
            {
                return (byte)mvCode;
            }

            //handle possible overrides (former patches)
            foreach (byte type in new byte[] { 51, 103 })
            {
                // Here table 51 is searched before 103. An entry matches on either its metric or
                // its US code.
                if (CfgMVCodeTranslations.ContainsKey(type) && CfgMVCodeTranslations[type].Count > 0)
                {
                    var translation = CfgMVCodeTranslations[type]
                        .FirstOrDefault(a => a.MVCode == mvCode || a.MVCodeUS == mvCode);
                    if (translation != null)
                    {
                        return (byte)translation.EE31Index;
                    }
                }
            }

            // Several codes share one index, so a round trip can change the code. TemperatureK
            // gives 0, which maps back to TemperatureC, or TemperatureF when SIUS is US.
            switch (mvCode)
            {
                case MVCode.TemperatureC:
                case MVCode.TemperatureF:
                case MVCode.TemperatureK:
                    return 0;

                case MVCode.HumidityRH:
                    return 1;

                case MVCode.DewPointTemperatureC:
                case MVCode.DewPointTemperatureF:
                    return 2;

                case MVCode.AbsHumidityGPerM3:
                case MVCode.AbsHumidityGranPerFt3:
                case MVCode.AbsHumidity:
                    return 3;

                case MVCode.FrostTemperatureC:
                case MVCode.FrostTemperatureF:
                case MVCode.FrostTemp:
                    return 4;

                case MVCode.FlowVM3h:
                case MVCode.FlowVCfm:
                    return 5;

                case MVCode.SpecificFlowM3Kg:
                case MVCode.SpecificFlowFt3Lb:
                    return 6;

                case MVCode.MassFlowKgH:
                case MVCode.MassFlowLbHr:
                case MVCode.MassFlow:
                    return 7;

                case MVCode.EnthalpyKJKg:
                case MVCode.EnthalpyBtuLb:
                case MVCode.Enthalpy:
                    return 8;

                case MVCode.AirPressureHpa:
                    return 10;

                case MVCode.OperatingHours:
                    return 11;

                case MVCode.WetBulbTemperatureC:
                case MVCode.WetBulbTemperatureF:
                    return 12;

                case MVCode.Altitude:
                    return 13;

                case MVCode.PressureDew:
                    return 14;

                case MVCode.PpfdPhotosyntheticPhotonFluxDensity:
                    return 27;

                case MVCode.UVIndex:
                    return 28;

                case MVCode.ObjectTemp:
                    return 40;

                // 0xFF marks a code that has no field index.
                default:
                    return 0xFF;
            }
        }

        /// <summary>
        /// Defaults to true, so both mapping methods pass values through unchanged unless this is
        /// cleared or force is set.
        /// </summary>
        public bool UseMVCodeInsteadOfEE31Index { get; set; } = true;
    }
}
