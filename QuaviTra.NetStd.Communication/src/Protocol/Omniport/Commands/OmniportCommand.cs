using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System;

namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
    /// <summary>
    /// Base for classes that capsulate omni port commands.
    /// </summary>
    /// <typeparam name="TResult">
    /// The return value of the command.
    /// </typeparam>
    public abstract class OmniportCommand<TResult> where TResult : OmniportCommandResult, new()
    {
        #region [Private Members]

        /// <summary>
        /// Byte sequence that has been received after send.
        /// </summary>
        private readonly List<byte> _receiveData = new List<byte>();

        /// <summary>
        /// Absolute UTC deadline, set by PrepareToReceive.
        /// </summary>
        private DateTime _receiveTimeout;
        #endregion
        #region [Internal Properties]

        /// <summary>
        /// Command for the omni port.
        /// </summary>
        internal abstract string Command { get; }

        /// <summary>
        /// The file index.
        /// </summary>
        internal virtual int Index { get; set; }

        /// <summary>
        /// String for formatting index, default is null.
        /// </summary>
        internal virtual string IndexString { get; set; }

        /// <summary>
        /// The payload that contains json object.
        /// </summary>
        internal virtual object SendPayloadJson { get; set; }

        /// <summary>
        /// The payload that contains raw data.
        /// </summary>
        internal virtual string SendPayloadRaw { get; set; }

        /// <summary>
        /// Default time out in milliseconds.
        /// </summary>
        internal virtual int ReceiveTimeoutMs { get; } = 5000; //MS = 5 sec

        /// <summary>
        /// check if the receive timeout.
        /// </summary>
        internal bool IsReceiveTimeout => System.DateTime.UtcNow >= _receiveTimeout;

        #endregion

        #region [Internal Methods]

        /// <summary>
        /// Generate send data.
        /// </summary>
        internal byte[] GetSendData()
        {
            var builder = new StringBuilder();

            // Request format: "Command: index[, payload]\r\n".
            builder.Append($"{Command}: ");

            // IndexString, when set, replaces the numeric index, for example a zero-padded PIN.
            if (!string.IsNullOrEmpty(IndexString))
                builder.Append(IndexString);
            else
                builder.Append(Index);

            if (SendPayloadJson != null)
            {
                builder.Append(", ");
                var val = JsonConvert.SerializeObject(SendPayloadJson);
                // Spaces go after every ':' and ',', including those inside string values, so
                // names containing them are changed on the wire.
                val = val.Replace(":", ": ");
                val = val.Replace(",", ", ");
                builder.Append(val);
            }
            else if (SendPayloadRaw != null)
            {
                builder.Append($", {SendPayloadRaw}");
            }

            builder.Append("\r\n");
            return StringHelper.StringToByteArray(builder.ToString());
        }

        /// <summary>
        /// Must be called before each send; it clears leftover bytes and restarts the deadline.
        /// </summary>
        internal void PrepareToReceive()
        {
            _receiveData.Clear();
            _receiveTimeout = System.DateTime.UtcNow.AddMilliseconds(ReceiveTimeoutMs);
        }

        internal bool AppendReceived(byte[] data)
        {
            // Returns true once the buffer ends in CR LF CR LF, which marks a complete reply.
            _receiveData.AddRange(data);

            // Check if the last 4 bytes are 0x0d and 0x0a, repeatet twice.
            if (_receiveData.Count > 3)
            {
                var lookUp = _receiveData.Skip(_receiveData.Count - 4).Take(4).ToArray();
                return lookUp[0] == 0x0d && lookUp[1] == 0x0a && lookUp[2] == 0x0d && lookUp[3] == 0x0a;
            }

            return false;
        }

        internal static TResult GetResult(System.Exception exc)
        {
            var result = new TResult
            {
                Code = OmniportCommandResultCode.Exception,
                Error = exc.Message
            };
            return result;
        }

        /// <summary>
        /// Get command result.
        /// </summary>
        internal TResult GetResult()
        {
            // After the deadline a timeout is reported, even if bytes did arrive.
            if (IsReceiveTimeout)
            {
                var timeoutResult = new TResult();
                timeoutResult.Code = OmniportCommandResultCode.Timeout;
                timeoutResult.Error = "Command timed out!";
                return timeoutResult;
            }

            var result = new TResult();

            // Decode response.
            result.DecodeReceivedData(_receiveData.ToArray());

            // Return.
            return result;
        }

        /// <summary>
        /// Builds a result offline; types without emulation data stay in their default state.
        /// </summary>
        internal static TResult GetEmulationResult()
        {
            var result = new TResult();
            result.PutEmulationData();
            return result;
        }

        #endregion

    }

}
