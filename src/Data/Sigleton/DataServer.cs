/*
 * Joins UDP multicast feeds and stores each datagram in Hash_Table.dataItems under its stream id
 * and sequence number, while consumer tasks pass those packets to pckobj in sequence order.
 * StartDataServer creates a fresh cancellation source and the per-stream dictionaries, then starts
 * one producer per stream and StreamCount × PCR consumers. Producers and consumers share only
 * static Hash_Table state: dataItems holds the packets, SeqUpdate tells consumers where a stream
 * restarted after a gap, and cts stops every loop. StopDataServer cancels that source, which also
 * closes the producer sockets.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using Structure;

namespace Data.Sigleton
{
    public class DataServer
    {
        /// <summary>
        /// One parser instance is shared by all consumer tasks of this server.
        /// </summary>
        public readonly Packet_Reciever.Packet_recieverc pckobj;

        public DataServer() { pckobj = new Packet_Reciever.Packet_recieverc(); }

        public static event EventHandler<ReadOnlyEventArgs<int>> OnRecoveryUpdate;

        /// <summary>
        /// Index picks the configuration keys: key "1" to "5" holds the multicast group and PORTn
        /// the port, and any other index leaves both null. Socket setup runs on the caller's
        /// thread, so its exceptions reach StartDataServer; only the receive loop runs as a task.
        /// </summary>
        private void Producer(int Index)
        {
            string ipaddress = null;
            string port = null;
            switch (Index)
            {
                case 1:
                    ipaddress = ReadSetting(Index.ToString());
                    port = ReadSetting("PORT1");
                    break;
                case 2:
                    ipaddress = ReadSetting(Index.ToString());
                    port = ReadSetting("PORT2");
                    break;
                case 3:
                    ipaddress = ReadSetting(Index.ToString());
                    port = ReadSetting("PORT3");
                    break;
                case 4:
                    ipaddress = ReadSetting(Index.ToString());
                    port = ReadSetting("PORT4");
                    break;
                case 5:
                    ipaddress = ReadSetting(Index.ToString());
                    port = ReadSetting("PORT5");
                    break;
            }

            string MLANIP = ReadSetting("MLANIP");
            Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Non-exclusive use with ReuseAddress lets several producers bind the same port.
            client.ExclusiveAddressUse = false;
            client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

            IPEndPoint ieplocal = new IPEndPoint(IPAddress.Any, Convert.ToInt32(port));
            client.Bind(ieplocal);

            Console.WriteLine("Starting Reading data 3 " + ipaddress + " " + MLANIP);

            IPAddress ip = IPAddress.Parse(ipaddress);

            // Joins the group on the local interface whose address is MLANIP; without membership
            // no datagrams for the group arrive.
            client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(ip, IPAddress.Parse(MLANIP)));
            Console.WriteLine("ReceiveBufferSize " + client.ReceiveBufferSize);
            // 134217728 = 128 × 1024 × 1024, so 128 MiB of datagrams can wait in the socket while
            // the loop stores packets.
            client.ReceiveBufferSize = 134217728;
            // Stopping the data server closes the socket, which ends a Receive that is waiting and
            // leaves the group.
            Hash_table.Hash_Table.cts.Token.Register(client.Close);

            Task.Factory.StartNew(() =>
            {
                try
                {
                    // actSeq is this producer's last accepted sequence number, shared by every
                    // stream id its feed carries. Starting at 0 means a first packet numbered 1
                    // counts as in order, and any higher first number takes the gap branch.
                    int SeqNo = 0;
                    int Str_ID = 0;
                    int actSeq = 0;

                    while (!Hash_table.Hash_Table.cts.IsCancellationRequested)
                    {
                        // A new array is needed each time because the array itself is stored in
                        // dataItems; reusing one would overwrite packets not yet consumed.
                        Byte[] buffer = new Byte[512];
                        if (client.Receive(buffer) > 0)
                        {

                            // Offsets follow strStreamHeader: Int16 length at 0, Int16 stream id
                            // at 2, Int32 sequence at 4, read in machine byte order.
                            Str_ID = BitConverter.ToInt16(buffer, 2);
                            SeqNo = BitConverter.ToInt32(buffer, 4);

                            if (!Hash_table.Hash_Table.dataItems.ContainsKey(Str_ID))
                            {
                                continue;
                            }

                            // Packets with SeqNo at or below actSeq, such as repeats, match
                            // neither branch and are discarded.
                            if (SeqNo == actSeq + 1)
                            {
                                Hash_table.Hash_Table.dataItems[Str_ID].TryAdd(SeqNo, buffer);
                                actSeq = SeqNo;
                            }
                            else if (SeqNo > actSeq + 1)
                            {
                                // Gap example: actSeq 41 and SeqNo 45. The stream's pending
                                // packets are cleared and 45 is stored. SeqUpdate becomes 45 so
                                // consumers jump to it, a FinalPrice with token 111 is published,
                                // and actSeq becomes 45.
                                OnRecoveryUpdate.Raise(OnRecoveryUpdate, OnRecoveryUpdate.CreateReadOnlyArgs(1));
                                Hash_table.Hash_Table.dataItems[Str_ID].Clear();
                                Hash_table.Hash_Table.dataItems[Str_ID].TryAdd(SeqNo, buffer);
                                Console.WriteLine("LastSeq {0} Seq {1} ", actSeq, SeqNo);

                                Hash_table.Hash_Table.SeqUpdate[Str_ID] = SeqNo;

                                FinalPrice packetObj = new FinalPrice();
                                packetObj.Token = 111;
                                Senddata_to_Client.GetInstance.Publisher(packetObj.Token, DataPacket.RawSerialize(packetObj));
                                actSeq = SeqNo;
                            }
                        }
                        // A cancel while Receive is waiting is seen through the socket closing
                        // instead, and that exception lands in the last catch.
                        Hash_table.Hash_Table.cts.Token.ThrowIfCancellationRequested();
                    }
                }
                catch (OperationCanceledException)
                {
                    Console.WriteLine("Cancellation invoked");
                }
                catch (AggregateException ae)
                {
                    if (ae.InnerException is OperationCanceledException)
                    {
                        if (client != null && client.Connected)
                        {
                            client.Shutdown(SocketShutdown.Both);
                            client.Close();
                        }
                        Environment.Exit(0);
                    }
                    else
                    {
                        Console.WriteLine("Some unexpected exception  from Index " + Index);
                    }
                }
                catch (Exception exec)
                {
                    Console.WriteLine("Exception Raised from Index " + Index + "  " + exec.Message);
                }
            }, Hash_table.Hash_Table.cts.Token);
        }

        /// <summary>
        /// Polls without waiting, removing the packet numbered g_seqNo and passing it to pckobj.
        /// g_seqNo advances only when that exact number is present, so a missing packet stalls the
        /// consumer until a producer's gap handling moves SeqUpdate past it.
        /// </summary>
        private void Consumer(int Index)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    int g_seqNo = 1;
                    int sID = 0;

                    // Consumer j reads STREAMj; if that key is absent, ReadSetting gives "Not
                    // Found", Convert throws FormatException and the task ends in the last catch.
                    sID = Convert.ToInt32(ReadSetting("STREAM" + Index));
                    Console.WriteLine("Stream No {0} for index {1}", sID, Index);

                    while (!Hash_table.Hash_Table.cts.IsCancellationRequested)
                    {
                        // SeqUpdate starts at -1, so this jump happens only after a producer has
                        // reported a gap past the sequence this consumer waits for.
                        if (g_seqNo < Hash_table.Hash_Table.SeqUpdate[sID])
                        {
                            g_seqNo = Hash_table.Hash_Table.SeqUpdate[sID];
                            Console.WriteLine("Consumer {0} started with updated Seq {1} StreamNo {2}", Index, g_seqNo, sID);
                        }

                        var lockObj = Hash_table.Hash_Table.dataItems[sID];
                        // The lock serializes consumers of the same stream; producers add packets
                        // without it.
                        lock(lockObj)
                        {
                             Object result;
                            Hash_table.Hash_Table.dataItems[sID].TryRemove(g_seqNo, out result);
                            if (result != null)
                            {
                                pckobj.processd_Request((byte[])result);
                                
                                g_seqNo++;
                            }
                        }

                        Hash_table.Hash_Table.cts.Token.ThrowIfCancellationRequested();
                    }

                    Console.WriteLine("No more items to take.");
                }
                catch (OperationCanceledException)
                {
                    Console.WriteLine("Cancellation invoked");
                }
                catch (AggregateException ae)
                {
                    if (ae.InnerException is OperationCanceledException)
                    {
                        Environment.Exit(0);
                    }
                    else
                    {
                        Console.WriteLine("Some unexpected exception  from Consumer ");
                    }
                }
                catch (Exception exec)
                {
                    Console.WriteLine("Exception Raised from Consumer  " + exec.Message);
                }
            }, Hash_table.Hash_Table.cts.Token);
        }

        /// <summary>
        /// PCR is the number of consumers per stream. If it is missing, unparsable or not positive,
        /// the method waits for Enter and exits the process.
        /// </summary>
        public void StartDataServer(int StreamCount)
        {
            Senddata_to_Client.GetInstance.InitConnect(ReadSetting("BCAST"));
            int conCounter = 0;
            Console.WriteLine("Reading PCR");
            int.TryParse(ReadSetting("PCR"), out conCounter);
            if (conCounter <= 0)
            {
                Console.WriteLine("No consumer thread Defined. To fix look for PCR tag in config");
                Console.ReadLine();
                Environment.Exit(0);
            }
            // This must happen before any producer starts, since each registers its socket close
            // on this token and every task loop checks it.
            Hash_table.Hash_Table.cts = new CancellationTokenSource();

            if (StreamCount > 0)
            {
                Console.WriteLine("Reading Stream ID");
                for (var i = 1; i <= StreamCount; i++)
                {                   
                    // The dictionaries must exist before consumers start, because they index
                    // dataItems[sID] directly. TryAdd keeps the first entry when two STREAM keys
                    // share an id.
                    Hash_table.Hash_Table.dataItems.TryAdd(Convert.ToInt32(ReadSetting("STREAM" + i)), new ConcurrentDictionary<int, object>());
                    Hash_table.Hash_Table.SeqUpdate.TryAdd(Convert.ToInt32(ReadSetting("STREAM" + i)), -1);
                    // producer can be started here
                    Producer(i);
                }
                // Example: StreamCount 2 and PCR 3 start consumers 1 to 6, which read STREAM1 to
                // STREAM6.
                for (var j = 1; j <= (StreamCount * conCounter); j++)
                {
                    // consumer can be sstarted here
                    Consumer(j);
                }

            }

            else
            {
                Console.WriteLine("Sorry can't start with said stream");
            }
            Console.WriteLine("menu v4");
        }

        /// <summary>
        /// Cancelling ends every loop at its next check and runs the registered Close on each
        /// producer socket.
        /// </summary>
        public void StopDataServer()
        {
            if (Hash_table.Hash_Table.cts != null)
            {
                Hash_table.Hash_Table.cts.Cancel(true);
            }
            Senddata_to_Client.GetInstance.CloseAll();
        }

        /// <summary>
        /// Returns the appSettings value, "Not Found" for an absent key, or null if reading
        /// configuration throws.
        /// </summary>
        public static string ReadSetting(string key)
        {
            string result = null;
            try
            {
                var appSettings = ConfigurationManager.AppSettings;
                result = appSettings[key] ?? "Not Found";
            }
            catch (Exception)
            {
                Console.WriteLine("Error reading app settings");
            }
            return result;
        }
    }
}
