/*
 * Drives the order-book code three ways: directly through Packet_recieverc with hand-built binary
 * messages, end to end through the data server fed by a FeedServer.Feed and read back on the
 * broadcast bus and through a UDP_Reciever subscription, and through RecoveryClass replaying a
 * range from the feed's recovery port. Order and Trade serialize the wire structs with msg_len set
 * to the struct's marshaled size. Prices checks best bid, best ask and last traded price in one
 * assertion.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Data.Sigleton;
using Hash_table;
using Packet_Reciever;
using Structure;
using Xunit;

namespace NNFServer.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Signed in first, as the operator does: the data server's loops hold pool threads, and
        /// the sign-in gives its receiver two seconds to start.
        /// </summary>
        public DataTests()
        {
            Assert.True(Session.SignedIn);
        }

        /// <summary>
        /// msgType carries the action ('N', 'M' and 'X' below add, re-price and remove an order, as
        /// the traces show) and OrderType the side, 'B' or 'S'.
        /// </summary>
        private static byte[] Order(char type, int token, double id, char side, int price, int quantity)
        {
            return DataPacket.RawSerialize(new strOrderMessage
            {
                GlobalHeader = new strStreamHeader { msg_len = (short)Marshal.SizeOf(typeof(strOrderMessage)) },
                msgType = (byte)type, Token = token, OrderId = id, OrderType = (byte)side, Price = price, Quantity = quantity
            });
        }

        private static byte[] Trade(int token, double buy, double sell, int price, int quantity)
        {
            return DataPacket.RawSerialize(new strTradeMessage
            {
                GlobalHeader = new strStreamHeader { msg_len = (short)Marshal.SizeOf(typeof(strTradeMessage)) },
                msgType = (byte)'T', Token = token, BuyOrderId = buy, SellOrderId = sell, TradePrice = price, TradeQuantity = quantity
            });
        }

        private static void Prices(FinalPrice price, int bid, int ask, int ltp)
        {
            // Comparing the three as one array makes a failure print all of them, not only the
            // first that differs.
            Assert.Equal(new[] { bid, ask, ltp }, new[] { price.MAXBID, price.MINASK, price.LTP });
        }

        [Fact]
        public void BookGivesBestBidBestAskAndLastTradeAfterEachMessage()
        {
            var book = new Packet_recieverc();
            // Bids 100 then 105 make 105 best. Asks 120 then 115 make 115 best. 'M' moves order 2
            // to 95, so order 1 at 100 leads. Removing order 1 leaves 95.
            Prices(book.processd_Request(Order('N', 41001, 1, 'B', 100, 10)), 100, 0, 0);
            Prices(book.processd_Request(Order('N', 41001, 2, 'B', 105, 5)), 105, 0, 0);
            Prices(book.processd_Request(Order('N', 41001, 3, 'S', 120, 8)), 105, 120, 0);
            Prices(book.processd_Request(Order('N', 41001, 4, 'S', 115, 4)), 105, 115, 0);
            Prices(book.processd_Request(Order('M', 41001, 2, 'B', 95, 5)), 100, 115, 0);
            Prices(book.processd_Request(Order('X', 41001, 1, 'B', 100, 10)), 95, 115, 0);
            // Buy 2 (5 left) meets sell 4 (4): sell 4 is filled and leaves, so the ask goes back
            // to 120, and buy 2 keeps 1.
            Prices(book.processd_Request(Trade(41001, 2, 4, 110, 4)), 95, 120, 110);
            // Buy 2's last unit trades against sell 3, so the bid side is empty (0) and sell 3
            // keeps 7 at 120.
            Prices(book.processd_Request(Trade(41001, 2, 3, 112, 1)), 0, 120, 112);
            // An unknown message type gives a price with token 0.
            Assert.Equal(0, book.processd_Request(Order('Z', 41001, 5, 'B', 1, 1)).Token);
        }

        [Fact]
        public void DataServerTakesTheStreamInOrderAndMovesOnPastAGap()
        {
            // The same broadcast address feeds both the UDP_Reciever and the raw prices
            // subscriber.
            var bcast = DataServer.ReadSetting("BCAST");
            Assert.NotNull(ClientHandler.Instance);
            // This is filtered on the heartbeat type's two bytes and read at the end of the test.
            var clients = Bus.Subscriber("tcp://127.0.0.1:" + Global.Instance.ClientConPubPort, BitConverter.GetBytes((short)MessageType.HEARTBEAT));
            var server = new DataServer();
            server.StartDataServer(1);
            var udp = new UDP_Reciever(bcast);
            udp.UDPReciever();
            // A subscriber's handler sees each price in order of arrival, even after it failed once.
            var seen = new System.Collections.Generic.List<int[]>();
            udp.Subscribe = 41002;
            udp.OnDataArrived += (sender, e) =>
            {
                lock (seen)
                    seen.Add(new[] { e.Parameter.MAXBID, e.Parameter.MINASK, e.Parameter.LTP });
                // Throwing on the first call checks that a failing handler does not stop later
                // deliveries. seen must still reach four entries.
                if (seen.Count == 1)
                    throw new InvalidOperationException("handler failed");
            };
            var prices = Bus.Subscriber(bcast, new byte[0]);
            // Skip = 3 drops the third message sent. Order 3 at 105 never shows in a later bid.
            var feed = new FeedServer.Feed(DataServer.ReadSetting("1"), Convert.ToInt32(DataServer.ReadSetting("PORT1")), 1, 10791) { Skip = 3 };
            // Prices in order of arrival by token; the gap's marker and the next price may come
            // in either order.
            var passed = new System.Collections.Generic.List<byte[]>();
            Func<int, FinalPrice> next = token =>
            {
                // Parked messages are searched first, so a price read while waiting for another
                // token is not lost.
                var message = passed.FirstOrDefault(m => BitConverter.ToInt32(m, 0) == token);
                while (message == null)
                {
                    var arrived = Bus.Next(prices, m => true, 20000);
                    Assert.True(arrived != null, "no price of " + token);
                    if (BitConverter.ToInt32(arrived, 0) == token)
                        message = arrived;
                    else
                        passed.Add(arrived);
                }
                passed.Remove(message);
                // The first four bytes are the token. The rest is the FinalPrice.
                return (FinalPrice)DataPacket.RawDeserialize(message.Skip(4).ToArray(), typeof(FinalPrice));
            };
            try
            {
                Assert.Single(Hash_Table.dataItems);
                feed.Send("N 41002 1 B 100 10");
                Prices(next(41002), 100, 0, 0);
                feed.Send("N 41002 2 S 110 5");
                Prices(next(41002), 100, 110, 0);
                feed.Send("N 41002 3 B 105 1");
                feed.Send("T 41002 1 2 108 5");
                next(111);
                // The trade buys 5 of order 1 (10 to 5) and fills sell 2, so the bid stays 100,
                // the ask drops to 0 and the last price is 108. Had order 3 arrived, the bid would
                // read 105.
                Prices(next(41002), 100, 0, 108);
                feed.Send("X 41002 1 B 100 10");
                // Removing order 1 empties the bid side.
                Prices(next(41002), 0, 0, 108);
                Assert.True(System.Threading.SpinWait.SpinUntil(() => seen.Count == 4, 20000));
                Assert.Equal(new[] { new[] { 100, 0, 0 }, new[] { 100, 110, 0 }, new[] { 100, 0, 108 }, new[] { 0, 0, 108 } }, seen);

                var heartbeat = Bus.Next(clients, m => true, 10000);
                // The 10-byte bus prefix is skipped before the HeartBeatInfo. This test expects it
                // to report dataStatus false.
                Assert.False(((HeartBeatInfo)DataPacket.RawDeserialize(heartbeat.Skip(10).ToArray(), typeof(HeartBeatInfo))).dataStatus);
            }
            finally
            {
                // Stopping everything in finally means a failed assert does not leave server loops
                // and sockets held for the later tests in this process.
                server.StopDataServer();
                udp.Dispose();
                feed.Stop();
                prices.Dispose();
                clients.Dispose();
            }
        }

        [Fact]
        public void RecoveryProcessesTheAskedRangeAndNothingOnARefusal()
        {
            var feed = new FeedServer.Feed(DataServer.ReadSetting("1"), 17749, 1, Convert.ToInt32(DataServer.ReadSetting("RecoveryPort")));
            feed.StartRecovery();
            try
            {
                feed.Send("N 41003 1 B 200 1");
                feed.Send("N 41003 2 S 210 1");
                feed.Send("T 41003 1 2 205 1");
                // Three messages were sent. The range 2 to 9 returns 0 and nothing is processed,
                // while 1 to 3 returns all 3.
                Assert.Equal(0, new RecoveryClass().RecoverData(1, 2, 9));
                Assert.Equal(3, new RecoveryClass().RecoverData(1, 1, 3));
                // A fresh Packet_recieverc already sees the recovered book: buy 1 and sell 2 were
                // filled, so the bid is the new 190, the ask is 0 and the last price is 205. The
                // book state does not belong to one instance.
                Prices(new Packet_recieverc().processd_Request(Order('N', 41003, 3, 'B', 190, 1)), 190, 0, 205);
            }
            finally
            {
                feed.Stop();
            }
        }
    }
}
