/*
 * Checks whether a Modbus device answers on the given protocol object by asking it for its device
 * name. A non-empty name yields a scan result with one entry carrying that same protocol object.
 * Otherwise DoScanAsync returns null, not an empty result, so callers must handle both.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol.Modbus;
using QuaviTra.NetStd.Communication.Protocol.Modbus.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Scan.Modbus
{
	class ProtocolScanModbus : ProtocolScanBase
	{
		// ############## PRIVATE MEMBERS

		private IModbusProtocol _modbus;


		// ############## CONSTRUCTORS

		internal ProtocolScanModbus(IModbusProtocol modbus)
		{
			_modbus = modbus;
        }


		// ############## PROTECTED METHODS

		protected override async Task<ProtocolScanResult> DoScanAsync()
        {
			return await Task.Run(async () =>
			{
				string deviceName = await DeviceInfo.GetDeviceNameAsync(_modbus);
				ProtocolScanResult result = null;

				// An empty name counts as no device, the same as null.
				if (!string.IsNullOrEmpty(deviceName))
                {
					result = new ProtocolScanResult(new ProtocolScanResultModbus[]
						{ 
							new ProtocolScanResultModbus()
							{
								ModbusProtocol = _modbus 
							}
						});
                }

				return result;
            });
        }
	}
}
