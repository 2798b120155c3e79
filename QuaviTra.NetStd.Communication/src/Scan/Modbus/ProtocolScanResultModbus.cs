using QuaviTra.NetStd.Communication.Protocol.Modbus;

namespace QuaviTra.NetStd.Communication.Scan.Modbus
{
	/// <summary>
	/// Class containing information provided by an Modbus device.
	/// </summary>
	public class ProtocolScanResultModbus
	{
		internal ProtocolScanResultModbus()
		{

		}


		/// <summary>
		/// Set by the scan to the connection the device answered on.
		/// </summary>
		public IModbusProtocol ModbusProtocol
        {
			get;
			internal set;
        }

	}
}
