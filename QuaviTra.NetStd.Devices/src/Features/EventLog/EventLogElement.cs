using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    /// <summary>
    /// Class for retrieving event log element information.
    /// </summary>
    public class EventLogElement
    {
        public List<uint> AdditionalInfos { get; } = new();

        /// <summary>
        /// Starts true so details stay hidden until FilterElements sets the value per role.
        /// </summary>
        internal bool OnlyUserAdditionalInfo { get; set; } = true;

        /// <summary>
        /// Constructor to create event log element information storage.
        /// </summary>
        /// <param name="data">Byte-array with datagram of element.</param>
        /// <param name="type">Event log type, which information should be handled.</param>
        public EventLogElement(byte[] data, ElementType type)
        {
            // Data must hold at least 8 bytes, or BitConverter throws. Id comes from bytes 0-1,
            // flags from byte 3 and the timestamp from bytes 4-7.
            CRCOk = EventLogPageMemory.CheckElementCRC8(data);
            Data = data;
            Type = type;
            // On a little-endian host, bytes 0x34 0x12 give Id 0x1234.
            Id = System.BitConverter.ToUInt16(data);
            Timestamp = System.BitConverter.ToUInt32(data, 4);
            // A slot with all first 8 bytes at 0xFF reads as Int64 -1 and counts as empty.
            Empty = System.BitConverter.ToInt64(data, 0) is -1;
        }

        /// <summary>
        /// Parameter names match the serialized properties Data, Type and AdditionalInfos. Id,
        /// Timestamp and CRCOk are recomputed from Data, so they are not written.
        /// </summary>
        [JsonConstructor]
        public EventLogElement(byte[] data, ElementType type, List<uint> additionalInfos) : this(data, type)
        {
            AdditionalInfos.AddRange(additionalInfos);
        }

        /// <summary>
        /// Get additional information string with all additional trigger information.
        /// </summary>
        [JsonIgnore]
        public string AdditionalInfo
        {
            get
            {
                // Hidden details give an empty string, while a missing descriptor or parser below
                // gives null.
                if (OnlyUserAdditionalInfo)
                {
                    if (!(Descriptor?.IsUserAdditionalInfo ?? false))
                    {
                        return string.Empty;
                    }
                }

                return Descriptor?.AdditionalInfoParser?.Get(AdditionalInfos.ToArray()) ?? default;
            }
        }

        /// <summary>
        /// Get information about CRC8 sum of element is ok.
        /// </summary>
        [JsonIgnore]
        public bool CRCOk { get; }

        /// <summary>
        /// Get element description from device's response.
        /// </summary>
        [JsonIgnore]
        public string Description => Descriptor?.Description ?? default!;

        /// <summary>
        /// Get raw data of element.
        /// </summary>
        public byte[] Data { get; }

        /// <summary>
        /// Get information whether element is empty (no event).
        /// </summary>
        [JsonIgnore]
        public bool Empty { get; }

        /// <summary>
        /// Get information whether element is start event.
        /// </summary>
        [JsonIgnore]
        public bool EventComing => Flags.HasFlag(ElementFlags.EventComing);

        /// <summary>
        /// Get information whether element is stop event.
        /// </summary>
        [JsonIgnore]
        public bool EventGoing => Flags.HasFlag(ElementFlags.EventGoing);

        /// <summary>
        /// Get element's flags.
        /// </summary>
        [JsonIgnore]
        public ElementFlags Flags => (ElementFlags)Data[3];

        /// <summary>
        /// Get element's id.
        /// </summary>
        [JsonIgnore]
        public ushort Id { get; }

        /// <summary>
        /// FilterElements drops orphaned elements. The flag is not serialized, so imported elements
        /// are never orphaned.
        /// </summary>
        [JsonIgnore]
        public bool Orphaned { get; internal set; }

        /// <summary>
        /// Get element's timestamp.
        /// </summary>
        [JsonIgnore]
        public uint Timestamp { get; }

        /// <summary>
        /// Get type of event log.
        /// </summary>
        public ElementType Type { get; }

        /// <summary>
        /// Set by each FilterElements call. It is null for ids that have no table entry.
        /// </summary>
        internal EventLogDescriptor? Descriptor { get; set; }
    }
}
