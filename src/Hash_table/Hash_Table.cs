using System.Runtime.InteropServices;
using System;
using System.Collections.Concurrent;
using Structure;


namespace Hash_table
{
    /// <summary>
    /// Pack = 1 keeps these layouts byte-exact for raw wire serialization, with no padding between
    /// fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct strTickDataRecoveryRequestMsg
    {

        public byte msgType;

        public Int16 StreamId;

        public Int32 StartSeqNo;

        public Int32 EndSeqNo;

    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct strTickDataRecoveryResponseMsg
    {

        public strStreamHeader GlobalHeader;

        public byte msgType;


        public byte RequestStatus;  

    }

    /// <summary>
    /// Eight bytes: length, stream id, then sequence number, the offsets the producer reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct strStreamHeader
    {
        public Int16 msg_len;

        public Int16 stream_id;

        public Int32 seq_no;
    }
}
