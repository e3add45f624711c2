/*
 * Lists the codes used by both protocols: the client protocol's message types, strategy kinds,
 * sides and login results, and the exchange's session, download and error codes. Every enum here
 * is backed by short, matching the two-byte fields in the structs, so a field that has been read
 * casts directly to its enum.
 */
namespace Structure
{
    /// <summary>
    /// Client protocol message types; the first two bytes of every client message.
    /// </summary>
    public enum MessageType : short
    {
        login = 1,
        logres = 2,
        order = 3,
        modorder = 4,
        cancelall = 5,
        cancelorder = 6,
        startstrategy = 7,
        stopstrategy = 8,
        updatestrategy = 9,
        deletestrategy = 10,
        aoOrderModCancel = 11,
        hrtbitclient = 12,
        hrtbitserver = 13,
        HEARTBEAT = 14,
        CONFIRMATION_OUT = 15,
        reject = 16,
        REJECT_ORDER = 17,
        LoginAdmin = 18,
        LogOutClient = 19,
        OrderAdmin = 20,
        TAP_SERVER_SIGN_IN_INFO = 21,
        NNFServerWebClientHeartBeat = 22
    }

    public enum STGTYPE : short
    {
        /// <summary>
        /// The type of C_SignIn.StgType.
        /// </summary>
        AUTO_CLIENT = 1,
        AUTO_IOC = 2
    }

    public enum BUYSELL : short
    {
        /// <summary>
        /// NONE is 0, which is also the value of a zeroed field.
        /// </summary>
        NONE = 0,
        BUY = 1,
        SELL = 2
    }

    public enum LogInStatus : short
    {
        Login = 201,
        LogOut = 202,
        UsrNtExist = 203,
        changepassword = 204,
        Process_Shutdown = 205,
        AlreadyLogIn = 206
    }

    /// <summary>
    /// Exchange transaction codes of the session, download and local-database messages.
    /// </summary>
    public enum DownloadType : short
    {
        /// <summary>
        /// Has the same value, 1601, as TransactionCodes.QueryConnectTradingSystemOut, so a code of
        /// 1601 matches both. SessionData stores the system-information reply under this value.
        /// </summary>
        SYSTEM_INFORMATION_OUT = 1601,
        EXCH_PORTF_OUT = 1776,
        SIGN_ON_REQUEST_OUT = 2301,
        SIGN_OFF_REQUEST_OUT = 2321,
        DOWNLOAD_REQUEST = 7000,
        /// <summary>
        /// The header, data and trailer records of a download step by ten from 7011.
        /// </summary>
        HEADER_RECORD = 7011,
        DOWNLOAD_RECORD = 7021,
        TRAILER_RECORD = 7031,
        UPDATE_LOCALDB_IN = 7300,
        UPDATE_LOCALDB = 7304,
        BCAST_SECURITY_MSTR_CHG = 7305,
        BCAST_PART_MSTR_CHG = 7306,
        UPDATE_LOCALDB_HEADER = 7307,
        UPDATE_LOCALDB_TRAILER = 7308,
        BCAST_SECURITY_STATUS_CHG = 7320,
        PARTIAL_SYSTEM_INFORMATION = 7321,
        BCAST_INSTR_MSTR_CHG = 7324,
        BCAST_INDEX_MSTR_CHG = 7325,
        BCAST_INDEX_MAP_TABLE = 7326
    }

    public enum TransactionCodes : short
    {
        QueryConnectTradingSystemOut = 1601,
        /// <summary>
        /// The invitation message: a count of further packets the exchange will take.
        /// </summary>
        SequenceCheck = 15000
    }
}

namespace Structure.Enums
{
    public enum Error_Codes : short
    {
        /// <summary>
        /// These values in the 16000s fit the short ErrorCode of Message_Header.
        /// </summary>
        alreadysignedon = 16004,
        invalidsignon = 16006,
        signonrestricted = 16019,
        passwordexpired = 16053
    }

    public enum MarketStatus : short
    {
        /// <summary>
        /// Four values, 0 to 3, each the width of a short.
        /// </summary>
        PreOpen = 0,
        Open = 1,
        Closed = 2,
        PreOpenEnded = 3
    }
}
