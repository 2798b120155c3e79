using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks; 
using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Crc;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    internal class DiscoveryCmd : EECmdBase<DiscoveryCmdParams, DiscoveryCmdResult>
    {
        /// <summary>
        /// Returns false only when the response data, Response or FoundFrame is null. Any other
        /// reply counts as a device. A bootloader is recognised only by the 0x00 0xDE marker, the
        /// exact length, the 0xED byte and a matching CRC.
        /// </summary>
        internal static bool IdentifyDevice(
            EE31CmdResponseData responseData, out ushort busAddr, out ushort hwCode, out string modelText,
            out byte nativeProtocol, out bool isBootloader)
        {
            isBootloader = false;
            nativeProtocol = 0;
            hwCode = 0;
            modelText = string.Empty;
            busAddr = 0;

            if (responseData == null || responseData.Response == null || responseData.FoundFrame == null)
                return false;

            // The bus address is set before classification, so it is filled in for normal devices
            // as well as bootloaders.
            busAddr = (ushort)responseData.RxBusAddr;
            var fx = responseData.Response.FindSequences(new byte[] { 0x00, 0xDE });
            if (fx.Count > 0)
            {
                // Only the first marker is used. The fix byte lies six bytes after it, followed by
                // a two-byte CRC. For example, a marker at 3 puts the fix at 9 and needs a total
                // length of 12.
                int idxDEadr = (int)fx[0];
                int idxDEadrAddrFix = idxDEadr + 6;  // Because number of address bytes is unknown
                int idxDEadrAddrCrcHi = idxDEadrAddrFix + 1;
                // If length does not match one of these three patterns, then
                // RESPOSNE is not the expected format. It is just handled as
                // "normal" device then (the result will have no AddressFix
                // setting => no change to the AddressFix in the transaction).
                if (responseData.Response.Length == idxDEadrAddrCrcHi + 2)
                {
                    // The expected CRC covers FoundFrame minus its last three bytes and is
                    // compared with the two bytes after the fix byte.
                    var crcAF = Crc16Modbus.Get(responseData.FoundFrame.Take(responseData.FoundFrame.Length - 3));
                    var crcAFRx = ByteConverter.ToUInt16(responseData.Response, idxDEadrAddrCrcHi, false);
                    if (responseData.Response[idxDEadrAddrFix] == 0xED && crcAFRx == crcAF)
                    {
                        // The protocol byte sits two before the fix byte and the new mode one
                        // before. Either one equal to 0xAE marks a bootloader.
                        nativeProtocol = responseData.Response[idxDEadrAddrFix - 2];
                        byte newMode = responseData.Response[idxDEadrAddrFix - 1];
                        if (nativeProtocol == 0xAE || newMode == 0xAE)
                        {
                            // Find Slave's bus-address fix value from response.
                            if (responseData.Response[0] == 0x23)
                            {
                                // The hardware code is read only when the reply starts with 0x23.
                                // A marker at 3 means two raw bytes at 1..2, and a marker at 5
                                // means four characters at 1..4 parsed with a 0x prefix. Any other
                                // position leaves it 0.
                                switch (idxDEadr)
                                {
                                    case 3:
                                        hwCode = ByteConverter.ToUInt16(responseData.Response, 1, false);
                                        break;
                                    case 5:
                                        var s = "0x" + StringHelper.ExtractStringContent(responseData.Response, 1, 4);
                                        hwCode = UInt16Converter.Parse(s, null);
                                        break;
                                }
                            }
                            isBootloader = true;
                            // For example, hwCode 0x1A2B gives "0x1A2B". A bootloader without a
                            // code shows "0x0000".
                            modelText = string.Format("0x{0:X4}", hwCode);
                            return true;
                        }
                    }
                }
            }

            // The 0x04 case applies only to a reply of exactly 5 bytes. 0x06 applies at any
            // length.
            if ((responseData.Response.Length >= 1 && responseData.Response[0]== EEConstants.EE31_ACK)
                || (responseData.Response.Length == 5  && responseData.Response[0] == 0x04))
            {   // If there is ACK or Termination, we skip the first byte (comment of the EE31 protocol V2.4 Aug 2017 p22,p30)
                modelText = StringHelper.ExtractStringContent(responseData.Response, 1, responseData.Response.Length - 1);
            }
            else
            {
                modelText = StringHelper.ExtractStringContent(responseData.Response);
            }
            return true;
        }

        protected override async Task<DiscoveryCmdResult> DoExecuteAsync(IEECommProtocol protocol, DiscoveryCmdParams parameter)
        {
            var prot = protocol as EE31Protocol; 
            var responseData = await prot.SendReceiveMultiAsync(parameter);

            // We got on all older devices a No-ACK for this command when we
            // initially set the PD-Mode but no switching has been done
            // because no Slave-adaption could be applied (e.g. because the
            // Master will switch so protcol modes this is applicable only 
            // for old Firmware V1.44 of devices). To keep Firmware compatible
            // we need to make a second call in such case.
            if (responseData != null && responseData.Count >= 1)
            {
                var firstRsp = responseData.First();
                // The command is resent at most once, only when the first reply is a NAK starting
                // with 0xFC. The second batch fully replaces the first.
                if (firstRsp.Result == EE31Result.NAK && firstRsp.Response != null && firstRsp.Response.Length >= 1 && firstRsp.Response[0] == 0xFC)
                {
                    responseData = await prot.SendReceiveMultiAsync(parameter);
                }
            }

            // The rest is a normal evaluation of all received responses.
            var foundDevices = new List<FoundDevice>();
            if (responseData != null)
            {
                foreach (var rsp in responseData)
                {
                    // Non-ACK responses are dropped without notice.
                    if (rsp.Result == EE31Result.ACK)
                    {
                        ushort busAddr;
                        ushort hwCode;
                        byte nativeProtocol;
                        string modelText;
                        bool devIsBootloader;
                        if (IdentifyDevice(rsp, out busAddr, out hwCode, out modelText, out nativeProtocol, out devIsBootloader))
                        {
                            foundDevices.Add(new FoundDevice()
                            {
                                BusAddr = busAddr,
                                HwCode = hwCode,
                                ModelText = modelText,
                                NativeProtocol = nativeProtocol,
                                IsBootloader = devIsBootloader
                            });
                        }
                    }
                }
            }

            // Always Success with empty Data, even when nothing answered or the response list is
            // null.
            var d = new DiscoveryCmdResult()
            {
                Code = EECmdResultCode.Success,
                Data = new byte[0],
                Devices = foundDevices
            };
            return d;
        }
    }
}
