using System.Runtime.InteropServices;
using System;
using System.Collections.Concurrent;
using System.Threading;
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

    /// <summary>
    /// Packets of each joined stream, by stream id then sequence number, waiting for the consumers.
    /// </summary>
    public static class Hash_Table
    {
        public static ConcurrentDictionary<int, ConcurrentDictionary<int, object>> dataItems = new ConcurrentDictionary<int, ConcurrentDictionary<int, object>>();

        /// <summary>
        /// The sequence number each stream restarted from after its last gap; -1 before any gap.
        /// </summary>
        public static ConcurrentDictionary<int, int> SeqUpdate = new ConcurrentDictionary<int, int>();

        public static CancellationTokenSource cts = new CancellationTokenSource();
    }

    /// <summary>
    /// Order message of a stream: 'N' new, 'M' modify, 'X' cancel; side 'B' or 'S'.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct strOrderMessage
    {
        public strStreamHeader GlobalHeader;

        public byte msgType;

        public long Timestamp;

        public double OrderId;

        public int Token;

        public byte OrderType;

        public int Price;

        public int Quantity;
    }

    /// <summary>
    /// Trade message of a stream: msgType 'T'.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct strTradeMessage
    {
        public strStreamHeader GlobalHeader;

        public byte msgType;

        public long Timestamp;

        public double BuyOrderId;

        public double SellOrderId;

        public int Token;

        public int TradePrice;

        public int TradeQuantity;
    }
}
