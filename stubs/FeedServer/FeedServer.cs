// Stand-in for the exchange's tick-by-tick feed and its recovery server, which can't be had. A
// plain console program: it reads order messages (N new, M modify, X cancel) and trades (T) from
// a text file, sends each as a stream packet (little-endian, sequence numbers rising from 1) to
// the multicast group on this machine only (interface 127.0.0.1, TTL 0), keeps what it sent, and
// answers recovery requests over TCP with the packets of the asked range. The skip flag keeps one
// sequence number off the stream, to make a gap.
// Usage: FeedServer.exe <file> <group> <port> <stream id> <recovery port> [sequence to skip]
// A line: "N|M|X <token> <order id> B|S <price> <quantity>" or "T <token> <buy id> <sell id> <price> <quantity>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Hash_table;
using Structure;

namespace FeedServer
{
    public class Feed
    {
        private readonly Socket _sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        private readonly IPEndPoint _group;
        private readonly short _stream;
        private readonly TcpListener _recovery;
        private readonly List<byte[]> _sent = new List<byte[]>();

        /// <summary>
        /// The sequence number kept off the stream; 0 for none.
        /// </summary>
        public int Skip;

        public Feed(string group, int port, short stream, int recoveryPort)
        {
            _group = new IPEndPoint(IPAddress.Parse(group), port);
            _stream = stream;
            _sender.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
            _sender.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 0);
            _recovery = new TcpListener(IPAddress.Loopback, recoveryPort);
        }

        public static void Main(string[] args)
        {
            var feed = new Feed(args[1], Convert.ToInt32(args[2]), Convert.ToInt16(args[3]), Convert.ToInt32(args[4]));
            feed.Skip = args.Length > 5 ? Convert.ToInt32(args[5]) : 0;
            feed.StartRecovery();
            foreach (var line in File.ReadAllLines(args[0]).Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                Console.WriteLine("seq {0}{1}: {2}", feed.Send(line), feed._sent.Count == feed.Skip ? " (skipped)" : "", line);
                Thread.Sleep(200);
            }
            Console.WriteLine("all sent; answering recovery on 127.0.0.1:" + args[4]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Sends one line as the next packet of the stream and returns its sequence number.
        /// </summary>
        public int Send(string line)
        {
            var w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            int seq;
            byte[] packet;
            lock (_sent)
            {
                seq = _sent.Count + 1;
                if (w[0] == "T")
                {
                    var header = new strStreamHeader { msg_len = (short)Marshal.SizeOf(typeof(strTradeMessage)), stream_id = _stream, seq_no = seq };
                    packet = DataPacket.RawSerialize(new strTradeMessage
                    {
                        GlobalHeader = header, msgType = (byte)'T', Timestamp = DateTime.Now.Ticks, Token = int.Parse(w[1]), BuyOrderId = double.Parse(w[2]),
                        SellOrderId = double.Parse(w[3]), TradePrice = int.Parse(w[4]), TradeQuantity = int.Parse(w[5])
                    });
                }
                else
                {
                    var header = new strStreamHeader { msg_len = (short)Marshal.SizeOf(typeof(strOrderMessage)), stream_id = _stream, seq_no = seq };
                    packet = DataPacket.RawSerialize(new strOrderMessage
                    {
                        GlobalHeader = header, msgType = (byte)w[0][0], Timestamp = DateTime.Now.Ticks, Token = int.Parse(w[1]), OrderId = double.Parse(w[2]),
                        OrderType = (byte)w[3][0], Price = int.Parse(w[4]), Quantity = int.Parse(w[5])
                    });
                }
                _sent.Add(packet);
            }
            if (seq != Skip)
                _sender.SendTo(packet, _group);
            return seq;
        }

        public void StartRecovery()
        {
            _recovery.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _recovery.AcceptTcpClient(); }
                    catch (SocketException) { return; }
                    using (client)
                    {
                        Answer(client.GetStream());
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _recovery.Stop();
            _sender.Close();
        }

        /// <summary>
        /// Answers one request: 'S' and the packets of the range when it sent them all, else 'E'.
        /// </summary>
        private void Answer(NetworkStream net)
        {
            var buffer = new byte[Marshal.SizeOf(typeof(strTickDataRecoveryRequestMsg))];
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = net.Read(buffer, read, buffer.Length - read)) == 0)
                    return;
            var request = (strTickDataRecoveryRequestMsg)DataPacket.RawDeserialize(buffer, typeof(strTickDataRecoveryRequestMsg));
            List<byte[]> packets;
            lock (_sent)
            {
                bool known = request.StreamId == _stream && request.StartSeqNo >= 1 && request.StartSeqNo <= request.EndSeqNo && request.EndSeqNo <= _sent.Count;
                packets = known ? _sent.Skip(request.StartSeqNo - 1).Take(request.EndSeqNo - request.StartSeqNo + 1).ToList() : null;
            }
            Console.WriteLine("recovery of stream {0} from {1} to {2}: {3}", request.StreamId, request.StartSeqNo, request.EndSeqNo, packets == null ? "refused" : packets.Count + " packets");
            var response = DataPacket.RawSerialize(new strTickDataRecoveryResponseMsg
            {
                GlobalHeader = new strStreamHeader { msg_len = (short)Marshal.SizeOf(typeof(strTickDataRecoveryResponseMsg)), stream_id = _stream },
                msgType = (byte)'Y',
                RequestStatus = (byte)(packets == null ? 'E' : 'S')
            });
            net.Write(response, 0, response.Length);
            foreach (var packet in packets ?? new List<byte[]>())
                net.Write(packet, 0, packet.Length);
        }
    }
}
