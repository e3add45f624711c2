/*
 * Declares the byte layouts of the exchange's messages as sequential Pack = 1 structs for
 * DataPacket to marshal. Most messages begin with the 40-byte Message_Header. The trimmed _TR
 * forms leave it out and start directly with a two-byte transaction code, and download records use
 * INNER_MESSAGE_HEADER. Fixed arrays hold fixed-width character and byte fields, and two structs
 * declare a Size that pads the tail with zeros when serialized. Layouts are reused: CONTRACT_DESC
 * inside the order structs and MS_SPD_LEG_INFO for the extra legs of a spread.
 */
using System.Runtime.InteropServices;

namespace Structure
{
    // Exchange (NNF) messages. Every number on the wire is big-endian; doubles are byte-reversed.
    // Pack = 1 and fixed-size arrays keep each layout byte-exact.

    /// <summary>
    /// TAP packet header, 26 bytes: length, sequence number, reserved, MD5 of bytes 24..end, message count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrPacketFormate
    {
        /// <summary>
        /// Offsets: Length 0, SequenceNumber 2, ResrvSequenceNumber 6, CheckSum 8 to 24, MsgCount
        /// 24. The checksum therefore covers MsgCount and every message after it, so it can only be
        /// computed once the count and the messages are in place.
        /// </summary>
        public short Length;
        public int SequenceNumber;
        public short ResrvSequenceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] CheckSum;
        public short MsgCount;
    }

    /// <summary>
    /// The first 24 bytes of a TAP packet header, without the message count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct StrPacketFormatePacketCrack
    {
        /// <summary>
        /// Its 24 bytes have the same offsets as the start of StrPacketFormate. Reading it from a
        /// whole packet takes only those 24, because RawDeserialize ignores extra bytes.
        /// </summary>
        public short Length;
        public int SequenceNumber;
        public short ResrvSequenceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] CheckSum;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Message_Header
    {
        /// <summary>
        /// 40 bytes: TransactionCode 0, LogTime 2, AlphaChar 6, TraderId 8, ErrorCode 12, the three
        /// 8-byte stamps at 14, 22 and 30, and MessageLength 38. Every struct that begins with this
        /// header has its transaction code at offset 0.
        /// </summary>
        public short TransactionCode;
        public int LogTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] AlphaChar;
        public int TraderId;
        public short ErrorCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Timestamp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] TimeStamp1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] TimeStamp2;
        public short MessageLength;
    }

    /// <summary>
    /// Header of a message inside a download record; 40 bytes, the transaction code at 10.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct INNER_MESSAGE_HEADER
    {
        /// <summary>
        /// Also 40 bytes, but the first twelve are ordered differently: TraderId 0, LogTime 4,
        /// AlphaChar 8, TransactionCode 10. From ErrorCode at 12 onward the offsets match
        /// Message_Header.
        /// </summary>
        public int TraderId;
        public int LogTime;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] AlphaChar;
        public short TransactionCode;
        public short ErrorCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Timestamp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] TimeStamp1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] TimeStamp2;
        public short MessageLength;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ST_BROKER_ELIGIBILITY_PER_MKT
    {
        /// <summary>
        /// 2 bytes.
        /// </summary>
        public byte market;
        public byte Reserved;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ST_ORDER_FLAGS
    {
        /// <summary>
        /// 2 bytes. Both flags are single bytes, so byte order does not affect them.
        /// </summary>
        public byte STOrderFlagIn;
        public byte STOrderFlagOut;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ADDITIONAL_ORDER_FLAGS
    {
        public byte Reserved1;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ST_MARKET_STATUS
    {
        /// <summary>
        /// 8 bytes of four shorts. Three of these make a 24-byte block in MS_SYSTEM_INFO_DATA and
        /// in MS_UPDATE_LOCAL_DATABASE.
        /// </summary>
        public short Normal;
        public short Oddlot;
        public short Spot;
        public short Auction;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CONTRACT_DESC
    {
        /// <summary>
        /// 28 bytes: InstrumentName 0, Symbol 6, ExpiryDate 16, StrikePrice 20, OptionType 24,
        /// CALevel 26. Each array is one byte shorter than the matching string in the client's
        /// C_CONTRACT_DESC.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] InstrumentName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Symbol;
        public int ExpiryDate;
        public int StrikePrice;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] OptionType;
        public short CALevel;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct CONTRACT_DESC_TAKEOVER
    {
        /// <summary>
        /// 26 bytes: CONTRACT_DESC without CALevel, used by the trimmed _TR structs.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] InstrumentName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Symbol;
        public int ExpiryDate;
        public int StrikePrice;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] OptionType;
    }

    /// <summary>
    /// Sign-on request and reply (2300 / 2301), 214 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SIGNON
    {
        /// <summary>
        /// Offsets after the header: UserId 40, Password 44, NewPassword 52, TraderName 60,
        /// LastPasswordChangeDate 86, BrokerId 90, BranchId 96, VersionNumber 98, Batch2StartTime
        /// 102, Colour 107, UserType 158, SequenceNumber 160, WsClassName 168, st_brk_elig_prmk_obj
        /// 184, MemberType 186, ClearingStatus 188, BrokerName 189 to 214.
        /// </summary>
        public Message_Header header_obj;
        public int UserId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Password;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] NewPassword;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
        public byte[] TraderName;
        public int LastPasswordChangeDate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        public byte Reserved1;
        public short BranchId;
        public int VersionNumber;
        public int Batch2StartTime;
        public byte HostSwitchContext;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public byte[] Colour;
        public byte Reserved2;
        public short UserType;
        public double SequenceNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
        public byte[] WsClassName;
        public byte BrokerStatus;
        public byte ShowIndex;
        public ST_BROKER_ELIGIBILITY_PER_MKT st_brk_elig_prmk_obj;
        public short MemberType;
        public byte ClearingStatus;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
        public byte[] BrokerName;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SIGNOFF_OUT
    {
        /// <summary>
        /// Only the 40-byte header.
        /// </summary>
        public Message_Header header_obj;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SYSTEM_INFO_REQ
    {
        /// <summary>
        /// 44 bytes: the header, then the time at 40.
        /// </summary>
        public Message_Header header_obj;
        public int LastUpdatePortfolioTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SYSTEM_INFO_DATA
    {
        /// <summary>
        /// 65 bytes: the three status blocks at 40, 48 and 56, and UpdatePortfolio at 64.
        /// </summary>
        public Message_Header header_obj;
        public ST_MARKET_STATUS st_obj;
        public ST_MARKET_STATUS st_ex_obj;
        public ST_MARKET_STATUS st_pl_obj;
        public byte UpdatePortfolio;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_UPDATE_LOCAL_DATABASE
    {
        /// <summary>
        /// 82 bytes: the four times at 40, 44, 48 and 52, the request byte at 56, Reserved at 57,
        /// then status blocks at 58, 66 and 74.
        /// </summary>
        public Message_Header header_obj;
        public int LastUpdateSecurityTime;
        public int LastUpdateParticipantTime;
        public int LastUpdateInstrumentTime;
        public int LastUpdateIndexTime;
        public byte RequestForOpenOrdersMessage;
        public byte Reserved;
        public ST_MARKET_STATUS st_obj;
        public ST_MARKET_STATUS st_ex_obj;
        public ST_MARKET_STATUS st_pl_obj;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_MESSAGE_DOWNLOAD
    {
        /// <summary>
        /// 48 bytes: the header, then the sequence number at 40.
        /// </summary>
        public Message_Header header_obj;
        public double SequenceNumber;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EXCH_PORFOLIO_REQ
    {
        public Message_Header header_obj;
        /// <summary>
        /// 44 bytes: the header, then the time at 40.
        /// </summary>
        public int LastUpdateDtTime;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PORTFOLIO_DATA
    {
        /// <summary>
        /// 19 bytes: Portfolio 0, Token 10, LastUpdtDtTime 14, DeleteFlag 18.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Portfolio;
        public int Token;
        public int LastUpdtDtTime;
        public byte DeleteFlag;
    }

    /// <summary>
    /// Portfolio reply (1776): up to 15 records, MoreRecords 'Y' while more replies follow.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EXCH_PORTFOLIO_RESP
    {
        /// <summary>
        /// 329 bytes: NoOfRecords 40, MoreRecords 42, Filler 43, then fifteen 19-byte slots (285
        /// bytes) from 44. Marshaling always reads or writes all fifteen slots, whatever
        /// NoOfRecords holds.
        /// </summary>
        public Message_Header header_obj;
        public short NoOfRecords;
        public byte MoreRecords;
        public byte Filler;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
        public PORTFOLIO_DATA[] prt_data;
    }

    /// <summary>
    /// Regular order entry, modification and cancellation (2000 / 2040 / 2070 and their replies),
    /// 240 bytes with the NNF field at 224.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_OE_REQUEST
    {
        /// <summary>
        /// Offsets after the header: TokenNo 54, contract 58, OrderType 96, OrderNumber 98,
        /// AccountNumber 106, Buy_SellIndicator 118, Volume 132, Price 140, TraderId 168, BrokerId
        /// 172, cOrdFiller 177, Open_Close 201, Settlor 202, Pro_ClientIndicator 214.
        /// </summary>
        public Message_Header header_obj;
        public byte ParticipantType;
        public byte Reserved1;
        public short CompetitorPeriod;
        public short SolicitorPeriod;
        public byte Modified_CancelledBy;
        public byte Reserved2;
        public short ReasonCode;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Reserved3;
        public int TokenNo;
        public CONTRACT_DESC contract_obj;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] CounterPartyBrokerId;
        public byte Reserved4;
        public short Reserved5;
        /// <summary>
        /// The ten bytes at 86, from CounterPartyBrokerId through Reserved6, are the same span that
        /// MS_SPD_OE_REQUEST declares as one reserved array.
        /// </summary>
        public byte CloseoutFlag;
        public byte Reserved6;
        public short OrderType;
        public double OrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public short BookType;
        public short Buy_SellIndicator;
        public int DisclosedVolume;
        public int DisclosedVolumeRemaining;
        public int TotalVolumeRemaining;
        public int Volume;
        public int VolumeFilledToday;
        public int Price;
        public int TriggerPrice;
        public int GoodTillDate;
        public int EntryDateTime;
        public int MinimumFill_AONVolumel;
        public int LastModified;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public short BranchId;
        public int TraderId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] cOrdFiller;
        public byte Open_Close;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Settlor;
        public short Pro_ClientIndicator;
        public short SettlementPeriod;
        public ADDITIONAL_ORDER_FLAGS obj_add_order_flg;
        public byte GiveupFlag1;
        public short filler1;
        public short filler2;
        public double nnffield;
        /// <summary>
        /// Ends the 240 bytes at 232, right after the 8-byte NNF field.
        /// </summary>
        public double mkt_replay;
    }

    /// <summary>
    /// Order entry in the trimmed protocol (20000), 110 bytes with Open_Close at 81.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 110)]
    public struct MS_OE_REQUEST_TR
    {
        /// <summary>
        /// Offsets: TokenNo 8, contract 12, AccountNumber 38, Buy_SellIndicator 50, Volume 56,
        /// Price 60, TraderId 72, BrokerId 76, nnffield 98. The fields end at 106, so the declared
        /// Size adds four trailing bytes, which are zero when DataPacket serializes the struct.
        /// </summary>
        public short TransactionCode;
        public int UserId;
        public short ReasonCode;
        public int TokenNo;
        public CONTRACT_DESC_TAKEOVER Contr_dec_tr_Obj;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public short BookType;
        public short Buy_SellIndicator;
        public int DisclosedVolume;
        public int Volume;
        public int Price;
        public int GoodTillDate;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public short BranchId;
        public int TraderId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        public byte Open_Close;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Settlor;
        public short Pro_ClientIndicator;
        public ADDITIONAL_ORDER_FLAGS obj_add_order_flg;
        public byte Reserved;
        public double nnffield;
    }

    /// <summary>
    /// Modification or cancellation in the trimmed protocol (20040 / 20070), 138 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 138)]
    public struct MS_OM_REQUEST_TR
    {
        /// <summary>
        /// The one-byte Modified_CancelledBy at 6 moves TokenNo to 7, the contract to 11 and
        /// OrderNumber to 37. Price is at 79 and nnffield at 129. The fields end at 137, so Size
        /// adds one trailing zero byte.
        /// </summary>
        public short TransactionCode;
        public int UserId;
        public byte Modified_CancelledBy;
        public int TokenNo;
        public CONTRACT_DESC_TAKEOVER Contr_dec_tr_Obj;
        public double OrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public short BookType;
        public short Buy_SellIndicator;
        public int DisclosedVolume;
        public int DisclosedVolumeRemaining;
        public int TotalVolumeRemaining;
        public int Volume;
        public int VolumeFilledToday;
        public int Price;
        public int GoodTillDate;
        public int EntryDateTime;
        public int LastModified;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public short BranchId;
        public int TraderId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        public byte Open_Close;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Settlor;
        public short Pro_ClientIndicator;
        public ADDITIONAL_ORDER_FLAGS obj_add_order_flg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] filler;
        public double nnffield;
    }

    /// <summary>
    /// Reply to a trimmed order request (20073 / 20074 / 20075 ...): order number at 56, NNF field at 148.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_OE_RESPONSE_TR
    {
        /// <summary>
        /// 156 bytes. Unlike the requests, it carries LogTime 2, UserId 6, ErrorCode 10, an 8-byte
        /// TimeStamp1 at 12 and a 1-byte TimeStamp2 at 20, so TokenNo lands at 24, the contract at
        /// 28 and Price at 98.
        /// </summary>
        public short TransactionCode;
        public int LogTime;
        public int UserId;
        public short ErrorCode;
        public double TimeStamp1;
        public byte TimeStamp2;
        public byte Modified_CancelledBy;
        public short ReasonCode;
        public int TokenNo;
        public CONTRACT_DESC_TAKEOVER Contr_dec_tr_Obj;
        public byte CloseoutFlag;
        public byte OrderType;
        public double OrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public short BookType;
        public short Buy_SellIndicator;
        public int DisclosedVolume;
        public int DisclosedVolumeRemaining;
        public int TotalVolumeRemaining;
        public int Volume;
        public int VolumeFilledToday;
        public int Price;
        public int GoodTillDate;
        public int EntryDateTime;
        public int LastModified;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public short BranchId;
        public int TraderId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        public byte Open_Close;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Settlor;
        public short Pro_ClientIndicator;
        public ADDITIONAL_ORDER_FLAGS obj_add_order_flg;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] filler;
        public double NnfField;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SPD_LEG_INFO
    {
        /// <summary>
        /// 84 bytes: token 0, contract 4, Reserved 32, BuySell2 44, Volume2 58, Price2 66,
        /// OpenClose2 80, Filler 82.
        /// </summary>
        public int token;
        public CONTRACT_DESC ms_oe_obj;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Reserved;
        public short BuySell2;
        public int DisclosedVol2;
        public int DisclosedVolRemaining2;
        public int TotalVolRemaining2;
        public int Volume2;
        public int VolumeFilledToday2;
        public int Price2;
        public int TriggerPrice2;
        public int MinFillAon2;
        public ST_ORDER_FLAGS st_ord_flg_obj2;
        public byte OpenClose2;
        public ADDITIONAL_ORDER_FLAGS objadd;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] Filler;
    }

    /// <summary>
    /// Spread, two-leg and three-leg orders (2100 / 2102 / 2104 and their replies), 404 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SPD_OE_REQUEST
    {
        /// <summary>
        /// Up to BrokerId1 at 172 the offsets equal MS_OE_REQUEST's, with the ten bytes at 86
        /// declared as one reserved array. Reserved5 is 8 bytes shorter than cOrdFiller, so
        /// OpenClose1 is at 193 and NnfField at 216, not 201 and 224.
        /// </summary>
        public Message_Header header_obj;
        public byte ParticipantType1;
        public byte Reserved1;
        public short CompetitorPeriod1;
        public short SolicitorPeriod1;
        public byte ModCxlBy1;
        public byte Reserved2;
        public short ReasonCode1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] Reserved3;
        public int Token1;
        public CONTRACT_DESC ms_oe_obj;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Reserved4;
        public short OrderType1;
        public double OrderNumber1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber1;
        public short BookType1;
        public short BuySell1;
        public int DisclosedVol1;
        public int DisclosedVolRemaining1;
        public int TotalVolRemaining1;
        public int Volume1;
        public int VolumeFilledToday1;
        public int Price1;
        public int TriggerPrice1;
        public int GoodTillDate1;
        public int EntryDateTime1;
        public int MinFillAon1;
        public int LastModified1;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public short BranchId1;
        public int TraderId1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] Reserved5;
        public byte OpenClose1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] Settlor1;
        public short ProClient1;
        public short SettlementPeriod1;
        public ADDITIONAL_ORDER_FLAGS obj_add_order_flg;
        public byte GiveupFlag1;
        public int Filler;
        public double NnfField;
        public double MktReplay;
        /// <summary>
        /// PriceDiff at 232, then the two 84-byte legs at 236 and 320, giving 404.
        /// </summary>
        public int PriceDiff;
        public MS_SPD_LEG_INFO leg2;
        public MS_SPD_LEG_INFO leg3;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PRICE_VOL_MOD
    {
        /// <summary>
        /// 68 bytes: TokenNo 40, Trader_ID 44, OrderNumber 48, LastModified 56, Price 60, Volume
        /// 64.
        /// </summary>
        public Message_Header header_obj;
        public int TokenNo;
        public int Trader_ID;
        public double OrderNumber;
        public int LastModified;
        public int Price;
        public int Volume;
    }

    /// <summary>
    /// Trade confirmation (2222).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_TRADE_CONFIRM
    {
        /// <summary>
        /// 135 bytes: ResponseOrderNumber 40, AccountNumber 58, BuySellIndicator 68, Price 86,
        /// FillNumber 96, FillQuantity 100, FillPrice 104, CounterTraderOrderNumber 118, Token 131.
        /// </summary>
        public Message_Header header_obj;
        public double ResponseOrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        public byte Reserved;
        public int TraderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public short BuySellIndicator;
        public int OriginalVolume;
        public int DisclosedVolume;
        public int RemainingVolume;
        public int DisclosedVolumeRemaining;
        public int Price;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public int GoodTillDate;
        public int FillNumber;
        public int FillQuantity;
        public int FillPrice;
        public int VolumeFilledToday;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ActivityType;
        public int ActivityTime;
        public double CounterTraderOrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] CounterBrokerId;
        public int Token;
    }

    /// <summary>
    /// Trade confirmation in the trimmed protocol (20222): order number at 34.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_TRADE_CONFIRM_TR
    {
        /// <summary>
        /// 129 bytes. Its 34-byte prefix is 6 bytes shorter than Message_Header, so every field
        /// from ResponseOrderNumber on sits 6 bytes earlier than in MS_TRADE_CONFIRM: for example,
        /// FillQuantity is at 94 and Token at 125.
        /// </summary>
        public short TransactionCode;
        public int LogTime;
        public int TraderId;
        public double Timestamp;
        public double Timestamp1;
        public double Timestamp2;
        public double ResponseOrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        public byte Reserved;
        public int TraderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public short BuySellIndicator;
        public int OriginalVolume;
        public int DisclosedVolume;
        public int RemainingVolume;
        public int DisclosedVolumeRemaining;
        public int Price;
        public ST_ORDER_FLAGS st_ord_flg_obj;
        public int GoodTillDate;
        public int FillNumber;
        public int FillQuantity;
        public int FillPrice;
        public int VolumeFilledToday;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] ActivityType;
        public int ActivityTime;
        public double CounterTraderOrderNumber;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] CounterBrokerId;
        public int Token;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EX_PL_INFO
    {
        /// <summary>
        /// 89 bytes: ExplNumber 0, Token 8, the contract fields from 12 to 40 in CONTRACT_DESC's
        /// order, ExplFlag 40, MarketType 42, AccountNumber 44, Quantity 54, TraderId 68, BrokerId
        /// 72, ParticipantId 77.
        /// </summary>
        public double ExplNumber;
        public int Token;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] InstrumentName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] Symbol;
        public int ExpiryDate;
        public int StrikePrice;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] OptionType;
        public short CALevel;
        public short ExplFlag;
        public short MarketType;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] AccountNumber;
        public int Quantity;
        public short ProCLi;
        public short ExerciseType;
        public int EntryDateTime;
        public short BranchId;
        public int TraderId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public byte[] BrokerId;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
        public byte[] ParticipantId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EX_PL_REQUEST
    {
        /// <summary>
        /// 131 bytes: ReasonCode 40, then the 89-byte info at 42.
        /// </summary>
        public Message_Header header_obj;
        public short ReasonCode;
        public EX_PL_INFO obj_explinfo;
    }

    // Replies kept in Holder.HolderDownload by transaction code; only the header is read.

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_TRADE_INQ_DATA { public Message_Header header_obj; }

    /// <summary>
    /// Each of these is 40 bytes. Reading one from a longer reply copies only the header and
    /// ignores the body.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_USER_ORDER_VAL_LIMIT_DATA { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DEALER_ORD_LMT { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SPD_ORD_LMT { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MKT_IDX_RPT_DATA { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct IND_IDX_RPT_DATA { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SECT_IDX_RPT_DATA { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_RP_HDR { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_TRADER_INT_MSG { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_BCAST_MESSAGE { public Message_Header header_obj; }

    // Local-database and download records; read and passed over.

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_DOWNLOAD_INDEX { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_DOWNLOAD_INDEX_MAP { public Message_Header header_obj; }

    /// <summary>
    /// Serializing any of these header-only records produces just the 40-byte header, with no body.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SECURITY_UPDATE_INFO { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PARTICIPANT_UPDATE_INFO { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_SECURITY_STATUS_UPDATE_INFO { public Message_Header header_obj; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MS_INSTRUMENT_UPDATE_INFO { public Message_Header header_obj; }
}
