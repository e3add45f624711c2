/*
 * Declares the byte layouts of messages exchanged with this server's own clients, plus the small
 * structs it publishes. Every struct is Pack = 1, so DataPacket's marshaling puts no padding
 * between fields and the sizes below are exact.
 */
using System.Runtime.InteropServices;

namespace Structure
{
    // Client protocol bodies (little-endian, as the client sends them). Strings hold up to one
    // character less than their size; the last byte is the terminator.

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct C_SignIn
    {
        /// <summary>
        /// 14 bytes: code at 0, ClintId at 2, Status at 10, StgType at 12.
        /// </summary>
        public short TransectionCode;
        public long ClintId;
        public short Status;
        public STGTYPE StgType;
    }

    /// <summary>
    /// The prefix that C_LotIN and C_Spread_lot_In share, read before the transaction code is known.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct C_PktCreck
    {
        /// <summary>
        /// 18 bytes. RawDeserialize ignores extra bytes, so reading this from a full packet gives
        /// the code, client and order number before the full struct is chosen.
        /// </summary>
        public short TransectionCode;
        public long ClintId;
        public double OrderNo;
    }

    /// <summary>
    /// 31 bytes. Each string is one byte longer than the matching array in the exchange's
    /// CONTRACT_DESC (7 against 6, 11 against 10, 3 against 2), which leaves room for the
    /// terminator.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct C_CONTRACT_DESC
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
        public string InstrumentName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Symbol;
        public int ExpiryDate;
        public int StrikePrice;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string OptionType;
        public short CALevel;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct C_LotIN
    {
        /// <summary>
        /// 83 bytes. The first 18 bytes are the C_PktCreck prefix, TokenNo is at 18, the contract
        /// at 22 and AccountNumber at 53.
        /// </summary>
        public short TransectionCode;
        public long ClintId;
        public double OrderNo;
        public int TokenNo;
        public C_CONTRACT_DESC contract_obj;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string AccountNumber;
        public short Buy_SellIndicator;
        public int Volume;
        public int DisclosedVolume;
        public int Price;
        public int TriggerPrice;
        public byte Open_Close;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct C_Spread_Leg
    {
        /// <summary>
        /// 49 bytes, used for legs two and three of C_Spread_lot_In.
        /// </summary>
        public int token;
        public C_CONTRACT_DESC contract_obj;
        public short BuySell2;
        public int Volume2;
        public int Price2;
        public byte OpenClose2;
        public ST_ORDER_FLAGS st_ordFlg;
        public byte res;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct C_Spread_lot_In
    {
        /// <summary>
        /// 181 bytes: the 18-byte prefix, the first leg's fields through st_ordFlg at 81, then the
        /// two 49-byte legs at 83 and 132.
        /// </summary>
        public short TransectionCode;
        public long ClintId;
        public double OrderNo;
        public int TokenNo;
        public C_CONTRACT_DESC contract_obj;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string AccountNumber;
        public short Buy_SellIndicator;
        public int Volume;
        public int Price;
        public byte Open_Close;
        public short ReasonCode;
        public int PriceDiff;
        public ST_ORDER_FLAGS st_ordFlg;
        public C_Spread_Leg obj_leg2;
        public C_Spread_Leg obj_leg3;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct C_OrderReject
    {
        /// <summary>
        /// 10 bytes: the order number, then the reason code.
        /// </summary>
        public double OrderNo;
        public short Reasoncode;
    }

    /// <summary>
    /// State of the exchange link and of the price feed, as published to clients.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HeartBeatInfo
    {
        /// <summary>
        /// I1 marshals each bool as one byte, so the struct is 4 bytes. Without it, Marshal would
        /// write each bool as four bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool tapStatus;
        [MarshalAs(UnmanagedType.I1)]
        public bool dataStatus;
        public short tapQueue;
    }

    /// <summary>
    /// One token's prices: best bid, best ask and last traded price.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FinalPrice
    {
        /// <summary>
        /// 16 bytes. Packet_recieverc fills it and publishes it after the token prefix, so each
        /// message carries the token twice. MAXBID and MINASK are 0 when that side of the book has
        /// no orders.
        /// </summary>
        public int Token;
        public int MAXBID;
        public int MINASK;
        public int LTP;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FOPAIR
    {
        /// <summary>
        /// 12 bytes: three ints.
        /// </summary>
        public int PORTFOLIONAME;
        public int TokenNear;
        public int TokenFar;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Contract_File
    {
    }
}
