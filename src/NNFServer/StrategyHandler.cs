/*
 * Singleton nanomsg publisher bound to Global's in-process address. It sends messages to strategy
 * subscribers behind an eight-byte topic built from the message type and the client id.
 */
using NNanomsg.Protocols;
using Structure;
using System;
using System.Linq;

namespace NNFServer
{
    public class StrategyHandler : IDisposable
    {
        private StrategyHandler()
        {
            try
            {
                PubStrategy = new PublishSocket();
                PubStrategy.Bind(Global.Instance.InProcAddress);
                Console.WriteLine("StrategyHandler InProcAddress: " + Global.Instance.InProcAddress);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception Raise in StrategyHandler: " + ex.StackTrace);
                throw;
            }
        }

        public static StrategyHandler Instance
        {
            get
            {
                return instance;
            }
        }

        public void PushToStrategy(MessageType _conversationenum, long CID, byte[] data)
        {
            lock (this)
            {
                // The topic is the decimal text of the type followed by the id, read back as a
                // long: type 3 and CID 1000 give "31000", sent as its 8 bytes in machine order,
                // then data. A text beyond the long range makes Convert.ToInt64 throw.
                PubStrategy.SendImmediate(BitConverter.GetBytes(Convert.ToInt64(((short)_conversationenum) + "" + CID)).Concat(data).ToArray());
            }        
        }

        private static readonly StrategyHandler instance = new StrategyHandler();

        /*Define Broad cast Socket to public data messages*/
        PublishSocket PubStrategy;

        public void Dispose()
        {
            if (PubStrategy != null)
            { PubStrategy.Dispose(); PubStrategy = null; }
        }
    }
}
