using System.Collections.Generic;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Liste zum Speichern aller Fehlermeldungen des Gerätes
    /// </summary>
    public class DeviceErrorItem
    {
        public DeviceErrorItem(byte errorCode, byte severity, ushort infoCode, bool isHistoricToQuit = false)
        {
            ErrorCode = errorCode;
            Severity = severity;
            InfoCode = infoCode;
            IsHistoricToQuit = isHistoricToQuit;
        }

        public byte ErrorCode { get; }

        public byte Severity { get; set; }

        public ushort InfoCode { get; }

        public bool IsHistoricToQuit { get; }
    }

    public class GetErrorCmdParams : EECmdParamBase, IEmulationGetCommand
    {
        /// <summary>
        /// With forService the request carries the payload [2], otherwise it has no payload. It is
        /// sent with one try and a 1000 ms timeout.
        /// </summary>
        public GetErrorCmdParams(bool forService = false) : base((byte)PICmd.ErrorList, 1, 1000, forService ? new byte[] { 2 } : null)
        {
        }
        /// <summary>
        /// The emulated reply is always Default, which is Command_Unsupported.
        /// </summary>
        EmulationResponse IEmulationGetCommand.GetEmulationResponsePayload(byte[] cmdPayload, IEmulationSetCommand setCommand)
        {
            // Special case, not handled by EmulationGetCmdParamMatch since it changes behavior depending on input
            return EmulationResponse.Default;
        }
    }

    /// <summary>
    /// Abfrage der aktuellen Geräteerrors
    /// </summary>
    public class GetErrorCmdResult : EECmdResultBase
    {
        public byte? LegacyError { get; private set; }

        public IList<DeviceErrorItem> DeviceErrors { get; private set; } = new List<DeviceErrorItem>();

        /// <summary>
        /// Gets the minimum allowed data length for the type. If null no check is performed.
        /// </summary>
        internal override int? CheckMinDataLength => 1;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Replies shorter than 5 bytes use the legacy layout, where only the first byte holds
            // an error. CheckMinDataLength guarantees that this byte exists.
            if (Data.Length < 5)
            {
                // Erster Datenbyte enthält nur den ersten Fehler
                LegacyError = Data[0];
                return;
            }

            int nErr = Data[0];
            // Layout: a count byte, then 4 bytes per error holding the code, the severity byte and
            // a 16-bit info code. Example: a count of 2 requires exactly 9 bytes.
            if (Data.Length - 1 != nErr * 4)
            {
                // Daten passen nicht zu angegebener Anzahl Errors
                Code = EECmdResultCode.InvalidResult;
                return;
            }

            for (int i = 0; i < nErr; i++)
            {
                byte err = Data[(i * 4) + 1];
                byte specificInfo = Data[(i * 4) + 2];

                var infoCode = ByteConverter.ToUInt16(Data, (i * 4) + 3, reverseByteOrder);

                // Bit 7 of the severity byte flags a historic error and bits 0 to 6 hold the
                // severity. Example: 0x83 is a historic error with severity 3.
                bool isHistoric = ((specificInfo & 0x80) == 0x80);
                specificInfo = (byte)(specificInfo & 0x7F);

                // Fehler in die Liste übernehmen
                DeviceErrors.Add(new DeviceErrorItem(err, specificInfo, infoCode, isHistoric));
            }
        }
    }

}
