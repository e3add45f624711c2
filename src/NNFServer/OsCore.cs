/*
 * Keeps the single TCP socket to the exchange's trading server in static fields, together with the
 * last error, so every instance and subclass shares one connection. CreateSocket replaces the
 * socket and records any failure in LastError and Exceptionthrown, which GetLastError reads back.
 * CreateIpEndPoint builds the endpoint to connect to. The nested TransactionCode enum gives names
 * to the NNF codes that the requests and replies carry.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace NNFServer
{
    /// <summary>
    /// The socket to the exchange's trading server, shared by the sign-in, sender and receiver,
    /// and the last error seen on it.
    /// </summary>
    class OsCore
    {
        /// <summary>
        /// Static, so a socket created through one instance replaces it for all of them.
        /// CreateSocket only creates it; it is not connected here.
        /// </summary>
        internal static Socket Connectionsocket;
        internal static bool Exceptionthrown;
        internal static string LastError;

        public string GetLastError()
        {
            return LastError;
        }

        /// <summary>
        /// Replaces the shared socket with a new TCP socket; false, with LastError set, if none can be made.
        /// </summary>
        protected bool CreateSocket(string cmdstring)
        {
            try
            {
                Connectionsocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                return true;
            }
            catch (Exception ex)
            {
                // The exception is recorded rather than rethrown, so a caller has to check for
                // false and then read GetLastError.
                Exceptionthrown = true; LastError = ex.Message;
                return false;
            }
        }

        protected IPEndPoint CreateIpEndPoint(string ip, int port)
        {
            // IPAddress.Parse throws on a malformed address, and nothing here records that in
            // LastError.
            return new IPEndPoint(IPAddress.Parse(ip), port);
        }

        /// <summary>
        /// NNF transaction codes of the requests the program sends and the replies and broadcasts it reads.
        /// </summary>
        internal enum TransactionCode : short
        {
            /// <summary>
            /// Backed by short to match the two-byte TransactionCode of Message_Header, so a
            /// header's code casts directly to this enum.
            /// </summary>
            SYSTEM_INFORMATION = 1600,
            RPRT_MARKET_STATS_OUT_RPT = 1833,
            BOARD_LOT_IN = 2000,
            PRICE_CONFIRMATION = 2012,
            PRICE_VOL_MOD = 2013,
            ORDER_MOD_IN = 2040,
            ORDER_MOD_REJ_OUT = 2042,
            KILL_SWITCH_IN = 2062,
            ORDER_CANCEL_IN = 2070,
            ORDER_CXL_REJ_OUT = 2072,
            ORDER_CONFIRMATION_OUT = 2073,
            ORDER_MOD_CONFIRM_OUT = 2074,
            ORDER_CANCEL_CONFIRM_OUT = 2075,
            /// <summary>
            /// The spread entries step by two: 2100 for a spread, 2102 for two legs and 2104 for
            /// three legs. All three use the MS_SPD_OE_REQUEST layout.
            /// </summary>
            SP_BOARD_LOT_IN = 2100,
            TWOLEG_BOARD_LOT_IN = 2102,
            THROWEG_BOARD_LOT_IN = 2104,
            SP_ORDER_CANCEL_IN = 2106,
            SP_ORDER_MOD_IN = 2118,
            SP_ORDER_CONFIRMATION = 2124,
            TWOL_ORDER_CONFIRMATION = 2125,
            THRL_ORDER_CONFIRMATION = 2126,
            SP_ORDER_CXL_REJ_OUT = 2127,
            SP_ORDER_CXL_CONFIRMATION = 2130,
            TWOL_ORDER_CXL_CONFIRMATION = 2131,
            THRL_ORDER_CXL_CONFIRMATION = 2132,
            SP_ORDER_MOD_REJ_OUT = 2133,
            SP_ORDER_MOD_CON_OUT = 2136,
            SP_ORDER_ERROR_out = 2154,
            TWOL_ORDER_ERROR = 2155,
            THRL_ORDER_ERROR = 2156,
            FREEZE_TO_CONTROL = 2170,
            ON_STOP_NOTIFICATION = 2212,
            TRADE_CONFIRMATION_OUT = 2222,
            TRADE_ERROR = 2223,
            ORDER_ERROR_OUT = 2231,
            TRADE_CANCEL_OUT = 2282,
            /// <summary>
            /// Sign_On and Sign_Off, like SYSTEM_INFORMATION, are one below their replies in
            /// DownloadType: 2301, 2321 and 1601.
            /// </summary>
            Sign_On = 2300,
            Sign_Off = 2320,
            EX_PL_ENTRY_IN = 4000,
            EX_PL_ENTRY_OUT = 4001,
            EX_PL_CONFIRMATION = 4002,
            EX_PL_MOD_IN = 4005,
            EX_PL_MOD_CONFIRMATION = 4007,
            EX_PL_CXL_IN = 4008,
            EX_PL_CXL_OUT = 4009,
            EX_PL_CXL_CONFIRMATION = 4010,
            TRADE_MOD_IN = 5445,
            SECURITY_OPEN_PRICE = 6013,
            BCAST_JRNL_VCT_MSG = 6501,
            BC_OPEN_MESSAGE = 6511,
            BC_CLOSE_MESSAGE = 6521,
            BC_PREOPEN_SHUTDOWN_MSG = 6531,
            BC_CIRCUIT_CHECK = 6541,
            BC_NORMAL_MKT_PREOPEN_ENDED = 6571,
            NEG_ORDER_BY_CPID = 6583,
            MKT_MVMT_CM_OI_IN = 7130,
            BCAST_MBO_MBP_UPDATE = 7200,
            BCAST_MW_ROUND_ROBIN = 7201,
            BCAST_TICKER_AND_MKT_INDEX = 7202,
            BCAST_INDUSTRY_INDEX_UPDATE = 7203,
            BCAST_SYSTEM_INFORMATION_OUT = 7206,
            BCAST_ONLY_MBP = 7208,
            BCAST_SECURITY_STATUS_CHG_PREOPEN = 7210,
            BCAST_SPD_MBP_DELTA = 7211,
            BATCH_ORDER_CANCEL = 9002,
            BCAST_TURNOVER_EXCEEDED = 9010,
            BROADCAST_BROKER_REACTIVATED = 9011,
            /// <summary>
            /// Each trimmed code is the regular code plus 18000. BOARD_LOT_IN 2000 becomes 20000,
            /// and TRADE_CONFIRMATION_OUT 2222 becomes 20222. These go with the _TR structs.
            /// </summary>
            BOARD_LOT_IN_TR = 20000,
            PRICE_CONFIRMATION_TR = 20012,
            ORDER_MOD_IN_TR = 20040,
            ORDER_MOD_REJECT_TR = 20042,
            ORDER_CANCEL_IN_TR = 20070,
            ORDER_CANCEL_REJECT_TR = 20072,
            ORDER_CONFIRMATION_TR = 20073,
            ORDER_MOD_CONFIRMATION_TR = 20074,
            ORDER_CXL_CONFIRMATION_TR = 20075,
            TRADE_CONFIRMATION_TR = 20222,
            ORDER_ERROR_TR = 20231
        }
    }
}
