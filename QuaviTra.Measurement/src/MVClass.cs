namespace QuaviTra.Measurement
{
    /// <summary>
    /// Measurand classes. A class value is the code of its base measurand, so
    /// <c>(MVCode)(byte)MVClass.X</c> is a code of that class. A code without an entry in the
    /// code table (see <see cref="MVEnumerator"/>) forms a class of its own, whose value is the code.
    /// Classes that own no code lie above the byte range.
    /// </summary>
    public enum MVClass
    {
        Temperature = MVCode.TEMP__DEG_C,
        T = Temperature,
        temperature = Temperature,

        Humidity = MVCode.RH__PCT,
        RH = Humidity,
        HumidityRelative = Humidity,
        RelativeHumidity = Humidity,
        RelHumidity = Humidity,
        humidity = Humidity,
        Humidity_RH_pct = Humidity,

        DewPoint = MVCode.Td__DEG_C,

        FrostpointT_C = MVCode.TdTf__DEG_C,
        FrostpointTemperature = FrostpointT_C,

        WaterActivity = MVCode.aw__1,

        AbsoluteHumidity = MVCode.dv__G_M3,

        Pressure = MVCode.DiffPressure__Pa,
        Pressure_Pa = Pressure,

        Pressure100kPa = MVCode.Pressure__MBAR,
        pressure = Pressure100kPa,

        MassFlow_kg_h = MVCode.MassFl__KG_H,
        massFlow = MassFlow_kg_h,

        FlowRate = MVCode.VolFl__M3_HOUR,
        volumeFlow = FlowRate,

        ReferenceFlowRate = MVCode.StdVolFl__M3_H,

        VolumeFlowCalibrated = MVCode.VolumeFlowCalibrated,

        HighResolution = MVCode.TEMPMEASVALUE1,

        Status = MVCode.TEMPMEASVALUE2,

        CO2 = MVCode.CO2,

        VOC = MVCode.VOC,

        CO2INDICATOR = 256,
        CO2RELATIVE,
        CO2mixture,
        Mfp,
        OilTemperature,
        AbsTemperature,
        Class1,
        Class2,
        Class3,
        EnvironmentalH,
        IndustrialMainH,
    }
}
