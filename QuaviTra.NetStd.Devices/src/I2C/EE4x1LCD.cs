/*
 * Recognizes an EE4x1 display on the I2C bus the same way as the EE160 class, but accepts only the
 * exact model text "EE4x1 LCD". Its register table uses the same addresses for the registers both
 * tables share and lacks the backlight and Td range entries, so looking up those registers with
 * the dictionary indexer throws KeyNotFoundException. It does not override the backlight and
 * second-line capability flags.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C;

namespace QuaviTra.NetStd.Devices.I2C;
/// <summary>
/// Internal class, will be used by I2cDeviceFactory to create a valid (not null) device instance in case the device is recognized.
/// This is not thought to be public!
/// </summary>
internal class EE4x1LCD : I2cLCD
{
    /// <summary>
    /// This class implements all available registers for the EE4x1
    /// </summary>
    protected override Dictionary<Register, byte> AvailableRegisters { get; } =

        new Dictionary<Register, byte>()
        {
            {Register.Serial, 0x00 },
            {Register.FwRev,0x10},
            {Register.ModelText,0x17 },

            {Register.Unit1,0x41 },
            {Register.Unit2,0x46 },
            {Register.ProdStep,0x60 },
            {Register.WriteProtect,0x68 },
            {Register.LowerRangeT,0x6C },
            {Register.UpperRangeT,0x70 },
            {Register.LowerRangeRH,0x74 },
            {Register.UpperRangeRH,0x78 },
            {Register.LowerRangeCO2,0x7C },
            {Register.UpperRangeCO2,0x80 },
            {Register.LowerRangeFlow,0x84 },
            {Register.UpperRangeFlow,0x88 },
            {Register.RangeVisualization,0x8C },
            {Register.TakeHTELimits,0x8E },
            {Register.RestrictDisplayToLimits,0x8F },


        };
    public EE4x1LCD()
    {
    }

    /// <inheritdoc/>
    protected override async Task<bool> Initialize(II2CProtocol i2c, String i2cUniqueID)
    {
        // The model text is checked before anything else is read, so a non-matching device costs
        // only one 16-byte read.
        byte[] i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.ModelText], 16);
        String modelText = StringHelper.ExtractStringContent(i2cdata);
        if (modelText == "EE4x1 LCD")
        {
            i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.Serial], 16);
            String serial = StringHelper.ExtractStringContent(i2cdata);
            i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.FwRev], 3);
            // The three bytes become a dotted version, e.g. 2, 0, 5 gives "2.0.5".
            String fwRev = $"{i2cdata[0]}.{i2cdata[1]}.{i2cdata[2]}";
            i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.ProdStep],1);
            var prodStep = i2cdata[0];

            // State is assigned only once the device has matched and all reads have returned.
            FirmwareRev = fwRev;
            I2c = i2c;
            I2cUniqueID = i2cUniqueID;
            ModelText = modelText;
            ProdStep = prodStep;
            Serial = serial;
            return true;
        }
        return false;
    }
}
