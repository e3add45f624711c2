/*
 * Process-wide static store of thread-safe dictionaries and queues that different parts of the
 * server share without extra locking. AutoClient.QueueOrder enqueues raw order packets on
 * _OrderQueue, and ConcurrentQueue hands them out in first-in, first-out order.
 */
using Structure;
using System.Collections.Concurrent;

namespace NNFServer
{
    public sealed class Holder
    {
        public static ConcurrentDictionary<short, object> HolderDownload = new ConcurrentDictionary<short, object>();
        public static ConcurrentDictionary<int, PORTFOLIO_DATA> HolderPortfolio = new ConcurrentDictionary<int, PORTFOLIO_DATA>();
        public static ConcurrentDictionary<long, StrategyRunUp> holderClient = new ConcurrentDictionary<long, StrategyRunUp>();
        public static ConcurrentDictionary<double, long> holderOrderNNf = new ConcurrentDictionary<double, long>();
        public static ConcurrentDictionary<long, int> clintMsgCount = new ConcurrentDictionary<long, int>();
        /// <summary>
        /// Holds copies trimmed to the size the native callback reported, including the 136-byte
        /// packets that AutoClient alters.
        /// </summary>
        public static ConcurrentQueue<byte[]> _OrderQueue = new ConcurrentQueue<byte[]>();
        public static ConcurrentQueue<byte[]> _OrderQueueMkt = new ConcurrentQueue<byte[]>();
        public static ConcurrentQueue<byte[]> _OrderClientQueue = new ConcurrentQueue<byte[]>();
        public static ConcurrentQueue<byte[]> _LogQueueBuff = new ConcurrentQueue<byte[]>();
        public static ConcurrentQueue<string> _LogQueueStr = new ConcurrentQueue<string>();
    }
}
