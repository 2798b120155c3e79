/*
 * Handles log downloads on command 0x25. ReadLogDataCmdParams encodes the request as sub-function
 * 0x14 with a UTC time range, a step width and the wanted MV codes, and ReadLogDataCmdResult
 * checks that a reply echoes that sub-function. ReadLogDataCmd reads one device frame per call: a
 * 0x1e frame delivers a block of log entries and a 0x28 frame ends the transfer. Each accepted
 * frame is answered with an acknowledgement, whose continue-or-stop byte for blocks comes from
 * ContinueReading. The Finished and Aborted flags on each result tell whether more frames are to
 * come.
 */
using QuaviTra.DataTypeConverter;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Command implementation class for command "get log data entries" 0x25.
    /// </summary>
    internal class ReadLogDataCmd : EECmdBase<EECmdParamBase, ReadLogDataCmdResult>
	{
        /// <summary>
        /// One logger shared by all instances; every rejected frame is logged through it.
        /// </summary>
        private static readonly ILogger Logger = LogManager.GetLogger("ReadLogDataCmd");

        ////////////////////////////////////////////////////////////
        #region internal properties/indexer

        internal bool ContinueReading { get; set; }

        #endregion internal properties/indexer
        ////////////////////////////////////////////////////////////
        #region internal methods

        // AvoidAlloc::list allocated due to several bytes a some of them unkown yet

        /// <summary>
        /// Executes the concrete command via the dedicated communication protocol.
        /// </summary>
        /// <param name="protocol">The protocol for executing the command.</param>
        /// <param name="parameter">The command params, type depends on the command.</param>
        /// <returns>Command result object.</returns>
        protected async override Task<ReadLogDataCmdResult> DoExecuteAsync(IEECommProtocol protocol, EECmdParamBase parameter)
        {
            // Requires an EE31Protocol. With any other protocol the as-cast gives null and the
            // receive call below throws.
            var prot = protocol as EE31Protocol;
            var res = new ReadLogDataCmdResult();

            // Takes the frame through ReceiveAsync with the limit 5000 instead of the base
            // execution path used by other commands.
            var rx = await prot.ReceiveAsync(parameter, 5000);

            // A failed receive code is passed straight through, with no log entries.
            res.Code = rx.Code;
            if (res.Code != EECmdResultCode.Success)
                return res;

            // Byte 0 is the function code, so an empty payload cannot be classified.
            if (rx.Data.Length < 1)
            {
                res.Code = EECmdResultCode.InvalidResult;
                Logger.LogError("Cmd 0x25, failed with length: {len}", rx.Data.Length);
                return res;
            }

            var functionCode = rx.Data[0];
            switch (functionCode)
            {
                // Layout: byte 1 is the format version (only 0 is accepted), byte 2 the block
                // number, byte 3 the entry count and byte 4 the values per entry. Then each entry
                // has a 4-byte timestamp followed by its 4-byte floats.
                case 0x1e:
                    {
                        int index = 1;

                        if (rx.Data.Length < 5 || rx.Data[index] != 0x00) //	Format-Version not implemented yet
                        {
                            res.Code = EECmdResultCode.InvalidResult;
                            Logger.LogError("Cmd 0x25, function code 30, failed with length: {len}", rx.Data.Length);
                        }
                        else
                        {
                            index++;
                            var blockNr = rx.Data[2];

                            index++;
                            var numEntries = rx.Data[3];

                            index++; // numValuesPerEntry
                            byte valuesPerEntry = rx.Data[4];

                            // index is now 5, the start of the first entry.
                            index++;

                            // Two entries of three values need 5 + 2 × (4 + 3 × 4) = 37 bytes.
                            for (int i = 0; i < numEntries; i++)
                            {
                                // On a short frame the result turns invalid, the loop over entries
                                // ends and the entries read so far are kept.
                                if (rx.Data.Length < index + 4)
                                {
                                    res.Code = EECmdResultCode.InvalidResult;
                                    Logger.LogError("Cmd 0x25, function code 30, failed with length: {len} -- 1", rx.Data.Length);
                                    break;
                                }

                                // The timestamp is read in the converter's default byte order, as
                                // seconds since the Unix epoch, and stored as UTC.
                                uint tstampSecSince1970 = rx.Data.ToUInt32(index);
                                index += 4;
                                var le = new LogEntry();
                                le.TimestampUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                                le.TimestampUtc = le.TimestampUtc.AddSeconds(tstampSecSince1970);

                                le.Measvals = new List<float>();

                                for (int k = 0; k < valuesPerEntry; k++)
                                {
                                    // A short frame here only ends the inner loop. The partial
                                    // entry is still added below, and the timestamp check then
                                    // stops the outer loop on its next pass, because index has not
                                    // moved.
                                    if (rx.Data.Length < index + 4)
                                    {
                                        res.Code = EECmdResultCode.InvalidResult;
                                        Logger.LogError("Cmd 0x25, function code 30, failed with length: {len} -- 2", rx.Data.Length);
                                        break;
                                    }

                                    float curMeasVal = rx.Data.ToFloat(index);
                                    index += 4;

                                    le.Measvals.Add(curMeasVal);
                                }
                                res.LogEntries.Add(le);
                            }

                            // Only a fully parsed block is acknowledged; an invalid block gets no
                            // reply from this method.
                            if (res.Code == EECmdResultCode.Success)
                            {
                                // Ack payload: 0x06, 0x00, function 0x1E, the received block
                                // number, then 0x01 to continue or 0x02 to stop. ContinueReading
                                // must therefore be set before the call that receives the block.
                                var ackCmdData = new byte[]
                                {
                                    0x06,
                                    0x00,
                                    0x1E,
                                    blockNr,
                                    (byte)(this.ContinueReading ? 0x01 : 0x02)
                                    
                                };
                                // The acknowledgement reuses the received command byte and goes to
                                // bus address 0.
                                var ackCmdParams = new EECmdParamBase(rx.Cmd, ackCmdData)
                                {
                                    CmdBusAddr = 0
                                };
                                await prot.SendResponseForReceivedCmdAsync(ackCmdParams);
                            }
                        }
                        break;
                    }
                case 0x28:
                    {
                        // A 0x28 frame carries the format version in byte 1 (only 0 is accepted)
                        // and the end status in byte 2.
                        if (rx.Data.Length < 3 || rx.Data[1] != 0x00) //	Format-Version not implemented yet
                        {
                            res.Code = EECmdResultCode.InvalidResult;
                            Logger.LogError("Cmd 0x25, function code 40, failed with length: {len}", rx.Data.Length);
                        }
                        else
                        {
                            var ackCmdData = new byte[]
                            {
                                    0x06,
                                    0x00,
                                    0x28
                            };
                            var ackCmdParams = new EECmdParamBase(rx.Cmd, ackCmdData)
                            {
                                CmdBusAddr = 0
                            };
                            // The end frame is acknowledged with 0x06, 0x00, 0x28 before its
                            // status is checked, so an aborted transfer is acknowledged too.
                            await prot.SendResponseForReceivedCmdAsync(ackCmdParams);

                            // Status 0x03 counts as normal completion and sets Finished; any other
                            // status sets Aborted and is logged.
                            if (rx.Data[2] != 0x03)
                            {
                                res.Aborted = true;
                                Logger.LogError("Cmd 0x25, function code 40, aborted with code: {code}", rx.Data[2]);
                            }
                            else
                            {
                                res.Finished = true;
                            }
                        }
                        break;
                    }
                // Any other function code is rejected, and no acknowledgement is sent.
                default:
                    {
                        res.Code = EECmdResultCode.InvalidResult;
                        Logger.LogError("Cmd 0x25, invalid function code: {code}", rx.Data[0]);
                        break;
                    }
            }
            // Finished or Aborted is set only for a valid 0x28 frame; after a 0x1e block both stay
            // false.
            return res;
        }

        #endregion internal methods
        ////////////////////////////////////////////////////////////
    }

    /// <summary>
    /// Parameter class for command "get log data entries" 0x25.
    /// </summary>
    public class ReadLogDataCmdParams : EECmdParamBase
	{
        ////////////////////////////////////////////////////////////
        #region c'tors/dtor

        public ReadLogDataCmdParams(DateTime utcFrom, DateTime utcTo, UInt16 stepWidth, IList<MVCode> listMVCodes) : 
                    base(0x25)  // AvoidAlloc:: not all commands define parameters externally
        {
            // listMVCodes must not be null, because its Count is read below.
            this.ListMVCodes = listMVCodes;

            // Layout: sub-function 0x14, three fixed bytes, start and end as 32-bit seconds since
            // the epoch, a 16-bit step width, a one-byte code count, then three bytes per code.
            List<byte> cmdData = new List<byte>()
            {
                0x14,
                0x00,                               // add 0
                0x01,                               // add 1
                0xFF                                // add 255 (unknown)
            };

            var utcEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // The cast to uint drops fractional seconds.
            ByteConverter.AppendToList((uint)(utcFrom - utcEpoch).TotalSeconds, cmdData);
            ByteConverter.AppendToList((uint)(utcTo - utcEpoch).TotalSeconds, cmdData);
            ByteConverter.AppendToList(stepWidth, cmdData);
            // The count is written as a single byte.
            cmdData.Add((byte)listMVCodes.Count); // add nr Parameters to be polled

            foreach (var mvCode in listMVCodes) // loop over parameters to poll
            {
                // Each code goes out as its byte value followed by two 0x01 bytes.
                cmdData.Add((byte)mvCode);
                cmdData.Add(0x01); // AvoidAlloc:: number of parameters expected 
                                   // to be read back is expected to be static
                cmdData.Add(0x01);
            }
            // For two MV codes, CmdData is 4 + 8 + 2 + 1 + 6 = 21 bytes.
            this.CmdData = cmdData.ToArray();
        }

        #endregion c'tors/dtor
        ////////////////////////////////////////////////////////////
        #region internal properties/indexer

        internal IList<MVCode> ListMVCodes { get; private set; }

        #endregion internal properties/indexer

        ////////////////////////////////////////////////////////////
    }

    /// <summary>
    /// Result class for command "get log data entries" 0x25.
    /// </summary>
    public class ReadLogDataCmdResult : EECmdResultBase
    {
        ////////////////////////////////////////////////////////////
        #region public properties/indexer

        public bool Finished { get; internal set; }

        /// <summary>
        /// Set only by ReadLogDataCmd, when a 0x28 frame carries a status other than 0x03.
        /// </summary>
        public bool Aborted { get; internal set; }

        /// <summary>
        /// Starts empty with each result and is filled in received order, one block per result.
        /// </summary>
        public IList<LogEntry> LogEntries { get; } = new List<LogEntry>();

        #endregion public properties/indexer
        ////////////////////////////////////////////////////////////
        #region internal methods

        internal override int? CheckMinDataLength => 2;

        /// <summary>
        /// The reply's byte 1 must echo byte 0 of the sent CmdData, which is 0x14 for
        /// ReadLogDataCmdParams.
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            if (cmdParams.CmdData[0] != Data[1])
            {
                this.Code = EECmdResultCode.InvalidResult;
                return;
            }
            // Only 0x14, 0x1e and 0x28 pass. They add no data here, so a passing reply just keeps
            // its code.
            switch (this.Data[1])
            {
                case 0x14:
                    {
                        break;
                    }
                case 0x1e:
                    {
                        break;
                    }
                case 0x28:
                    {
                        break;
                    }
                default:
                    {
                        this.Code = EECmdResultCode.InvalidResult;
                        break;
                    }
            }
        }

        #endregion internal methods
        ////////////////////////////////////////////////////////////
    }

    /// <summary>
    /// A single log entry with its timestamp and measurement values.
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Timestamp in UTC when the measurement was taken.
        /// </summary>
        public DateTime TimestampUtc { get; internal set; }

        /// <summary>
        /// Associated measurement values, one per type selected and available.
        /// </summary>
        public IList<float> Measvals { get; internal set; }
    }
}
