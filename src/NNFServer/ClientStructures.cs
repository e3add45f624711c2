using System;
using Structure;

namespace NNFServer
{
	// NFToken and HBeat defined here

	public struct NFToken
	{
		internal int NEARTOKEN;
		internal int FARTOKEN;
		internal int PFNUMBER;
		internal int BLQ;
		/// <summary>
		/// True when the token pair is subscribed to market data.
		/// </summary>
		internal bool IsSubscribe;
	}

    public struct HBeat
    {
        /// <summary>
        /// key holds the client id the heartbeat entry belongs to.
        /// </summary>
        public long key;
        public StrategyRunUp Value;
    }

    internal struct TokenPartnerDetails
    {
        internal Contract_File CF;
        internal FinalPrice FP;
        internal int PartnerLeg;
        internal int PortfolioName;
        internal bool PrimeToken;
        internal object STGDetail;
    }
    /// <summary>
    /// Orders Statsses 
    /// </summary>
    public enum OrderStatus : int
    {
        NONE = 0X00,
        PENDING = 0X01,
        REPLACED = 0X02,
        OPEN = 0X03,
        CANCEL = 0X04,
        REJECTED = 0X05,
        TRADE = 0X06
    }

    /// <summary>
    /// Enum to define order type
    /// </summary>
    public enum OrderType : int
    {
        DAY = 0X00,
        DAYMOD = 0X01,
        DAYSL = 0X02,
        DAYSLMOD = 0X03,
        IOC = 0X04,
    }

    /// <summary>
    /// Ennum to define limit/market order
    /// </summary>
    public enum _orderType : int
    {
        LIMIT = 0x00,
        MARKET = 0X01
    }
    

    public struct StrategyRunUp
    {
        internal STGTYPE stgtype;
        internal long ClientIdManual;
        internal bool logInstatus;
        /// <summary>
        /// lastHB records the latest heartbeat time for this strategy.
        /// </summary>
        internal DateTime lastHB;
        internal object _objStg;
    }

    /// <summary>
    /// Struct to store Userid and status to capture its Hbeat
    /// </summary>
    public struct User
    {
        public string CId;
        public bool status;
        /// <summary>
        /// lastHB records when this user's heartbeat was last seen.
        /// </summary>
        public DateTime lastHB;
    }
}
