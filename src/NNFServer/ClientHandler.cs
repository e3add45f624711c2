/*
 * Accepts client requests on a reply socket and publishes replies, heartbeats and admin notices on
 * a publish socket, both bound once in the private constructor of the single shared instance.
 * RecieveDataAsServer runs a background loop that reads a 10-byte header (a 2-byte message type
 * and an 8-byte client id) and sends each message either to the login, heartbeat and order
 * handlers through events, or on to StrategyHandler. Logged-in clients live in
 * Holder.holderClient: LogIn adds them, HeartBeat refreshes their timestamp, and LogOutClient
 * removes them and disposes their strategy object. LogOutClient is called for a sign-off request
 * and from the timer that drops clients whose heartbeat is overdue. Every outgoing frame goes
 * through PushServerPacket or PushServerPacketWithEtx, which share one lock and count sent
 * messages per client id.
 */
using System;
using NNanomsg.Protocols;
using System.Threading.Tasks;
using System.Threading;
using Structure;
using System.Linq;
using System.Collections.Concurrent;
using System.Timers;
using System.Text;

namespace NNFServer
{
	public class ClientHandler: IDisposable
	{
		/// <summary>
		/// The static initializer builds this on first use of the class. Because the constructor
		/// rethrows bind failures, such a failure surfaces as a TypeInitializationException on that
		/// first access.
		/// </summary>
		private static readonly ClientHandler instance = new ClientHandler();
		private PublishSocket sockClientPub;
		private ReplySocket sockClientListner;
		private System.Timers.Timer Heartbeat;
		/// <summary>
		/// Shared between the receive loop and Dispose: cancelling it ends the loop, and the loop
		/// then disposes the listener socket itself.
		/// </summary>
		private CancellationTokenSource _ctsCancellationTokenSource;
		private ClientHandler()
		{
			try
			{
				//subscribe message from  and response back to clients..
				sockClientListner = new ReplySocket();
				// Requests come in on ClientConSubPort and frames go out on ClientConPubPort, both
				// bound on the same address.
				sockClientListner.Bind("tcp://" + Global.Instance.ClientConIp + ":" + Global.Instance.ClientConSubPort);

				sockClientPub = new PublishSocket();
				sockClientPub.Bind("tcp://" + Global.Instance.ClientConIp + ":" + Global.Instance.ClientConPubPort);				
			}
			catch (Exception ex)
			{
				Console.WriteLine("Exception Raise in ClientHandler: " + ex.StackTrace);
				throw;
			}

			_ctsCancellationTokenSource = new CancellationTokenSource();

			// The handlers are wired before any caller can reach the instance, so the events
			// raised by the receive loop and ChkCaseEvent.Invoke in Order always find a
			// subscriber.
			OnLogIn += LogIn;
			OnHeartBeat += HeartBeat;
			OnOrder += Order;
			ChkCaseEvent += CheckCase;
            Heartbeat = new System.Timers.Timer();
            // HeartBeatSend runs every HeartBeatInterval milliseconds on a thread-pool thread,
            // concurrently with the receive loop and any other callers.
            Heartbeat.Interval = Global.Instance.HeartBeatInterval;
            Heartbeat.Start();
            Heartbeat.Elapsed += HeartBeatSend;

		}


		internal event ChkCase ChkCaseEvent;
		/// <summary>
		/// Receives the transaction code taken from the order header together with the whole order
		/// payload; CheckCase is its only subscriber here.
		/// </summary>
		internal delegate void ChkCase(short transactionCode, byte[] buffer);

		internal event EventHandler<ReadOnlyEventArgs<byte[]>> OnLogIn;
		internal event EventHandler<ReadOnlyEventArgs<byte[]>> OnHeartBeat;
		internal event EventHandler<ReadOnlyEventArgs<byte[]>> OnOrder;

		public static ClientHandler Instance
		{
			get
			{

				return instance;
			}
		}

		/// <summary>
		/// Sends an exchange reply in the regular order layout (MS_OE_REQUEST, NNF field at 224) on
		/// to its client by the NNF field rule, and records the field under the order number for
		/// the order's trades; replies in the other layouts are sent on where they are handled.
		/// </summary>
		public void OrderResponce(byte[] data)
		{
			// Replies of any other size are ignored by this method.
			if (data.Length != System.Runtime.InteropServices.Marshal.SizeOf(typeof(MS_OE_REQUEST)))
				return;
			// The client id travels in the reply as a double at byte 224 in the opposite byte
			// order; it is swapped back and truncated to a long.
			long nnf = (long)Logic.Instance.DoubleEndianChange(BitConverter.ToDouble(data, 224));
			// The order number is also byte-swapped before it is used as the key, so later lookups
			// must use the swapped value.
			Holder.holderOrderNNf[Logic.Instance.DoubleEndianChange(((MS_OE_REQUEST)DataPacket.RawDeserialize(data, typeof(MS_OE_REQUEST))).OrderNumber)] = nnf;
			// Example: a field of 5100 ends in 100, so it becomes 5000 and the strategy push is
			// skipped, while a field of 5000 is pushed to the strategy unchanged. In both cases
			// PushServerPacket maps 5000 to 5100, so the client frame carries 5100.
			if (nnf % 1000 == 100)
				nnf = nnf - 100;
			else
				StrategyHandler.Instance.PushToStrategy(MessageType.CONFIRMATION_OUT, nnf, data);
			PushServerPacket(MessageType.CONFIRMATION_OUT, nnf, data);
		}

		public void PushServerPacketWithEtx(MessageType conversationenum, long CID, byte[] data)
		{
			// This lock is also taken by PushServerPacket. It keeps frames from the receive loop,
			// the timer and other callers from interleaving on the socket, and it keeps counter
			// updates in step with the sends.
			lock (this)
			{
				// Ids whose last three digits are below 100 get 100 added, while other ids and 0
				// are kept. For example, 123456000 becomes 123456100, and 123456100 and 123456250
				// stay as they are. The mapped id serves as both the frame's client id and the
				// counter key.
				long i = (CID != 0L) ? (CID % 1000 < 100 && CID != 0 ? CID + 100 : CID) : 0;

				var conversationbyte = BitConverter.GetBytes((short)conversationenum);
				var clientIdbuffer = BitConverter.GetBytes(i);
				var ETXbyte = BitConverter.GetBytes(77);
				// Frame layout: a 2-byte type, an 8-byte id, the payload, then the int 77 as four
				// more bytes. BitConverter writes in the machine's byte order.
				var a = conversationbyte.Concat(clientIdbuffer).Concat(data).Concat(ETXbyte).ToArray();
				var Sento = sockClientPub.SendImmediate(a);
				// Only a successful send of a non-heartbeat message increments the per-id counter,
				// which starts at 1.
				if (conversationenum != MessageType.hrtbitserver)
				{
					if (Sento)
					{
						Holder.clintMsgCount[i] = (Holder.clintMsgCount.ContainsKey(i)) ? (Holder.clintMsgCount[i] = Holder.clintMsgCount[i] + 1) : 1;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same id mapping, locking and counting as PushServerPacketWithEtx, but the frame
		/// holds only the 10-byte header and the payload, with no trailer.
		/// </summary>
		public void PushServerPacket(MessageType conversationenum, long CID, byte[] data)
		{
			lock (this)
			{
				long i = (CID != 0L) ? (CID % 1000 < 100 && CID != 0 ? CID + 100 : CID) : 0;

				var conversationbyte = BitConverter.GetBytes((short)conversationenum);
				var clientIdbuffer = BitConverter.GetBytes(i);
				var a = conversationbyte.Concat(clientIdbuffer).Concat(data).ToArray();
				var Sento = sockClientPub.SendImmediate(a);
				if (conversationenum != MessageType.hrtbitserver)
				{
					if (Sento)
					{
						Holder.clintMsgCount[i] = (Holder.clintMsgCount.ContainsKey(i)) ? (Holder.clintMsgCount[i] = Holder.clintMsgCount[i] + 1) : 1;
					}
				}
			}
		} 

		/// <summary>
		/// Starts the receive loop on a task and returns at once. The loop runs until the shared
		/// token is cancelled.
		/// </summary>
		public void RecieveDataAsServer()
		{
			Console.WriteLine(" ClientHandler Subscriber start---");
			bool flag = false;
			var poller = Task.Factory.StartNew(() =>
			   {
				   try
				   {
					   
					   while (!_ctsCancellationTokenSource.IsCancellationRequested)
					   {
						   try
						   {
							   var rBuffer = sockClientListner.ReceiveImmediate();								 
							   // A null result is skipped, and the loop polls again.
							   if (rBuffer!=null)
							   {
								// The payload starts after the 10-byte header, and the client id
								// sits at byte 2. A frame shorter than 10 bytes makes ToInt64
								// throw; the general catch below logs it, and the loop goes on.
								var buffer = rBuffer.Skip(10).Take(rBuffer.Length-10).ToArray();
								var cID = BitConverter.ToInt64(rBuffer, 2);
								// Login, order and client heartbeat are raised as events. Every
								// other handled type goes to StrategyHandler with 100 subtracted
								// from the id, which reverses the outgoing mapping: 123456100
								// becomes 123456000. Unlisted types are dropped.
								switch ((MessageType)BitConverter.ToInt16(rBuffer, 0))
								{
									case MessageType.logres:
										{
											// LogIn handles both sign-on and sign-off requests
											// that arrive under this type.
											OnLogIn.Raise(OnLogIn, EventHandlerExtensions.CreateReadOnlyArgs(OnLogIn, buffer));
											break;
										}
									case MessageType.order:
										{
											Console.WriteLine("Order Activated from Client " + cID.ToString() + " ORDER " + 'A');
											OnOrder.Raise(OnOrder, EventHandlerExtensions.CreateReadOnlyArgs(OnOrder, buffer));
											break;
										}
									case MessageType.modorder:
										{			
											StrategyHandler.Instance.PushToStrategy(MessageType.modorder, cID - 100, buffer);
											break;
										}
									case MessageType.cancelall:
										{
											Console.WriteLine("CANCELALL Activated from Client " + cID.ToString() + " CANCELALL " + 'R');
											StrategyHandler.Instance.PushToStrategy(MessageType.cancelall, cID - 100, buffer);
											break;
										}
                                     
									case MessageType.hrtbitclient:
										{
											// HeartBeat reads the client id from the payload, not
											// from the header.
											OnHeartBeat.Raise(OnHeartBeat, EventHandlerExtensions.CreateReadOnlyArgs(OnHeartBeat, buffer));
											break;
										}
									case MessageType.login:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.login, cID - 100, buffer);
											break;
										}
									case MessageType.cancelorder:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.cancelorder, cID - 100, buffer);
											break;
										}
									case MessageType.startstrategy:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.startstrategy, cID - 100, buffer);
											break;
										}
									case MessageType.stopstrategy:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.stopstrategy, cID - 100, buffer);
											break;
										}
									case MessageType.updatestrategy:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.updatestrategy, cID - 100, buffer);
											break;
										}
									case MessageType.deletestrategy:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.deletestrategy, cID - 100, buffer);
											break;
										}
									case MessageType.aoOrderModCancel:
										{
											StrategyHandler.Instance.PushToStrategy(MessageType.aoOrderModCancel, cID - 100, buffer);
											break;
										}

									default:
										break;
								}
							   }
							// Turns a cancel request made while a message was being handled into
							// an exception, so the finally block closes the listener before the
							// while check ends the loop.
							_ctsCancellationTokenSource.Token.ThrowIfCancellationRequested();
						   }
						   catch (OperationCanceledException ex)
						   {
							   Console.WriteLine("Cancellation invoked: " + ex.StackTrace);
							   flag = true;

						   }
						   catch (AggregateException ex)
						   {
							   if (ex.InnerException is OperationCanceledException)
							   {
								   Console.WriteLine("Some OperationCanceledException exception " + ex.InnerException.StackTrace);
								   flag = true;
							   }
							   else
							   {
								   Console.WriteLine("Some unexpected exception " + ex.StackTrace);
							   }
						   }
						   catch (Exception ex)
						   {
							   Console.WriteLine("Exception Raised " + ex.StackTrace);
						   }
						   finally
						   {
							   // The flag is set only by a cancellation. The null check makes sure
							   // the listener is disposed once even if later iterations run.
							   if (flag)
							   {
								   if (sockClientListner != null)
								   {
									   sockClientListner.Dispose();
									   sockClientListner = null;
								   }

								   Console.WriteLine("finally Called Disposed All Socket");
							   }
						   }
					   }
				   }
				   catch (Exception ex)
				   {
					   Console.WriteLine("Error raised from RecieveDataAsServer " + ex.StackTrace.ToString());
				   }
			   }, _ctsCancellationTokenSource.Token);

		}

		/// <summary>
		/// Example: with HeartBeatMissingInterval 10 and lastHB at 12:00:00, a tick at 12:00:11
		/// finds the deadline 12:00:10 earlier than now, so the client is logged out. When no
		/// client is registered, nothing is done and no server heartbeat is sent.
		/// </summary>
		private void HeartBeatSend(object sender, ElapsedEventArgs e)
		{
            // Expired clients are gathered first and logged out after the scan, so this method
            // does not remove entries while it enumerates them.
            ConcurrentQueue<HBeat> cqueue = new ConcurrentQueue<HBeat>();
            if (Holder.holderClient.Count >= 1)
            {
                foreach (var kvp in Holder.holderClient)
                {
                    var sr = kvp.Value;                
                    if (DateTime.Compare(sr.lastHB.AddSeconds(Global.Instance.HeartBeatMissingInterval), DateTime.Now) < 0)
                    {
                        cqueue.Enqueue(new HBeat() { key = kvp.Key, Value = kvp.Value });
                    }
                }
                HBeat value;
                cqueue.TryDequeue(out value);
                // Dequeuing stops at the first key of 0. A failed TryDequeue leaves value at its
                // default.
                while (value.key != 0)
                {
                    LogOutClient(value.key , LogInStatus.LogOut);
                    Console.WriteLine("Client LogOut as:{0}, LatHB: {1}, logOutTime: {2} ", value.key, value.Value.lastHB, DateTime.Now);
                    cqueue.TryDequeue(out value);
                }

                // Broadcast under id 0, which the mapping keeps as 0. Heartbeats are never
                // counted.
                PushServerPacket(MessageType.hrtbitserver, 0, DataPacket.RawSerialize(Global.Instance._heartBeatInfo));
            }
        }

        private void HeartBeat(object sender, ReadOnlyEventArgs<byte[]> e)
		{
			var _clieId = BitConverter.ToInt64(e.Parameter, 0);
			StrategyRunUp oSR;
			Holder.holderClient.TryGetValue(_clieId, out oSR);

			// An unknown id, a missing strategy object or a cleared login flag leaves lastHB
			// untouched, so such a client keeps aging toward the timeout.
			if (oSR._objStg == null || !oSR.logInstatus)
			{
				return;
			}
			else
			{

				oSR.lastHB = DateTime.Now;
				// Writing the entry back keeps the new timestamp in the dictionary that
				// HeartBeatSend reads.
				Holder.holderClient[_clieId] = oSR;
			}
		}

		public void LogIn(object sender, ReadOnlyEventArgs<byte[]> e)
		{
			Console.WriteLine("LogIn");
			var buffer = e.Parameter;
			var lIn = (C_SignIn)DataPacket.RawDeserialize(buffer, typeof(C_SignIn));
            // A sign-off is handed entirely to LogOutClient, which sends the reply.
            if (lIn.TransectionCode == (short)OsCore.TransactionCode.Sign_Off)
            {
                Console.WriteLine("New Client LogOut Request as: " + lIn.ClintId + ", TransectionCode: " + lIn.TransectionCode);
                LogOutClient(lIn.ClintId, LogInStatus.LogOut);
            }
            else
            {
                Console.WriteLine("New Client LogIn Request as: " + lIn.ClintId + ", TransectionCode: " + lIn.TransectionCode + "lIn.StgType" + lIn.StgType);
                // The request carries no credential: an id with a live session is refused, so no
                // other client can take that session over.
                lIn.Status = (short)(Holder.holderClient.ContainsKey(lIn.ClintId) ? LogInStatus.AlreadyLogIn : LogInStatus.Login);
                // Only a fresh login clears counters and builds a session. AlreadyLogIn leaves the
                // existing session untouched and is only reported back.
                if (lIn.Status == (int)LogInStatus.Login)
                {
                    int a;
                    // Counters are cleared under both the id and the id minus 100, so the new
                    // session's counts restart at 1 whichever key form earlier frames used.
                    Holder.clintMsgCount.TryRemove(lIn.ClintId, out a);
                    Holder.clintMsgCount.TryRemove(lIn.ClintId - 100, out a);
                    // Any StgType other than AUTO_CLIENT gets an AutoIOC object.
                    Holder.holderClient[lIn.ClintId] = new StrategyRunUp
                    {
                        stgtype = lIn.StgType,
                        ClientIdManual = lIn.ClintId,
                        logInstatus = true,
                        lastHB = DateTime.Now,
                        _objStg = (lIn.StgType == STGTYPE.AUTO_CLIENT) ? (object)new AutoClient(lIn.ClintId) : (object)new AutoIOC(lIn.ClintId)
                    };

                    // The admin is told of the login with "S" followed by the id in ASCII.
                    PushServerPacket(MessageType.LoginAdmin, Global.Instance.AdminId, Encoding.ASCII.GetBytes("S" + lIn.ClintId));
                }
                // The reply is the request itself, re-serialized with Status filled in.
                buffer = DataPacket.RawSerialize(lIn);
                PushServerPacket(MessageType.logres, lIn.ClintId, buffer);
                Console.WriteLine("Client LogIn Status : " + Enum.GetName(typeof(LogInStatus), lIn.Status) + ", lIn.ClintId: " + lIn.ClintId + ", Length: " + buffer.Length + ", LogInTime: " + DateTime.Now);
            }
		}

		/// <summary>
		/// An id of 0 logs out every registered client; any other id logs out only that client. An
		/// id with no strategy object gets a Sign_Off reply with status UsrNtExist, and nothing
		/// else happens.
		/// </summary>
		internal void LogOutClient(long cID, LogInStatus LgOutStatus)
		{
			ConcurrentQueue<HBeat> cqueue = new ConcurrentQueue<HBeat>();
			if (cID == 0)
			{
				foreach (var kvp in Holder.holderClient)
				{
					cqueue.Enqueue(new HBeat() { key = kvp.Key, Value = kvp.Value });
				}
			}
			else
			{
                StrategyRunUp SR;
                Holder.holderClient.TryGetValue(cID, out SR);
				if (SR._objStg != null)
				{
					cqueue.Enqueue(new HBeat() { key = SR.ClientIdManual, Value = SR });
				}
                else
                {
                    PushServerPacket(MessageType.logres , cID ,  DataPacket.RawSerialize(new C_SignIn { TransectionCode = (short)OsCore.TransactionCode.Sign_Off, ClintId = cID , Status = (short)LogInStatus.UsrNtExist }));
                }
			}

            Console.WriteLine(" TotalLogIn Clients Client: " + cqueue.Count);

			HBeat value;
			cqueue.TryDequeue(out value);
			while (value.key != 0)
			{
				value.Value.logInstatus = false;
				StrategyRunUp oStg;
				// The heartbeat timer and a logout request may log the same client out together.
				if (!Holder.holderClient.TryRemove(value.key, out oStg)) { cqueue.TryDequeue(out value); continue; }
				// The strategy object is disposed as the type chosen at login from stgtype.
				if (oStg.stgtype == STGTYPE.AUTO_CLIENT)
				{
					((AutoClient)oStg._objStg).Dispose();
				}
				else
				{
                    ((AutoIOC)oStg._objStg).Dispose();
				}
                // The client gets a logres reply carrying LgOutStatus under the Sign_On
                // transaction code. The admin is sent "U" followed by the id.
                PushServerPacket(MessageType.logres , value.key ,  DataPacket.RawSerialize(new C_SignIn { TransectionCode = (short)OsCore.TransactionCode.Sign_On, ClintId = value.key , Status = (short)LgOutStatus }));
                PushServerPacket(MessageType.LogOutClient, Global.Instance.AdminId, Encoding.ASCII.GetBytes("U" + value.key));

				Console.WriteLine("Client LogOut SuccessFully as:{0} ", value.key);
				cqueue.TryDequeue(out value);
			}
		}

        private void Order(object sender, ReadOnlyEventArgs<byte[]> e)
        {
            var buffer = e.Parameter;
            // Only the header fields (client id, order number and transaction code) are read here;
            // the whole buffer is passed on.
            var olog = (C_PktCreck)DataPacket.RawDeserialize(buffer, typeof(C_PktCreck));
            StrategyRunUp oSR; 
            Holder.holderClient.TryGetValue(olog.ClintId , out oSR);

            // An order from an unknown or logged-out client is rejected with reason code 102 and
            // reaches neither the admin nor CheckCase.
            if (oSR._objStg == null || !oSR.logInstatus)
            {
                Console.WriteLine("Client LogOut Manual Order not be placed");
                PushServerPacket(MessageType.reject, olog.ClintId, DataPacket.RawSerialize(new C_OrderReject { OrderNo = olog.OrderNo, Reasoncode = 102 }));
                return;
            }
            // The admin gets a copy of every accepted order before it is routed.
            PushServerPacket(MessageType.OrderAdmin, Global.Instance.AdminId, buffer); 
            ChkCaseEvent.Invoke(olog.TransectionCode, buffer); 
        }
      
        /// <summary>
        /// The transaction code decides the payload layout. The six regular and _TR order codes are
        /// read as C_LotIN, and the spread, two-leg and three-leg codes as C_Spread_lot_In.
        /// KILL_SWITCH_IN takes nothing from the payload, and unknown codes are only logged.
        /// </summary>
        private void CheckCase(short transactionCode, byte[] buffer)
        {
            Console.WriteLine("CheckCase transactionCode " + transactionCode);
            switch (transactionCode)
            {
                case (int)OsCore.TransactionCode.BOARD_LOT_IN:
                    {
                        C_LotIN cOrder = (C_LotIN)DataPacket.RawDeserialize(buffer, typeof(C_LotIN));
                        TapInOut.Instance.BOARD_LOT_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.ORDER_MOD_IN:
                    {
                        C_LotIN cOrder = (C_LotIN)DataPacket.RawDeserialize(buffer, typeof(C_LotIN));
                        TapInOut.Instance.ORDER_MOD_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.ORDER_CANCEL_IN:
                    {
                        C_LotIN cOrder = (C_LotIN)DataPacket.RawDeserialize(buffer, typeof(C_LotIN));
                        TapInOut.Instance.ORDER_CANCEL_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.BOARD_LOT_IN_TR:
                    {
                        C_LotIN cOrder = (C_LotIN)DataPacket.RawDeserialize(buffer, typeof(C_LotIN));
                        TapInOut.Instance.BOARD_LOT_IN_TR(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.ORDER_MOD_IN_TR:
                    {
                        C_LotIN cOrder = (C_LotIN)DataPacket.RawDeserialize(buffer, typeof(C_LotIN));
                        TapInOut.Instance.ORDER_MOD_IN_TR(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.ORDER_CANCEL_IN_TR:
                    {
                        C_LotIN cOrder = (C_LotIN)DataPacket.RawDeserialize(buffer, typeof(C_LotIN));
                        TapInOut.Instance.ORDER_CANCEL_IN_TR(cOrder);
                        break;
                    }

                case (int)OsCore.TransactionCode.SP_BOARD_LOT_IN:
                    {
                        C_Spread_lot_In cOrder = (C_Spread_lot_In)DataPacket.RawDeserialize(buffer, typeof(C_Spread_lot_In));
                        TapInOut.Instance.SP_BOARD_LOT_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.SP_ORDER_MOD_IN:
                    {
                        C_Spread_lot_In cOrder = (C_Spread_lot_In)DataPacket.RawDeserialize(buffer, typeof(C_Spread_lot_In));
                        TapInOut.Instance.SP_ORDER_MOD_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.SP_ORDER_CANCEL_IN:
                    {
                        C_Spread_lot_In cOrder = (C_Spread_lot_In)DataPacket.RawDeserialize(buffer, typeof(C_Spread_lot_In));
                        TapInOut.Instance.SP_ORDER_CANCEL_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.TWOLEG_BOARD_LOT_IN:
                    {
                        C_Spread_lot_In cOrder = (C_Spread_lot_In)DataPacket.RawDeserialize(buffer, typeof(C_Spread_lot_In));
                        TapInOut.Instance.TWOL_BOARD_LOT_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.THROWEG_BOARD_LOT_IN:
                    {
                        C_Spread_lot_In cOrder = (C_Spread_lot_In)DataPacket.RawDeserialize(buffer, typeof(C_Spread_lot_In));
                        TapInOut.Instance.THRL_BOARD_LOT_IN(cOrder);
                        break;
                    }
                case (int)OsCore.TransactionCode.KILL_SWITCH_IN:
                    {
                        TapInOut.Instance.KILL_SWITCH_IN();
                        break;
                    }
                default:
                    {
                        Console.WriteLine("Invalid Order Request by Client Trasjection code not match: " + transactionCode);
                        break;
                    }
            }
        }


		public void Dispose()
		{
			// Cancelling ends the receive loop, which disposes the listener socket itself; this
			// method disposes the timer and the publish socket.
			_ctsCancellationTokenSource.Cancel();
            Heartbeat.Dispose();
            if (sockClientPub != null)
            {
                sockClientPub.Dispose();
                sockClientPub = null;
            }
		}
	}

}
