/*
 * Receives market prices from a nanomsg subscribe socket on a background task and passes each one
 * to OnDataArrived handlers when its token has been subscribed. The write-only Subscribe and
 * UnSubscribe properties keep a local token list and the socket's prefix filter in step. A packet
 * with token 111 marks a data-server failure: it raises OnDataError, sets the shared heartbeat
 * status to false and sends a HEARTBEAT to clients. Dispose clears the list, cancels the loop and
 * frees the socket.
 */
using NNanomsg.Protocols;
using Structure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace NNFServer
{
    internal class UDP_Reciever : IDisposable
    {
        internal delegate void DataError();

        /// <summary>
        /// Raised on the receive task for each token-111 packet, before the heartbeat is sent.
        /// </summary>
        internal event DataError OnDataError;

        /// <summary>
        /// Shared by Dispose, the finalizer and the receive task; once it is cancelled, the loop
        /// stops and disposes the socket.
        /// </summary>
        public CancellationTokenSource cts = new CancellationTokenSource();

        public UDP_Reciever(string DataAddress)
        {
            try
            {
                subscriber = new SubscribeSocket();
                subscriber.Options.ReconnectInterval = new TimeSpan(0, 0, 1);
                subscriber.Connect(DataAddress);
                Console.WriteLine("NANOMQ UDP_Reciever Start DataAddress: " + DataAddress);
            }
            catch (Exception ex)
            {
                // Construction failures are only printed; subscriber may then stay null, which
                // Subscribe and UnSubscribe tolerate.
                Console.WriteLine("Exception Raise in UDP_Reciever: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Raises OnDataArrived directly with two fixed prices, bypassing the socket and the
        /// subscription list.
        /// </summary>
        public void raise()
        {
            var Watch = new Stopwatch();
            Watch.Start();
            Watch.Stop();

            var price = new FinalPrice();
            {
                price.Token = 44932;
                price.MAXBID = 1873050;
                // The cast applies to 18760.0 before the multiplication, giving 1876000.
                price.MINASK = (int)18760.0 * 100;
                price.LTP = 18725;
            };
            Watch.Restart();

            OnDataArrived.Raise(OnDataArrived, OnDataArrived.CreateReadOnlyArgs(price));
            Watch.Stop();

            price = new FinalPrice();
            {
                price.Token = 44293;
                price.MAXBID = 1860210;
                price.MINASK = 1860340;
                price.LTP = 18603;
            };
            Watch.Restart();

            OnDataArrived.Raise(OnDataArrived, OnDataArrived.CreateReadOnlyArgs(price));

            Watch.Stop();
        }

        public event EventHandler<ReadOnlyEventArgs<FinalPrice>> OnDataArrived;

        /// <summary>
        /// Runs when the object is collected; it cancels the loop and frees the socket as Dispose
        /// does.
        /// </summary>
        ~UDP_Reciever()
        {
            _iSubscribe.Clear();
            cts.Cancel();
            if (subscriber != null)
            {
                subscriber.Dispose();
                subscriber = null;
            }
        }

        internal int Subscribe
        {
            set
            {
                // The receive task reads the list while callers change it.
                lock (_iSubscribe)
                {
                    // Duplicate tokens are ignored, so a single UnSubscribe removes the filter.
                    if (!_iSubscribe.Contains(value))
                    {
                        _iSubscribe.Add(value);
                        if (subscriber != null)
                        {
                            // The filter is the token's 4 bytes in machine order, so 44932 becomes
                            // 84 AF 00 00 on little-endian. It matches packets whose first 4 bytes
                            // hold that value.
                            subscriber.Subscribe(BitConverter.GetBytes(value));
                        }
                    }
                }
            }
        }

        internal int UnSubscribe
        {
            set
            {
                lock (_iSubscribe)
                {
                    if (_iSubscribe.Contains(value))
                    {
                        _iSubscribe.Remove(value);
                        if (subscriber != null)
                        {
                            subscriber.Unsubscribe(BitConverter.GetBytes(value));
                        }
                    }
                }
            }
        }

        internal void UDPReciever()
        {
            // Topic 111 lets failure notices through the filter without adding 111 to the list;
            // they are handled before the list check.
            subscriber.Subscribe(BitConverter.GetBytes(111));
            int _recoveryCount = 0;
            bool flag = false;
            Console.WriteLine(" Nano Recever Start ");
            // The task is started with cts.Token, so if cancellation came first it never runs.
            Task.Factory.StartNew(() =>
            {
                while (!cts.IsCancellationRequested)
                {
                    // One packet or handler that fails is reported and the loop goes on.
                    try
                    {
                        // Returns null when nothing is waiting; the loop then goes straight to its
                        // next pass.
                        byte[] _udpPacket = subscriber.ReceiveImmediate();

                        if (_udpPacket != null)
                        {
                            // The first 4 bytes are the topic prefix matched by the filter; the
                            // rest is laid out as a FinalPrice.
                            var price = (FinalPrice)DataPacket.RawDeserialize(_udpPacket.Skip(4).Take(_udpPacket.Length - 4).ToArray(), typeof(FinalPrice));

                            Console.WriteLine("Data Recieved Token step 1 {0} ", price.Token);

                            if (price.Token == 111)
                            {
                                Console.WriteLine(" SomeThing Wrong in DATA Server Last Recovery Count: " + ++_recoveryCount + " Time: " + DateTime.Now);
                                Console.Title = "Last Recovery Count: " + _recoveryCount + " Time: " + DateTime.Now.ToString();
                                if (OnDataError != null)
                                {
                                    OnDataError();
                                }
                                Global.Instance._heartBeatInfo.dataStatus = false;
                                ClientHandler.Instance.PushServerPacket(MessageType.HEARTBEAT, 0, DataPacket.RawSerialize(Global.Instance._heartBeatInfo));
                                // Skips the subscription check and leaves dataStatus false until
                                // the next regular price arrives.
                                continue;
                            }
                            bool subscribed;
                            lock (_iSubscribe) subscribed = _iSubscribe.Contains(price.Token);
                            if (subscribed)
                            {
                                // Handlers run here, one price at a time, in order of arrival.
                                OnDataArrived.Raise(OnDataArrived, this.OnDataArrived.CreateReadOnlyArgs(price));
                            }
                            // Set after any regular price, even one for an unsubscribed token, so
                            // any traffic marks the data feed as up.
                            Global.Instance._heartBeatInfo.dataStatus = true;
                            // Cancellation after a packet becomes an OperationCanceledException,
                            // which the catch turns into socket disposal.
                            cts.Token.ThrowIfCancellationRequested();
                        }
                    }
                    catch (OperationCanceledException ex)
                    {
                        Console.WriteLine("Cancellation invoked: " + ex.StackTrace);
                        flag = true;
                    }
                    catch (AggregateException ae)
                    {
                        if (ae.InnerException is OperationCanceledException)
                        {
                            Console.WriteLine("Some OperationCanceledException exception " + ae.InnerException.StackTrace);
                            flag = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception Raised " + ex.StackTrace);
                    }
                    finally
                    {
                        // Runs after every pass, but disposes the socket only after a
                        // cancellation; the while test then ends the loop.
                        if (flag)
                        {
                            if (subscriber != null)
                            {
                                subscriber.Dispose();
                                subscriber = null;
                            }                       
                            Console.WriteLine("finally Called Disposed All Socket");
                        }
                    }
                }
            }, cts.Token);
        }

        public void Dispose()
        {
            // Clearing first stops further prices reaching handlers before the loop sees the
            // cancellation.
            lock (_iSubscribe) _iSubscribe.Clear();
            cts.Cancel();

            /*Dispose Socket */
            if (subscriber != null)
            { subscriber.Dispose(); subscriber = null; }
        }

        /// <summary>
        /// Tokens whose prices are passed to OnDataArrived; access is guarded by locking the list
        /// itself.
        /// </summary>
        private List<int> _iSubscribe = new List<int>();

        /*Define Broad cast Socket to listen data from server */
        private SubscribeSocket subscriber = null;

        private struct sendData
        {
            public int Token;
            public int Bid1;
            public int Ask1;
            public int LTP;
        };
    }
}
