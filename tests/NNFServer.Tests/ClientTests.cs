/*
 * Drives the program end to end as a trading client would. Each request goes out on a REQ socket
 * as a 2-byte message type, an 8-byte client id and a body. Replies come back on the program's PUB
 * socket with the same 10-byte prefix. Reply keeps every message it drains in an inbox and hands
 * out the first one that matches the type, the client id and an optional body filter, so replies
 * that come early or out of order wait for a later call. The order tests pass through the
 * TapServer exchange, which numbers, confirms and trades orders, and they also check the program's
 * own tables, Holder.holderClient and holder.HolderOrder. Client ids and Global.Instance settings
 * are shared beyond one test, so every client a test logs in is logged out again before it ends.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using NNanomsg.Protocols;
using Structure;
using Xunit;

namespace NNFServer.Tests
{
    /// <summary>
    /// A trading client as the program sees one: requests to its REP socket, replies read from
    /// its PUB socket, the exchange stand-in behind it.
    /// </summary>
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// REQ socket that carries this test instance's requests to the program; it is closed in
        /// Dispose.
        /// </summary>
        private readonly RequestSocket _requests = new RequestSocket();
        /// <summary>
        /// Subscribed with an empty topic, so it receives every reply the program publishes, for
        /// all clients.
        /// </summary>
        private readonly SubscribeSocket _replies;
        /// <summary>
        /// Replies drained from _replies that Reply has not yet claimed. They stay for the life of
        /// the test instance, so a reply that arrives before it is asked for is not lost.
        /// </summary>
        private readonly System.Collections.Generic.List<byte[]> _inbox = new System.Collections.Generic.List<byte[]>();

        /// <summary>
        /// Every test needs the program already signed in to the exchange. Bus.Subscriber waits 300
        /// ms after connecting, which gives the subscription time to be in place before the first
        /// request is sent.
        /// </summary>
        public ClientTests()
        {
            Assert.True(Session.SignedIn);
            _requests.Connect("tcp://127.0.0.1:" + Global.Instance.ClientConSubPort);
            _replies = Bus.Subscriber("tcp://127.0.0.1:" + Global.Instance.ClientConPubPort, new byte[0]);
        }

        public void Dispose()
        {
            _requests.Dispose();
            _replies.Dispose();
        }

        /// <summary>
        /// Frames a request as the program reads it: the message type as 2 bytes, the client id as
        /// 8, then the body. A byte array body is sent as it is; any other body is marshalled from
        /// its struct. For example, a login of client 111111100 is the logres code, that id, then a
        /// serialized C_SignIn.
        /// </summary>
        private void Request(MessageType type, long clientId, object body)
        {
            _requests.SendImmediate(BitConverter.GetBytes((short)type).Concat(BitConverter.GetBytes(clientId)).Concat(body as byte[] ?? DataPacket.RawSerialize(body)).ToArray());
        }

        /// <summary>
        /// The first reply, in order of arrival, of the type addressed to the client, as its
        /// body; replies passed over stay for later calls.
        /// </summary>
        private byte[] Reply(MessageType type, long clientId, Func<byte[], bool> filter = null, int milliseconds = 5000)
        {
            // A reply is wanted when its first 2 bytes are the type, the next 8 are the client id,
            // and the filter, if one is given, accepts the body after those 10 bytes.
            Func<byte[], bool> wanted = m => BitConverter.ToInt16(m, 0) == (short)type && BitConverter.ToInt64(m, 2) == clientId && (filter == null || filter(m.Skip(10).ToArray()));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // Each pass drains every waiting message into _inbox before searching. The do-while
            // makes at least one pass even with a zero time. On timeout the result is null, and
            // the callers turn that into an assertion failure.
            do
            {
                for (var message = _replies.ReceiveImmediate(); message != null; message = _replies.ReceiveImmediate())
                    _inbox.Add(message);
                var reply = _inbox.FirstOrDefault(wanted);
                if (reply != null)
                {
                    _inbox.Remove(reply);
                    return reply.Skip(10).ToArray();
                }
                Thread.Sleep(5);
            } while (watch.ElapsedMilliseconds < milliseconds);
            return null;
        }

        /// <summary>
        /// The login request and its reply both use the logres type, and the Status of the returned
        /// C_SignIn tells Login, AlreadyLogIn and the other outcomes apart.
        /// </summary>
        private C_SignIn LogIn(long clientId, STGTYPE type)
        {
            Request(MessageType.logres, clientId, new C_SignIn { TransectionCode = 2300, ClintId = clientId, StgType = type });
            return (C_SignIn)DataPacket.RawDeserialize(Reply(MessageType.logres, clientId), typeof(C_SignIn));
        }

        /// <summary>
        /// Order numbers and the NNF field pass through this conversion in two places: when they
        /// are read from a confirmation body and when they are written into an order sent as raw
        /// bytes. After conversion they match the keys in holder.HolderOrder.
        /// </summary>
        private static double Wire(double value)
        {
            return Logic.Instance.DoubleEndianChange(value);
        }

        /// <summary>
        /// Every lot request uses the same account and NIFTY index-future contract, with Open_Close
        /// set to 'O'. orderNo stays 0 for new entries and names the target order for modifications
        /// and cancellations.
        /// </summary>
        private static C_LotIN Lot(short code, long clientId, int token, short side, int volume, int price, double orderNo = 0)
        {
            return new C_LotIN
            {
                TransectionCode = code, ClintId = clientId, OrderNo = orderNo, TokenNo = token, Buy_SellIndicator = side, Volume = volume, Price = price, Open_Close = (byte)'O',
                AccountNumber = "ACC", contract_obj = new C_CONTRACT_DESC { InstrumentName = "FUTIDX", Symbol = "NIFTY", OptionType = "XX" }
            };
        }

        /// <summary>
        /// The first leg buys 50 of token 35001 at 1100. The second and third legs are the same
        /// sell of 50 of token 35002 at 1000, so one builder serves the one-, two- and three-leg
        /// spread codes.
        /// </summary>
        private static C_Spread_lot_In Spread(short code, long clientId, double orderNo = 0)
        {
            var contract = new C_CONTRACT_DESC { InstrumentName = "FUTIDX", Symbol = "NIFTY", OptionType = "XX" };
            var leg = new C_Spread_Leg { token = 35002, contract_obj = contract, BuySell2 = 2, Volume2 = 50, Price2 = 1000, OpenClose2 = (byte)'O', res = 2 };
            return new C_Spread_lot_In
            {
                TransectionCode = code, ClintId = clientId, OrderNo = orderNo, TokenNo = 35001, contract_obj = contract, AccountNumber = "ACC", Buy_SellIndicator = 1,
                Volume = 50, Price = 1100, Open_Close = (byte)'O', obj_leg2 = leg, obj_leg3 = leg
            };
        }

        /// <summary>
        /// The transaction code and order number of a CONFIRMATION_OUT in the regular or trimmed
        /// layout (by the transaction code's range), or of a spread.
        /// </summary>
        private static Tuple<short, double> Confirmation(byte[] body)
        {
            // The code is read in network byte order; HostToNetworkOrder reverses the bytes
            // exactly as NetworkToHostOrder would.
            short code = IPAddress.HostToNetworkOrder(BitConverter.ToInt16(body, 0));
            // Codes from 20000 up use the trimmed layout, with the order number at byte 56. Codes
            // 2100 to 2199 use the spread layout, and all other codes are read at byte 98. For
            // example, 20073 gives 56, 2124 and 2130 give the offset of OrderNumber1, and 2073
            // gives 98. For trade confirmations (2222 and 20222) the tests use only the code.
            int at = code >= 20000 ? 56 : code >= 2100 && code < 2200 ? (int)Marshal.OffsetOf(typeof(MS_SPD_OE_REQUEST), "OrderNumber1") : 98;
            return Tuple.Create(code, Wire(BitConverter.ToDouble(body, at)));
        }

        private Tuple<short, double> Confirmed(long clientId, short code)
        {
            // The filter picks the confirmation with this code for this client, so other messages
            // that arrive first, such as trade confirmations, stay in the inbox.
            var body = Reply(MessageType.CONFIRMATION_OUT, clientId, b => Confirmation(b).Item1 == code);
            Assert.True(body != null, "no confirmation " + code);
            return Confirmation(body);
        }

        /// <summary>
        /// An entry's order number once the program holds the order: the client hears of it
        /// just before the program records it, as a person would not notice.
        /// </summary>
        private double Entered(long clientId, short code)
        {
            var orderNo = Confirmed(clientId, code).Item2;
            // Waits up to 2000 ms for holder.HolderOrder to contain the number, so the
            // modification or cancellation that follows names an order the program already holds.
            Assert.True(SpinWait.SpinUntil(() => holder.HolderOrder.ContainsKey(orderNo), 2000));
            return orderNo;
        }

        [Fact]
        public void ClientsLogInOfBothTypesAndLogOutByRequestAndFromTheMenu()
        {
            // Login and logout notices to the admin id are plain ASCII: 'S' or 'U' followed by the
            // client id.
            var admin = Global.Instance.AdminId;
            Assert.Equal((short)LogInStatus.Login, LogIn(111111100, STGTYPE.AUTO_CLIENT).Status);
            Assert.Equal("S111111100", Encoding.ASCII.GetString(Reply(MessageType.LoginAdmin, admin)));
            Assert.IsType<AutoClient>(Holder.holderClient[111111100]._objStg);
            // A second login under a live session's id is refused and leaves that session alone.
            Assert.Equal((short)LogInStatus.AlreadyLogIn, LogIn(111111100, STGTYPE.AUTO_IOC).Status);
            Assert.IsType<AutoClient>(Holder.holderClient[111111100]._objStg);
            // A different id can log in alongside the first, and its strategy object follows the
            // type it requested.
            Assert.Equal((short)LogInStatus.Login, LogIn(222222100, STGTYPE.AUTO_IOC).Status);
            Assert.IsType<AutoIOC>(Holder.holderClient[222222100]._objStg);

            // Logout by request reuses the logres type with transaction code 2320.
            Request(MessageType.logres, 111111100, new C_SignIn { TransectionCode = 2320, ClintId = 111111100 });
            var logout = (C_SignIn)DataPacket.RawDeserialize(Reply(MessageType.logres, 111111100), typeof(C_SignIn));
            Assert.Equal((short)LogInStatus.LogOut, logout.Status);
            Assert.Equal("U111111100", Encoding.ASCII.GetString(Reply(MessageType.LogOutClient, admin)));

            // Here the program starts the logout itself. The client is told the given status,
            // Process_Shutdown in this case, and its entry leaves Holder.holderClient.
            ClientHandler.Instance.LogOutClient(222222100, LogInStatus.Process_Shutdown);
            Assert.Equal((short)LogInStatus.Process_Shutdown, ((C_SignIn)DataPacket.RawDeserialize(Reply(MessageType.logres, 222222100), typeof(C_SignIn))).Status);
            Assert.False(Holder.holderClient.ContainsKey(222222100));
        }

        [Fact]
        public void HeartbeatKeepsAClientLoggedInAndASilentOneIsLoggedOut()
        {
            // Global.Instance is shared by all tests, so the old interval is saved here and
            // restored in finally.
            var missing = Global.Instance.HeartBeatMissingInterval;
            Global.Instance.HeartBeatMissingInterval = 3;
            try
            {
                LogIn(333333100, STGTYPE.AUTO_CLIENT);
                LogIn(444444100, STGTYPE.AUTO_CLIENT);
                // Client 333333100 sends a heartbeat every 500 ms for about 8 s while 444444100
                // stays silent. With the interval lowered to 3, the test expects this to be long
                // enough for the silent client to be dropped.
                for (int i = 0; i < 16; i++)
                {
                    Request(MessageType.hrtbitclient, 333333100, BitConverter.GetBytes(333333100L));
                    Thread.Sleep(500);
                }
                // The program's own heartbeat is addressed to client id 0.
                Assert.NotNull(Reply(MessageType.hrtbitserver, 0, null, 6000));
                // The silent client has been removed and was told LogOut, while the client that
                // kept sending is still held.
                Assert.False(Holder.holderClient.ContainsKey(444444100));
                Assert.Equal((short)LogInStatus.LogOut, ((C_SignIn)DataPacket.RawDeserialize(Reply(MessageType.logres, 444444100), typeof(C_SignIn))).Status);
                Assert.True(Holder.holderClient.ContainsKey(333333100));
            }
            finally
            {
                Global.Instance.HeartBeatMissingInterval = missing;
                ClientHandler.Instance.LogOutClient(333333100, LogInStatus.LogOut);
            }
        }

        [Fact]
        public void EveryOrderCodeIsConfirmedToTheClientAndACrossingPairTrades()
        {
            LogIn(555555100, STGTYPE.AUTO_CLIENT);
            LogIn(666666100, STGTYPE.AUTO_CLIENT);
            try
            {
                // Client 555555100 buys 100 of token 35001 at 2000, then lowers the price to 1900
                // by modification.
                Request(MessageType.order, 555555100, Lot(2000, 555555100, 35001, 1, 100, 2000));
                var regular = Entered(555555100, 2073);
                Request(MessageType.order, 555555100, Lot(2040, 555555100, 35001, 1, 100, 1900, regular));
                Confirmed(555555100, 2074);
                // A sell of 40 at 1850 crosses the resting buy at 1900. The TapServer exchange
                // trades 40 at 1900, the resting order's price, and both clients get a 2222 trade
                // confirmation. The other 60 of the buy stay open and are cancelled next.
                Request(MessageType.order, 666666100, Lot(2000, 666666100, 35001, 2, 40, 1850));
                Confirmed(666666100, 2073);
                Assert.NotNull(Reply(MessageType.CONFIRMATION_OUT, 555555100, b => Confirmation(b).Item1 == 2222));
                Assert.NotNull(Reply(MessageType.CONFIRMATION_OUT, 666666100, b => Confirmation(b).Item1 == 2222));
                Request(MessageType.order, 555555100, Lot(2070, 555555100, 35001, 1, 100, 1900, regular));
                Confirmed(555555100, 2075);

                // 230 less the 30 traded leaves 200, whose low byte is 128 or more: the order stays open.
                Request(MessageType.order, 555555100, Lot(20000, 555555100, 35002, 1, 230, 1500));
                var resting = Entered(555555100, 20073);
                Request(MessageType.order, 555555100, Lot(20040, 555555100, 35002, 1, 230, 1600, resting));
                Confirmed(555555100, 20074);
                // The sell of 30 at 1550 crosses the buy that was modified to 1600. They trade 30
                // at 1600, and both clients get a 20222 trade confirmation.
                Request(MessageType.order, 666666100, Lot(20000, 666666100, 35002, 2, 30, 1550));
                Confirmed(666666100, 20073);
                Assert.NotNull(Reply(MessageType.CONFIRMATION_OUT, 555555100, b => Confirmation(b).Item1 == 20222));
                Assert.NotNull(Reply(MessageType.CONFIRMATION_OUT, 666666100, b => Confirmation(b).Item1 == 20222));
                // The cancellation's volume of 20 matches nothing held; the TapServer exchange
                // looks the order up by its number alone.
                Request(MessageType.order, 555555100, Lot(20070, 555555100, 35002, 1, 20, 1600, resting));
                Confirmed(555555100, 20075);

                // Spread codes and their confirmations: entry 2100 gives 2124, modification 2118
                // gives 2136 and cancellation 2106 gives 2130. The two- and three-leg entries 2102
                // and 2104 give 2125 and 2126.
                Request(MessageType.order, 555555100, Spread(2100, 555555100));
                var spread = Entered(555555100, 2124);
                Request(MessageType.order, 555555100, Spread(2118, 555555100, spread));
                Confirmed(555555100, 2136);
                Request(MessageType.order, 555555100, Spread(2106, 555555100, spread));
                Confirmed(555555100, 2130);
                Request(MessageType.order, 555555100, Spread(2102, 555555100));
                Confirmed(555555100, 2125);
                Request(MessageType.order, 555555100, Spread(2104, 555555100));
                // The TapServer exchange returns the request it received with only the code, order
                // number and times changed. The three 50s are therefore remaining volumes the
                // program put in its own three-leg request, taken from the client's Volume and the
                // shared leg's Volume2.
                var threeLegs = (MS_SPD_OE_REQUEST)DataPacket.RawDeserialize(Reply(MessageType.CONFIRMATION_OUT, 555555100, b => Confirmation(b).Item1 == 2126), typeof(MS_SPD_OE_REQUEST));
                Assert.Equal(new[] { 50, 50, 50 }, new[] { threeLegs.TotalVolRemaining1, threeLegs.leg2.TotalVolRemaining2, threeLegs.leg3.TotalVolRemaining2 }.Select(IPAddress.NetworkToHostOrder));
                // At this point the only orders of this client still resting are the two- and
                // three-leg spreads, so the kill switch's cancellations come back as 2130. The
                // 2130 from the earlier spread cancellation was already taken from the inbox by
                // Confirmed.
                Request(MessageType.order, 555555100, Lot(2062, 555555100, 0, 0, 0, 0));
                Assert.NotNull(Reply(MessageType.CONFIRMATION_OUT, 555555100, b => Confirmation(b).Item1 == 2130));
            }
            finally
            {
                ClientHandler.Instance.LogOutClient(555555100, LogInStatus.LogOut);
                ClientHandler.Instance.LogOutClient(666666100, LogInStatus.LogOut);
            }
        }

        [Fact]
        public void OrdersOfAClientNotLoggedInOrOfUnknownOrderNumbersAreRejected()
        {
            // Client 777777100 has not logged in yet, so the order is refused under the reject
            // type with reason 102.
            Request(MessageType.order, 777777100, Lot(2000, 777777100, 35001, 1, 10, 100));
            var reject = (C_OrderReject)DataPacket.RawDeserialize(Reply(MessageType.reject, 777777100), typeof(C_OrderReject));
            Assert.Equal(102, reject.Reasoncode);

            LogIn(777777100, STGTYPE.AUTO_CLIENT);
            try
            {
                // Once the client is logged in, modifications and cancellations in both layouts
                // that name order 42, which the program does not hold, come back under
                // REJECT_ORDER. Each carries reason 103 and echoes the order number.
                foreach (short code in new short[] { 2040, 2070, 20040, 20070 })
                {
                    Request(MessageType.order, 777777100, Lot(code, 777777100, 35001, 1, 10, 100, 42));
                    var unknown = (C_OrderReject)DataPacket.RawDeserialize(Reply(MessageType.REJECT_ORDER, 777777100), typeof(C_OrderReject));
                    Assert.Equal(103, unknown.Reasoncode);
                    Assert.Equal(42, unknown.OrderNo);
                }
            }
            finally
            {
                ClientHandler.Instance.LogOutClient(777777100, LogInStatus.LogOut);
            }
        }

        [Fact]
        public void StrategyMessagesArePublishedUnderTheTopicOfTypeAndStrategyId()
        {
            Assert.NotNull(StrategyHandler.Instance);
            // Each of these types is expected to pass from the client to the strategy bus with its
            // body unchanged.
            var types = new[] { MessageType.login, MessageType.modorder, MessageType.cancelall, MessageType.cancelorder, MessageType.startstrategy, MessageType.stopstrategy, MessageType.updatestrategy, MessageType.deletestrategy, MessageType.aoOrderModCancel };
            var strategies = Bus.Subscriber(Global.Instance.InProcAddress, new byte[0]);
            try
            {
                foreach (var type in types)
                {
                    Request(type, 888888100, new byte[] { 1, 2, 3 });
                    // The topic is the 8-byte value formed by writing the type's number before the
                    // digits 888888000. For client 888888100 the test thus expects an id whose
                    // last three digits are zero; a type numbered 7 would give 7888888000.
                    var message = Bus.Next(strategies, m => BitConverter.ToInt64(m, 0) == Convert.ToInt64((short)type + "888888000"));
                    Assert.True(message != null, type.ToString());
                    Assert.Equal(new byte[] { 1, 2, 3 }, message.Skip(8).ToArray());
                }
            }
            finally
            {
                strategies.Dispose();
            }
        }

        [Fact]
        public void AStrategyOrderComesBackThroughTheLibraryAndIsConfirmedToStrategyAndClient()
        {
            Assert.NotNull(StrategyHandler.Instance);
            // Subscribes only to the CONFIRMATION_OUT topic for id 999999000, built the same way
            // as in the previous test.
            var strategies = Bus.Subscriber(Global.Instance.InProcAddress, BitConverter.GetBytes(Convert.ToInt64((short)MessageType.CONFIRMATION_OUT + "999999000")));
            try
            {
                // Both strategy types run under the same client id. The logout at the end of each
                // pass lets the second login succeed, since a login under a live id is refused.
                foreach (var type in new[] { STGTYPE.AUTO_CLIENT, STGTYPE.AUTO_IOC })
                {
                    LogIn(999999100, type);
                    // The library joins the strategy bus on a thread of its own; a message sent
                    // before it has joined is not delivered to it.
                    Thread.Sleep(500);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    // A trimmed new-order entry for 10 of token 35001 at 10, under the program's
                    // own user id and carrying 999999000 in its NNF field. Its fields are in
                    // network byte order, and Open_Close is left at zero.
                    var order = new MS_OE_REQUEST_TR
                    {
                        TransactionCode = IPAddress.HostToNetworkOrder((short)20000), TokenNo = IPAddress.HostToNetworkOrder(35001), Buy_SellIndicator = IPAddress.HostToNetworkOrder((short)1),
                        Volume = IPAddress.HostToNetworkOrder(10), Price = IPAddress.HostToNetworkOrder(10), UserId = IPAddress.HostToNetworkOrder(Global.Instance.UserId), nnffield = Wire(999999000)
                    };
                    // The order sits behind a packet header whose length and message count are set
                    // and whose sequence number and MD5 are left zero. The whole packet is sent as
                    // the body of a startstrategy request.
                    var packet = DataPacket.RawSerialize(new StrPacketFormate { Length = IPAddress.HostToNetworkOrder((short)136), MsgCount = IPAddress.HostToNetworkOrder((short)1) }).Concat(DataPacket.RawSerialize(order)).ToArray();
                    Request(MessageType.startstrategy, 999999100, packet);

                    // The strategy hears the 20073 confirmation. After its 8-byte topic, the
                    // message's first two bytes are the transaction code in network order.
                    Assert.NotNull(Bus.Next(strategies, m => IPAddress.HostToNetworkOrder(BitConverter.ToInt16(m, 8)) == 20073));
                    var confirmation = Confirmed(999999100, 20073);
                    // The order was built with Open_Close zero, so the 'O' recorded for it came
                    // from the program.
                    Assert.Equal('O', (char)((MS_OE_RESPONSE_TR)holder.HolderOrder[confirmation.Item2].MsOeResponseTr).Open_Close);
                    ClientHandler.Instance.LogOutClient(999999100, LogInStatus.LogOut);
                }
            }
            finally
            {
                strategies.Dispose();
            }
        }
    }
}
