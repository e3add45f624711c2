using System;
using System.Diagnostics;
using System.Threading;
using NNanomsg.Protocols;

namespace NNFServer.Tests
{
    /// <summary>
    /// A client's REQ socket, which the program itself never opens.
    /// </summary>
    public class RequestSocket : NanomsgSocketBase
    {
        public RequestSocket() : base(48) { }
    }

    public static class Bus
    {
        public static SubscribeSocket Subscriber(string address, byte[] topic)
        {
            var socket = new SubscribeSocket();
            socket.Subscribe(topic);
            socket.Connect(address);
            Thread.Sleep(300);
            return socket;
        }

        /// <summary>
        /// The next message that passes the filter within the time, or null.
        /// </summary>
        public static byte[] Next(NanomsgSocketBase socket, Func<byte[], bool> filter, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                var message = socket.ReceiveImmediate();
                if (message == null)
                    Thread.Sleep(5);
                else if (filter(message))
                    return message;
            }
            return null;
        }
    }
}
