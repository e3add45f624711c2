// Stand-in for the exchange's trading server (the TAP link), which can't be had. A plain console
// program: it sends invitations, checks the MD5 and sequence number of every packet, signs users
// on and off, answers system information, portfolio, local-database and download requests,
// numbers and confirms orders (regular, trimmed, spread, two- and three-leg), trades a new
// order against a resting one that it crosses on the same token, and cancels a user's orders on
// the kill switch. Every answer is computed from the request and the orders it holds.
// Usage: TapServer.exe <port> <user id> <password>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Structure;

namespace TapServer
{
    public class Exchange
    {
        private const short Invitation = 15000;
        private const short Window = 16;
        private const short OrderNotFound = 16273;

        /// <summary>
        /// The instruments it knows, by token: its portfolio and security master.
        /// </summary>
        private static readonly Dictionary<int, string> Securities = new Dictionary<int, string> { { 35001, "NIFTY" }, { 35002, "BANKNIFTY" } };

        private readonly int _userId;
        private string _password;
        private readonly TcpListener _listener;
        private readonly Dictionary<double, Resting> _orders = new Dictionary<double, Resting>();
        private readonly List<Resting> _confirmed = new List<Resting>();
        private double _lastOrderNo = 1000000;
        private int _lastFill;

        private class Resting
        {
            public double No;
            public char Kind;
            public int Token, Side, Price, Volume, Traded, UserId;
            public MS_OE_REQUEST Regular;
            public MS_OE_RESPONSE_TR Tr;
            public MS_SPD_OE_REQUEST Spread;
            public Link Link;
            public int Remaining { get { return Volume - Traded; } }
        }

        private class Link
        {
            public Socket Socket;
            public int OutSeq;
            public int InSeq;
        }

        public Exchange(int port, int userId, string password)
        {
            _userId = userId;
            _password = password;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public static void Main(string[] args)
        {
            var exchange = new Exchange(Convert.ToInt32(args[0]), Convert.ToInt32(args[1]), args[2]);
            exchange.Start();
            Console.WriteLine("TAP stand-in listening on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    Socket socket;
                    try { socket = _listener.AcceptSocket(); }
                    catch (SocketException) { return; }
                    new Thread(() => Serve(new Link { Socket = socket })) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Serve(Link link)
        {
            Console.WriteLine("connection from " + link.Socket.RemoteEndPoint);
            SendInvitation(link, 1);
            try
            {
                while (true)
                {
                    var head = Read(link.Socket, 2);
                    var packet = head.Concat(Read(link.Socket, B(BitConverter.ToInt16(head, 0)) - 2)).ToArray();
                    int seq = B(BitConverter.ToInt32(packet, 2));
                    bool md5 = MD5.Create().ComputeHash(packet, 24, packet.Length - 24).SequenceEqual(packet.Skip(8).Take(16));
                    short code = B(BitConverter.ToInt16(packet, 26));
                    Console.WriteLine("recv {0} seq {1} md5 {2}", code, seq, md5 ? "ok" : "bad");
                    if (!md5 || seq != link.InSeq + 1)
                    {
                        Console.WriteLine("bad packet: link dropped");
                        break;
                    }
                    link.InSeq = seq;
                    lock (_orders)
                    {
                        Answer(link, code, packet.Skip(26).ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("link closed: " + ex.Message);
            }
            link.Socket.Close();
        }

        private void Answer(Link link, short code, byte[] msg)
        {
            switch (code)
            {
                case 2300:
                    {
                        var signOn = Parse<MS_SIGNON>(msg);
                        bool valid = B(signOn.UserId) == _userId && Text(signOn.Password) == _password;
                        if (valid && Text(signOn.NewPassword) != "")
                            _password = Text(signOn.NewPassword);
                        signOn.header_obj.TransactionCode = B((short)2301);
                        signOn.header_obj.ErrorCode = B(valid ? (short)0 : (short)Structure.Enums.Error_Codes.invalidsignon);
                        Console.WriteLine(valid ? "user {0} signed on" : "user {0} refused", B(signOn.UserId));
                        SendInvitation(link, 1);
                        Send(link, signOn);
                        return;
                    }
                case 2320:
                    Console.WriteLine("user {0} signed off", B(Parse<Message_Header>(msg).TraderId));
                    Send(link, new SIGNOFF_OUT { header_obj = Header(2321, 0) });
                    break;
                case 1600:
                    {
                        var open = new ST_MARKET_STATUS { Normal = B((short)Structure.Enums.MarketStatus.Open) };
                        Send(link, new MS_SYSTEM_INFO_DATA { header_obj = Header(1601, 0), st_obj = open, st_ex_obj = open, st_pl_obj = open, UpdatePortfolio = (byte)'Y' });
                        break;
                    }
                case 1775:
                    Send(link, new EXCH_PORTFOLIO_RESP
                    {
                        header_obj = Header(1776, 0),
                        NoOfRecords = B((short)Securities.Count),
                        MoreRecords = (byte)'N',
                        prt_data = Securities.Select(s => new PORTFOLIO_DATA { Portfolio = Bytes(s.Value, 10), Token = B(s.Key), LastUpdtDtTime = B(Now()), DeleteFlag = (byte)'N' })
                            .Concat(Enumerable.Repeat(new PORTFOLIO_DATA(), 15 - Securities.Count)).ToArray()
                    });
                    break;
                case 7300:
                    Send(link, Header(7307, 0));
                    foreach (var token in Securities.Keys)
                        Send(link, DataPacket.RawSerialize(Header(7304, 80)).Concat(DataPacket.RawSerialize(Header((short)DownloadType.BCAST_SECURITY_MSTR_CHG, 40))).ToArray());
                    Send(link, Header(7308, 0));
                    break;
                case 7000:
                    Send(link, Header(7011, 0));
                    foreach (var order in _confirmed)
                        Send(link, DataPacket.RawSerialize(Header(7021, 0)).Concat(DownloadRecord(order)).ToArray());
                    Send(link, Header(7031, 0));
                    break;
                case 2000:
                    {
                        var req = Parse<MS_OE_REQUEST>(msg);
                        var order = Add(link, 'R', B(req.TokenNo), B(req.Buy_SellIndicator), B(req.Price), B(req.Volume), B(req.header_obj.TraderId));
                        req.OrderNumber = D(order.No);
                        req.TotalVolumeRemaining = req.Volume;
                        req.EntryDateTime = req.LastModified = B(Now());
                        order.Regular = Reply(req, 2073);
                        Send(link, order.Regular);
                        Match(order);
                        break;
                    }
                case 2040:
                case 2070:
                    {
                        var req = Parse<MS_OE_REQUEST>(msg);
                        Resting order;
                        if (!_orders.TryGetValue(D(req.OrderNumber), out order))
                        {
                            req.header_obj.ErrorCode = B(OrderNotFound);
                            Send(link, Reply(req, code == 2040 ? (short)2042 : (short)2072));
                            break;
                        }
                        if (code == 2070)
                        {
                            _orders.Remove(order.No);
                            Send(link, Reply(req, 2075));
                            break;
                        }
                        order.Price = B(req.Price);
                        order.Volume = B(req.Volume);
                        req.TotalVolumeRemaining = B(order.Remaining);
                        req.LastModified = B(Now());
                        order.Regular = Reply(req, 2074);
                        Send(link, order.Regular);
                        Match(order);
                        break;
                    }
                case 20000:
                    {
                        var req = Parse<MS_OE_REQUEST_TR>(msg);
                        var order = Add(link, 'T', B(req.TokenNo), B(req.Buy_SellIndicator), B(req.Price), B(req.Volume), B(req.UserId));
                        order.Tr = new MS_OE_RESPONSE_TR
                        {
                            TransactionCode = B((short)20073), UserId = req.UserId, TokenNo = req.TokenNo, Contr_dec_tr_Obj = req.Contr_dec_tr_Obj,
                            OrderNumber = D(order.No), AccountNumber = req.AccountNumber, BookType = req.BookType, Buy_SellIndicator = req.Buy_SellIndicator,
                            DisclosedVolume = req.DisclosedVolume, DisclosedVolumeRemaining = req.DisclosedVolume, TotalVolumeRemaining = req.Volume,
                            Volume = req.Volume, Price = req.Price, GoodTillDate = req.GoodTillDate, EntryDateTime = B(Now()), LastModified = B(Now()),
                            st_ord_flg_obj = req.st_ord_flg_obj, BranchId = req.BranchId, TraderId = req.TraderId, BrokerId = req.BrokerId,
                            Open_Close = req.Open_Close, Settlor = req.Settlor, Pro_ClientIndicator = req.Pro_ClientIndicator,
                            obj_add_order_flg = req.obj_add_order_flg, NnfField = req.nnffield
                        };
                        Send(link, order.Tr);
                        Match(order);
                        break;
                    }
                case 20040:
                case 20070:
                    {
                        var req = Parse<MS_OM_REQUEST_TR>(msg);
                        Resting order;
                        if (!_orders.TryGetValue(D(req.OrderNumber), out order))
                        {
                            Send(link, new MS_OE_RESPONSE_TR { TransactionCode = B(code == 20040 ? (short)20042 : (short)20072), ErrorCode = B(OrderNotFound), OrderNumber = req.OrderNumber, TokenNo = req.TokenNo, NnfField = req.nnffield });
                            break;
                        }
                        order.Tr.NnfField = req.nnffield;
                        order.Tr.LastModified = B(Now());
                        if (code == 20070)
                        {
                            _orders.Remove(order.No);
                            order.Tr.TransactionCode = B((short)20075);
                            Send(link, order.Tr);
                            break;
                        }
                        order.Price = B(req.Price);
                        order.Volume = B(req.Volume);
                        order.Tr.TransactionCode = B((short)20074);
                        order.Tr.Price = req.Price;
                        order.Tr.Volume = req.Volume;
                        order.Tr.TotalVolumeRemaining = B(order.Remaining);
                        Send(link, order.Tr);
                        Match(order);
                        break;
                    }
                case 2100:
                case 2102:
                case 2104:
                    {
                        var req = Parse<MS_SPD_OE_REQUEST>(msg);
                        var order = Add(link, 'S', B(req.Token1), B(req.BuySell1), B(req.Price1), B(req.Volume1), B(req.TraderId1));
                        req.OrderNumber1 = D(order.No);
                        req.EntryDateTime1 = req.LastModified1 = B(Now());
                        order.Spread = Reply(req, code == 2100 ? (short)2124 : code == 2102 ? (short)2125 : (short)2126);
                        Send(link, order.Spread);
                        // Spread, two- and three-leg entries are only numbered and confirmed here.
                        // Match is never called for them and it skips resting spread orders, so
                        // they never trade, unlike an exchange, which trades such orders.
                        break;
                    }
                case 2118:
                case 2106:
                    {
                        var req = Parse<MS_SPD_OE_REQUEST>(msg);
                        Resting order;
                        if (!_orders.TryGetValue(D(req.OrderNumber1), out order))
                        {
                            req.header_obj.ErrorCode = B(OrderNotFound);
                            Send(link, Reply(req, code == 2118 ? (short)2133 : (short)2127));
                        }
                        else if (code == 2106)
                        {
                            _orders.Remove(order.No);
                            Send(link, Reply(req, 2130));
                        }
                        else
                        {
                            order.Price = B(req.Price1);
                            order.Volume = B(req.Volume1);
                            req.LastModified1 = B(Now());
                            order.Spread = Reply(req, 2136);
                            Send(link, order.Spread);
                        }
                        break;
                    }
                case 2062:
                    {
                        int user = B(Parse<MS_OE_REQUEST>(msg).header_obj.TraderId);
                        var cancelled = _orders.Values.Where(o => o.UserId == user).ToList();
                        foreach (var order in cancelled)
                        {
                            _orders.Remove(order.No);
                            if (order.Kind == 'R')
                                Send(order.Link, Reply(order.Regular, 2075));
                            else if (order.Kind == 'T')
                            {
                                order.Tr.TransactionCode = B((short)20075);
                                Send(order.Link, order.Tr);
                            }
                            else
                                Send(order.Link, Reply(order.Spread, 2130));
                        }
                        Console.WriteLine("kill switch of user {0}: {1} orders cancelled", user, cancelled.Count);
                        break;
                    }
                default:
                    Console.WriteLine("no answer to transaction code " + code);
                    break;
            }
            SendInvitation(link, Window);
        }

        private Resting Add(Link link, char kind, int token, int side, int price, int volume, int user)
        {
            var order = new Resting { No = ++_lastOrderNo, Kind = kind, Token = token, Side = side, Price = price, Volume = volume, UserId = user, Link = link };
            _orders[order.No] = order;
            _confirmed.Add(order);
            Console.WriteLine("order {0}: token {1} side {2} {3} @ {4}", order.No, token, side, volume, price);
            return order;
        }

        /// <summary>
        /// Trades a single-leg order against the best resting orders it crosses on its token, at
        /// the resting order's price, until it is filled or nothing crosses.
        /// </summary>
        private void Match(Resting order)
        {
            while (order.Remaining > 0)
            {
                var other = _orders.Values
                    .Where(o => o != order && o.Kind != 'S' && o.Token == order.Token && o.Side != order.Side && (order.Side == 1 ? order.Price >= o.Price : order.Price <= o.Price))
                    .OrderBy(o => order.Side == 1 ? o.Price : -o.Price).ThenBy(o => o.No).FirstOrDefault();
                if (other == null)
                    return;
                int quantity = Math.Min(order.Remaining, other.Remaining);
                order.Traded += quantity;
                other.Traded += quantity;
                _lastFill++;
                Console.WriteLine("trade {0}: {1} @ {2} between {3} and {4}", _lastFill, quantity, other.Price, order.No, other.No);
                foreach (var side in new[] { order, other })
                {
                    SendTrade(side, side == order ? other : order, quantity, other.Price);
                    if (side.Remaining == 0)
                        _orders.Remove(side.No);
                }
            }
        }

        private void SendTrade(Resting order, Resting counter, int quantity, int price)
        {
            var account = order.Kind == 'R' ? order.Regular.AccountNumber : order.Tr.AccountNumber;
            var broker = order.Kind == 'R' ? order.Regular.BrokerId : order.Tr.BrokerId;
            if (order.Kind == 'R')
                Send(order.Link, new MS_TRADE_CONFIRM
                {
                    header_obj = Header(2222, 0), ResponseOrderNumber = D(order.No), BrokerId = broker, TraderNumber = B(order.UserId), AccountNumber = account,
                    BuySellIndicator = B((short)order.Side), OriginalVolume = B(order.Volume), RemainingVolume = B(order.Remaining), Price = B(order.Price),
                    FillNumber = B(_lastFill), FillQuantity = B(quantity), FillPrice = B(price), VolumeFilledToday = B(order.Traded),
                    ActivityTime = B(Now()), CounterTraderOrderNumber = D(counter.No), Token = B(order.Token)
                });
            else
                Send(order.Link, new MS_TRADE_CONFIRM_TR
                {
                    TransactionCode = B((short)20222), LogTime = B(Now()), TraderId = B(order.UserId), ResponseOrderNumber = D(order.No), BrokerId = broker,
                    TraderNumber = B(order.UserId), AccountNumber = account, BuySellIndicator = B((short)order.Side), OriginalVolume = B(order.Volume),
                    RemainingVolume = B(order.Remaining), Price = B(order.Price), FillNumber = B(_lastFill), FillQuantity = B(quantity), FillPrice = B(price),
                    VolumeFilledToday = B(order.Traded), ActivityTime = B(Now()), CounterTraderOrderNumber = D(counter.No), Token = B(order.Token)
                });
        }

        /// <summary>
        /// A confirmed order as a download record's inner message: the inner header, then the
        /// order in the regular (or spread) layout.
        /// </summary>
        private byte[] DownloadRecord(Resting order)
        {
            byte[] body;
            short code;
            if (order.Kind == 'S')
            {
                body = DataPacket.RawSerialize(order.Spread);
                code = B(order.Spread.header_obj.TransactionCode);
            }
            else
            {
                var regular = order.Kind == 'R' ? order.Regular : new MS_OE_REQUEST
                {
                    TokenNo = order.Tr.TokenNo, OrderNumber = order.Tr.OrderNumber, AccountNumber = order.Tr.AccountNumber, Buy_SellIndicator = order.Tr.Buy_SellIndicator,
                    Volume = order.Tr.Volume, Price = order.Tr.Price, BranchId = order.Tr.BranchId, TraderId = order.Tr.TraderId, BrokerId = order.Tr.BrokerId, nnffield = order.Tr.NnfField
                };
                body = DataPacket.RawSerialize(regular);
                code = 2073;
            }
            var inner = new INNER_MESSAGE_HEADER { TraderId = B(order.UserId), TransactionCode = B(code), MessageLength = B((short)body.Length) };
            return DataPacket.RawSerialize(inner).Concat(body.Skip(40)).ToArray();
        }

        private static MS_OE_REQUEST Reply(MS_OE_REQUEST message, short code)
        {
            message.header_obj.TransactionCode = B(code);
            return message;
        }

        private static MS_SPD_OE_REQUEST Reply(MS_SPD_OE_REQUEST message, short code)
        {
            message.header_obj.TransactionCode = B(code);
            return message;
        }

        private Message_Header Header(short code, int length)
        {
            return new Message_Header { TransactionCode = B(code), TraderId = B(_userId), LogTime = B(Now()), MessageLength = B((short)length) };
        }

        private void SendInvitation(Link link, short count)
        {
            Send(link, BitConverter.GetBytes(B(Invitation)).Concat(BitConverter.GetBytes(B(count))).ToArray());
        }

        private void Send(Link link, object message)
        {
            Send(link, message as byte[] ?? DataPacket.RawSerialize(message));
        }

        /// <summary>
        /// Puts the 26-byte packet header (length, sequence number, MD5, message count) before the message.
        /// </summary>
        private static void Send(Link link, byte[] message)
        {
            lock (link)
            {
                var header = new StrPacketFormate { Length = B((short)(26 + message.Length)), SequenceNumber = B(++link.OutSeq), MsgCount = B((short)1) };
                var packet = DataPacket.RawSerialize(header).Concat(message).ToArray();
                MD5.Create().ComputeHash(packet, 24, packet.Length - 24).CopyTo(packet, 8);
                try { link.Socket.Send(packet); }
                catch (Exception ex) { Console.WriteLine("send failed: " + ex.Message); }
            }
        }

        private static byte[] Read(Socket socket, int size)
        {
            var buffer = new byte[size];
            for (int read = 0; read < size;)
            {
                int n = socket.Receive(buffer, read, size - read, SocketFlags.None);
                if (n == 0)
                    throw new Exception("closed by the program");
                read += n;
            }
            return buffer;
        }

        private static T Parse<T>(byte[] message)
        {
            return (T)DataPacket.RawDeserialize(message, typeof(T));
        }

        private static string Text(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes ?? new byte[0]).Trim(' ', '\0');
        }

        private static byte[] Bytes(string text, int size)
        {
            return Encoding.ASCII.GetBytes(text.PadRight(size).Substring(0, size));
        }

        private static int Now()
        {
            return (int)(DateTime.Now - new DateTime(1980, 1, 1)).TotalSeconds;
        }

        private static short B(short value) { return IPAddress.HostToNetworkOrder(value); }

        private static int B(int value) { return IPAddress.HostToNetworkOrder(value); }

        private static double D(double value) { return BitConverter.ToDouble(BitConverter.GetBytes(value).Reverse().ToArray(), 0); }
    }
}
