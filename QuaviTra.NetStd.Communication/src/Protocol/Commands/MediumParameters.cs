/*
 * Holds one medium parameter set and converts it to and from the fixed 60-byte block used by the
 * medium parameter commands. The block holds two ushorts, a 20-byte ASCII description and nine
 * floats. GetBytes produces the payload that follows the type byte when writing, and FromBytes
 * parses the reply when reading. Equality and hashing cover every field, so a set read back can be
 * compared with the set that was written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class MediumParameters : IEquatable<MediumParameters>
    {
        /// <summary>
        /// The layout is: ID at 0, version at 2, description at 4 to 23, and F1 to F9 at 24, 28, …,
        /// 56. That gives 24 + 9 × 4 = 60 bytes.
        /// </summary>
        public const int Size = 60;

        public ushort MediumID { get; set; }

        public ushort ParameterVersion { get; set; }

        public string MediumDescription { get; set; }

        /// <summary>
        /// This is ignored by JSON serialization so the description is serialized only once,
        /// through MediumDescription.
        /// </summary>
        [JsonIgnore]
        public string MediumDescriptionString => MediumDescription;

        public float F1 { get; set; }

        public float F2 { get; set; }

        public float F3 { get; set; }

        public float F4 { get; set; }

        public float F5 { get; set; }

        public float F6 { get; set; }

        public float F7 { get; set; }

        public float F8 { get; set; }

        public float F9 { get; set; }

        public override bool Equals(object obj)
        {
            // Any object that is not a MediumParameters becomes null here and therefore compares
            // unequal.
            return this.Equals(obj as MediumParameters);
        }

        public bool Equals(MediumParameters other)
        {
            // The description uses ordinal string equality, so two null descriptions are equal,
            // while null and an empty string are not.
            return other != null &&
                   this.MediumID == other.MediumID &&
                   this.ParameterVersion == other.ParameterVersion &&
                   this.MediumDescription == other.MediumDescription &&
                   this.F1 == other.F1 &&
                   this.F2 == other.F2 &&
                   this.F3 == other.F3 &&
                   this.F4 == other.F4 &&
                   this.F5 == other.F5 &&
                   this.F6 == other.F6 &&
                   this.F7 == other.F7 &&
                   this.F8 == other.F8 &&
                   this.F9 == other.F9;
        }

        public override int GetHashCode()
        {
            // Each field is mixed in with the same multiplier, in the same order as Equals
            // compares them. Arithmetic overflow wraps silently in the default unchecked context.
            var hashCode = 1525789875;
            hashCode = hashCode * -1521134295 + MediumID.GetHashCode();
            hashCode = hashCode * -1521134295 + ParameterVersion.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(MediumDescription);
            hashCode = hashCode * -1521134295 + F1.GetHashCode();
            hashCode = hashCode * -1521134295 + F2.GetHashCode();
            hashCode = hashCode * -1521134295 + F3.GetHashCode();
            hashCode = hashCode * -1521134295 + F4.GetHashCode();
            hashCode = hashCode * -1521134295 + F5.GetHashCode();
            hashCode = hashCode * -1521134295 + F6.GetHashCode();
            hashCode = hashCode * -1521134295 + F7.GetHashCode();
            hashCode = hashCode * -1521134295 + F8.GetHashCode();
            hashCode = hashCode * -1521134295 + F9.GetHashCode();
            return hashCode;
        }

        internal byte[] GetBytes()
        {
            // The array starts zero-filled, so description bytes left unused stay 0.
            byte[] data = new byte[Size];

            // BitConverter uses the host's byte order rather than a reverseByteOrder flag. On a
            // little-endian host, a MediumID of 1 is written as {0x01, 0x00}.
            BitConverter.GetBytes(MediumID).CopyTo(data, 0);
            BitConverter.GetBytes(ParameterVersion).CopyTo(data, 2);
            // The description is shortened by StringHelper.Truncate with a limit of 20 before
            // encoding. ASCII encoding replaces each non-ASCII character with '?'.
            Encoding.ASCII.GetBytes(StringHelper.Truncate(MediumDescription, 20, minusOne: true)).CopyTo(data, 4);
            BitConverter.GetBytes(F1).CopyTo(data, 24);
            BitConverter.GetBytes(F2).CopyTo(data, 28);
            BitConverter.GetBytes(F3).CopyTo(data, 32);
            BitConverter.GetBytes(F4).CopyTo(data, 36);
            BitConverter.GetBytes(F5).CopyTo(data, 40);
            BitConverter.GetBytes(F6).CopyTo(data, 44);
            BitConverter.GetBytes(F7).CopyTo(data, 48);
            BitConverter.GetBytes(F8).CopyTo(data, 52);
            BitConverter.GetBytes(F9).CopyTo(data, 56);

            return data;
        }

        internal static MediumParameters FromBytes(byte[] bytes)
        {
            var mp = new MediumParameters();
            // At least 60 bytes are required; GetMediumParametersResult enforces this through
            // CheckMinDataLength before calling this method.
            mp.MediumID = BitConverter.ToUInt16(bytes, 0);
            mp.ParameterVersion = BitConverter.ToUInt16(bytes, 2);
            // Trailing NUL and space padding is trimmed, so a zero-padded "Air" written by
            // GetBytes reads back as "Air".
            mp.MediumDescription = Encoding.ASCII.GetString(bytes, 4, 20).TrimEnd('\0', ' ');
            mp.F1 = BitConverter.ToSingle(bytes, 24);
            mp.F2 = BitConverter.ToSingle(bytes, 28);
            mp.F3 = BitConverter.ToSingle(bytes, 32);
            mp.F4 = BitConverter.ToSingle(bytes, 36);
            mp.F5 = BitConverter.ToSingle(bytes, 40);
            mp.F6 = BitConverter.ToSingle(bytes, 44);
            mp.F7 = BitConverter.ToSingle(bytes, 48);
            mp.F8 = BitConverter.ToSingle(bytes, 52);
            mp.F9 = BitConverter.ToSingle(bytes, 56);

            return mp;
        }
    }
}
