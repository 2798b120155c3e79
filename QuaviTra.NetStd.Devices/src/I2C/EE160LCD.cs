/*
 * Recognizes an EE160 display on the I2C bus and captures its identity. Initialize reads 16 bytes
 * at the model text register and accepts the device only if the extracted text is exactly "EE160
 * LCD" or "EE160 Display". It then reads the serial number, the 3-byte firmware revision and the
 * 1-byte production step, and stores them with the protocol and its unique ID. All register
 * addresses come from the AvailableRegisters table, which, unlike the EE4x1 table, includes the
 * backlight and the Td range registers. The display reports no backlight brightness control but
 * does support disabling the second line.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C;

namespace QuaviTra.NetStd.Devices.I2C;
/// <summary>
/// Internal class, will be used by I2cDeviceFactory to create a valid (not null) device instance in case the device is recognized.
/// This is not thought to be public!
/// </summary>
internal class EE160LCD : I2cLCD
{

    /// <summary>
    /// This class implements all available registers for the EE160
    /// </summary>
    protected override Dictionary<Register, byte> AvailableRegisters { get; } =

        new Dictionary<Register, byte>()
        {
            {Register.Serial, 0x00 },
            {Register.FwRev,0x10},
            {Register.ModelText,0x17 },
            {Register.Backlight,0x3D },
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
            {Register.LowerRangeTd,0x90 },
            {Register.UpperRangeTd,0x94 },

        };

    public EE160LCD()
    {
    }

    /// <inheritdoc/>
    public override bool SupportsBacklightBrightness => false;

    /// <inheritdoc/>
    public override bool SupportsSecondLineDisabling => true;


    /// <inheritdoc/>
    protected override async Task<bool> Initialize(II2CProtocol i2c, String i2cUniqueID)
    {
        byte[] i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.ModelText], 16);
        String modelText = StringHelper.ExtractStringContent(i2cdata);
        if (modelText == "EE160 LCD" || modelText == "EE160 Display")
        {
            i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.Serial], 16);
            String serial = StringHelper.ExtractStringContent(i2cdata);
            i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.FwRev], 3);
            // Each byte is printed in decimal, so the bytes 0x01, 0x0A, 0x03 give "1.10.3".
            String fwRev = $"{i2cdata[0]}.{i2cdata[1]}.{i2cdata[2]}";
            i2cdata = await ReadRegister(i2c, AvailableRegisters[Register.ProdStep], 1);
            var prodStep = i2cdata[0];

            // Fields are set only after every read has returned, so a rejected model text leaves
            // the instance untouched.
            FirmwareRev = fwRev;
            I2c = i2c;
            I2cUniqueID = i2cUniqueID;
            ModelText = modelText;
            ProdStep = prodStep;
            Serial = serial;
            return true;
        }
        // Any other text, including an empty one, means the device is not an EE160.
        return false;
    }

}
