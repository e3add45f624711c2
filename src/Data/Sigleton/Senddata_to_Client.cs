/*
 * Owns one process-wide nanomsg publish socket behind a singleton. InitConnect binds it, Publisher
 * sends token-prefixed messages and CloseAll disposes it. All three lock the same instance, so a
 * send never overlaps a bind or a close.
 */
using NNanomsg.Protocols;
using System;
using System.Linq;

namespace Data.Sigleton
{
    /// <summary>
    /// Publishes prices to subscribers; each message starts with the token's four bytes, the
    /// prefix subscribers filter on.
    /// </summary>
    public sealed class Senddata_to_Client
    {
        private static readonly Senddata_to_Client instance = new Senddata_to_Client();
        private PublishSocket _publisher;

        private Senddata_to_Client()
        {
        }

        public static Senddata_to_Client GetInstance
        {
            get
            {
                return instance;
            }
        }

        public void InitConnect(string address)
        {
            lock (this)
            {
                // Only the first bind takes effect. Later calls are ignored, even with another
                // address, until CloseAll clears the socket.
                if (_publisher == null)
                {
                    _publisher = new PublishSocket();
                    _publisher.Bind(address);
                    Console.WriteLine("Data publisher bound at " + address);
                }
            }
        }

        public void Publisher(int token, byte[] data)
        {
            lock (this)
            {
                // Before InitConnect, or after CloseAll, messages are dropped without an error.
                if (_publisher != null)
                {
                    // BitConverter writes the token in machine byte order. A 16-byte FinalPrice
                    // for token 5 goes out as 4 + 16 = 20 bytes.
                    _publisher.SendImmediate(BitConverter.GetBytes(token).Concat(data).ToArray());
                }
            }
        }

        public void CloseAll()
        {
            lock (this)
            {
                if (_publisher != null)
                {
                    _publisher.Dispose();
                    _publisher = null;
                }
            }
        }
    }
}
