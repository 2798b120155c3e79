using System;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// Result of command GetEthernetStateCmd,
    /// contains the current instrt state, 
    /// so the current state is available via <see cref="State"/>.
    /// </summary>
    public class GetEthernetStateCmdResult : EECmdResultBase
    {
        ////////////////////////////////////////////////////
        #region public properties 

        /// <summary>
        /// Current state of the interface.
        /// </summary>
        public EthernetState State { get; private set; }

        #endregion public properties 
        ////////////////////////////////////////////////////


        ////////////////////////////////////////////////////
        #region implementation of the abstract base class

        internal override int? CheckMinDataLength { get { return 5; } } // constant length is 5 bytes

        /// <summary>
        /// Interpretet the received data and get the current state.
        /// </summary>
        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // Byte 0 is skipped; the state is a 32-bit value at offset 1, which is why at least 5
            // bytes are required.
            uint ethernetState =  DataTypeConverter.ByteConverter.ToUInt32(this.Data, 1, reverseByteOrder);
            foreach (EthernetState val in System.Enum.GetValues(typeof(EthernetState)))
            {
                // A flag is taken only when all of its bits are set, so a combined enum member
                // matches only if every part is present.
                if ((ethernetState & (uint)val) == (uint)val)
                {
                    this.State |= val;
                }
            }
        }

        #endregion implementation of the abstract base class
        ////////////////////////////////////////////////////


    }
}
