/*
 * Replays a range of one stream's packets, fetched over TCP from the recovery server, through the
 * same processing as live packets. RecoverData opens a new connection on each call, sends one
 * fixed-size request and reads one fixed-size reply. If the reply accepts the request, it reads
 * the packets one at a time with ReadFully and hands each to a Packet_recieverc. That class keeps
 * its books in a static dictionary, so recovered packets update the same books and publish prices
 * just as live ones do.
 */
using Hash_table;
using Structure;
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Data.Sigleton
{
    /// <summary>
    /// Asks the recovery server (RecoveryIp:RecoveryPort) for a range of a stream's packets and
    /// processes each one as if it had come from the stream.
    /// </summary>
    public class RecoveryClass
    {
        /// <summary>
        /// Any instance will do, because the books it updates are static and shared with the stream
        /// consumers.
        /// </summary>
        private readonly Packet_Reciever.Packet_recieverc _packets = new Packet_Reciever.Packet_recieverc();

        /// <summary>
        /// Returns how many packets were recovered; 0 when the server refuses the request.
        /// </summary>
        public int RecoverData(short stream, int startSeq, int endSeq)
        {
            int recovered = 0;
            try
            {
                using (var client = new TcpClient())
                {
                    // Address and port are read from the settings on every call, so a changed
                    // setting applies to the next recovery. A malformed value throws, lands in the
                    // catch below and gives 0.
                    client.Connect(IPAddress.Parse(DataServer.ReadSetting("RecoveryIp")), Convert.ToInt32(DataServer.ReadSetting("RecoveryPort")));
                    var net = client.GetStream();
                    // The request is the struct's raw bytes with type byte 'R', sent in a single
                    // write.
                    var request = DataPacket.RawSerialize(new strTickDataRecoveryRequestMsg { msgType = (byte)'R', StreamId = stream, StartSeqNo = startSeq, EndSeqNo = endSeq });
                    net.Write(request, 0, request.Length);

                    // The reply has a fixed size, so exactly that many bytes are read. If the
                    // server closes before sending any, ReadFully gives null, RawDeserialize
                    // throws on it, and the catch logs the failure and 0 is returned.
                    var response = (strTickDataRecoveryResponseMsg)DataPacket.RawDeserialize(ReadFully(net, Marshal.SizeOf(typeof(strTickDataRecoveryResponseMsg))), typeof(strTickDataRecoveryResponseMsg));
                    if (response.RequestStatus != 'S')
                    {
                        Console.WriteLine("Recovery refused for stream {0} from {1} to {2}", stream, startSeq, endSeq);
                        // This return leaves the using block directly, so the "Recovered" line at
                        // the end is not printed for a refusal.
                        return 0;
                    }
                    int headerSize = Marshal.SizeOf(typeof(strStreamHeader));
                    // One packet is expected per sequence number with both ends included, so
                    // 100..104 reads at most five. A startSeq above endSeq reads none and returns
                    // 0.
                    for (int seq = startSeq; seq <= endSeq; seq++)
                    {
                        var header = ReadFully(net, headerSize);
                        // A clean close between packets ends the range early, and the count so far
                        // is returned.
                        if (header == null)
                        {
                            break;
                        }
                        // The first two bytes of the header are read in machine byte order as the
                        // length of the whole packet, header included. For a length of 80, the
                        // remaining 80 minus headerSize bytes are read next.
                        var length = BitConverter.ToInt16(header, 0);
                        var rest = ReadFully(net, length - headerSize);
                        // Header and body are joined into one buffer because processd_Request
                        // reads the message type from the byte just after the header.
                        var packet = new byte[length];
                        header.CopyTo(packet, 0);
                        rest.CopyTo(packet, headerSize);
                        _packets.processd_Request(packet);
                        recovered++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a close inside a packet, ends the recovery here. Packets
                // processed before the failure are still counted and returned.
                Console.WriteLine("Recovery failed: " + ex.Message);
            }
            Console.WriteLine("Recovered {0} packets of stream {1}", recovered, stream);
            return recovered;
        }

        /// <summary>
        /// Null when the server closes the connection before the first byte.
        /// </summary>
        private static byte[] ReadFully(NetworkStream net, int size)
        {
            var buffer = new byte[size];
            int read = 0;
            // Read may return fewer bytes than asked, so it is repeated until the buffer is full.
            // A size of 0 skips the loop and returns an empty buffer.
            while (read < size)
            {
                int n = net.Read(buffer, read, size - read);
                if (n == 0)
                {
                    if (read == 0)
                    {
                        return null;
                    }
                    // A close after part of the buffer has arrived leaves an incomplete packet, so
                    // this throws rather than returning null.
                    throw new Exception("Recovery connection closed in a packet");
                }
                read += n;
            }
            return buffer;
        }
    }
}
