namespace QuaviTra.FTDI
{
  /// <summary>
  /// Defines of bits from native FTDI library.
  /// </summary>
  internal static class LibDefines
  {
    // FTDI bit defines from FTDI MPSSE API
    public const byte I2CDirSDAinSCLin   = 0x00;  // I2C direction: SCL in, SDA in (get both bits -> both pins ais HI)
    /// <summary>
    /// Bit 0 is SCL and bit 1 is SDA. A set bit makes that pin an output, so 0x03 drives both pins
    /// and 0x00 releases both.
    /// </summary>
    public const byte I2CDirSDAinSCLout  = 0x01;
    public const byte I2CDirSDAoutSCLout = 0x03;
    public const byte I2CDirSDAoutSCLin  = 0x02;

    /// <summary>
    /// Levels use the same layout: bit 0 sets SCL high and bit 1 sets SDA high. For example, 0x01
    /// holds SCL high while SDA is low.
    /// </summary>
    public const byte I2CDataSDAhiSCLhi  = 0x03;  // I2C idle state for SDA and SCL is HI
    public const byte I2CDataSDAloSCLhi  = 0x01;  // I2C: SDA is LO and SCL is still HI (Start transmission, get SDA pin LO means HI -> LO is done)
    public const byte I2CDataSDAloSCLlo  = 0x00;  // I2C: SDA isn't changed and SCL is also LO (SDA pin is ready to set now)
    public const byte I2CDataSDAhiSCLlo  = 0x02;  // I2C: SDA should change to HI but SCL is still LO

    // I2C defines
    public const byte MsbFallingEdgeClockByteIn  = 0x24;  // ReadBytes(): I2C read bytes on clock falling edge, MS bit first
    /// <summary>
    /// Shares 0x20 with MsbUpEdgeClockByteIn, so both send the same command byte.
    /// </summary>
    public const byte MsbRisingEdgeClockByteIn   = 0x20;  // ReadBytes(): I2C read bytes on clock rising edge, MS bit first
    public const byte MsbFallingEdgeClockByteOut = 0x11;  // WriteBytes(): I2C write bytes on clock falling edge, MS bit first
    public const byte MsbDownEdgeClockBitIn      = 0x26;  // GetAck(): I2C read ask bit on clock falling edge, MS bit first
    public const byte MsbUpEdgeClockByteIn       = 0x20;  // Request(): I2C write bytes on clock rising edge, MS bit first
    public const byte MsbUpEdgeClockByteOut      = 0x10;  // UI_USER_I2C_Request_Data_UH_(): (Same as RisingEdge)
    public const byte MsbRisingEdgeClockBitIn    = 0x22;  // PutAck(): I2C write ask bit on clock rising edge, MS bit first
    public const byte MsbFallingEdgeClockBitOut  = 0x13;  // StartStopI2C(): I2C output bit on clock falling edge, MS bit first

    public const uint ClockDivisor               = 6000;  // Clock Divisor used to set I2C clock frequency
  }
}
